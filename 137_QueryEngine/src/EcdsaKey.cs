/*
 * Key type that exposes an EC point on top of private-key and encoding contracts.
 */
namespace QueryEngine {
	internal interface EcdsaKey : QueryEngine.PrivateKeyObject, QueryEngine.IEncodable, QueryEngine.IHasPrivateKey {
		QueryEngine.EcPoint GetPoint();
	}
}
