/*
 * Maps function names that dZ.gP accepts against "udf." to Slh objects: gf creates one for such a
 * name and returns null for any other, and gH applies the same test to an expression's name. Slh
 * only describes the function. It returns its stored name, type code 16, -1 from both int getters
 * and true from rS, and nO builds its result type from that name and code.
 */
namespace ehp200V
{
    internal class SdZ : xl
    {
        public override fB nu(npj e)
        {
            fB rv = null;
            return rv;
        }

        public override fB gf(string e, int f, string s)
        {
            fB rv;
            if (dZ.gP(e, "udf.", true) == true)
            {
                rv = new Slh(e);
            }
            else
            {
                rv = null;
            }

            return rv;
        }

        public override void nz(fB ef)
        {
        }

        public override bool gH(nMh sn, npj e)
        {
            bool rv = dZ.gP(e.k(), "udf.", true);
            return rv;
        }
    }

    internal sealed class Slh : fB
    {

        private string mName;

        public Slh(string name)
        {
            mName = name;
        }

        public object gV(Wv context, object[] args)
        {
            object rv = null;
            return rv;
        }

        public WZ nO(WZ[] argTypes)
        {
            int t = nQ();
            // For a function named udf.f this yields an xh around new nYU("udf.f", 16, 0).
            WZ rv = new xh(new nYU(nl(), t, 0), null);
            return rv;
        }

        public string nl()
        {
            string rv = mName;
            return rv;
        }

        public int nQ()
        {
            int rv = 16;
            return rv;
        }

        public int nu()
        {
            int rv = -1;
            return rv;
        }

        public int nz()
        {
            int rv = -1;
            return rv;
        }

        public bool rS()
        {
            bool rv = true;
            return rv;
        }

        public bool rf()
        {
            bool rv = false;
            return rv;
        }

        public bool rg()
        {
            bool rv = false;
            return rv;
        }
    }
}
