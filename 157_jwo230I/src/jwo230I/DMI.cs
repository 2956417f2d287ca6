/*
 * A record of thirteen strings, a flag t and a link N to another DMI, with M copying such a chain
 * of N links onto another object.
 */
using jwo230I.sgN;

namespace jwo230I
{
    internal class DMI
    {
        public DMI N = null;
        public string g = "";
        public string m = "";
        public string b = "";
        public string C = "";
        public string V = "";
        public string d = "";
        public string f = "";
        public string x = "";
        public string dxz = "";
        public string Q = "";
        public string K = "";
        public string a = "";
        public string h = "";
        public bool t = false;

        /// <summary>
        /// Copies onto e every string except dxz, plus t, after first recursing down N: when e has
        /// no N but this object does, an empty N of the same runtime type (DME, DMf or plain DMI)
        /// is created, so the whole chain is copied. Subtype fields such as DMf.s or DME.K are not
        /// copied.
        /// </summary>
        public void M(DMI e)
        {
            if (e.N == null && N != null)
            {
                if (N is DME)
                {
                    e.N = new DME();
                }
                else if (N is DMf)
                {
                    e.N = new DMf();
                }
                else
                {
                    e.N = new DMI();
                }
            }

            if (e.N != null && N != null)
            {
                N.M(e.N);
            }

            e.g = g;
            e.m = m;
            e.b = b;
            e.h = h;
            e.C = C;
            e.V = V;
            e.d = d;
            e.f = f;
            e.x = x;
            e.Q = Q;
            e.K = K;
            e.a = a;
            e.t = t;
        }
    }
}
