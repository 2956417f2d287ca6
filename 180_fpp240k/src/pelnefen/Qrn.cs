/*
 * Configures a symmetric block cipher with 128-bit blocks, 128-, 192- or 256-bit keys (default
 * 256), CBC mode and no padding. Its encryptor and decryptor are built as QrK and Qre from the
 * current mode, padding and feedback settings.
 */
using System.Security.Cryptography;

namespace pelnefen
{
	internal class Qrn : SymmetricCipherBase
	{
		public Qrn()
		{
			LegalKeySizesValue = new KeySizes[1]
			{
				new KeySizes(128, 256, 64)
			};
			LegalBlockSizesValue = new KeySizes[1]
			{
				new KeySizes(128, 128, 0)
			};
			BlockSizeValue = 128;
			FeedbackSizeValue = 128;
			KeySizeValue = 256;
			ModeValue = CipherMode.CBC;
			PaddingValue = PaddingMode.None;
		}

		public override void GenerateKey()
		{
			// Sizes are in bits, so the default 256-bit key passes 32 to QeP.AL, and the IV passes
			// 16.
			Dz(QeP.AL(KeySizeValue / 8));
		}

		public override void GenerateIV()
		{
			Di(QeP.AL(BlockSizeValue / 8));
		}

		public override ICryptoTransform CreateDecryptor(byte[] rgbKey, byte[] rgbIV)
		{
			ICryptoTransform result = new Qre(rgbKey, rgbIV, ModeValue, PaddingValue, FeedbackSizeValue);
			return result;
		}

		public override ICryptoTransform CreateEncryptor(byte[] rgbKey, byte[] rgbIV)
		{
			ICryptoTransform result = new QrK(rgbKey, rgbIV, ModeValue, PaddingValue, FeedbackSizeValue);
			return result;
		}
	}
}
