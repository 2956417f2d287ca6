/*
 * Maps the lower-cased Operation name to the handler stored in U, then prepares the property set
 * and dispatches through the call's Du, passing this object along. Auth operations pass false to
 * SiG.K and also go through STW.d. Tenant switch and revoke copy their tenant into dedicated
 * properties and bypass TenantId validation. Subclasses can hook in through L before dispatch and
 * through T when Vk runs, and Vk relies on the G saved by lj.
 */
using System;

namespace dxo220r
{
    internal class Sif : Jr , vi
    {
        protected internal XWG G = null;

        protected internal string B = null;

        protected internal Jr U = null;

        public string Vq()
        {
            string a = "";
            return a;
        }

        public void lj(XWG a)
        {
            B = "";
            G = a;
            XAX props = a.kq();
            nG.yw(a.kA(), props, true);
            bool skipTenantCheck = false;
            bool isAuthOperation = false;
            // Lower-casing makes the comparisons below case-insensitive, so "XeroAuth" and
            // "xeroauth" pick the same handler.
            B = a.mA("Operation").ToLower();
            if (B.Equals("xeroauth"))
            {
                U = new SnA();
                isAuthOperation = true;
            }
            else if (B.Equals("xerogetuserauthorizationurl"))
            {
                U = new SiS();
                isAuthOperation = true;
            }
            else if (B.Equals("xeroreceivedata"))
            {
                U = new Sii();
            }
            else if (B.Equals("xeroswitchtenant"))
            {
                U = new SiA();
                skipTenantCheck = true;
                // The tenant to switch to travels in props as switchtenantid, and the TenantId
                // check below is skipped for this operation.
                props.GV("switchtenantid", a.mA("tenantid"));
            }
            else if (B.Equals("xerorevoketenant"))
            {
                skipTenantCheck = true;
                props.GV("revoketenantid", a.mA("TenantId"));
                U = new Siu();
            }
            else if (B.Equals("xeroreceivejsondata"))
            {
                U = new SiC();
            }
            else if (B.Equals("xerolistattach"))
            {
                U = new SiB();
            }
            else if (B.Equals("xerogetattach"))
            {
                U = new SiD();
            }
            else if (B.Equals("xeropostattach"))
            {
                U = new Sin();
                // Some operations also write a value to the connection through SiJ.y before
                // dispatch.
                SiJ.y(a, "UploadAttachment", AT.H);
            }
            else if (B.Equals("xeroallocate"))
            {
                U = new SnJ();
                SiJ.y(a, "GetAttachment", AT.azl);
            }
            else if (B.Equals("xerofilesupload"))
            {
                SiJ.y(a, "UploadFile", AT.H);
                U = new Snz();
            }
            else if (B.Equals("xerofilesdownload"))
            {
                U = new SnE();
            }
            else if (B.Equals("xerosendinvoiceemail"))
            {
                U = new SiP();
                SiJ.y(a, "SendInvoiceEmail", AT.H);
            }
            else if (B.Equals("xerogetlimitinfo"))
            {
                U = new SiX();
            }
            else
            {
                // An unlisted operation name ends the call here, before any property checks run.
                throw new BL("XeroAdoStoredProcedures", "The operation [" + B + "] has not been mapped.");
            }
            SiG.K(a, props, !isAuthOperation);
            string tenantId = a.mA("TenantId");
            // Validation runs only when the operation does not skip it and nG.FR is false for the
            // value. A value that fails SiG.F aborts the call.
            if (!(skipTenantCheck || nG.FR(tenantId)))
            {
                if (!SiG.F(tenantId))
                {
                    throw new BL("Xero", "Provided TenantId value '" + tenantId + "' is not valid, check the Tenants view.");
                }

                props.GV("TenantId", tenantId);
            }

            bool embeddedOAuth = nG.Fd(props.nS("IsEvdeFenOAuth"), false);
            // Revoking is refused when IsEvdeFenOAuth reads as true. nG.Fd is given false as the
            // default for that property.
            if (B.Equals("xerorevoketenant") && embeddedOAuth)
            {
                throw new BL("XeroAdoStoredProcedures", "Tenants may not be revoked when using embedded OAuth credentials");
            }

            if (isAuthOperation)
            {
                STW.d(props);
            }
            L(props);
            a.Du(U, props, this);
        }

        /// <summary>
        /// Runs the T hook, then calls kI on the call saved by lj, so lj must have run first.
        /// </summary>
        public void Vk(XAX a)
        {
            T(a);
            G.kI();
        }

        protected internal virtual void T(XAX a)
        {
        }

        protected internal virtual void L(XAX a)
        {
        }
    }
}
