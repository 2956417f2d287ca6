/*
 * Chooses a concrete cipher by algorithm name and supplies the helper that sizes key text into a
 * byte array.
 */
namespace QueryEngine
{
	internal abstract class CipherProvider
	{
		public static CipherProvider Create(string s, string k)
		{
			// Names must match exactly, including case; an unknown name returns null.
			if (s.Equals("AES256"))
			{
				return Aes256CfbCipher.FromKeyMaterial(k);
			}
			if (s.Equals("AES256PK"))
			{
				return Aes256PkCipher.FromLegacyKey(k);
			}
			if (s.Equals("AES256PKNEW"))
			{
				return Aes256PkCipher.FromKeyString(k);
			}
			if (s.Equals("PASSWORD"))
			{
				return PasswordCipher.Create(k);
			}

			return null;
		}

		public static byte[] DeriveKey(string keyText, int size)
		{
			var bytes = StringHelper.Ca(keyText);
			var result = new byte[size];
			// Caps the count at both array lengths; result bytes past it keep the zeros a new
			// array starts with.
			var length = bytes.Length > size ? size : bytes.Length;
			Clock.p(bytes, 0, result, 0, length);

			return result;
		}
        public abstract string AlgorithmName();
        public abstract string Encrypt(string key);
        public abstract string Decrypt(string key);
        public abstract void ReleaseTransforms();
    }
}
