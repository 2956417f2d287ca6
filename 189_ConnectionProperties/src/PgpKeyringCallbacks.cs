/*
 * Declares the hooks a host implements to manage and report keys in a keyring; deriving from
 * PgpPassphraseProvider lets one object also answer passphrase requests.
 */
namespace ConnectionProperties
{
	internal abstract class PgpKeyringCallbacks : PgpPassphraseProvider
	{
		public PgpKeyringCallbacks(object owner) : base(owner)
		{
		}
		/// <summary>
		/// Whenever callbacks are set, PgpKeyEntry.ImportKey hands its key id here instead of
		/// searching its own keyring.
		/// </summary>
		public abstract void ImportKey(string keyId);
		public abstract void StoreKey(string keyId, string userId, string fingerprint, int algorithm, string created, int keyLength, string expires, string issuer, string data, bool isSecret);
		public abstract PgpKeyEntry FetchKey(string keyId);
		public abstract void UpdateKeyStatus(string keyId, string userId, string fingerprint, string created, string expires, string issuer, string status, int algorithm, int keyLength);
		public abstract void DeleteKey(string keyId);
		public abstract void RevokeKey(string keyId);
		public abstract void ExportKey(string keyId);
		public abstract void ReportPackets(NodeList packets);
		public abstract void ReportPackets(OpenPgpPacket packet);
		public abstract void ReportKey(PgpKeyEntry key, bool hasPublic, bool hasSecret);
		public abstract bool IsErrorHandled(int errorCode);
	}
}
