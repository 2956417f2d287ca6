/*
 * Extends the RSA private key spec with the public exponent, both primes, both prime exponents and
 * the CRT coefficient; the modulus and private exponent stay in DrS. Drp.iF tests for this type to
 * build a CRT key, which reads Q as the public exponent, K and x as the primes, u and D as the
 * prime exponents and e as the coefficient.
 */
namespace rho230R
{
	internal sealed class DrV : DrS
	{
		private Dpi publicExponent = null;

		private Dpi primeP = null;

		private Dpi primeQ = null;

		private Dpi primeExponentP = null;

		private Dpi primeExponentQ = null;

		private Dpi crtCoefficient = null;

		public DrV(Dpi modulusValue, Dpi publicExponentValue, Dpi privateExponentValue, Dpi primePValue, Dpi primeQValue, Dpi primeExponentPValue, Dpi primeExponentQValue, Dpi crtCoefficientValue)
			: base(modulusValue, privateExponentValue)
		{
			publicExponent = publicExponentValue;
			primeP = primePValue;
			primeQ = primeQValue;
			this.primeExponentP = primeExponentPValue;
			primeExponentQ = primeExponentQValue;
			crtCoefficient = crtCoefficientValue;
		}

		public Dpi Q()
		{
			Dpi result = publicExponent;
			return result;
		}

		public Dpi K()
		{
			Dpi result = primeP;
			return result;
		}

		public Dpi x()
		{
			Dpi result = primeQ;
			return result;
		}

		public Dpi u()
		{
			Dpi result = primeExponentP;
			return result;
		}

		public Dpi D()
		{
			Dpi result = primeExponentQ;
			return result;
		}

		public Dpi e()
		{
			Dpi result = crtCoefficient;
			return result;
		}
	}
}
