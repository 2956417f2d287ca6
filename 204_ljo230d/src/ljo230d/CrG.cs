/*
 * Runs a request through t, and the type of K decides which call is made. A Wl goes to t.o, while
 * a string is first resolved by t.L and any non-null result goes to t.x. When either call will
 * happen, a CCa collector is first registered through Y, so that lh can later return what it
 * gathered.
 */
namespace ljo230d
{
    internal sealed class CrG : CrJ
    {
        private CCa collector;
        public CrG(zQ b, uWB c, object d, IIQ e): base(b, c, d, e)
        {
        }
        public override void lM()
        {
            zt b = null;
            bool c = !(this.K is string);
            if (!c)
            {
                b = t.L((string)this.K);
            }
            // The collector is created only when K is a Wl or a string that t.L resolved, which
            // are the same cases in which a call is made below.
            c = b == null && !(this.K is Wl);
            if (!c)
            {
                collector = new CCa();
                ((uWK)this.Y).V().yc(new IuJ(collector));
            }
            c = !(this.K is Wl);
            if (!c)
            {
                t.o(this.Y, (Wl)this.K, g);
            }
            else
            {
                c = b == null;
                if (!c)
                {
                    t.x(this.Y, b, g);
                }
            }
        }
        public override Car<ICF> lh()
        {
            Car<ICF> b = null;
            Car<ICF> c;
            bool d = collector == null;
            if (!d)
            {
                b = collector.Q();
            }
            // lh never returns null: with no collector, or when collector.Q gives null, an empty
            // Car is returned instead.
            d = !(b == null);
            if (!d)
            {
                c = new Car<ICF>();
            }
            else
            {
                c = b;
            }
            return c;
        }
    }
}
