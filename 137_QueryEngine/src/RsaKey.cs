/*
 * Private-key object with a modulus and a public exponent.
 */
namespace QueryEngine {
	internal interface RsaKey : QueryEngine.PrivateKeyObject, QueryEngine.IEncodable, QueryEngine.IHasModulus {
		QueryEngine.DerInteger GetPublicExponent();
	}

}
