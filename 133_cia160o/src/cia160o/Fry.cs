/*
 * Passes each instruction it receives to the target as a FeX with r(true) set, and does nothing
 * when the target is null.
 */
namespace cia160o
{
    internal sealed class Fry : Frt
    {
        private LX target;
        public Fry(LX target)
            : base()
        {
            this.target = null;
            this.target = target;
        }

        public void lU(Fee context, FcG instruction)
        {
            if (this.target != null)
            {
                var entry = new FeX(instruction);
                entry.r(true);
                this.target.Jz(entry);
            }
        }
    }
}
