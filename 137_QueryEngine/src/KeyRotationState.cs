/*
 * Tracks a local and a remote secret, each starting as 8 random bytes, the remote secret last
 * replaced, and a list of remote secrets ordered by sequence number.
 */
namespace QueryEngine
{
	internal sealed class KeyRotationState
	{
		public KeyRotationState() {
			this.localSecret = this.CreateSecret();
			this.remoteSecret = this.CreateSecret();
			this.localSecrets.Add(this.localSecret);
			this.remoteSecrets.Add(this.remoteSecret);
		}
		public byte[] GetLocalSecret() {
			return this.localSecret.Secret;
		}
		public byte[] GetRemoteSecret() {
			return this.remoteSecret.Secret;
		}
		public byte[] GetRetiredSecret() {
			return this.retiredSecret;
		}
		/// <summary>
		/// Replaces the bytes only when they differ and keeps the old bytes as the retired secret;
		/// remoteSecrets holds this same object, so its entry changes too.
		/// </summary>
		public void RotateRemoteSecret(byte[] enroll) {
			if (!ByteBuffer.ContentEquals(enroll, this.remoteSecret.Secret))
			{
				this.retiredSecret = this.remoteSecret.Secret;
				this.remoteSecret.Secret = enroll;
			}
		}
		/// <summary>
		/// Inserts before the first larger Sequence: sequences 0,5 plus 3 give 0,3,5, and an equal
		/// sequence goes after the existing ones.
		/// </summary>
		public void AddRemoteSecret(byte[] secret, long sequence) {
			for (int i = 0; i < this.remoteSecrets.Count; i++)
			{
				TimedSecret entry = (TimedSecret)this.remoteSecrets[i];
				if (entry.Sequence > sequence)
				{
					this.remoteSecrets.InsertAt(new TimedSecret(secret, sequence), i);
					return;
				}
			}
			this.remoteSecrets.Add(new TimedSecret(secret, sequence));
		}
		private TimedSecret CreateSecret() {
			TimedSecret result = new TimedSecret(CryptoHelper.GenerateRandomBytes(8));
			return result;
		}
		private ExtensionList localSecrets = new ExtensionList();
		private ExtensionList remoteSecrets = new ExtensionList();
		private TimedSecret localSecret = null;
		private TimedSecret remoteSecret = null;
		private long counter = 0L;
		private byte[] retiredSecret = SessionBase.EmptyBytes;
	}
}
