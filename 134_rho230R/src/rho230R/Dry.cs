/*
 * Holds the four DSA public key values: public value y, prime p, subprime q and generator g,
 * returned by B, A, y and c. DrM's public key constructor reads them into its key and its
 * parameters.
 */
namespace rho230R
{
	internal sealed class Dry : DpE
	{
		private Dpi publicValue = null;

		private Dpi prime = null;

		private Dpi subPrime = null;

		private Dpi generator = null;

		public Dry(Dpi publicValueY, Dpi primeP, Dpi subPrimeQ, Dpi generatorG)
		{
			publicValue = publicValueY;
			prime = primeP;
			subPrime = subPrimeQ;
			generator = generatorG;
		}

		public Dpi B()
		{
			Dpi result = publicValue;
			return result;
		}

		public Dpi A()
		{
			Dpi result = prime;
			return result;
		}

		public Dpi y()
		{
			Dpi result = subPrime;
			return result;
		}

		public Dpi c()
		{
			Dpi result = generator;
			return result;
		}
	}
}
