/*
 * Configures a SymmetricAlgorithm with a fixed 128-bit block, 128 to 256-bit keys, and defaults of
 * a 256-bit key, CBC mode and no padding. GenerateKey and GenerateIV get random bytes from
 * CryptoHelper2 and store them through SetKey and SetIV. Decryptors and encryptors come from two
 * separate transform classes, which receive the caller's key and IV plus the current mode and
 * padding.
 */
#pragma warning disable

namespace Ciphers
{
	internal class RijndaelCipher : CipherBase
	{
		public RijndaelCipher() : base()
		{
			// A 64-bit step from 128 to 256 allows exactly 128, 192 and 256-bit keys.
			base.LegalKeySizesValue = new global::System.Security.Cryptography.KeySizes[]
			{
				new global::System.Security.Cryptography.KeySizes(128, 256, 64)
			};
			base.LegalBlockSizesValue = new global::System.Security.Cryptography.KeySizes[]
			{
				new global::System.Security.Cryptography.KeySizes(128, 128, 0)
			};
			BlockSizeValue = 128;
			FeedbackSizeValue = 128;
			KeySizeValue = 256;
			ModeValue = global::System.Security.Cryptography.CipherMode.CBC;
			PaddingValue = global::System.Security.Cryptography.PaddingMode.None;
		}

		public override void GenerateKey()
		{
			// The byte count follows the key size in bits, so the default 256 / 8 gives a 32-byte
			// key.
			this.SetKey(CryptoHelper2.GenerateRandomBytes(KeySizeValue / 8));
		}

		public override void GenerateIV()
		{
			// The IV length is taken from the feedback size, and the default 128 / 8 gives 16
			// bytes, matching the 128-bit block.
			this.SetIV(CryptoHelper2.GenerateRandomBytes(FeedbackSizeValue / 8));
		}

		public override global::System.Security.Cryptography.ICryptoTransform CreateDecryptor(global::System.Byte[] rgbKey, global::System.Byte[] rgbIV)
		{
			return new global::Ciphers.BlockCipherTransform2(rgbKey, rgbIV, ModeValue, PaddingValue) as global::System.Security.Cryptography.ICryptoTransform;
		}

		public override global::System.Security.Cryptography.ICryptoTransform CreateEncryptor(global::System.Byte[] rgbKey, global::System.Byte[] rgbIV)
		{
			return new global::Ciphers.KeyedCipherTransform(rgbKey, rgbIV, ModeValue, PaddingValue) as global::System.Security.Cryptography.ICryptoTransform;
		}

		[global::System.Security.SecuritySafeCritical]
		static RijndaelCipher()
		{
			ResourceProvider.RegisterResourceResolver();
		}
	}
}
