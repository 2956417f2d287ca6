/*
 * Adds an X DerInteger to the parameter, key-pair and encoding contracts.
 */
namespace QueryEngine {
	internal interface IDsaPrivateKey : QueryEngine.IHasParameters, QueryEngine.KeyPairInfo, QueryEngine.IEncodable {
		QueryEngine.DerInteger GetX();
	}
}
