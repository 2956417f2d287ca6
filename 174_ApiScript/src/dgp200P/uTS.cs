/*
 * Two static helpers for the query classes: v builds an lIX select over named columns of a given
 * target, and e joins a list of names into one lId with a separator.
 */
using System;
using EvdeFen.N5H71;
using EvdeFen.Ul59;
using EvdeFen.Ykb3;
using EvdeFen.Ykb3.Ast;

namespace dgp200P
{
    internal sealed class uTS
    {
        public static lNM v(laK[] b, lId f)
        {
            lIX g = new lIX(null);
            lTh<lTE> h = new lTh<lTE>();
            for (int i = 0; i < b.Length; i++)
            {
                laK j = b[i];
                // Each select item is an lrh made from the laK's t() name, in the same order as b.
                h.Add(new lrh(j.t()));
            }
            lNM k;
            g.cw(h);
            g.cQ(f);
            k = g;
            return k;
        }

        public static lId e(lST<string> b, string f)
        {
            YaP g = new YaP();
            string h;
            YaQ<string> i = b.i();
            try
            {
                while (i.MoveNext())
                {
                    h = i.get_Current();
                    // The separator is written only once g already holds text, so ["a", "b"] with
                    // "." becomes "a.b".
                    if (g.B() > 0)
                    {
                        g.wz(f);
                    }
                    g.wz(h);
                }
            }
            finally
            {
                if (i != null)
                {
                    ((System.IDisposable)i).Dispose();
                }
            }
            lId j = new lId(g.ToString());
            return j;
        }

        public uTS()
        {
        }

    }
}
