/*
 * Implements the encoder contract by forwarding both calls to static RlA methods, passing every
 * argument through unchanged.
 */
namespace rso200I {
    internal sealed class PrimaryInt64Encoder : Int64Encoder {
        /// <summary>
        /// Adds no checks of offset or length.
        /// </summary>
        public override void Write(long value, byte[] buffer, int offset, int length) {
            RlA.P(value, buffer, offset, length);
        }
        
        public override long Read(byte[] buffer, int offset, int length) {
            var result = RlA.VN(buffer, offset, length);
            return result;
        }
    }
}
