/*
 * Wraps one EdwardsEcdsaAlgorithm instance and forwards each key, signing, verification and
 * derivation call to it, returning any result unchanged. ImportKeyBlob swaps in a fresh instance
 * before loading the blob, so settings made earlier through SetCurveKind or SetEncodingMode on the
 * old instance do not carry over. The field initializer means calls made before any import still
 * reach a live instance.
 */
namespace DataProvider
{
	internal sealed class AsymmetricCipher : IKeyWrapper
	{
        public void ImportKeyBlob(EccKeyBlob p)
        {
            curveAlgorithm = new EdwardsEcdsaAlgorithm();
            curveAlgorithm.ImportCurveParameters(p);
        }
        public void ResetKey()
        {
            curveAlgorithm.GetCurveParameters().n();
        }
        public EccKeyBlob GetKeyBlob()
        {
            EccKeyBlob p = curveAlgorithm.GetCurveParameters();
            return p;
        }
        public EccKeyBlob ExportKeyForCurve(int keySize)
        {
            // The curve kind is set from keySize before the export, so the export runs with that
            // setting in place.
            curveAlgorithm.SetCurveKind(keySize);
            EccKeyBlob p = curveAlgorithm.ExportCurveParameters(true);
            return p;
        }
        public void SetEncodingFormat(int keySize)
        {
            curveAlgorithm.SetEncodingMode(keySize);
        }
        public byte[] SignHash(byte[] publicValue)
        {
            byte[] secret = curveAlgorithm.SignHash(publicValue);
            return secret;
        }
        public bool VerifyHash(byte[] y, byte[] signature)
        {
            // Arguments pass through in the same order, and the bool comes straight from the
            // wrapped VerifyHash.
            bool result = curveAlgorithm.VerifyHash(y, signature);
            return result;
        }
        public byte[] SignEdDsa(byte[] sharedSecret, bool append, byte[] output)
        {
            byte[] results = curveAlgorithm.SignEdDsa(sharedSecret, append, output);
            return results;
        }
        public bool VerifyEdDsa(byte[] sharedSecret, byte[] oidBlob, bool includeSize, byte[] output)
        {
            bool result = curveAlgorithm.VerifyEdDsa(sharedSecret, oidBlob, includeSize, output);
            return result;
        }
        public byte[] DeriveKeyMaterial(EccKeyBlob parameters, int length, byte[] other, byte[] publicKey, byte[] secret)
        {
            // This forwards to DeriveTlsSecret, with the arguments in the same order. The wrapped
            // method named DeriveKeyMaterial is the one DeriveConcatKey calls.
            byte[] result = curveAlgorithm.DeriveTlsSecret(parameters, length, other, publicKey, secret);
            return result;
        }
        public byte[] DeriveConcatKey(EccKeyBlob parameters, string kdfProvider, byte[] generator, byte[] ux, byte[] vx, byte[] uy, byte[] vy)
        {
            byte[] result = curveAlgorithm.DeriveKeyMaterial(parameters, kdfProvider, generator, ux, vx, uy, vy);
            return result;
        }

        #region Private Data

        private EdwardsEcdsaAlgorithm curveAlgorithm = new EdwardsEcdsaAlgorithm();

        #endregion
    }
}
