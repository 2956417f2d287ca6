/*
 * Holds the state shared by query executors and fills it in S from the request object: connection,
 * query, parameters, output, the executor dfm, the helper w and two flags read from the
 * connection.
 */
using System;
using System.Data.Common;

namespace fensato
{
    internal class EJU
    {
        /// <summary>
        /// Must run before any field is used. It opens the connection through WJ and reports a
        /// failure with the error text from PP.BV.
        /// </summary>
        protected internal void S(OAh a)
        {
            this.e = a;
            this.dfl = (My)a.sF("connection");
            this.F = (VCN)a.sF("query");
            this.A = (OWK)a.sF("parameters");
            this.s = a.yE();
            PP.om(a.yk(), this.s, false);
            this.dfm = new EUr((IO)this.dfl, a.sG("rows@next"), true);
            this.w = new ETM(EUM.w(this.dfl).K());
            this.u = PP.xy(this.dfl.JJ(EUy.G), false);
            this.D = PP.xy(this.dfl.JJ(EUy.A), true);
            try
            {
                this.dfm.WJ();
            }
            catch (Exception ex)
            {
                throw EUU.h(null, "The connection failed, Error is '{0}'.", new object[]
                {
                    PP.BV(ex)
                });
            }
        }

        public static readonly string O = "other:periodpath";

        protected internal VCN F;

        protected internal OWK A;

        protected internal bool u = false;

        protected internal bool D = true;

        protected internal EUr dfm;

        protected internal ETM w;

        protected internal OAh e = null;

        protected internal EWd s = null;

        protected internal My dfl = null;

        public static readonly string V = "table";
    }
}
