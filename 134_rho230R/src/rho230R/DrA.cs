namespace rho230R
{
	/// <summary>
	/// DSA private key spec: private value X with domain parameters P, Q and G.
	/// </summary>
	internal sealed class DrA : DpE
	{
		private Dpi privateValue = null;

		private Dpi prime = null;

		private Dpi subPrime = null;

		private Dpi generator = null;

		public DrA(Dpi privateValueX, Dpi primeP, Dpi subPrimeQ, Dpi generatorG)
		{
			privateValue = privateValueX;
			prime = primeP;
			subPrime = subPrimeQ;
			generator = generatorG;
		}

		public Dpi Q()
		{
			Dpi result = privateValue;
			return result;
		}

		public Dpi o()
		{
			Dpi result = prime;
			return result;
		}

		public Dpi I()
		{
			Dpi result = subPrime;
			return result;
		}

		public Dpi B()
		{
			Dpi result = generator;
			return result;
		}
	}
}
