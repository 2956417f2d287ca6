/*
 * Builds a uIh request from the first three arguments of b and runs it through uTu, returning that
 * result; the first argument becomes the only name in the list, and the other two are read with
 * "{}" passed to u.
 */
using EvdeFen.Ykb3;
using EvdeFen.Ykb3.Ast;
using EvdeFen.Ykb3.IO;

namespace dgp200P
{
    internal sealed class uTG : uNM
    {
        protected internal uTG(IE e, uha f, lNM g, lXQ h) : base(e, f, g, h)
        {
        }

        protected internal override Io ES()
        {
            lST<string> e = new lST<string>();
            lEN f = b.t().u(0);
            e.Add(f.Yh().u(""));
            lEN g = b.t().u(1);
            lEN h = b.t().u(2);
            uIS i = new uIh(e, g.Yh().u("{}"), h.Yh().u("{}"));
            uNM j = new uTu(I, X, i);
            Io l = j.ES();
            return l;
        }
    }
}
