/*
 * Adds a DerInteger getter to the key-pair, encoding and private-key contracts.
 */
namespace QueryEngine {
	internal interface IEcPrivateKeyInfo : QueryEngine.KeyPairInfo, QueryEngine.IEncodable, QueryEngine.IHasPrivateKey {
		QueryEngine.DerInteger GetD();
	}
}
