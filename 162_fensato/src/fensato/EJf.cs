/*
 * Abstract base for records that carry a byte h, a short l returned by S and a short b. Subclasses
 * write their body in yy, and L delegates to EIJ.w with h.
 */
using System.Data.Common;

namespace fensato
{
    internal abstract class EJf
    {
        public abstract void yy(EJO p0);

        public byte[] L(EJO a)
        {
            byte[] buffer = EIJ.w(a, this.h);
            return buffer;
        }

        public short S()
        {
            short result = this.l;
            return result;
        }

        protected internal EJf(byte a, short c, short d)
        {
            this.h = a;
            this.l = c;
            this.b = d;
        }

        protected internal readonly byte h;

        protected internal readonly short l;

        protected internal readonly short b;
    }
}
