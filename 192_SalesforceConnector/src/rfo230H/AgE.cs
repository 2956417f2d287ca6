/*
 * Afg is a sorted set of key values, held as map keys with a shared marker value, that also
 * implements Asc so it can be passed where a single value is expected. For column type 16, keys
 * are replaced by their formatted text before lookup and insertion, so values with equal text
 * collapse into one entry. AfJ keeps keys as given.
 */
using System;
using Ie4Ln;
using AaZgl;
using Q0gPW;
using InjPE;
using Io8io;
using AQB3G;
using xxIjN;
using A70_K;
using InZPG;

namespace rfo230H
{

    internal class Afg : Acu<Asc, object>, Asc
    {
        public Afg(int colTp, AQu cont) : base((System.Collections.Generic.IComparer<Asc>)new ff(cont))
        {
            this.colType = colTp;
            context = cont;
        }

        public sealed class ff : System.Collections.Generic.IComparer<Asc>
        {
            AQu context;

            public ff(AQu cont)
            {
                context = cont;
            }

            public int Compare(Asc x, Asc y)
            {
                // Null values sort first: two nulls are equal, a null left side gives
                // -Int32.MaxValue and a null right side gives Int32.MaxValue; otherwise Pd
                // decides.
                return x.rP() ? y.rP() ? 0 : -Int32.MaxValue : y.rP() ? Int32.MaxValue : x.Pd(y, context);
            }
        }

        public virtual bool oH(Asc key)
        {
            if (colType == 16 && !key.rP())
                key = new Asn(context.Uy(false).ic(key.rf()));

            return ContainsKey(key) ;
        }

        public void R(Asc o)
        {
            if (!this.oH(o))
            {
                if (colType == 16 && !o.rP())
                    o = new Asn(context.Uy(false).ic(o.rf()));
                PJ(o, Marker);
            }
        }

        

        public object rf()
        {
            object rc = null;
            return rc;
        }

        public void KH(object vl)
        {
        }

        public void Kl(object vl)
        {
        }


        /// <summary>
        /// An empty set reports itself as null.
        /// </summary>
        public bool rP()
        {
            return S() == 0;
        }

        public int Pd(Asc other, AQu cont)
        {
            int b = 0;
            return b;
        }

        public int rg()
        {
            int r = AsP.cw.Q.t();
            return r;
        }


        public int rH()
        {
            int zs = -99;
            return zs;
        }


        // private

        int colType;
        AQu context;

        static object Marker = new object();
    }

    internal sealed class AfJ : Afg
    {
        public AfJ(AQu cont) : base(-99, cont)
        {
        }

        public override bool oH(Asc key)
        {
            bool found = ContainsKey(key);
            return found;
        }
    }
}
