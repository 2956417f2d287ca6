/*
 * Abstract base that stores the token list passed at construction and returns it from M.
 */
using dgp200P;

namespace dgp200P
{
    internal abstract class uIS
    {
        protected internal lST<string> day;

        protected internal uIS(lST<string> tokens)
        {
            this.day = tokens;
        }

        public lST<string> M()
        {
            lST<string> day = this.day;
            return day;
        }
    }
}
