/*
 * Reads one string from an EJW through EIJ.r at construction and exposes it through h.
 */
using System.Data.Common;

namespace fensato
{
    internal sealed class EJM : EJd
    {
        public EJM(Edy a, EJW c) : base(a)
        {
            this.w = EIJ.r(c);
        }

        public string h()
        {
            string result = this.w;
            return result;
        }

        private string w;
    }
}
