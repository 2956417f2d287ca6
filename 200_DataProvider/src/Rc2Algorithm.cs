/*
 * Configures an RC2 SymmetricAlgorithm with a 64-bit block, CBC mode and no padding by default. It
 * hands key, IV, mode, padding and feedback size to the RC2 transforms. The smallest legal key
 * size is 8 or 112 bits, depending on ByteConstants.eki, and sizes rise in steps of 8 up to 128.
 */
using System.Security.Cryptography;

namespace DataProvider {
	internal class Rc2Algorithm : SymmetricAlgorithmBase {
		public Rc2Algorithm () : base() {
			KeySizes[] aks = new KeySizes[1];
			aks[0] = new KeySizes(ByteConstants.eki ? 8 : 112, 128, 8);
			this.LegalKeySizesValue = aks;

			KeySizes[] baks = new KeySizes[1];
			baks[0] = new KeySizes(64,64,0);
			this.LegalBlockSizesValue = baks;

			this.BlockSizeValue = 64;
			this.FeedbackSizeValue = 64;
			this.KeySizeValue = 64;
			this.ModeValue = CipherMode.CBC;
			this.PaddingValue = PaddingMode.None;
		}

		/// <summary>
		/// The length passed along is the current size in bits over 8, so the default key size of
		/// 64 gives 8 bytes.
		/// </summary>
		public override void GenerateKey () {
			this.SG(ArrayUtil.bp(KeySizeValue / 8));
		}

		public override void GenerateIV () {
			this.Sy(ArrayUtil.bp(BlockSizeValue / 8));
		}

		public override ICryptoTransform CreateDecryptor(byte[] rgbKey, byte[] rgbIV) {
			ICryptoTransform decrypto = new Rc2DecryptTransform(rgbKey, rgbIV, ModeValue, PaddingValue, FeedbackSizeValue);
			return decrypto;
		}

		// Creates an object for encryption
		public override ICryptoTransform CreateEncryptor(byte[] rgbKey, byte[] rgbIV) {
			ICryptoTransform encrypto = new Rc2EncryptTransform(rgbKey, rgbIV, ModeValue, PaddingValue, FeedbackSizeValue);
			return encrypto;
		}
	}
}
