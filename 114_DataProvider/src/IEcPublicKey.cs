/*
 * Elliptic-curve public key exposing a CurvePoint together with its domain and encoding.
 */
namespace DataProvider
{
	internal interface IEcPublicKey : IPublicKey, IEncodable, IDomainKey
	{
		CurvePoint GetPoint();
	}
}
