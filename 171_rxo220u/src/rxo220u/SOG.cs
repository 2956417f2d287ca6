/*
 * Lists role assignments for a web or a list. HQ checks objectType and objectName before any
 * client exists. It then builds a Sut client around itself, runs the shared setup, attaches itself
 * through mx and calls p with both inputs. sL adds a rolename column to each row.
 */
using cefs;

namespace rxo220u
{
    internal class SOG : fV, St
    {

        private Sut client;

        public string yg()
        {
            string description = "";

            return description;
        }

        public void HQ(cef context)
        {
            string objectName = context.kc("objectName");
            string objectType = context.kc("objectType");
            // objectType must match "web" or "list" through pO.QN. Anything else throws cpS with
            // code "07007".
            bool flag = pO.QN("web", objectType) || pO.QN("list", objectType);
            if (!flag)
            {
                throw new cpS("07007", "SharePointException", "An ObjectType value must be one of web/list.");
            }
            // A name is required only for "list". A "web" request with an empty objectName passes
            // this check.
            flag = (!pO.YF(objectName) || !pO.QN("list", objectType));
            if (!flag)
            {
                throw SGd.R("SharePointException", "An ObjectName must be specified when the ObjectType is list.", new object[0]);
            }
            this.client = new Sut(this);
            SuB.G(context, this.client);
            try
            {
                ((SuS)this.client).mx(this);
                this.client.p(objectName, objectType);
            }
            catch (SGu requestError)
            {
                // SGu errors go to SuB.m and SuB.p. Other Af errors are passed to SuB.m and
                // rethrown, which skips SuB.q.
                SuB.m(context, this.client, requestError);
                SuB.p(context, requestError);
            }
            catch (Af error)
            {
                SuB.m(context, this.client, error);
                throw;
            }
            SuB.q(context, this.client);
        }

        public void sL(cef context)
        {
            cOA row = context.Jg();
            // rolename comes from pO.Qf given the row's userlogin and, as its second argument, the
            // row's groupname.
            row.NI("rolename", pO.Qf(row.MH("userlogin"), row.MH("groupname")));
            context.FL();
        }
    }
}
