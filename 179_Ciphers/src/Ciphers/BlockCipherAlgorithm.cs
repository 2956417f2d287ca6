/*
 * Configures a symmetric algorithm with a fixed 128-bit key, a 64-bit block, CBC mode and no
 * padding, and hands out transforms. Encryption goes to EncryptTransform2 and decryption to
 * Logger, each given the key, the IV and the mode and padding current at the time of the call.
 */
using System.Security;
using System.Security.Cryptography;
namespace Ciphers
{
	internal class BlockCipherAlgorithm : CipherBase
	{
		public BlockCipherAlgorithm()
		{
			// The KeySizes step of 0 makes min and max the only legal value, so 128 is the only
			// key size and 64 the only block size.
			LegalKeySizesValue = new KeySizes[] { new KeySizes(128, 128, 0) };
			LegalBlockSizesValue = new KeySizes[] { new KeySizes(64, 64, 0) };
			BlockSizeValue = 64;
			FeedbackSizeValue = 64;
			KeySizeValue = 128;
			ModeValue = CipherMode.CBC;
			PaddingValue = PaddingMode.None;
		}
		
		public override ICryptoTransform CreateDecryptor(byte[] b, byte[] c)
		{
			return new Logger(b, c, ModeValue, PaddingValue);
		}
		
		public override ICryptoTransform CreateEncryptor(byte[] b, byte[] c)
		{
			return new EncryptTransform2(b, c, ModeValue, PaddingValue);
		}
		
		public override void GenerateKey()
		{
			SetKey(CryptoHelper2.GenerateRandomBytes(KeySizeValue / 8));
		}
		
		public override void GenerateIV()
		{
			// The IV length comes from FeedbackSizeValue: 64 / 8 gives 8 bytes, one block.
			SetIV(CryptoHelper2.GenerateRandomBytes(FeedbackSizeValue / 8));
		}
		
		public override void SetKey(byte[] b)
		{
		    base.SetKey(b);
		}

		[SecuritySafeCritical]
		static BlockCipherAlgorithm()
		{
			ResourceProvider.RegisterResourceResolver();
		}
	}
}
