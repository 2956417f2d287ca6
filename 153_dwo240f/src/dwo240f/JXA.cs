/*
 * Adapts JYA callbacks to an OT writer held in y. Tg runs S, passes G to dif.l and creates an OT
 * only while y is still null, so a subclass can set its own writer first. Ts, TD, fu and WV then
 * forward text, WA values, dif with X, and character ranges to y, and fB calls gA only when y is
 * set.
 */
using MelmeTro;

namespace dwo240f
{
    internal class JXA : JYA
    {
        public OT y;

        public JXA()
        {
        }

        public JXA(MelmeTro.RSBContext bm) : base(bm)
        {
        }

        public override void fM()
        {
            base.fM();
        }

        public override void Ts(string er)
        {
            this.y.Q(er);
        }

        public override void Tg(MelmeTro.RSBContext bm)
        {
            this.S(bm);
            this.dif.l(this.G);
            if (this.y == null)
            {
                this.y = new OT(bm);
            }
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
            this.y.Du(this.dif);
            this.y.DB(this.X);
        }

        public override void WV(char[] chars, int offset, int length)
        {
            this.y.c(chars, offset, length);
        }

        public override void fB()
        {
            if (this.y != null)
            {
                this.y.gA();
            }
        }
    }
}
