/*
 * Configures a block cipher with 64-bit blocks, a 128-bit default key, CBC mode and no padding,
 * and passes key, IV, mode and padding to CipherEncryptor for encryption or CipherTransform for
 * decryption.
 */
using System.Security.Cryptography;

namespace Codec
{
	internal class BlockCipher : Base64Helpers
	{
		public BlockCipher()
		{
			LegalKeySizesValue = new KeySizes[] { new KeySizes(8, 2048, 8) };
			LegalBlockSizesValue = new KeySizes[] { new KeySizes(8, 2048, 8) };
			BlockSizeValue = 64;
			FeedbackSizeValue = 64;
			KeySizeValue = 128;
			ModeValue = CipherMode.CBC;
			PaddingValue = PaddingMode.None;
		}

		public override void GenerateKey()
		{
			SetKey(CryptoSetup.GenerateRandomBytes(KeySizeValue / 8));
		}

		public override void GenerateIV()
		{
			// The IV length follows the feedback size, so 64 / 8 gives an 8-byte IV, one block
			// long.
			SetIV(CryptoSetup.GenerateRandomBytes(FeedbackSizeValue / 8));
		}

		public override ICryptoTransform CreateDecryptor(byte[] b,byte[] c)
		{
			return new CipherTransform(b, c, ModeValue, PaddingValue);
		}

		public override ICryptoTransform CreateEncryptor(byte[] b,byte[] c)
		{
			return new CipherEncryptor(b, c, ModeValue, PaddingValue);
		}
	}
}
