/*
 * Wraps the object in x and passes most calls straight through to it. ele runs the base version
 * first, and eNP first hands any nonzero G onward before forwarding the item.
 */
#pragma warning disable
namespace fpp240k
{
    sealed class DwX : Dwf, Dwr
    {
        public void eNc(bool enabled)
        {
            this.x.eNc(enabled);
        }

        public void eNN(bool enabled)
        {
            this.x.eNN(enabled);
        }

        public override void ele()
        {
            base.ele();
            this.x.ele();
        }

        public void eNP(DwJ item)
        {
            bool noPending = this.G == 0L;
            if (!noPending)
            {
                // The pending G goes to kdn, h and x in that order, and x.f runs after x.eNw.
                this.kdn.E(this.G);
                this.h.g(this.G);
                this.x.eNw(this.G);
                this.x.f();
                // Setting G back to zero makes a later eNP call skip this block unless G is set
                // again.
                this.G = 0L;
            }
            x.eNP(item);
        }

        public void ht(byte[] buffer, int offset, int count)
        {
            this.x.ht(buffer, offset, count);
        }

        public void ejo(int value)
        {
            this.x.ejo(value);
        }

        public void eNo(int value)
        {
            this.x.eNo(value);
        }

        public void eNw()
        {
            this.x.eNw();
        }

        public void eNG()
        {
            this.x.eNG();
        }

        public void eNk(string text)
        {
            this.x.eNk(text);
        }

        public void eNw(long position)
        {
            this.x.eNw(position);
        }
    }
}
