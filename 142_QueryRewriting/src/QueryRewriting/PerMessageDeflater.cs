/*
 * Compresses outgoing payloads into an in-memory sink and adds or strips the four-byte
 * deflateTrailer around them, for the permessage-deflate path of WebSocketConnection. That class
 * runs outgoing data through Compress and then RemoveDeflateTrailer, and runs incoming data
 * through AddDeflateTrailer before inflating. MessageSplitter is a separate byte buffer with a
 * read position that persists across calls. It cuts received data into pieces that end at a
 * separator or after chunkSize bytes.
 */
using System;

namespace QueryRewriting
{
    internal sealed class PerMessageDeflater
    {
        /// <summary>
        /// The writer is bound to this sink once, so every Compress call on an instance shares one
        /// writer. WebSocketConnection discards the instance when it wants a fresh start.
        /// </summary>
        public PerMessageDeflater()
        {
            sink = new DeflateOutputSink();
            writer = new ChunkWriter(sink);
        }

        /// <summary>
        /// Feeds the slice to the writer, then calls Eux when finish is true and EuG otherwise, and
        /// takes what the sink collected. WebSocketConnection always passes false. Any failure is
        /// rethrown as an InteropException with code 0 that carries the inner message.
        /// </summary>
        public byte[] Compress(byte[] data, int offset, int length, bool finish)
        {
            byte[] ret = null;
            try
            {
                writer.oq(data, offset, length);
                if (finish)
                {
                    writer.Eux();
                }
                else
                {
                    writer.EuG();
                }
                // TakeBytes resets the sink, so each call returns only the output produced during
                // that call.
                ret = sink.TakeBytes();
            }
            catch (Exception e)
            {
                throw new InteropException(0, "Failed to compress the data: " + InteropException.GetFullMessage(e));
            }

            return ret;
        }

        /// <summary>
        /// Null and zero-length input come back unchanged. When the input ends with deflateTrailer,
        /// the result is cut to data.Length - 4 bytes, so a 10-byte block yields 6 bytes. Otherwise
        /// a new array one byte longer is built, with a zero in its last slot.
        /// </summary>
        public static byte[] RemoveDeflateTrailer(byte[] data)
        {
            if (data == null || data.Length == 0)
            {
                return data;
            }
            if (ByteAccumulator.L(data, deflateTrailer)) //check the last 4bytes. zero length block: 00 00 FF FF
            {
                data = StringHelper2.c(data, 0, data.Length - 4);
                return data;
            }
            else
            {
                byte[] temp = new byte[data.Length + 1];
                ArrayHelper.b(data, 0, temp, 0, data.Length);
                temp[data.Length] = 0; //add the last 0 byte.
                return temp;
            }
        }

        /// <summary>
        /// Appends deflateTrailer unless data is null or already ends with it, so a 6-byte input
        /// becomes 10 bytes and a second call adds nothing.
        /// </summary>
        public static byte[] AddDeflateTrailer(byte[] data)
        {
            if (data != null && (ByteAccumulator.L(data, deflateTrailer) == false))//the last 4bytes must be { 0, 0, -1, -1 }.
            {
                byte[] temp = new byte[data.Length + 4];
                ArrayHelper.b(data, 0, temp, 0, data.Length);
                ArrayHelper.b(deflateTrailer, 0, temp, data.Length, 4);
                return temp;
            }
            return data;

        }

        private DeflateOutputSink sink = null;
        private ChunkWriter writer = null;
        private static byte[] deflateTrailer = { (byte)0x00, (byte)0x00, (byte)0xff, (byte)0xff };

    }

    /// <summary>
    /// OutputStream that the ChunkWriter writes into. Any Write after Close throws IOException.
    /// </summary>
    internal sealed class DeflateOutputSink : OutputStream
    {
        public override void Write(byte[] data, int offset, int length)
        {
            if (closed)
                throw new System.IO.IOException("Output stream was already closed.");
            buffer.e(data, offset, length);
        }

        public override void Close()
        {
            closed = true;
        }

        public byte[] TakeBytes()
        {
            byte[] bytes = buffer.g();
            buffer.K();
            return bytes;
        }

        private ByteAccumulator buffer = new ByteAccumulator();
        private bool closed = false;
    }

    internal sealed class MessageSplitter
    {
        public bool HasData()
        {
            return separator.Length > 0;
        }

        public void Append(byte[] txt)
        {
            buffer.X(txt);
        }

        /// <summary>
        /// Returns the next piece, or null when more input is needed; finflag[0] is true only when
        /// the piece ended at a separator. Example with chunkSize 2048 and 5000 buffered bytes
        /// without a separator: calls return bytes 0-2047 and then 2048-4095. The next limit, 6144,
        /// passes 5000, so the whole rest is searched, nothing is found, buffer.w(0, position)
        /// runs, position returns to 0 and null comes back.
        /// </summary>
        public byte[] ExtractMessage(bool[] finflag)
        {
            finflag[0] = false;
            int limit = position + chunkSize;
            if (buffer.U() - position == 0)
            {
                if (position > 0)
                {
                    buffer.K();
                    position = 0;
                }
                return null;
            }
            if (separator.Length == 0)
            {
                byte[] data = buffer.bw(position);
                buffer.K();
                position = 0;
                return data;
            }
            if (limit > buffer.U())
            {
                int index = buffer.X(separator, position);
                if (index < 0)
                {
                    if (position > 0)
                    {
                        buffer.w(0, position);
                        position = 0;
                    }
                    return null;
                }
                finflag[0] = true;
                byte[] data = StringHelper2.c(buffer.O(), position, index - position);
                // The separator bytes are skipped, so they never begin the next piece.
                position = index + separator.Length;
                return data;
            }
            else
            {
                int index = buffer.v(separator, position, limit);
                if (index < 0)
                {
                    byte[] data = StringHelper2.c(buffer.O(), position, chunkSize);
                    position += chunkSize;
                    return data;
                }
                finflag[0] = true;
                byte[] data2 = StringHelper2.c(buffer.O(), position, index - position);
                position = index + separator.Length;
                return data2;
            }
        }

        public byte[] separator = StringUtil.E;
        public int chunkSize = 2048;
        private ByteAccumulator buffer = new ByteAccumulator();
        private int position = 0;

    }

}
