/*
 * Evaluates the command uST builds for statement b and returns its retval as a single text row.
 * The nested un sends the request once and caches the reply document. uuo uses un to work out the
 * EVAL columns, and ES then copies each column's value from that document into the row.
 */
using EvdeFen.Srqt1;
using EvdeFen.Ukg2;
using EvdeFen.Ul59;
using EvdeFen.Wuu1;
using EvdeFen.Ykb3;
using EvdeFen.Ykb3.IO;

namespace dgp200P
{
    internal sealed class uTv : uNM
    {
        protected internal uTv(IE e, uha f, lNM g, lXQ h) : base(e, f, g, h)
        {
        }

        protected internal override Io ES()
        {
            C = new uST(I, this.E);
            C.Ah(b);
            un e = new un(X, C, k);
            uuG f = new uuo(X, I.hr());
            f.a((uhS)e);
            laK[] g = f.cb(k, "EVAL");
            YQB h = lud.M();
            // D caches its list, so this call and any call made through uuo share one request and
            // one reply.
            uYz i = e.D().cF(0);
            object[] j = new object[g.Length];
            for (int l = 0; l < g.Length; l++)
            {
                laK m = g[l];
                urI n = urI.s(m.t(), m.t(), ",", this.E.D[0]);
                // dar is set to the loop index, and the value read for column l is then taken from
                // j[l].
                n.dar = l;
                urS.R(j, i, n, this.E.I, this.E.czs);
                string o = NJ.iZ(m.t());
                // The cast requires slot l to hold a string or null; any other object throws
                // InvalidCastException.
                h.rP(o, (string)j[l]);
            }
            uIE p = new uIE(g);
            p.n.Add(h);
            Io r = new uII(p);
            return r;
        }

        internal sealed class un : uhS
        {
            private readonly uha V;
            private readonly urJ dae;
            private readonly uua daf;
            private readonly string dag;
            private uNY dah;
            private lST<uYz> a;
            /// <summary>
            /// This 4096-byte buffer is reused by uNu.k when reading the reply.
            /// </summary>
            private readonly byte[] U = new byte[4096];

            public un(uha e, uua f, string g)
            {
                V = e;
                dae = e.W();
                daf = f;
                dag = g;
            }

            public lST<uYz> D()
            {
                int e;
                uhr f;
                byte[] g;
                urE h;
                uYc i;
                uYz j, l, m, n, o;
                lST<uYz> p;
                // Later calls return the cached list, so each un sends its request only once.
                if (this.a != null)
                {
                    p = this.a;
                }
                else
                {
                    e = V.f();
                    f = uhr.s(1, (uhW)V);
                    // f is registered with dae under id e before V.L sends the message, and urE.a
                    // later takes the same f and e.
                    dae.cU(e, f);
                    g = uNN.l(e, dag, uNN.O, daf.AV(), daf.AK(), 0, -1, false);
                    V.L(g);
                    // V.Y after sending, and V.nA after reading, are called only when V.G().czp is
                    // 3 or more.
                    if (V.G().czp >= 3)
                    {
                        V.Y(e, dag, uNN.O, false, 0, -1);
                    }
                    h = urE.a(f, e);
                    i = new uYc(null);
                    uNu.k(f, i, U);
                    if (h.o())
                    {
                        uNu.L(i);
                    }
                    dae.j(h.M().e());
                    j = i.o().cF(0);
                    l = urS.v(j, urI.j("ok", "ok"));
                    // ok is checked through its text: a value of 0 or 0.0 raises hT with errmsg,
                    // while 1 goes on to read retval.
                    if (double.Parse(string.Concat(l.W)) == 0d)
                    {
                        m = urS.v(j, urI.j("errmsg", "errmsg"));
                        throw new hT("EvalSimpleRS", string.Concat(m.W));
                    }
                    n = urS.v(j, urI.j("retval", "retval"));
                    // A retval whose cwl is not 3 is wrapped in a new uYz with cwl 3; one that
                    // already has cwl 3 is kept as is, but its P is cleared.
                    if (n.cwl != 3)
                    {
                        o = new uYz();
                        o.cwl = 3;
                        o.s(n);
                        n = o;
                    }
                    else
                    {
                        n.P = null;
                    }
                    this.a = new lST<uYz>();
                    this.a.Add(n);
                    if (V.G().czp >= 3)
                    {
                        V.nA(h.M().y(), h.M().e(), h.k(), h.q());
                    }
                    p = this.a;
                }
                return p;
            }

            public bool EJ()
            {
                bool e;
                if (null == dah)
                {
                    // dah is created from D on first use, so the first EJ call sends the request.
                    dah = new uNY(D());
                }
                e = dah.i();
                return e;
            }

            public uYz Eg()
            {
                // dah is set only by EJ, so calling Eg before EJ throws NullReferenceException.
                uYz e = dah.u();
                return e;
            }
        }
    }
}
