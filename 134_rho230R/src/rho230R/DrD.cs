/*
 * Holds an RSA public key's modulus (N) and public exponent (K). Drp.jz accepts only this spec,
 * and its public key constructor reads both values.
 */
namespace rho230R
{
	internal sealed class DrD : DpE
	{
		private Dpi modulus = null;

		private Dpi publicExponent = null;

		public DrD(Dpi modulusValue, Dpi publicExponentValue)
		{
			modulus = modulusValue;
			publicExponent = publicExponentValue;
		}

		public Dpi N()
		{
			Dpi result = modulus;
			return result;
		}

		public Dpi K()
		{
			Dpi result = publicExponent;
			return result;
		}
	}
}
