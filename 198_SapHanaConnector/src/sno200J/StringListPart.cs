/*
 * lY goes through every string in items, adding VFl.W's result for each to f and one to w; an
 * empty list leaves both unchanged, and ls does nothing.
 */
using csdo910a13be17837dd3;
namespace sno200J
{
    internal sealed class StringListPart : VVB
    {
        public StringListPart(VVs packet, uFR<string> items) : base(57, packet)
        {
            this.items = items;
        }

        public override void lY()
        {
            int i = 0;
            while (i < this.items.pM())
            {
                this.f += VFl.W(this.F, this.items.Ba(i));
                this.w++;
                i++;
            }
        }

        public override void ls()
        {
        }

        private uFR<string> items;
    }
}
