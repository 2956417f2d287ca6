/*
 * Reads a length-prefixed byte block from an EJW at construction and returns that same array, not
 * a copy, from c.
 */
using System.Data.Common;

namespace fensato
{
    internal class EJC : EJd
    {
        public EJC(Edy a, EJW d) : base(a)
        {
            int num = d.qi();
            this.V = new byte[num];
            d.V(this.V, num);
        }

        public byte[] c()
        {
            byte[] result = this.V;
            return result;
        }

        private byte[] V;
    }
}
