/*
 * The operation set WXI.E returns by default; each call makes a new instance: Skt for Pv, Ske for
 * Pu, SZW for Pk.
 */
namespace rxo220u
{
    internal sealed class WXh : WXX
    {
        public fV Pv()
        {
            fV operation = new Skt();
            return operation;
        }

        public fV Pu()
        {
            fV operation = new Ske();
            return operation;
        }

        public fV Pk()
        {
            fV operation = new SZW();
            return operation;
        }
    }
}
