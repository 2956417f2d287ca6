/*
 * Passes data through two layers of block ciphering built by CreateCipher. Encrypt ciphers the
 * data under a session key and IV from GenerateRandomBytes, ciphers that session key under the
 * master key with a zeroed 16-byte IV, and joins the IV, the ciphertext and the wrapped key in
 * that order. Decrypt reads no such layout: it splits one key-material array into an IV and two
 * keys and runs DecryptBlock twice. Any step given a null or empty key returns an empty array.
 */
namespace DataProvider
{
	internal class AuthenticatedCipher
	{
		public byte[] Encrypt(byte[] data, byte[] masterKey)
		{
			byte[] zeroIv = new byte[16];
			byte[] sessionKey = this.GenerateRandomBytes(32);
			byte[] iv = this.GenerateRandomBytes(16);
			byte[] wrappedKey = EncryptBlock(sessionKey, zeroIv, masterKey);
			byte[] cipherText = EncryptBlock(data, iv, sessionKey);
			// Layout: bytes 0 to 15 are the IV, then cipherText, then wrappedKey.
			byte[] result = Concat(iv, cipherText, wrappedKey);
			return result;
		}

		public byte[] Decrypt(byte[] data, byte[] keyMaterial)
		{
			byte[] iv = new byte[16];
			byte[] salt = Slice(keyMaterial, 0, 16);
			byte[] innerKey = Slice(keyMaterial, 16, 32);
			// keyMaterial must hold at least 48 bytes, because the outer key is everything after
			// offset 48. An 80-byte array gives a 16-byte salt, a 32-byte inner key and a 32-byte
			// outer key. Under 48 bytes the length is negative, so creating the array throws.
			byte[] outerKey = Slice(keyMaterial, 48, keyMaterial.Length - 16 - 32);
			// The inner layer uses the first 16 key-material bytes as its IV. The outer layer then
			// uses the zeroed iv.
			byte[] inner = DecryptBlock(data, salt, innerKey);
			byte[] result = DecryptBlock(inner, iv, outerKey);
			return result;
		}

		private byte[] GenerateRandomBytes(int length)
		{
			SslFinishedMessage generator = new SslFinishedMessage();
			generator.bye(length);
			generator.F();
			byte[] result = generator.T();
			return result;
		}

		private byte[] Concat(byte[] first, byte[] second, byte[] third)
		{
			byte[] buffer = new byte[first.Length + second.Length + third.Length];
			Clock.U(first, 0, buffer, 0, first.Length);
			Clock.U(second, 0, buffer, first.Length, second.Length);
			Clock.U(third, 0, buffer, first.Length + second.Length, third.Length);
			byte[] result = buffer;
			return result;
		}

		private byte[] Slice(byte[] source, int offset, int length)
		{
			byte[] buffer = new byte[length];
			Clock.U(source, offset, buffer, 0, length);
			byte[] result = buffer;
			return result;
		}

		private byte[] EncryptBlock(byte[] data, byte[] iv, byte[] key)
		{
			// A null or empty key returns an empty array without creating a cipher. An empty key
			// therefore makes the whole Encrypt or Decrypt step yield empty output.
			bool noKey = key == null || key.Length <= 0;
			byte[] result;
			if (noKey)
			{
				result = new byte[0];
			}
			else
			{
				SslKeyProvider cipher = this.CreateCipher();
				cipher.r(data);
				cipher.B(iv);
				cipher.W(key);
				cipher.m();
				result = cipher.I();
			}
			return result;
		}

		private byte[] DecryptBlock(byte[] data, byte[] iv, byte[] key)
		{
			bool noKey = key == null || key.Length <= 0;
			byte[] result;
			if (noKey)
			{
				result = new byte[0];
			}
			else
			{
				// Set up the same way as EncryptBlock; only the call after W(key) differs.
				SslKeyProvider cipher = this.CreateCipher();
				cipher.r(data);
				cipher.B(iv);
				cipher.W(key);
				cipher.W();
				result = cipher.I();
			}
			return result;
		}

		private SslKeyProvider CreateCipher()
		{
			SslKeyProvider cipher = new SslKeyProvider();
			cipher.U(2);
			cipher.p(3);
			SslKeyProvider result = cipher;
			return result;
		}
	}
}
