/*
 * The operation set WXI.E returns for horizontal or per-sheet layouts and RTF columns; each call
 * makes a new instance: SkO for Pv, SkG for Pu, SZW for Pk.
 */
namespace rxo220u
{
    internal sealed class WXn : WXX
    {
        public fV Pv()
        {
            fV operation = new SkO();
            return operation;
        }

        public fV Pu()
        {
            fV operation = new SkG();
            return operation;
        }

        public fV Pk()
        {
            fV operation = new SZW();
            return operation;
        }
    }
}
