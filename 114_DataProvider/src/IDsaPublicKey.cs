/*
 * DSA public key that adds GetY to the parameters and has an encoded form.
 */
namespace DataProvider
{
	internal interface IDsaPublicKey : IDsaKey, IPublicKey, IEncodable
	{
		BigNumber GetY();
	}
}
