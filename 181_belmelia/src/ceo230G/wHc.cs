/*
 * Passes bytes written through YGP members on to a weO target, with false as the last l argument
 * for writes and true for aCC's zero-length call. aCC then calls iM only when ownsWriter was set.
 */
using System;

namespace ceo230G
{
    internal sealed class wHc : YGP
    {
        private weO target;

        private bool closeTarget = false;

        public wHc(weO writer, bool ownsWriter)
        {
            this.target = writer;
            this.closeTarget = ownsWriter;
        }

        public override void mo(int value)
        {
            wHc self = this;
            byte[] buffer = new byte[1];
            // Only the low eight bits survive, so 0x1FF is written as 0xFF.
            buffer[0] = (byte)value;
            self.bx(buffer, 0, 1);
        }

        public override void bx(byte[] buffer, int offset, int count)
        {
            this.target.l(buffer, offset, count, false);
        }

        public override void aCC()
        {
            try
            {
                try
                {
                    this.target.l(YUH.ezh, 0, 0, true);
                }
                catch (Exception ex)
                {
                    throw new wat(ex);
                }
            }
            finally
            {
                // Runs even when the final call fails, so an owned target still gets iM.
                bool keepOpen = !this.closeTarget;
                if (!keepOpen)
                {
                    this.target.iM();
                }
            }
        }
    }
}
