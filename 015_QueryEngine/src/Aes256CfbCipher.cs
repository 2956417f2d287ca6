/*
 * Encrypts and decrypts strings with a symmetric algorithm set to CFB mode and zero padding, keyed
 * by a 32-byte key and a 16-byte IV taken from one 48-byte block of derived key material. The
 * encryptor and decryptor are created on first use and reused by later calls. ReleaseTransforms
 * disposes both, and the next call then creates new ones.
 */
using System.Security.Cryptography;

namespace QueryEngine
{
	using System.Security.Cryptography;

	internal sealed class Aes256CfbCipher : CipherProvider
	{
		private Aes256CfbCipher(byte[] key, byte[] iv)
		{
			this.algorithm = ByteFormat.o("aes");
			this.algorithm.Padding = PaddingMode.Zeros;
			this.algorithm.Mode = CipherMode.CFB;

			this.key = key;
			this.iv = iv;
		}

		public static Aes256CfbCipher FromKeyMaterial(string keyText)
		{
			// Asks for 48 bytes so the two offsets below, 0 and 32, line up with the 32-byte key
			// buffer and the 16-byte iv buffer.
			var material = CipherProvider.DeriveKey(keyText, 32 + 16);
			var key = new byte[32];
			var iv = new byte[16];

			Clock.p(material, 0, key, 0, 32);
			Clock.p(material, 32, iv, 0, 16);

			var result = new Aes256CfbCipher(key, iv);

			return result;
		}
		public override string Encrypt(string text)
		{
			var data = StringHelper.gb(text, "utf-8");

			if (encryptor == null)
			{
				encryptor = this.algorithm.CreateEncryptor(this.key, this.iv);
			}

			var output = Transform(data, encryptor);
			var result = StringHelper.Mn(output);

			return result;
		}

		public override string Decrypt(string text)
		{
			var data = StringHelper.Mh(text);

			if (decryptor == null)
			{
				decryptor = this.algorithm.CreateDecryptor(this.key, this.iv);
			}

			var output = Transform(data, decryptor);
			var result = StringHelper.gj(output, "utf-8");

			return result;
		}

		public override string AlgorithmName()
		{
			var result = "AES256";

			return result;
		}

		public override void ReleaseTransforms()
		{
			if (decryptor != null)
			{
				decryptor.Dispose();
				decryptor = null;
			}

			if (encryptor != null)
			{
				encryptor.Dispose();
				encryptor = null;
			}
		}

		private byte[] Transform(byte[] data, ICryptoTransform transform)
		{
			var output = new byte[data.Length];

			var length = data.Length;
			int offset = 0;
			int num3 = 0;

			// Feeds 32-byte chunks while more than 32 bytes remain, so the final call gets 1 to 32
			// bytes, or 0 for empty input: 70 bytes give two chunks and a final 6, while exactly
			// 64 give one chunk and a final 32.
			while (length > 32)
			{
				var num = transform.TransformBlock(data, offset, 32, output, num3);
				length -= 32;
				offset += 32;
				num3 += num;
			}

			var inputBuffer = transform.TransformFinalBlock(data, offset, length);
			Clock.p(inputBuffer, 0, output, num3, length);
			var result = output;

			return result;
		}

		private readonly byte[] key;
		private readonly byte[] iv;
		private readonly SymmetricAlgorithm algorithm;
		private ICryptoTransform encryptor;
		private ICryptoTransform decryptor;
	}

}
