/*
 * Runs ML-KEM in either role, and the role is set by whether a decapsulation key exists. On the
 * key-generating side, SetMlKemGroup comes first, then GenerateEncapsulationKeys; GetPublicKey
 * sends the encapsulation key, SetPeerKeyBytes stores the peer's ciphertext, and GetSharedSecret
 * decapsulates it. On the other side, SetPeerKeyBytes stores the received encapsulation key, and
 * GetPublicKey then encapsulates, keeping the secret for GetSharedSecret.
 */
namespace QueryRewriting
{
	/// <summary>
	/// Implements ML-KEM methods.
	/// </summary>
	internal sealed class MlKemAgreement : KeyAgreement
	{
		private int mlKemLevel = 0;
		private byte[] decapsulationKey = null;
		private byte[] encapsulationKey = null;
		private byte[] ciphertext = null;
		private byte[] encapsulatedSecret = null;
		public override byte[] GetPublicKey()
		{
			bool flag = this.HasEncapsulationKey();
			byte[] result;
			if (flag)
			{
				result = this.encapsulationKey;
			}
			else
			{
				try
				{
					// Each call encapsulates again and overwrites encapsulatedSecret, so
					// GetSharedSecret matches only the most recent returned value.
					byte[][] array = CryptoEngine.GetDhKeyPair(this.encapsulationKey);
					this.encapsulatedSecret = array[1];
					result = array[0];
				}
				catch (System.Security.Cryptography.CryptographicException arg)
				{
					throw new PgpException(arg);
				}
			}
			return result;
		}
		public override byte[] GetPublicKeyBytes()
		{
			byte[] result = this.GetPublicKey();
			return result;
		}
		public override void SetPublicKey(BigNumber key)
		{
		}
		public override void SetPeerKey(BigNumber key)
		{
		}
		public override void ComputeSharedSecret()
		{
		}
		public override byte[] GetSharedSecret()
		{
			byte[] result;
			bool flag = this.HasEncapsulationKey();
			if (flag)
			{
				try
				{
					// Needs the ciphertext that SetPeerKeyBytes stored in this role.
					result = CryptoEngine.ComputeDhSecret(this.decapsulationKey, this.ciphertext);
				}
				catch (System.Security.Cryptography.CryptographicException arg)
				{
					throw new PgpException(arg);
				}
			}
			else
			{
				// Null until GetPublicKey has run on this side.
				result = this.encapsulatedSecret;
			}
			return result;
		} 
		public override byte[] GetSharedSecretBytes()
		{
			byte[] result = this.GetSharedSecret();
			return result;
		}
		public override void SetPeerKeyBytes(byte[] pub)
		{
			bool flag = this.HasEncapsulationKey();
			if (flag)
			{
				this.ciphertext = pub;
			}
			else
			{
				this.encapsulationKey = pub;
			}
		}
		public void SetGroupId(int group)
		{
			// Stores the level as given, without the mapping and check that SetMlKemGroup applies.
			this.mlKemLevel = group;
		}
		/// <summary>
		/// Maps 512, 513 and 514 to levels 512, 768 and 1024, so 513 gives 768. Any other value
		/// throws before NamedGroupId changes.
		/// </summary>
		public void SetMlKemGroup(int TLSGroup)
		{
			bool flag = TLSGroup == 512;
			if (flag)
			{
				this.mlKemLevel = 512;
			}
			else
			{
				flag = (TLSGroup == 513);
				if (flag)
				{
					this.mlKemLevel = 768;
				}
				else
				{
					flag= (TLSGroup == 514);
					if (flag)
					{
						this.mlKemLevel = 1024;
					}
					else
					{
						throw new PgpException("Unknown ML-KEM group id.");
					}
				}
			}
			this.NamedGroupId = TLSGroup;
		}
		public void GenerateEncapsulationKeys()
		{
			// Afterwards HasEncapsulationKey is true, which switches SetPeerKeyBytes and
			// GetSharedSecret to the decapsulating role.
			byte[][] array = CryptoEngine.GetDhParameterSet(this.mlKemLevel);
			this.decapsulationKey = array[0];
			this.encapsulationKey = array[1];
		}
		public bool HasEncapsulationKey()
		{
			// Tests decapsulationKey rather than encapsulationKey, because the other role fills
			// encapsulationKey too.
			bool result = this.decapsulationKey != null;
			return result;
		}
	}
}
