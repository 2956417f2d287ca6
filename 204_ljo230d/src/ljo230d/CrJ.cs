/*
 * Keeps the constructor arguments in fields for subclasses and caches t.V() in o, which P returns.
 * Subclasses supply lM to run the work and lh to hand back a Car<ICF> result.
 */
namespace ljo230d
{
    internal abstract class CrJ : Cmz
    {
        protected internal oC o;
        protected internal zQ t;
        protected internal uWB Y;
        protected internal object K;
        protected internal IIQ g;
        public abstract void lM();
        public abstract Car<ICF> lh();
        protected internal CrJ(zQ b, uWB c, object d, IIQ e)
        {
            this.Y = c;
            this.K = d;
            g = e;
            t = b;
            // t has to be assigned before this line because o is read from it, so a null b fails
            // here.
            this.o = t.V();
        }
        public oC P()
        {
            oC b = this.o;
            return b;
        }
    }
}
