/*
 * Passes written bytes straight to a sink: Write hands over the caller's range with a false flag,
 * and Close sends an empty range with a true flag, wrapping any failure.
 */
using System;


namespace App.Buffers
{
    internal sealed class ForwardingStream : SeekableStream
    {
        
        private DataSink sink;

        
        private bool ownsSink = false;

        
        public ForwardingStream(DataSink sink, bool ownsSink)
        {
            this.sink = sink;
            this.ownsSink = ownsSink;
        }

        
        public override void WriteByte(int value)
        {
            // Wraps the byte in a one-element array so it takes the same Write path.
            this.Write(new byte[] { (byte)value }, 0, 1);
        }

        
        public override void Write(byte[] buffer, int offset, int count)
        {
            this.sink.n(buffer, offset, count, false);
        }

        
        public override void Close()
        {
            try
            {
                this.sink.n(EmptyBytes.M, 0, 0, true);
            }
            catch (Exception ex)
            {
                throw new StreamWrappedException(ex);
            }
            finally
            {
                // This is in finally, so an owned sink still gets LI when the final call throws.
                if (this.ownsSink)
                {
                    this.sink.LI();
                }
            }
        }
    }
}
