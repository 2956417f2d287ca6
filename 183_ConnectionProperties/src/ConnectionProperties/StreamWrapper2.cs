/*
 * Turns writes on a body stream into chunks for an SmimeProcessor, and on close sends a final
 * empty chunk and can finish the processor's output.
 */
using System;

namespace ConnectionProperties
{
    internal sealed class StreamWrapper2 : BodyStream
    {
        public StreamWrapper2(SmimeProcessor processor, bool finishOnClose)
        {
            this.processor = processor;
            this.finishOnClose = finishOnClose;
        }

        public override void WriteByte(int value)
        {
            // Wraps the byte in a one-element array so single-byte writes reach the processor
            // through Write.
            this.Write(new byte[]
            {
                (byte)value
            }, 0, 1);
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            this.processor.ProcessChunk(buffer, offset, count, false);
        }

        public override void Close()
        {
            try
            {
                // A zero-length chunk with the final flag set marks end of input; any failure is
                // rethrown as PgpException.
                this.processor.ProcessChunk(ConfigurableBase.EmptyBytes, 0, 0, true);
            }
            catch (Exception ex)
            {
                throw new PgpException(ex);
            }
            finally
            {
                // Runs even when the final chunk throws.
                if (this.finishOnClose)
                {
                    this.processor.FinishOutput();
                }
            }
        }

        private SmimeProcessor processor;

        private bool finishOnClose = false;
    }
}
