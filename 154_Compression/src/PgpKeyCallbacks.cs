/*
 * Declares abstract hooks for key events; because it extends PgpKeyHandler, each implementer must
 * also supply the ImportKeys passphrase hook. When a PgpKey holds these callbacks, its SelectKey
 * calls OnKeySelected instead of changing its own key.
 */
namespace Compression
{
	/// <summary>
	/// Callbacks raised for key operations.
	/// </summary>
	internal abstract class PgpKeyCallbacks : PgpKeyHandler
	{
		/// <summary>
		/// The id is passed exactly as PgpKey.SelectKey received it.
		/// </summary>
		public abstract void OnKeySelected(string keyId);

		public abstract void OnKeyCreated(string keyring, string userId, string passphrase, int keySize, string keyAlgorithm, int subkeySize, string subkeyAlgorithm, string expiration, string comment, bool armored);

		public abstract PgpKey OnKeyLookup(string keyId);

		public abstract void OnKeyUpdate(string keyring, string keyId, string userId, string passphrase, string newPassphrase, string algorithm, string comment, int keySize, int expiration);

		public abstract void OnKeyDeleted(string keyId);

		public abstract void OnKeyRevoked(string keyId);

		public abstract void OnKeyTrusted(string keyId);

		public abstract void OnKeyDump(HeaderCollection packets);

		public abstract void OnKeyDumpEntry(Packet packet);

		public abstract void OnKeyChanged(PgpKey key, bool secret, bool added);

		public abstract bool OnKeyPrompt(int code);

		public PgpKeyCallbacks(object owner) : base(owner)
		{
		}
	}
}
