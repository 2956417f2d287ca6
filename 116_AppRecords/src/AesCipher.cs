/*
 * Sets AES parameters on top of CipherBase and creates encrypt and decrypt transforms from the
 * current mode and padding. Generated keys and IVs come from RandomGenerator and are stored as
 * copies.
 */
namespace App.Records
{
	internal class AesCipher : CipherBase
	{


		public AesCipher() : base()
		{
			// KeySizes(128, 256, 0x40) allows 128, 192 and 256-bit keys, while the block size is
			// fixed at 128 bits.
			LegalKeySizesValue = new System.Security.Cryptography.KeySizes[] { new System.Security.Cryptography.KeySizes(128, 256, 0x40) };
			LegalBlockSizesValue = new System.Security.Cryptography.KeySizes[] { new System.Security.Cryptography.KeySizes(128, 128, 0) };
			BlockSizeValue = 128;
			FeedbackSizeValue = 128;

			KeySizeValue = 256;
			ModeValue = System.Security.Cryptography.CipherMode.CBC;
			PaddingValue = System.Security.Cryptography.PaddingMode.None;
		}

		public override void GenerateKey()
		{
			// With the default 256-bit key this draws 32 bytes.
			SetKey(RandomGenerator.GetBytes(KeySizeValue / 8));
		}

		public override void GenerateIV()
		{
			// The IV length follows the feedback size, not the block size: 128 bits, or 16 bytes,
			// by default.
			SetIV(RandomGenerator.GetBytes(FeedbackSizeValue / 8));
		}

		public override System.Security.Cryptography.ICryptoTransform CreateDecryptor(byte[] key, byte[] iv)
		{
			var transform = new AesDecryptTransform(key, iv, ModeValue, PaddingValue);
			return transform;
		}

		public override System.Security.Cryptography.ICryptoTransform CreateEncryptor(byte[] key, byte[] iv)
		{
			// Mode and padding are passed by value when the transform is created, so later changes
			// to this object do not reach an existing transform.
			var transform = new AesEncryptTransform(key, iv, ModeValue, PaddingValue);
			return transform;
		}
	}
}
