/*
 * Hev request of kind Hey.AS that reads its NNe source in chunks of up to 1048576 bytes through J.
 */
namespace fpp240k
{
    internal sealed class Hew : Hev
    {
        private byte[] buffer;

        private NNe source;

        private static int bufferSize = 1048576;

        public Hew(NNe source, bool active, bool sync, string sql, NBq connection, NAL context)
            : base(Hey.AS, active, sync, sql, connection, context, 0, "")
        {
            this.source = source;
            buffer = new byte[bufferSize];
        }

        public byte[] J()
        {
            int read;
            // Returns null when source.V(buffer) returns zero or less. A full read returns the
            // shared buffer itself, which the next J call overwrites. A short read, such as 300
            // bytes, returns a new 300-byte array filled through NfJ.p.
            if ((read = source.V(buffer)) <= 0)
            {
                return null;
            }
            if (read == buffer.Length)
            {
                return buffer;
            }
            byte[] copy = new byte[read];
            NfJ.p(buffer, 0, copy, 0, read);
            return copy;
        }

        public override string ToString()
        {
            return "Copy From Stream";
        }
    }
}
