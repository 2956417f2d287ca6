/*
 * RSA private key that adds the private exponent to the modulus and the encoded form.
 */
namespace DataProvider
{
	internal interface IRsaPrivateKey : IPrivateKey, IEncodable, IRsaKey
	{
		BigNumber GetPrivateExponent();
	}
}
