/*
 * Holds an RSA private key's modulus (H) and private exponent (I). The class is left unsealed so
 * DrV can extend it, and Drp.iF builds a non-CRT key from a plain instance.
 */
namespace rho230R
{
	internal class DrS : DpE
	{
		private Dpi modulus = null;

		private Dpi privateExponent = null;

		public DrS(Dpi modulusValue, Dpi privateExponentValue)
		{
			modulus = modulusValue;
			privateExponent = privateExponentValue;
		}

		public Dpi H()
		{
			Dpi result = modulus;
			return result;
		}

		public Dpi I()
		{
			Dpi result = privateExponent;
			return result;
		}
	}
}
