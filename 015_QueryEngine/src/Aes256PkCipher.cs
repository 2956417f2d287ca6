/*
 * Encrypts strings through a yDO instance with a fixed 32-byte key, and builds that key either
 * from derived key material or from a decoded key string.
 */
using System;

namespace QueryEngine
{
	internal sealed class Aes256PkCipher : CipherProvider
	{
		private Aes256PkCipher(byte[] key, bool isNew)
		{
			this.cipher = new yDO();

			this.key = key;
			this.isNew = isNew;
		}

		public static Aes256PkCipher FromLegacyKey(string keyText)
		{
			// Derives 48 bytes, but the key uses only the first 32.
			var material = CipherProvider.DeriveKey(keyText, 48);
			var key = new byte[32];
			Clock.p(material, 0, key, 0, 32);

			var result = new Aes256PkCipher(key, false);

			return result;
		}
		public static Aes256PkCipher FromKeyString(string keyText)
		{
			try
			{
				var bytes = StringHelper.Mh(keyText);

				// A decoded value is used directly only when it has at least 32 bytes, and then
				// only its first 32 bytes. A shorter value, or any exception, falls through to
				// FromLegacyKey, which builds an instance whose AlgorithmName reports "AES256PK"
				// rather than "AES256PKNEW".
				if (bytes != null && bytes.Length >= 32)
				{
					var key = new byte[32];
					Clock.p(bytes, 0, key, 0, 32);

					var cipherProvider = new Aes256PkCipher(key, true);

					return cipherProvider;
				}
			}
			catch (Exception ex)
			{
			}

			var result = Aes256PkCipher.FromLegacyKey(keyText);

			return result;
		}
		public override string Encrypt(string text)
		{
			var data = StringHelper.gb(text, "utf-8");
			var output = cipher.o(key, data);
			var result = StringHelper.Mn(output);

			return result;
		}
		public override string Decrypt(string text)
		{
			var data = StringHelper.Mh(text);
			var output = this.cipher.i(this.key, data);
			var result = StringHelper.gj(output, "utf-8");

			return result;
		}

		public override string AlgorithmName()
		{
			var result = this.isNew ? "AES256PKNEW" : "AES256PK";

			return result;
		}

		public override void ReleaseTransforms()
		{
		}

		private readonly byte[] key;
		private readonly yDO cipher;
		private readonly bool isNew;
	}
}
