/*
 * Adapts a ByteSink to a write-only stream: writes go to the sink as non-final message chunks, and
 * Close sends an empty final chunk, rethrowing any failure as FrameException.
 */
namespace JiraConnector
{
    using System;

    internal sealed class WrappedWriteStream : StreamBase2
    {
        private ByteSink sink;
        /// <summary>
        /// When true, Close also closes the sink.
        /// </summary>
        private bool closeSink = false;

        public WrappedWriteStream(ByteSink handler, bool closeHandler)
        {
            sink = handler;
            closeSink = closeHandler;
        }

        public override void WriteByte(int value)
        {
            byte[] buffer = new byte[1];
            buffer[0] = (byte)value;
            Write(buffer, 0, 1);
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            this.sink.Write_Message(buffer, offset, count, false);
        }

        public override void Close()
        {
            try
            {
                try
                {
                    // Zero bytes with the true flag ends the message without adding data.
                    this.sink.Write_Message(ByteBuffers.EmptyBytes, 0, 0, true);
                }
                catch (Exception ex)
                {
                    throw new FrameException(ex);
                }
            }
            finally
            {
                // Runs even if the final write throws.
                if (closeSink)
                {
                    this.sink.Close();
                }
            }
        }
    }
}
