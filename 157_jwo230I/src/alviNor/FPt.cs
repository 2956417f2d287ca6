/*
 * Adapts a byte-writing stream onto a tRe sink, forwarding each write to sink.o with the last flag
 * false; vNd sends one zero-count call flagged true, then may close the sink.
 */
using System;

namespace alviNor
{
    internal sealed class FPt : AHg
    {
        private tRe sink;
        private bool closeSink = false;
        public FPt(tRe target, bool closeTarget)
        {
            sink = target;
            closeSink = closeTarget;
        }
        public override void Sr(int value)
        {
            FPt stream = this;
            byte[] buffer = new byte[1];
            // The cast keeps only the low eight bits, so 257 is written as 1.
            buffer[0] = (byte)value;
            stream.by(buffer, 0, 1);
        }
        public override void by(byte[] buffer, int offset, int count)
        {
            sink.o(buffer, offset, count, false);
        }
        public override void vNd()
        {
            try
            {
                try
                {
                    sink.o(AWk.K, 0, 0, true);
                }
                catch (Exception ex)
                {
                    throw new Fsk(ex);
                }
            }
            finally
            {
                // The sink is closed in finally when closeTarget was true, even if the final call
                // threw.
                bool keepOpen = !closeSink;
                if (!keepOpen)
                {
                    sink.ck();
                }
            }
        }
    }
}
