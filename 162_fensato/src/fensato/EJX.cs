/*
 * Serializes a request made of a list of strings, each with an optional list of named, typed
 * values, into an EJO writer.
 */
using System.Data.Common;

namespace fensato
{
    internal sealed class EJX : EJf
    {
        public EJX(byte a, short c, short d, VJI<string> e, VJI<EdK> f) : base(a, c, d)
        {
            this.G = e;
            this.h = f;
            this.u = 0;
            this.k = 64;
        }

        /// <summary>
        /// Writes the header through EIJ.V with base.h, since the field h here hides the base byte.
        /// It then writes u, the string count, and for each string a zero byte, the string and its
        /// value count. An empty h writes a count of 0 for every string; otherwise h needs an entry
        /// for each index of G, and a name is written only when it is non-null. b and k close the
        /// record.
        /// </summary>
        public override void yy(EJO a)
        {
            EIJ.V(a, base.h, 0, this.l, 13);
            a.yt(this.u);
            a.yE(this.G.dH());
            for (int i = 0; i < this.G.dH(); i++)
            {
                string str = this.G.AR(i);
                byte b = 0;
                a.yt(b);
                EIJ.S(a, str);
                bool flag = this.h.dH() == 0;
                if (flag)
                {
                    a.yE(0);
                }
                else
                {
                    EdK edK = this.h.AR(i);
                    a.yE(edK.c());
                    object[] array = edK.Q();
                    string[] array2 = edK.V();
                    int[] array3 = edK.r();
                    for (int j = 0; j < array.Length; j++)
                    {
                        bool flag2 = array2[j] != null;
                        if (flag2)
                        {
                            EIJ.r(a, array2[j]);
                        }
                        EIJ.r(a, array3[j], array[j]);
                    }
                }
            }
            a.yE(this.b);
            a.yt(this.k);
        }

        private readonly VJI<string> G;

        private new readonly VJI<EdK> h;

        private readonly byte u;

        private readonly byte k;
    }
}
