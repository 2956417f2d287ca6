/*
 * Provides a block cipher with 512-bit blocks and 256-bit keys, unpadded by default, together with
 * its encrypting and decrypting transforms. Each transform keeps its own CbcCore, set up from the
 * key, IV and a sequence number, and steps it in its own way when the counter advances. The
 * sequence number set through SetCounter is copied into a transform only when that transform is
 * created.
 */
using System.Security.Cryptography;

namespace QueryEngine {
	internal sealed class WideBlockAlgorithm : BlockCipher {
		private long m_sequenceNumber = 0L;

		public WideBlockAlgorithm() {
			LegalKeySizesValue = new KeySizes[]
			{
				new KeySizes(256, 256, 0)
			};
			LegalBlockSizesValue = new KeySizes[]
			{
				new KeySizes(512, 512, 0)
			};
			BlockSizeValue = 512;
			FeedbackSizeValue = 512;
			KeySizeValue = 256;
			PaddingValue = PaddingMode.None;
		}

		public void SetCounter(long initialSequenceNumber) {
			m_sequenceNumber = initialSequenceNumber;
		}

		public override byte[] IV {
			get {
				byte[] result = GetIV();
				return result;
			}
			set {
				SetIV(value);
			}
		}

		public override void SetIV(byte[] iV) {
			// The IV is cloned, so later changes to the caller's array do not alter it.
			IVValue = (byte[])iV.Clone();
		}

		public override byte[] GetIV() {
			// The stored array itself is returned, so a caller who changes it changes this
			// instance's IV.
			byte[] result = IVValue;
			return result;
		}

		public override void GenerateKey() {
			A(AsymmetricKeys.p(base.KeySize / 8));
		}

		public override void GenerateIV() {
			// BlockSize is 512 bits, so each new IV is 64 bytes.
			SetIV(AsymmetricKeys.p(base.BlockSize / 8));
		}

		public override ICryptoTransform CreateDecryptor(byte[] rgbKey, byte[] rgbIV) {
			return new WideBlockDecryptor(rgbKey, rgbIV, ModeValue, PaddingValue, m_sequenceNumber);
		}

		public override ICryptoTransform CreateEncryptor(byte[] rgbKey, byte[] rgbIV) {
			ICryptoTransform result = new WideBlockEncryptor(rgbKey, rgbIV, ModeValue, PaddingValue, m_sequenceNumber);
			return result;
		}
	}

	internal sealed class WideBlockEncryptor : EncryptTransformBase {
		private CbcCore m_stateValues = new CbcCore();

		/// <summary>
		/// The 64s here are the 512-bit block size in bytes.
		/// </summary>
		internal WideBlockEncryptor(byte[] key, byte[] iv, CipherMode cipherMode, PaddingMode paddingMode, long sequenceNumber) : base(iv, 64, 64, cipherMode, paddingMode, 64) {
			m_stateValues.c(key, iv, sequenceNumber);
			acq = true;
			aby = true;
			abz = true;
		}

		protected override void AdvanceCounter() {
			// The encryptor steps its core with N and the decryptor with S.
			m_stateValues.N(acf);
		}
	}

	internal sealed class WideBlockDecryptor : DecryptTransformBase {
		private CbcCore m_stateValues = new CbcCore();

		internal WideBlockDecryptor(byte[] key, byte[] iv, CipherMode cipherMode, PaddingMode paddingMode, long sequenceNumber) : base(iv, 64, 64, cipherMode, paddingMode, 64) {
			m_stateValues.c(key, iv, sequenceNumber);
			acq = true;
			aby = true;
			abz = true;
		}

		protected override void AdvanceCounter() {
			m_stateValues.S(acf);
		}
	}
}
