/*
 * Decrypt sets up a RijndaelCipher with key size h and PKCS7 padding, using c as the key and e as
 * the IV. It then processes all of b in one final-block call.
 */
using System.Security;
using System.Security.Cryptography;

namespace Ciphers
{
	internal sealed class SymmetricDecryptor
	{
		public static byte[] Decrypt(byte[] b, byte[] c, byte[] e, int h)
		{
			// When SettingNode.IsVerbose is set, the method throws before any cipher is created.
			if (SettingNode.IsVerbose)
			{
				throw new CryptographicException(CertificateSlot.ResolveString(15L, 6, 417223216));
			}
			SymmetricAlgorithm rijndael = new RijndaelCipher();
			FileReadStream.ConfigureKeySize<SymmetricAlgorithm>(rijndael, h, 844, 848);
			StreamCryptoAdapter.ApplyPadding<SymmetricAlgorithm>(rijndael, PaddingMode.PKCS7, '\'', 76);
			ICryptoTransform cryptoTransform = CryptoTransformFactory.CreateEncryptor<SymmetricAlgorithm>(rijndael, c, e, 429, 423) as ICryptoTransform;
			return cryptoTransform.TransformFinalBlock(b, 0, b.Length);
		}

		[SecuritySafeCritical]
		static SymmetricDecryptor()
		{
			ResourceProvider.RegisterResourceResolver();
		}
	}
}
