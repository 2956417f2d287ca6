/*
 * Prepares a cursor query for statement b like uTJ, but adds a second mapping for
 * cursor.nextBatch. This lets the uSP reader map both the first batch and later batches onto the
 * select items.
 */
using EvdeFen.Ykb3;
using EvdeFen.Ykb3.Ast;

namespace dgp200P
{
    internal sealed class uTd : uNM
    {
        public uTd(IE e, uha f, lNM g, lXQ h) : base(e, f, g, h)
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
            q = new uuv(I, X, I.hr());
            laK[] e = q.cJ(k, b);
            urI[] f = urI.G("ok, code, errmsg, cursor.id", "ok, code, errmsg, cursor.id");
            urI g = urI.j("cursor.firstBatch", "cursor.firstBatch");
            urI h = urI.j("cursor.nextBatch", "cursor.nextBatch");
            urI[] i = new urI[b.UK().G()];
            for (int j = 0; j < i.Length; j++)
            {
                lTE l = b.UK().u(j);
                urI m = urI.s(l.s(), l.a(), ",", this.E.D[0]);
                // Item positions follow the four header fields, so item 1 maps to index 5.
                m.dar = j + f.Length;
                i[j] = m;
            }
            urM n = new urz(this.E, g, i, f);
            urM o = new urz(this.E, h, i, f);
            // Both mappings share the item list i and the header fields f; f.Length - 1 is the
            // index of cursor.id.
            Io p = new ura(e, new uSP(X, this.G, n, o, f.Length - 1), f.Length, T, this.E);
            Io r = p;
            return r;
        }
    }
}
