/*
 * Supplies no-op callbacks and empty defaults for the events that EncryptedDataDecryptor reports
 * while decrypting, so subclasses override only what they need.
 */
using System;

namespace Archiving {
	/// <summary>
	/// Default encryption callbacks.
	/// </summary>
	internal class EncryptionDefaults : IFlushable, IEncryptionHandler {
		public EncryptionDefaults(object owner, object context) : base(owner, context) {
		}
		public virtual void OnEncryptedReference(String id, int type, String mimeType) {
		}
		public virtual void OnEncryptionAlgorithm(String algorithm) {
		}
		public virtual String GetDefaultAlgorithm() {
			// The same xH(2) check gates triple DES in DecryptionTransform, so 3DES is the default
			// only when it would pass there.
			return IntegerConverter.xH(2) ? "3DES" : "AES256";
		}
		public virtual void SetOaepFlag(bool enabled) {
		}
		public virtual bool IsOaepEnabled() {
			return false;
		}
		public virtual void OnKeyName(String keyName) {
		}
		public virtual String GetKeyName() {
			return "";
		}
		public virtual void OnTransformUri(String uri) {
		}
		public virtual String GetTransformUri() {
			return "";
		}
	}
}
