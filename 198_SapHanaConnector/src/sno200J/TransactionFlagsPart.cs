/*
 * ls builds a new Vj, adds it to m and fills it with w values from D(), the same steps as
 * StatementContextPart.ls, while lY is empty.
 */
using csdo910a13be17837dd3;
namespace sno200J
{
    internal sealed class TransactionFlagsPart : VVB
    {
        public TransactionFlagsPart(VVc packet) : base(64, packet)
        {
        }

        public override void lY()
        {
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
