/*
 * Delegates encryption to AesEcbCipher with the stored password. Text is converted on the way in
 * with StringHelper.CX, and bytes on the way out with StringHelper.Cs.
 */
namespace QueryEngine
{
	internal sealed class PasswordCipher : CipherProvider
	{
		public PasswordCipher(string password)
		{
			this.password = password;
		}

		public static PasswordCipher Create(string keyText)
		{
			var cipherProvider = new PasswordCipher(keyText);

			return cipherProvider;
		}

		public override string Encrypt(string text)
		{
			var result = AesEcbCipher.Encrypt(this.password, StringHelper.CX(text));

			return result;
		}

		public override string Decrypt(string text)
		{
			var result = StringHelper.Cs(AesEcbCipher.DecryptBytes(this.password, text));

			return result;
		}

		public override string AlgorithmName()
		{
			var result = "PASSWORD";

			return result;
		}

		/// <summary>
		/// Holds no transforms, so there is nothing to release.
		/// </summary>
		public override void ReleaseTransforms()
		{
		}

		private readonly string password;
	}
}
