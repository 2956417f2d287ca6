/*
 * Drives an Oq writer from JYA callbacks. Tg creates the writer on every call, calls S(true) and
 * XP(false) on it, runs S, then hands over G, s and die; fu passes X with dif in single-entry or
 * list form, and fB stores the writer's S result in Q before finishing it with d.
 */
namespace dwo240f
{
    internal class JXW : JYA
    {
        public Oq y;

        public JXW()
        {
        }

        public JXW(MelmeTro.RSBContext bm) : base(bm)
        {
        }

        public override void Tg(MelmeTro.RSBContext bm)
        {
            this.y = new dwo240f.Oq(bm);
            this.y.S(true);
            this.y.XP(false);
            this.S(bm);
            // Exactly one entry in G goes through l with EN(0); any other count goes through K
            // with the whole list. fu splits dif the same way between n and U.
            if (this.G.Lq() == (1))
            {
                this.y.l(this.G.EN((0)));
            }
            else
            {
                this.y.K(this.G);
            }
            this.y.m(this.s);
            this.y.b(this.die);
        }

        public override void TD(object temp)
        {
            if (!(temp == null || !(temp is dwo240f.WO)))
            {
                this.y.XV(((dwo240f.WO)(temp)));
            }
        }

        public override void Ts(string er)
        {
            this.y.a(er);
        }

        public override void fu()
        {
            if (this.dif.Lq() == (1))
            {
                this.y.n(this.X, this.dif.EN((0)), true);
            }
            else
            {
                this.y.U(this.X, this.dif, true);
            }
        }

        public override void WV(char[] chars, int offset, int length)
        {
            this.y.Q(new string(chars, offset, length));
        }

        public override void fB()
        {
            this.Q = this.y.S();
            if (this.y != null)
            {
                this.y.d();
            }
        }
    }
}
