/*
 * Presents the slice from start to start + length of the JnF passed in as an so stream. dpg is the
 * next absolute position and u the exclusive end, so sO, sB, r and sf all measure u - dpg and stop
 * at u, where sB and r return -1.
 */
namespace dvo220Y
{
internal sealed class JgJ : so
{
    internal JnF H = null;
    internal long dpg = 0;
    internal long u = 0;

    public JgJ(JnF file, long start, long length)
    {
        this.H = file;
        this.dpg = start;
        // u is exclusive: start 100 and length 50 give u = 150, so positions 100 to 149 make up
        // the slice.
        this.u = start + length;
    }

    public override int sO()
    {
        int remaining = (int)(this.u - this.dpg);
        return remaining;
    }

    public override int sB()
    {
        int value;
        if (this.dpg == this.u)
        {
            value = -1;
            return value;
        }
        this.H.NB(this.dpg++);
        value = H.Nq() & 255;
        return value;
    }

    public override int r(byte[] buffer, int offset, int count)
    {
        int read;
        int result;
        bool fits = count <= u - dpg;
        if (!fits)
        {
            // A request past the end is cut to what remains, e.g. dpg 130, u 150 and count 40 read
            // only 20; when nothing is left r returns -1 without calling H.
            count = (int)(this.u - this.dpg);
            fits = count == 0;
            if (fits)
            {
                result = -1;
                return result;
            }
        }
        H.NB(dpg);
        read = H.uJ(buffer, offset, count);
        fits = read > 0;
        if (fits)
        {
            // The position advances by the number of bytes read.
            this.dpg += read;
        }
        result = read;
        return result;
    }

    public override long sf(long count)
    {
        long result;
        bool valid = count >= 0;
        if (!valid)
        {
            result = 0;
            return result;
        }
        valid = count <= u - dpg;
        if (!valid)
        {
            count = u - dpg;
        }
        this.dpg += count;
        result = count;
        return result;
    }
}

} // end of namespace dvo220Y
