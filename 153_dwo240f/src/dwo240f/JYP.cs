/*
 * Drives a Wu writer in M from JYA callbacks, keeping one already set. Tg calls w(true) and
 * uN(false) on it, runs S, then hands over G, s and die; fu passes X with dif, and fB stores the
 * writer's y result in Q before finishing it with m.
 */
using MelmeTro;

namespace dwo240f
{
    internal class JYP : JYA
    {
        public Wu M;

        public JYP()
        {
        }

        public JYP(MelmeTro.RSBContext ctx) : base(ctx)
        {
        }

        public JYP(MelmeTro.RSBContext ctx, bool includeXsiNS) : base(ctx, includeXsiNS)
        {
        }

        public override void fM()
        {
            base.fM();
            this.M.S(this.T);
        }

        public override void Ts(string er)
        {
            this.M.p(er);
        }

        public override void Tg(MelmeTro.RSBContext bm)
        {
            if (this.M == null)
            {
                this.M = new dwo240f.Wu(bm);
            }
            this.M.w(true);
            this.M.uN(false);
            this.S(bm);
            // Exactly one entry in G is passed alone through e with EN(0); any other count, zero
            // included, goes through t with the whole list.
            if (this.G.Lq() == (1))
            {
                this.M.e(this.G.EN((0)));
            }
            else
            {
                this.M.t(this.G);
            }
            this.M.uS(this.s);
            this.M.ur(this.die);
        }

        public override void TD(object temp)
        {
            if (!(temp == null || !(temp is dwo240f.WW)))
            {
                this.M.ux(((dwo240f.WW)(temp)));
            }
        }

        public override void fu()
        {
            // Same split for dif: a single entry goes to i, otherwise j gets the full list.
            if (this.dif.Lq() == (1))
            {
                this.M.i(this.X, this.dif.EN((0)), true);
            }
            else
            {
                this.M.j(this.X, this.dif, true);
            }
        }

        public override void WV(char[] chars, int offset, int length)
        {
            this.M.G(chars, offset, length);
        }

        public override void fB()
        {
            this.Q = this.M.y();
            if (this.M != null)
            {
                this.M.m();
            }
        }
    }
}
