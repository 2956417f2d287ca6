/*
 * Each method passes its call straight to this class's own p field, which hides the long p
 * inherited from the base; only HMT does extra work first, clearing any nonzero inherited value
 * before it passes on.
 */
namespace ke230h
{
    internal sealed partial class VZV : VZs, VZf
    {
        public void HMs(bool d)
        {
            this.p.HMs(d);
        }

        public void HMC(bool d)
        {
            this.p.HMC(d);
        }

        public override void vF()
        {
            base.vF();
            this.p.vF();
        }

        public void HMT(VwZ d)
        {
            // Zero means there is no inherited value to clear; otherwise kvk, s and p each receive
            // it before p.b runs.
            bool flag = base.p == 0L;
            if (!flag)
            {
                kvk.V(base.p);
                this.s.K(base.p);
                this.p.HMO(base.p);
                this.p.b();
                // Resetting to zero keeps a later HMT call from handing the same value on again.
                base.p = 0L;
            }
            this.p.HMT(d);
        }

        public void XJ(byte[] d, int e, int m)
        {
            this.p.XJ(d, e, m);
        }

        public void dw(int d)
        {
            this.p.dw(d);
        }

        public void HMw(int d)
        {
            this.p.HMw(d);
        }

        public void HMB()
        {
            this.p.HMB();
        }

        public void HMQ()
        {
            this.p.HMQ();
        }

        public void HMe(string d)
        {
            this.p.HMe(d);
        }

        public void HMO(long d)
        {
            this.p.HMO(d);
        }
    }
}
