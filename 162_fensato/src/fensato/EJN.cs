/*
 * Stores a byte block read by EIJ.a; nothing in this class reads it back.
 */
using System.Data.Common;

namespace fensato
{
    internal sealed class EJN : EJd
    {
        public EJN(Edy a, EJW c) : base(a)
        {
            this.G = EIJ.a(c);
        }

        private byte[] G;
    }
}
