/*
 * Converts a string to and from Base64 text protected by the Windows data protection API. Encrypt
 * turns UTF-8 bytes into protected bytes and then into Base64; Decrypt reverses each step. Decrypt
 * succeeds only with the same entropy string and the same localMachine choice that were used when
 * encrypting.
 */
namespace meltevik {
	class ProtectedValue {
		public static string Encrypt(string value, string entropy, bool localMachine) {
			try {
				byte[] plainBytes   = System.Text.Encoding.UTF8.GetBytes(value);
				byte[] entropyBytes = System.Text.Encoding.UTF8.GetBytes(entropy);
				// When localMachine is true, the machine-wide scope is used; when it is false, the
				// protection is tied to the current user's account.
				byte[] encryptedBytes = System.Security.Cryptography.ProtectedData.Protect(plainBytes, entropyBytes, localMachine ? System.Security.Cryptography.DataProtectionScope.LocalMachine : System.Security.Cryptography.DataProtectionScope.CurrentUser);
				return System.Convert.ToBase64String(encryptedBytes);
			} catch (System.Exception ex) {
				// Any failure, including a null value or entropy, is rethrown as a plain Exception
				// carrying only the inner message. The original exception type and stack are not
				// kept.
				throw new System.Exception("Unable to encrypt value: " + ex.Message);
			}
		}

		public static string Decrypt(string value, string entropy, bool localMachine) {
			try {
				// The input must be Base64 text as produced by Encrypt. Malformed text fails here
				// and is reported through the catch below.
				byte[] encryptedBytes = System.Convert.FromBase64String(value);
				byte[] entropyBytes   = System.Text.Encoding.UTF8.GetBytes(entropy);
				byte[] plainBytes = System.Security.Cryptography.ProtectedData.Unprotect(encryptedBytes, entropyBytes, localMachine ? System.Security.Cryptography.DataProtectionScope.LocalMachine : System.Security.Cryptography.DataProtectionScope.CurrentUser);
				return System.Text.Encoding.UTF8.GetString(plainBytes);
			} catch (System.Exception ex) {
				throw new System.Exception("Unable to encrypt value: " + ex.Message);
			}
		}
	}
}
