/*
 * Forward row cursor over one batch: L starts before the first row, G moves it on, R reads a
 * column at L, and U is true once L reaches dol.X() - 1, for example after three G calls when X()
 * is 3.
 */
namespace esp230y
{
    internal sealed class LGJ
    {
        private LIG dol;
        private int L;

        public LGJ(LIG batch)
        {
            this.dol = batch;
            this.L = -1;
        }

        public void G()
        {
            this.L++;
        }

        public bool U()
        {
            bool atEnd = this.L >= this.dol.X() - 1;
            return atEnd;
        }

        public object R(int column)
        {
            object value = this.dol.M(column).AS(this.L);
            return value;
        }
    }
}
