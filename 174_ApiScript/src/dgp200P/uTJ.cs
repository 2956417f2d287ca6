/*
 * Prepares a cursor query for statement b and returns a result whose uSJ reader maps
 * cursor.firstBatch documents onto the select items; no reply is read here.
 */
using EvdeFen.Ykb3;
using EvdeFen.Ykb3.Ast;

namespace dgp200P
{
    internal sealed class uTJ : uNM
    {
        public uTJ(IE e, uha f, lNM g, lXQ h) : base(e, f, g, h)
        {
        }

        protected internal override Io ES()
        {
            C = new uSr(I, this.E);
            C.Ah(b);
            this.G = new urv(k, b.s(), this.E.czg);
            this.G.W = C.AV();
            this.G.e = C.AK();
            this.G.U = -1;
            q = new uud(I, X, I.hr());
            laK[] e = q.cJ(k, b);
            urI[] f = urI.G("ok, code, errmsg, cursor.id", "ok, code, errmsg, cursor.id");
            urI g = urI.j("cursor.firstBatch", "cursor.firstBatch");
            urI[] h = new urI[b.UK().G()];
            for (int i = 0; i < h.Length; i++)
            {
                lTE j = b.UK().u(i);
                urI l = urI.s(j.s(), j.a(), ",", this.E.D[0]);
                // Select items sit after the four header fields, so item 0 maps to index 4 and
                // item 2 maps to index 6.
                l.dar = i + f.Length;
                h[i] = l;
            }
            urM m = new urz(this.E, g, h, f);
            // f.Length - 1 is 3, the position of cursor.id among the header fields.
            Io n = new ura(e, new uSJ(X, this.G, m, f.Length - 1), f.Length, T, this.E);
            Io o = n;
            return o;
        }
    }
}
