/*
 * Abstract base that keeps the Edy given at construction and returns it from K.
 */
using System.Data.Common;

namespace fensato
{
    internal abstract class EJd
    {
        public Edy K()
        {
            Edy result = this.r;
            return result;
        }

        protected internal EJd(Edy a)
        {
            this.r = a;
        }

        protected internal Edy r;
    }
}
