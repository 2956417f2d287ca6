/*
 * Elliptic-curve private key exposing the scalar D together with its curve domain and encoding.
 */
namespace DataProvider
{
	internal interface IEcPrivateKey : IPrivateKey, IEncodable, IDomainKey
	{
		BigNumber GetD();
	}
}
