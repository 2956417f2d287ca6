/*
 * DSA private key that adds GetX to the parameters and has an encoded form through IEncodable.
 */
namespace DataProvider
{
	internal interface IDsaPrivateKey : IDsaKey, IPrivateKey, IEncodable
	{
		BigNumber GetX();
	}
}
