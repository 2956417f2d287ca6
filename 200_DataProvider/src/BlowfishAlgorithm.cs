/*
 * Sets up Blowfish with 64-bit blocks, a 128-bit default key, CBC mode and no padding, and builds
 * encryptor and decryptor objects that carry the current mode, padding and feedback size. Random
 * keys and IVs are sized from those settings.
 */
using System.Security.Cryptography;

namespace DataProvider
{
	internal class BlowfishAlgorithm : ISymmetricKeySetup
	{
		public BlowfishAlgorithm()
		{
			LegalKeySizesValue = new KeySizes[1]
			{
				new KeySizes(ByteConstants.AllowShortKeys ? 32 : 112, 448, 1)
			};
			LegalBlockSizesValue = new KeySizes[1]
			{
				new KeySizes(64, 64, 0)
			};
			BlockSizeValue = 64;
			FeedbackSizeValue = 64;
			KeySizeValue = 128;
			ModeValue = CipherMode.CBC;
			PaddingValue = PaddingMode.None;
		}

		public override ICryptoTransform CreateDecryptor(byte[] key, byte[] iv)
		{
			ICryptoTransform result = new BlowfishDecryptor(key, iv, ModeValue, PaddingValue, FeedbackSizeValue);
			return result;
		}

		public override ICryptoTransform CreateEncryptor(byte[] key, byte[] iv)
		{
			ICryptoTransform result = new BlowfishEncryptor(key, iv, ModeValue, PaddingValue, FeedbackSizeValue);
			return result;
		}

		public override void GenerateKey()
		{
			// With the default 128-bit key this asks for 16 random bytes.
			SetKey(ArrayUtil.GetRandomBytes(KeySizeValue / 8));
		}

		public override void GenerateIV()
		{
			SetIV(ArrayUtil.GetRandomBytes(BlockSizeValue / 8));
		}

		public override void SetKey(byte[] key)
		{
			base.SetKey(key);
		}
	}
}
