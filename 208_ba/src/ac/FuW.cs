/*
 * Forwards every byte write to an Fxc channel as a chunk flagged false; XP sends an empty chunk
 * flagged true, then closes the channel only when asked to at construction.
 */
using System;
using System.Data.Common;
using System.Drawing.Design;
using System.Windows.Forms;
using Type=System.Type;
#pragma warning disable CS1591
#pragma warning disable CS0104

namespace ac
{
    internal sealed class FuW : yWs
    {
        private Fxc channel;

        private bool closeChannel = false;

        public FuW(Fxc target, bool closeTarget)
        {
            channel = target;
            closeChannel = closeTarget;
        }

        public override void ht(int value)
        {
            FuW stream = this;
            byte[] buffer = new byte[1];
            // The cast keeps only the low 8 bits, so 0x1FF is sent as 0xFF.
            buffer[0] = (byte)value;
            stream.dP(buffer, 0, 1);
        }

        public override void dP(byte[] buffer, int offset, int count)
        {
            channel.T(buffer, offset, count, false);
        }

        public override void XP()
        {
            try
            {
                try
                {
                    channel.T(rkp.J, 0, 0, true);
                }
                catch (Exception ex)
                {
                    // Any failure of the final send is rethrown wrapped in ygz.
                    throw new ygz(ex);
                }
            }
            finally
            {
                // Running in finally means Gp is still called when the final send throws.
                bool keepOpen = !closeChannel;
                if (!keepOpen)
                {
                    channel.Gp();
                }
            }
        }
    }
}
