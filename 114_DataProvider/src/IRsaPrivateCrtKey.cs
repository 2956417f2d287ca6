/*
 * RSA private key that also exposes the public exponent, both primes, their exponents and the
 * coefficient used for Chinese-remainder computation.
 */
namespace DataProvider
{
	internal interface IRsaPrivateCrtKey : IRsaPrivateKey, IPrivateKey, IEncodable, IRsaKey
	{
		BigNumber GetPublicExponent();
		BigNumber GetPrimeP();
		BigNumber GetPrimeQ();
		BigNumber GetPrimeExponentP();
		BigNumber GetPrimeExponentQ();
		BigNumber GetCrtCoefficient();
	}
}
