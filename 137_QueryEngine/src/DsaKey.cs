/*
 * Key type that adds a Y integer to the parameter, private-key and encoding contracts.
 */
namespace QueryEngine {
	internal interface DsaKey : QueryEngine.IHasParameters, QueryEngine.PrivateKeyObject, QueryEngine.IEncodable {
		QueryEngine.DerInteger GetY();
	}
}
