/*
 * A second implementation of the encoder contract that delegates to a different pair of RlA
 * methods than the primary encoder.
 */
namespace rso200I {
    internal sealed class SecondaryInt64Encoder : Int64Encoder {
        public override void Write(long value, byte[] buffer, int offset, int length) {
            RlA.i(value, buffer, offset, length);
        }
        
        public override long Read(byte[] buffer, int offset, int length) {
            // The value from RlA.VV is returned unmodified.
            var result = RlA.VV(buffer, offset, length);
            return result;
        }
    }
}
