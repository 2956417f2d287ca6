/*
 * Forwards JYA callbacks to a Wh writer in c, created in Tg only when none is set. fM passes T on,
 * fB finishes the writer with p when it exists, and fN returns the writer's H text.
 */
using MelmeTro;

namespace dwo240f
{
    internal class JYC : JYA
    {
        public Wh c;

        public JYC()
        {
        }

        public JYC(MelmeTro.RSBContext ctx) : base(ctx)
        {
        }

        public override void fM()
        {
            base.fM();
            this.c.Ch(this.T);
        }

        public override void Ts(string er)
        {
            this.c.U(er);
        }

        public override void Tg(MelmeTro.RSBContext bm)
        {
            this.S(bm);
            if (this.c == null)
            {
                this.c = new dwo240f.Wh(bm);
            }
            this.dif.l(this.G);
        }

        public override void TD(object temp)
        {
            if (!(temp == null || !(temp is dwo240f.WW)))
            {
                this.c.R(((dwo240f.WA)(temp)));
            }
        }

        public override void fu()
        {
            c.DD(this.dif);

            // Before X goes to DJ, every key of s is passed with its value to X.j; when s.Q() is
            // 0, X is passed as it is.
            if (s.Q() > 0)
            {
                JAN iter = s.H();
                while (iter.Tq())
                {
                    string key = (string)iter.TA();
                    string val = (string)s.S(key);
                    X.j(key, val);
                }
            }
            c.DJ(this.X);
        }

        public override void WV(char[] chars, int offset, int length)
        {
            c.i(chars, offset, length);
        }

        public override void fB()
        {
            if (this.c != null)
            {
                this.c.p();
            }
        }

        public override string fN()
        {
            string res = this.c.H();
            return res;
        }

    }
}
