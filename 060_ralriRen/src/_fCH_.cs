/*
 * Reads and writes an integer of a given byte count at an offset in a byte array, so callers can
 * pick the byte order by choosing a subclass; both concrete classes only delegate to BoE.
 */
namespace ralriRen
{
    /// <summary>
    /// Byte Order definition class
    /// </summary>
    internal abstract class fCH
    {
        public abstract void Wm(long num, byte[] barray, int offset, int length);
        public abstract long Iu(byte[] barray, int offset, int length);
    }

    /// <summary>
    /// Little Endian Byte Order
    /// </summary>
    internal sealed class fCw : fCH
    {
        /// <summary>
        /// Writes num into length bytes starting at offset through BoE.e; Iu reads them back
        /// through BoE.z.
        /// </summary>
        public override void Wm(long num, byte[] barray, int offset, int length)
        {
            BoE.e(num, barray, offset, length);
        }
        public override long Iu(byte[] barray, int offset, int length)
        {
            long tmp = BoE.z(barray, offset, length);
            return tmp;
        }
    }

    /// <summary>
    /// Big Endian Byte Order
    /// </summary>
    internal sealed class fCA : fCH
    {
        public override void Wm(long num, byte[] barray, int offset, int length)
        {
            BoE.S(num, barray, offset, length);
        }
        public override long Iu(byte[] barray, int offset, int length)
        {
            long tmp = BoE.kd(barray, offset, length);
            return tmp;
        }
    }
}
