/*
 * ls and lY mirror each other. ls builds a new Vj in m and adds w values from D(), while lY takes
 * the first Vj in m, resets w to its entry count and passes each entry to X. SetContextValue feeds
 * A with 1 and 33.
 */
using csdo910a13be17837dd3;
namespace sno200J
{
    internal sealed class StatementContextPart : VVB
    {
        public StatementContextPart(VVc packet) : base(39, packet)
        {
        }

        public StatementContextPart(VVs packet) : base(39, packet)
        {
        }

        public void SetContextValue(byte[] value)
        {
            this.A(1, 33, value);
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
            VVB.Vj context = new VVB.Vj();
            this.m.Add(context);
            int i = 0;
            while (i < this.w)
            {
                VVB.VQ option = this.D();
                context.T.Add(option);
                i++;
            }
            R();
        }
    }
}
