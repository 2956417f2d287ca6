/*
 * Holds per-call state shared by the handlers that derive from SiJ. J must run first: it captures
 * the call with its connection, query and parameters, builds the property set O and a fresh Siz,
 * and turns the schema into j. The static y writes a value to a call's connection without needing
 * that state.
 */
using System;

namespace dxo220r
{
    internal class SiJ
    {
        protected internal Siz W = null;

        protected internal XvO Q = new XvO();

        protected internal XWG H = null;

        protected internal XAX O = null;

        protected internal LX m = null;

        protected internal DPr C = null;

        protected internal DqS cqh = null;

        protected internal XS j;

        protected internal void J(XWG a)
        {
            H = a;
            W = new Siz();
            m = (LX)a.nx("connection");
            C = (DPr)a.nx("query");
            cqh = (DqS)a.nx("parameters");
            // The flag is read with false as its default, configures W, and is stored in O as
            // text, so true becomes "True" through string.Concat.
            bool convertToGmt = m.uf("convertdatetimetogmt", false);
            W.kq(convertToGmt);
            O = a.kq();
            nG.yw(a.kA(), O, false);
            O.GV("ModifiedAfterIsGMT", string.Concat(convertToGmt));
            SiG.K(a, O, true);
            W.kj(nG.Fd(O.nS("SupportEnhancedSQL"), true));
            // An unmatched schema leaves j untouched, which on a fresh instance means Accounting,
            // the enum's zero value.
            string schema = nG.FT(O.nS("schema"), "accounting").ToLower();
            if (schema.Equals("accounting"))
            {
                j = XS.Accounting;
                return;
            }

            if (schema.Equals("payrollaus"))
            {
                j = XS.PayrollAus;
                return;
            }

            if (schema.Equals("files"))
            {
                j = XS.Files;
                return;
            }

            if (schema.Equals("assets"))
            {
                j = XS.Assets;
                return;
            }

            if (schema.Equals("projects"))
            {
                j = XS.Projects;
            }
        }

        /// <summary>
        /// The connection's J receives c first and b second.
        /// </summary>
        public static void y(XWG a, string b, string c)
        {
            LX connection = (LX)a.nx("connection");
            connection.J(c, b);
        }

        public enum XS
        {
            Accounting,
            PayrollAus,
            Files,
            Assets,
            Projects
        }
    }
}
