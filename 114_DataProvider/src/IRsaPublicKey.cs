/*
 * RSA public key that adds the public exponent to the modulus and the encoded form.
 */
namespace DataProvider
{
	internal interface IRsaPublicKey : IPublicKey, IEncodable, IRsaKey
	{
		BigNumber GetPublicExponent();
	}
}
