/*
 * Forwards JYA callbacks to a Wf writer held in a field X that hides the base X. Tg keeps a writer
 * a subclass already set, passes G to dif.l and hands s to the writer when non-empty; fB finishes
 * with p and fN returns the writer's H text.
 */
using MelmeTro;

namespace dwo240f
{
    internal class JYT : JYA
    {
        public Wf X;

        public JYT()
        {
        }

        public JYT(MelmeTro.RSBContext ctx) : base(ctx)
        {
        }

        public override void fM()
        {
            base.fM();
            this.X.Ch(this.T);
        }

        public override void Ts(string er)
        {
            this.X.U(er);
        }

        public override void Tg(MelmeTro.RSBContext bm)
        {
            this.S(bm);
            if (this.X == null)
            {
                // With s.Q() equal to 0 a plain Wf is made, otherwise a Wh, which therefore
                // derives from Wf.
                this.X = ((this.s.Q() == (0)) ? new Wf(bm) : new dwo240f.Wh(bm));
            }
            this.dif.l(this.G);
            if (this.s.Q() > (0))
            {
                this.X.DJ(this.s);
            }
            this.X.Cj(dwo240f.LA.LH(bm.GetInput("PushRepeatPath"), false));
        }

        public override void TD(object temp)
        {
            if (!(temp == null || !(temp is dwo240f.WA)))
            {
                this.X.R(((dwo240f.WA)(temp)));
            }
        }

        public override void fu()
        {
            this.X.DD(this.dif);
            // this.X is the writer; base.X is JYA's X, passed to DJ after dif.
            X.DJ(base.X);
        }

        public override void WV(char[] chars, int offset, int length)
        {
            this.X.i(chars, offset, length);
        }

        public override void fB()
        {
            if (this.X != null)
            {
                this.X.p();
            }
        }

        public override string fN()
        {
            string res = this.X.H();
            return res;
        }

    }
}
