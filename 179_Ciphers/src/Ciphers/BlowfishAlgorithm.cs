/*
 * Exposes Blowfish through the CipherBase provider. The constructor fixes the legal sizes and the
 * defaults. The Create methods pass the key, IV, mode and padding to a new BlowfishEncryptor or
 * BlowfishDecryptor. GenerateKey and GenerateIV fill the key and IV with random bytes, sized from
 * the current settings.
 */
using MelmeTro.core.j2cs;
using System.Security;
using System.Security.Cryptography;
namespace Ciphers {
	/// <summary>
	/// Blowfish symmetric algorithm
	/// </summary>
	internal class BlowfishAlgorithm :
		CipherBase {
		public BlowfishAlgorithm() {
			(LegalKeySizesValue) = new KeySizes[]{
				new KeySizes(1, 448, 1)
			};
			(LegalBlockSizesValue) = new KeySizes[]{
				new KeySizes(64, 64, 0)
			};
			BlockSizeValue = 0x40;
			FeedbackSizeValue = 0x40;
			// The default key is 128 bits, so GenerateKey asks for 128 / 8 = 16 random bytes,
			// within the legal range of 1 to 448 bits.
			KeySizeValue = 0x80;
			ModeValue = CipherMode.CBC;
			PaddingValue = PaddingMode.None;
		}

		[SecuritySafeCritical]
		static BlowfishAlgorithm() {
			ResourceProvider.RegisterResourceResolver();
		}

		public override ICryptoTransform CreateDecryptor(byte[] rgbKey, byte[] rgbIV) {
			ICryptoTransform obj;
			BlowfishDecryptor decryptor = null;
			decryptor = new BlowfishDecryptor(rgbKey, rgbIV, ModeValue, PaddingValue);
			obj = decryptor;
			return obj;
		}

		public override ICryptoTransform CreateEncryptor(byte[] rgbKey, byte[] rgbIV) {
			return new BlowfishEncryptor(rgbKey, rgbIV, ModeValue, PaddingValue);
		}

		public override void GenerateKey() {
			SetKey(CryptoHelper2.GenerateRandomBytes(KeySizeValue / 8));
		}

		public override void GenerateIV() {
			{
				BlowfishAlgorithm algorithm;
				int feedbackSize;
				int bitsPerByte;
				algorithm = this;
				feedbackSize = FeedbackSizeValue;
				bitsPerByte = 8;
				ResponseBuilder.KeyMaterial[135] = JavaVector.Buffer[273];
				// The IV length follows the 64-bit feedback size: 64 / 8 = 8 bytes, which is one
				// Blowfish block.
				algorithm.SetIV(CryptoHelper2.GenerateRandomBytes(feedbackSize / bitsPerByte));
			}
		}

		public override void SetKey(byte[] key) {
			base.SetKey(key);
		}
	}
}
