/*
 * Sends one int: lY sets w to 1, passes value to IN on F and adds 4 to f, while ls does nothing.
 */
using csdo910a13be17837dd3;
namespace sno200J
{
    internal sealed class FetchSizePart : VVB
    {
        public FetchSizePart(VVs packet, int value) : base(45, packet)
        {
            this.value = value;
        }

        public override void lY()
        {
            this.w = 1;
            this.F.IN(this.value);
            this.f += 4;
        }

        public override void ls()
        {
        }

        private int value;
    }
}
