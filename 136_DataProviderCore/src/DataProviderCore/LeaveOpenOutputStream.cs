/*
 * Exposes an engine as a write-only output stream: writes are passed to the engine's B with a
 * false flag, and Close makes one last B call with an empty range and a true flag, then calls xU
 * only if release was set.
 */
using System;

namespace DataProviderCore
{
    internal sealed class LeaveOpenOutputStream : OutputStreamBase
    {
        private CompressionEngine engine;
        private bool releaseEngine = false;

        public LeaveOpenOutputStream(CompressionEngine compressionEngine, bool release)
        {
            engine = compressionEngine;
            releaseEngine = release;
        }

        public override void WriteByte(int value)
        {
            LeaveOpenOutputStream stream = this;
            // A one-element array lets single-byte writes reuse the Write path.
            byte[] buffer = new byte[1];
            buffer[0] = (byte)value;
            stream.Write(buffer, 0, 1);
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            engine.B(buffer, offset, count, false);
        }

        public override void Close()
        {
            try
            {
                try
                {
                    // Any failure here is rethrown wrapped in ProtocolException.
                    engine.B(EmptyBuffers.epk, 0, 0, true);
                }
                catch (Exception ex)
                {
                    throw new ProtocolException(ex);
                }
            }
            finally
            {
                // Being in finally, xU still runs when the last call throws.
                bool flag = !releaseEngine;
                if (!flag)
                {
                    engine.xU();
                }
            }
        }
    }
}
