/*
 * Passes each of its calls on to p, with the same arguments. Before erj hands its item on, a
 * nonzero fwo is first passed to m, j and p, then p.S runs.
 */
namespace sx220w
{
    sealed class PCF : Pqz, PCt
    {
        public void erk(bool value)
        {
            p.erk(value);
        }

        public void ert(bool value)
        {
            p.ert(value);
        }

        public override void QI()
        {
            // The base class's QI runs before p's.
            base.QI();
            p.QI();
        }

        public void erj(PqM item)
        {
            // Zero means there is nothing to handle first.
            bool noPending = fwo == 0L;
            if (!noPending)
            {
                m.d(fwo);
                j.w(fwo);
                p.erH(fwo);
                p.S();
                // Clearing fwo makes the steps above run once per value, so a later erj call skips
                // them.
                fwo = 0L;
            }
            p.erj(item);
        }

        public void xg(byte[] buffer, int offset, int count)
        {
            p.xg(buffer, offset, count);
        }

        public void VQ(int value)
        {
            p.VQ(value);
        }

        public void erO(int value)
        {
            p.erO(value);
        }

        public void eeU()
        {
            p.eeU();
        }

        public void eeB()
        {
            p.eeB();
        }

        public void erp(string text)
        {
            p.erp(text);
        }

        public void erH(long value)
        {
            p.erH(value);
        }
    }
}
