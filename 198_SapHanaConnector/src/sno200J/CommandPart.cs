/*
 * Carries statement text for the VVs side: lY fixes w at 1 and sets f to the number VFl.o returns
 * for the text, while ls does nothing.
 */
using csdo910a13be17837dd3;
namespace sno200J
{
    internal sealed class CommandPart : VVB
    {
        public CommandPart(VVs packet, string commandText) : base(3, packet)
        {
            this.commandText = commandText;
        }

        public override void lY()
        {
            this.w = 1;
            int length = VFl.o(this.F, this.commandText);
            this.f = length;
        }

        public override void ls()
        {
        }

        private readonly string commandText;
    }
}
