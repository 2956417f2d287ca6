/*
 * Key operations: load or read parameters, make a key for a curve number, choose a signature
 * format, sign a hash and verify a signature.
 */
namespace QueryEngine {
	internal interface IEccKey {
		void LoadParameters(QueryEngine.EcKey key);
		QueryEngine.EcKey GetParameters();
		QueryEngine.EcKey CreateKeyForCurve(int curve);
		void SetSignatureFormat(int format);
		byte[] SignHash(byte[] hash);
		bool VerifySignature(byte[] hash, byte[] signature);
	}

}
