/*
 * Extends the passphrase callback with the hooks PgpKey reports through. It can take over user-id
 * selection, receives per-subkey and per-signature status reports and progress text, and is asked
 * first when signers are looked up by key id. A PgpKey without one throws 508 from its status
 * reports.
 */
namespace Archiving
{
	internal abstract class PgpKeyMonitor : PgpKeyCallbacks
	{
		public abstract void RequestUserIdSelection(string userIdFilter);
		public abstract void ReportSignature(string keyId, string fingerprint, string algorithm, int keySize, string curve, int usageFlags, string usage, string created, string expires, bool embeddedSignature);
		public abstract PgpKey FindKeyById(string keyId);
		public abstract void ReportKeyStatus(string userId, string signerKeyId, string signerUserId, string publicKeyAlgorithm, string signerFingerprint, string hashAlgorithm, string created, int signatureType, int status);
		public abstract void LogProgress(string message);
		public abstract void OnKeyAdded(string text);
		public abstract void OnKeyRemoved(string text);
		public abstract void OnKeysChanged(ObjectList items);
		public abstract void OnTrustChanged(Packet packet);
		public abstract void OnKeyUpdated(PgpKey key, bool first, bool second);
		public abstract bool ConfirmAction(int code);
		public PgpKeyMonitor(object context) : base(context)
		{
		}
	}
}
