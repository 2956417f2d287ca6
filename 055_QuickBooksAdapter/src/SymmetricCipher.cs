/*
 * Wraps the block cipher as a symmetric algorithm whose factory methods pass the current mode and
 * padding to new encryptor or decryptor transforms.
 */
using System.Security.Cryptography;

namespace QuickBooksAdapter {
	internal class SymmetricCipher : SymmetricAlgorithmBase {
		public SymmetricCipher() : base() {
			// Accepts keys from 16 to 32 bytes in 1-byte steps and fixes the block size at 16
			// bytes.
			LegalKeySizesValue = new KeySizes[] { new KeySizes(128, 256, 8) };
			LegalBlockSizesValue = new KeySizes[] { new KeySizes(128, 128, 0) };
			BlockSizeValue = 128;
			FeedbackSizeValue = 128;
			// Defaults to a 32-byte key, CBC mode and no padding.
			KeySizeValue = 256;
			ModeValue = System.Security.Cryptography.CipherMode.CBC;
			PaddingValue = System.Security.Cryptography.PaddingMode.None;
		}

		public override System.Security.Cryptography.ICryptoTransform CreateDecryptor(byte[] a, byte[] b) {
			ICryptoTransform result = new DecryptorTransform(a, b, ModeValue, PaddingValue);
			return result;
		}

		public override System.Security.Cryptography.ICryptoTransform CreateEncryptor(byte[] a, byte[] b) {
			ICryptoTransform result = new EncryptorTransform(a, b, ModeValue, PaddingValue);
			return result;
		}

		public override void GenerateKey() {
			SetKey(RandomSource.GetBytes(KeySizeValue / 8));
		}

		public override void GenerateIV() {
			// Takes the IV length from the feedback size, by default 128 / 8 = 16 bytes, which is
			// one block.
			SetIV(RandomSource.GetBytes(FeedbackSizeValue / 8));
		}

		public override void SetKey(byte[] a) {
			base.SetKey(a);
		}
	}
}
