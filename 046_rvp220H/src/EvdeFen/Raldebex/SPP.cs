/*
 * Holds two static registration lists, i and e, each filled once with its own new SPt, SPX, SPk,
 * SPY and SPm instances in that order.
 */
namespace EvdeFen.Raldebex
{
    internal sealed class SPP
    {
        public static IkV<IaF> i;
        public static IkV<IaF> e;
        static SPP()
        {
            SPP.i = new IkV<IaF>();
            SPP.e = new IkV<IaF>();
            SPP.i.Add(new SPt());
            SPP.i.Add(new SPX());
            SPP.i.Add(new SPk());
            SPP.i.Add(new SPY());
            SPP.i.Add(new SPm());
            SPP.e.Add(new SPt());
            SPP.e.Add(new SPX());
            SPP.e.Add(new SPk());
            SPP.e.Add(new SPY());
            SPP.e.Add(new SPm());
        }
        private SPP()
        {
        }
    }
}
