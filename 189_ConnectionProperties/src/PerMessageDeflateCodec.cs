/*
 * Compresses outgoing WebSocket message data through a Deflater built on a DeflateOutputSink, and
 * removes or restores a four-byte trailer around compressed payloads. One instance keeps its
 * Deflater across Compress calls. WebSocketClient drops the instance after each message when
 * client no-context-takeover applies.
 */
using System;

namespace ConnectionProperties
{
    internal sealed class PerMessageDeflateCodec
    {
        public PerMessageDeflateCodec()
        {
            sink = new DeflateOutputSink();
            deflater = new Deflater(sink);
        }

        /// <summary>
        /// finish chooses between deflater.ZL and ZK. Either way, whatever the sink holds
        /// afterwards is returned. Any failure is rethrown as EdiException code 0 carrying the
        /// cause's text.
        /// </summary>
        public byte[] Compress(byte[] data, int offset, int count, bool finish)
        {
            byte[] result;
            try
            {
                deflater.MA(data, offset, count);
                if (finish)
                {
                    deflater.ZL();
                }
                else
                {
                    deflater.ZK();
                }
                result = sink.GetBytes();
            }
            catch (Exception ex)
            {
                throw new EdiException(0, "Failed to compress the data: " + EdiException.G(ex));
            }
            return result;
        }

        public static byte[] StripTrailer(byte[] data)
        {
            if (data == null || data.Length == 0)
            {
                return data;
            }
            if (ByteBuffer2.u(data, trailer))
            {
                return StringUtil.V(data, 0, data.Length - 4);
            }
            // When ByteBuffer2.u does not match data against the trailer, a result one byte longer
            // is returned, with its last byte set to zero.
            byte[] result = new byte[data.Length + 1];
            ArrayUtil.xL(data, 0, result, 0, data.Length);
            result[data.Length] = 0;
            return result;
        }

        public static byte[] AddTrailer(byte[] data)
        {
            // Null data, or data that already matches the trailer, is returned unchanged.
            // Otherwise the four trailer bytes are added after the payload, the reverse of
            // StripTrailer's first case.
            if (data == null || ByteBuffer2.u(data, trailer))
            {
                return data;
            }
            byte[] result = new byte[data.Length + 4];
            ArrayUtil.xL(data, 0, result, 0, data.Length);
            ArrayUtil.xL(trailer, 0, result, data.Length, 4);
            return result;
        }

        private DeflateOutputSink sink = null;
        private Deflater deflater = null;
        private static byte[] trailer = new byte[] { 0, 0, 255, 255 };
    }
}
