/*
 * Wraps the tormeNex passed at construction and, in lD, either runs a query through it, returns
 * null or throws.
 */
namespace gto170b {
    using System.Runtime.CompilerServices;

    internal sealed class bbC : bby
    {
        private tormeNex source;

        public bbC(tormeNex provider) {
            source = provider;
        }

        protected internal override bbu lD()
        {
            tormeNex provider = source;
            bbu queryResult;
            bbu result;
            // Queries only when p is 1 and ccq.kV() returns null.
            bool condition = p != 1 || ccq.kV() != null;
            if (!condition)
            {
                provider.vT(this.l);
                provider.vR();
                queryResult = provider.qT(new bOx(ccq, 1), T, u);
                // vs runs only when bGb.i rejects ccq.L(); qT's result is returned either way.
                condition = bGb.i(ccq.L());
                if (!condition)
                {
                    provider.vs();
                }
                result = queryResult;
            }
            else
            {
                // Throws zv.S(450) when l.P yields true for "offline"; otherwise lD returns null.
                condition = !this.l.P("offline", false);
                if (!condition)
                {
                    throw zv.S(450);
                }
                result = null;
            }
            return result;
        }
    }
}
