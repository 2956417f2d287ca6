/*
 * Forwards bytes written through the WZY base to a YcQ channel by calling its X method with the
 * flag false; RAT makes one final zero-length X call with the flag true, rethrows any failure as
 * cJN, and then closes the channel when the constructor asked for that.
 */
using System;

namespace sx230X
{
    internal sealed class cRp : WZY
    {
        private YcQ channel = null;
        private bool closeChannel = false;
        public cRp(YcQ channel, bool closeChannel)
        {
            this.channel = channel;
            this.closeChannel = closeChannel;
        }
        public override void pH(int b)
        {
            // The value is truncated to its low byte and sent through ye, so every write reaches
            // the channel the same way.
            this.ye(new byte[] { (byte)b }, 0, 1);
        }
        public override void ye(byte[] buf, int off, int len)
        {
            this.channel.X(buf, off, len, false);
        }
        public override void RAT()
        {
            try
            {
                this.channel.X(WUo.x, 0, 0, true);
            }
            catch (Exception cause)
            {
                throw new cJN(cause);
            }

            finally
            {
                if (this.closeChannel)
                {
                    // This runs from the finally block, so the channel is also closed when the
                    // final X call throws.
                    this.channel.ROR();
                }
            }
        }
    }
}
