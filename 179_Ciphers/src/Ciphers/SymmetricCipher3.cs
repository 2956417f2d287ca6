/*
 * Symmetric algorithm with a fixed 64-bit block and keys from 8 to 128 bits, defaulting to CBC
 * without padding; its factories pass key, IV, mode and padding to CbcEncryptor or CfbDecryptor.
 */
using System.Collections;
using System.Security;
using System.Security.Cryptography;

namespace Ciphers
{
	internal class SymmetricCipher3 : CipherBase
	{
		internal sealed class KeyRegistry
		{
			internal ArrayList Entries;

			internal ArrayList Labels;

			internal KeyRegistry()
			{
			}
		}

		[SecuritySafeCritical]
		static SymmetricCipher3()
		{
			ResourceProvider.RegisterResourceResolver();
		}

		public SymmetricCipher3()
		{
			LegalKeySizesValue = new KeySizes[1] { new KeySizes(8, 128, 8) };
			LegalBlockSizesValue = new KeySizes[1] { new KeySizes(64, 64, 0) };
			BlockSizeValue = 64;
			FeedbackSizeValue = 64;
			KeySizeValue = 64;
			ModeValue = CipherMode.CBC;
			PaddingValue = PaddingMode.None;
		}

		public override void GenerateKey()
		{
			// The default 64-bit key size yields 8 random bytes.
			SetKey(CryptoHelper2.GenerateRandomBytes(KeySizeValue / 8));
		}

		public override void GenerateIV()
		{
			SetIV(CryptoHelper2.GenerateRandomBytes(FeedbackSizeValue / 8));
		}

		public override ICryptoTransform CreateDecryptor(byte[] rgbKey, byte[] rgbIV)
		{
			// The same decryptor serves every mode, because CfbDecryptor chooses its block routine
			// from ModeValue.
			return new CfbDecryptor(rgbKey, rgbIV, ModeValue, PaddingValue);
		}

		public override ICryptoTransform CreateEncryptor(byte[] rgbKey, byte[] rgbIV)
		{
			return new CbcEncryptor(rgbKey, rgbIV, ModeValue, PaddingValue);
		}
	}
}
