/*
 * Adapts JYA callbacks to an OI writer in y and is itself a WA. Tg builds a new OI on every call,
 * replacing any earlier one, before S runs; fu then passes G to dif.l and hands s, X and dif to
 * the writer. gY adds one to Q and pushes the context's current item.
 */
using MelmeTro;

namespace dwo240f
{
    internal class JXO : JYA, WA
    {
        public OI y;

        public JXO()
        {
        }

        public JXO(MelmeTro.RSBContext bm) : base(bm)
        {
        }

        public override void Ts(string er)
        {
            this.y.Q(er);
        }

        public override void Tg(MelmeTro.RSBContext bm)
        {
            this.y = new dwo240f.OI(bm);
            this.S(bm);
        }

        public override void TD(object temp)
        {
            if (!(temp == null || !(temp is dwo240f.WA)))
            {
                this.y.H(((dwo240f.WA)(temp)));
            }
        }

        public override void fu()
        {
            this.dif.l(this.G);
            this.y.Dr(this.s);
            this.y.DB(this.X);
            // A dif holding exactly one entry goes through j with EN(0); any other count, zero
            // included, goes through Du with the whole dif.
            if (this.dif.Lq() == (1))
            {
                this.y.j(this.dif.EN((0)));
            }
            else
            {
                this.y.Du(this.dif);
            }
        }

        public override void WV(char[] chars, int offset, int length)
        {
            this.y.n(new string(chars, offset, length));
        }

        public override void fB()
        {
            if (this.y != null)
            {
                this.y.gA();
            }
        }

        public void gY(MelmeTro.RSBContext context)
        {
            Q++;
            context.PushItem();
        }
    }
}
