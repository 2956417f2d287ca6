/*
 * Passes each write to the target's U as non-final data; zI then makes one final zero-length call,
 * wraps any failure in ORS and closes the target only if the constructor asked for it.
 */
using System;

namespace fn240G
{
    internal sealed class OTR : RuF
    {
        private OcA target;
        private bool closeTarget = false;

        public OTR(OcA target, bool closeTarget)
        {
            this.target = target;
            this.closeTarget = closeTarget;
        }

        public override void kG(int value)
        {
            OTR stream = this;
            // Puts the single byte in a one-element array so it takes the same path through CL as
            // block writes.
            byte[] buffer = new byte[1];
            buffer[0] = (byte)value;
            stream.CL(buffer, 0, 1);
        }

        public override void CL(byte[] buffer, int offset, int count)
        {
            target.U(buffer, offset, count, false);
        }

        public override void zI()
        {
            try
            {
                try
                {
                    target.U(gDS.X, 0, 0, true);
                }
                catch (Exception ex)
                {
                    throw new ORS(ex);
                }
            }
            finally
            {
                // Runs even when the final call throws, so a target this object should close is
                // still closed.
                if (this.closeTarget)
                {
                    target.li();
                }
            }
        }
    }
}
