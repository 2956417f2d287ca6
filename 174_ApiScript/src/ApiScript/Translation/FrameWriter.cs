/*
 * Passes bytes written to this stream on to the channel through K with a false flag. Finish makes
 * one last zero-count K call with a true flag, wraps any failure, and can also call nn on the
 * channel.
 */
using System;

namespace ApiScript.Translation
{
    internal sealed class FrameWriter : FrameStreamBase
    {
        private ChunkChannel channel;
        private bool closeChannel = false;

        public FrameWriter(ChunkChannel channel, bool closeChannel) { this.channel = channel; this.closeChannel = closeChannel; }

        public override void WriteByte(int value) { this.Write(new byte[] { (byte)value }, 0, 1); }

        public override void Write(byte[] buffer, int offset, int count) { this.channel.K(buffer, offset, count, false); }

        public override void Finish()
        {
            try
            {
                channel.K(FrameBuffers.est, 0, 0, true);
            }
            catch (System.Exception e)
            {
                throw new FrameWriteException(e);
            }
            finally
            {
                // This runs even when the final call throws, so nn is still reached whenever
                // closeChannel was set.
                if (closeChannel) channel.nn();
            }
            return;
        }
    }
}
