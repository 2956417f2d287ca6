/*
 * Stream-in packet that reads its source through a reusable 1 MiB buffer, one chunk per call to a.
 */
using System.IO;

namespace frp240r
{
    sealed class YTM : YTY
    {
        private static int BufferSize = 1024 * 1024;
        private byte[] chunk;
        private readonly OTV stream;

        public YTM(OTV data, bool isheader, bool includeResponse, string table, OGV connection, OlF context) : base(YTX.STREAM_IN, isheader, includeResponse, table, connection, context, 0, "")
        {
            stream = data;
            chunk = new byte[BufferSize];
        }

        public byte[] a()
        {
            var count = stream.u(chunk);
            byte[] ret;
            // At end of data the result is null. A full read returns the shared buffer itself,
            // which the next call overwrites. A short read, say 300 bytes, is copied into a new
            // 300-byte array.
            if (count <= 0)
                ret = null;
            else if (count == chunk.Length)
                ret = chunk;
            else
            {
                var buffer = new byte[count];
                OHr.a(chunk, 0, buffer, 0, count);
                ret = buffer;
            }
            return ret;
        }

        public override string ToString()
        {
            var ret = "Copy From Stream";
            return ret;
        }
    }
}
