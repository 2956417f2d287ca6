/*
 * Adds an integer N, starting at 1, to the RPg value. kT, kI and kS each either call q with the
 * operand or multiply N by e's result for it, choosing by comparing N with the operand's N or with
 * 1. ToString hands the value and N to REc and returns its text.
 */
using System.Security.Cryptography;

namespace fn240G
{
    /// <summary>
    /// Another utility calss for manipulating BigInteger
    /// </summary>
    internal sealed class RPO : RPg
    {
        internal int N = 1;

        internal RPO()
        {
        }

        internal RPO(int iInit) : base(iInit)
        {
        }

        internal void kT(RPO iDivisor)
        {
            // kS runs the same test with the branches swapped: there an equal N multiplies N
            // instead of calling q.
            if (this.N == iDivisor.N)
            {
                this.q((RPg)iDivisor);
            }
            else
            {
                this.N = this.N * e((RPg)iDivisor);
            }
        }

        internal void kI(RPg iMultiplier)
        {
            if (this.N == 1)
            {
                this.q(iMultiplier);
            }
            else
            {
                this.N = this.N * e(iMultiplier);
            }
        }

        internal void kS(RPO iDivisor)
        {
            if (this.N == iDivisor.N)
            {
                this.N = this.N * e((RPg)iDivisor);
            }
            else
            {
                this.q((RPg)iDivisor);
            }
        }

        /// <summary>
        /// Return string presentation for this <see cref="RPO">BigInteger</see>
        /// </summary>
        /// <returns>string presentation</returns>
        public override string ToString()
        {
            REc iBigEndianArray = new REc((RPg)this, this.N);
            string _string = iBigEndianArray.ToString();
            return _string;
        }
    }
}
