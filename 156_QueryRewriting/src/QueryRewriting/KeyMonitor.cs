/*
 * Abstract callback surface that PgpKey drives. It receives user id changes, one report per subkey
 * and per signature, and status messages, and it answers key lookups while signers are being
 * resolved. CreateKeyring also hands it to the KeyRing as that ring's listener.
 */
using System;
namespace QueryRewriting
{
	internal abstract class KeyMonitor: KeyStore
	{
		public abstract void OnUserIdSet(System.String userId);
		public abstract void OnUserIdSigned(System.String keyId, System.String subkeyId, System.String algorithm, int cipher, System.String signatureType, int keyAlgorithm, System.String flags, System.String created, System.String expires, bool canEncrypt);
		/// <summary>
		/// ReportKeys asks this first when it resolves a signer. Returning null makes the caller
		/// fall back to its own keyring, if one exists.
		/// </summary>
		public abstract PgpKey FindKeyByUserId(System.String userId);
		public abstract void OnKeyProcessed(System.String keyInfo, System.String keyId, System.String userId, System.String signerKeyId, System.String signerKeyInfo, System.String signerUserId, System.String algorithm, System.String signerFingerprint, System.String hashAlgorithm, System.String date, int signatureType, int status);
		public abstract void OnPassphraseChanged(System.String message);
		public abstract void OnKeyLoaded(System.String message);
		public abstract void OnKeyGenerated(System.String message);
		public abstract void OnKeysExported(ObjectList2 packets);
		public abstract void OnKeysExported(Packet packet);
		public abstract void OnKeyAdded(PgpKey key, bool isPublic, bool isSecret);
		public abstract bool ConfirmAction(int action);
		public KeyMonitor(System.Object settings)
			: base(settings)
		{
		}
	}
}
