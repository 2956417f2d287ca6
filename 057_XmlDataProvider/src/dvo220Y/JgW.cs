/*
 * Passes reads from H through unchanged and, when verify is set, feeds the bytes each r returns
 * into an RW, so that sC can compare dpe.tt() with dpf after calling H.sC. Without verify dpe
 * stays null and sC only calls H.sC.
 */
using System.IO;

namespace dvo220Y
{
internal sealed class JgW : so
{
    internal so H = null;
    internal RW dpe = null;
    internal int dpf = 0;

    public JgW(so input, int crc, bool verify)
    {
        this.H = input;
        bool skip = !verify;
        if (!skip)
        {
            this.dpe = new RW();
            this.dpf = crc;
        }
    }

    public override int sO()
    {
        throw new System.IO.IOException("Method not supported");
    }

    public override int sB()
    {
        throw new System.IO.IOException("Method not supported");
    }

    public override long sf(long count)
    {
        // Skipped bytes never reach dpe.
        long skipped = H.sf(count);
        return skipped;
    }

    public override int r(byte[] buffer, int offset, int count)
    {
        int read = H.r(buffer, offset, count);
        int result;
        bool hasCrc = dpe != null;
        if (hasCrc)
        {
            dpe.I(buffer, offset, read);
        }
        result = read;
        return result;
    }

    public override void sC()
    {
        H.sC();
        if (dpe != null)
        {
            // Masking turns a negative dpf back into its unsigned value, e.g. -1 becomes
            // 4294967295, before the comparison.
            if ((dpf & 4294967295L) != dpe.tt())
            {
                throw new FF(127, "The CRC checksum is incorrect.");
            }
        }
    }
}

} // end of namespace dvo220Y
