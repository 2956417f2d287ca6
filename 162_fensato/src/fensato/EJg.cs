/*
 * Writes its header through EIJ.V with 15, then its byte payload; b is always 1.
 */
using System.Data.Common;

namespace fensato
{
    internal class EJg : EJf
    {
        public EJg(byte a, byte[] c, short d) : base(a, d, 1)
        {
            this.u = c;
        }

        public override void yy(EJO a)
        {
            EIJ.V(a, this.h, 0, this.l, 15);
            EIJ.a(a, this.u);
        }

        private byte[] u;
    }
}
