/*
 * Wraps Windows data protection to turn a string into a Base64 token and back, using a scope
 * string as extra entropy.
 */
using System;
using System.Text;

namespace djo160V {
	internal class DataProtectionApi {
		public static string Encrypt(string clearText, string scope, bool useMachineScope) {

			try {
					byte[] clearBytes = System.Text.Encoding.UTF8.GetBytes(clearText);
					
					// The scope text becomes the entropy, so Decrypt must get the same scope
					// string and the same machine/user flag or Unprotect fails.
					byte[] entropy = System.Text.Encoding.UTF8.GetBytes(scope);
					byte[] encryptedBytes = System.Security.Cryptography.ProtectedData.Protect(clearBytes,entropy,
					useMachineScope ? System.Security.Cryptography.DataProtectionScope.LocalMachine : System.Security.Cryptography.DataProtectionScope.CurrentUser);
					
					return System.Convert.ToBase64String(encryptedBytes);
			}
			catch(Exception vE) {
			    // Any failure, including a null argument, is rethrown as a plain Exception
			    // carrying only the original message.
			    throw new Exception("Unable to encrypt value: " + vE.Message);
			}
		}
		
		public static string Decrypt(string encryptedText, string scope, bool useMachineScope) {
			  
			
			try {
					// Input that isn't valid Base64 fails here and is reported through the same
					// decrypt error.
					byte[] encryptedBytes = System.Convert.FromBase64String(encryptedText);
					
					byte[] entropy = System.Text.Encoding.UTF8.GetBytes(scope);
					
					byte[] clearBytes = System.Security.Cryptography.ProtectedData.Unprotect(encryptedBytes,entropy,
					useMachineScope ? System.Security.Cryptography.DataProtectionScope.LocalMachine : System.Security.Cryptography.DataProtectionScope.CurrentUser);
					return System.Text.Encoding.UTF8.GetString(clearBytes);
				}
				catch(Exception vE) {
				    throw new Exception("Unable to decrypt value: " + vE.Message);
				}
		}
	}
}
