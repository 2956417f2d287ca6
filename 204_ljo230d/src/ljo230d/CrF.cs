/*
 * Forwards tX and tM to the inner object bqk when bqk also implements Dx, and answers false when
 * it does not. All other behaviour comes from CrS, including the telemetry report on El.
 */
namespace ljo230d
{
    internal sealed class CrF : CrS, Dx
    {
        protected internal CrF(DJ c, GI d, CaW e): base(c, d, e)
        {
        }
        public bool tX()
        {
            bool c;
            bool d = !(bqk is Dx);
            if (!d)
            {
                c = ((Dx)bqk).tX();
            }
            else
            {
                c = false;
            }
            return c;
        }
        public bool tM()
        {
            bool c;
            bool d = !(bqk is Dx);
            if (!d)
            {
                c = ((Dx)bqk).tM();
            }
            else
            {
                c = false;
            }
            return c;
        }
    }
}
