/*
 * Sets up a symmetric algorithm defaulting to CBC mode, no padding, 64-bit blocks and 128-bit
 * keys, and fills keys and IVs with random bytes sized from those settings; transforms come from
 * keyed block classes given the current mode and padding.
 */
using MelmeTro;
using System.Security.Cryptography;

namespace Ciphers
{
	internal class SymmetricCipher2 : CipherBase
	{
		[System.Security.SecuritySafeCritical]
		static SymmetricCipher2()
		{
			// Runs once before the type is first used, so the resolver is registered before any
			// instance exists.
			ResourceProvider.RegisterResourceResolver();
		}

		public SymmetricCipher2() : base()
		{
			// Legal sizes run from 8 to 2048 bits in steps of 8, so only whole bytes.
			this.LegalKeySizesValue = new KeySizes[] { new KeySizes(8,2048,8) }; 
			this.LegalBlockSizesValue = new KeySizes[] { new KeySizes(8,2048,8) }; 

			this.BlockSizeValue = 64; 
			this.FeedbackSizeValue = 64;
			this.KeySizeValue = 128;	//bits

			this.ModeValue = CipherMode.CBC;
			this.PaddingValue = PaddingMode.None;
			return;
		}

		public override void GenerateKey()
		{
			SetKey(CryptoHelper2.GenerateRandomBytes(KeySizeValue / 8));
		}

		public override void GenerateIV()
		{
			// IV length follows the feedback size rather than the block size: 64 / 8 gives 8 bytes
			// by default.
			SetIV(CryptoHelper2.GenerateRandomBytes(FeedbackSizeValue / 8));
		}

		public override ICryptoTransform CreateDecryptor(byte[] rgbKey, byte[] rgbIV)
		{
			return new KeyedBlockEncryptor(rgbKey, rgbIV, ModeValue, PaddingValue);
		}

		public override ICryptoTransform CreateEncryptor(byte[] rgbKey, byte[] rgbIV)
		{
		return new KeyedBlockDecryptor( rgbKey, rgbIV, ModeValue, PaddingValue);
		}

		internal sealed class DecodeCache
		{
			internal string Text;
			internal bool IsReady;
		}
	}
}
