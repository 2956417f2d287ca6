/*
 * Adapts a Transport2 to the ByteSink interface: each write goes straight to the transport as a
 * non-final chunk, and Close sends an empty final chunk, then shuts the transport down if this
 * stream owns it.
 */
using System;

namespace NetSuiteConnector
{
    internal sealed class ForwardingStream : ByteSink
    {
        public ForwardingStream(Transport2 transport, bool ownsTransport)
        {
            this.transport = transport;
            this.ownsTransport = ownsTransport;
        }

        public override void WriteByte(int value)
        {
            byte[] b = new byte[1] {
                ((byte)value)
            };
            Write(b, 0, 1);
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            // Nothing is buffered here; false marks the chunk as not final.
            transport.Send(buffer, offset, count, false);
        }

        public override void Close()
        {
            try
            {
                try
                {
                    // A zero-length send flagged true marks the end of the data.
                    transport.Send(Buffers.EmptyBytes, 0, 0, true);
                }
                catch (System.Exception ex)
                {
                    throw new EdiException(ex);
                }
            }
            finally
            {
                // Runs even if the final send throws.
                if (ownsTransport)
                {
                    transport.Shutdown();
                }
            }
        }

        private Transport2 transport;

        private bool ownsTransport = false;
    }
}
