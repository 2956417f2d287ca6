/*
 * Sets up a cipher whose key and block sizes are 128, 192 or 256 bits, defaulting to a 256-bit
 * key, 128-bit block, CBC and no padding. Encryption goes to ExpandedKeyEncryptor and decryption
 * to CipherTransform2, and both receive the block size in bytes.
 */
using System.Security;
using System.Security.Cryptography;

namespace Ciphers
{
	internal class LegacyCipherAlgorithm : CipherBase
	{
		public LegacyCipherAlgorithm()
		{
			LegalKeySizesValue = new KeySizes[] { new KeySizes(128, 256, 64) };
			LegalBlockSizesValue = new KeySizes[] { new KeySizes(128, 256, 64) };
			BlockSizeValue = 128;
			FeedbackSizeValue = 128;
			KeySizeValue = 256;
			ModeValue = CipherMode.CBC;
			PaddingValue = PaddingMode.None;
		}

		public override void GenerateKey()
		{
			SetKey(CryptoHelper2.GenerateRandomBytes(KeySizeValue / 8));
		}

		public override void GenerateIV()
		{
			// The IV length follows FeedbackSizeValue, so the default of 128 bits gives 16 bytes.
			SetIV(CryptoHelper2.GenerateRandomBytes(FeedbackSizeValue / 8));
		}

		public override ICryptoTransform CreateDecryptor(byte[] key, byte[] iv)
		{
			return new CipherTransform2(key, iv, ModeValue, PaddingValue, BlockSizeValue / 8);
		}

		public override ICryptoTransform CreateEncryptor(byte[] key, byte[] iv)
		{
			return new ExpandedKeyEncryptor(key, iv, ModeValue, PaddingValue, BlockSizeValue / 8);
		}

		[SecuritySafeCritical]
		static LegacyCipherAlgorithm()
		{
			ResourceProvider.RegisterResourceResolver();
		}
	}
}
