/*
 * lY hands each entry of the first Vj in m to X, setting w to that entry count first. Each setter
 * feeds A a key that matches the number in its name.
 */
using csdo910a13be17837dd3;
namespace sno200J
{
    internal sealed class OptionsRequestPart : VVB
    {
        public OptionsRequestPart(VVs packet) : base(34, packet)
        {
        }

        public override void lY()
        {
            VVB.Vj context = this.m.Ba(0);
            this.w = context.T.pM();
            int i = 0;
            while (i < this.w)
            {
                VVB.VQ option = context.T.Ba(i);
                this.X(option);
                i++;
            }
        }

        public override void ls()
        {
        }

        public void SetFirstOption(int value)
        {
            // The integer setters pass 3 as A's second argument, and the string setter passes 29.
            this.A(1, 3, value);
        }

        public void SetFourthOption(int value)
        {
            this.A(4, 3, value);
        }

        public void SetFifthOption(string value)
        {
            this.A(5, 29, value);
        }

        public void SetSixthOption(int value)
        {
            this.A(6, 3, value);
        }
    }
}
