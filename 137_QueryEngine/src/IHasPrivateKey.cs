/*
 * Returns an EcPrivateKey from the implementing object.
 */
namespace QueryEngine {
	internal interface IHasPrivateKey {
		QueryEngine.EcPrivateKey GetPrivateKey();
	}
}
