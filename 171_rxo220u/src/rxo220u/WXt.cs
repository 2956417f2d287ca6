/*
 * The operation set WXI.E returns when pO.YF holds for both ExcelFile and URI; each call makes a
 * new instance: Skt for Pv, SZV for Pu, SZW for Pk.
 */
namespace rxo220u
{
    internal sealed class WXt : WXX
    {
        public fV Pv()
        {
            fV operation = new Skt();
            return operation;
        }

        public fV Pu()
        {
            fV operation = new SZV();
            return operation;
        }

        public fV Pk()
        {
            fV operation = new SZW();
            return operation;
        }
    }
}
