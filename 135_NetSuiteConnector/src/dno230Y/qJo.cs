/*
 * Runs a search of the type given by the searchtype input and writes each returned row to the
 * output, with the search type as a column. GT fills a missing internalid from
 * recordref_internalid before it copies the row's attributes.
 */
using System;
using System.Xml.Serialization;
using System.Windows.Forms;
using System.Timers;
using System.Security.Cryptography;

namespace dno230Y
{
    internal class qJo : qmf, Vc, Aey
    {
        internal String F = null;

        public qJo()
        {
        }

        public String GD()
        {
            String sErrorMessage = "";
            return sErrorMessage;
        }
        public void FE(hKf f)
        {

            J(f);

            // F stays null when no searchtype input is given, and the output column then carries
            // null.
            F = yX.GG(Y.b().hm(), "searchtype");

            if (!String.IsNullOrEmpty(F))
            {
                dhh.PP("searchtype", F);
            }

            d(new qyD(), f, dhh, (Aey)this);

        }
        public void GT(qeR f)
        {
            if (!f.yE().ContainsKey("internalid"))
            {
                qqe attributes = (qqe)(Object)f.yE();

                attributes.e("internalid", attributes.J("recordref_internalid"));
            }

            this.c.yQ().jD(true);
            this.c.yQ().jw(f.yE());
            this.c.yQ().jj(f.yV());
            this.c.NB("searchtype", F);

            this.c.yK();
        }
    }
}
