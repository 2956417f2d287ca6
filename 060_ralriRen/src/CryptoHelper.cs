/*
 * Static helpers that turn bytes or strings into protected forms and back: Rijndael in ECB mode
 * keyed from a short password, Rijndael in CBC mode with a caller-supplied key and IV, SHA-1 and
 * HMAC-SHA1 digests, and Windows DPAPI protection tied to the current user or the machine. Each
 * method works alone and keeps no state. Encrypt results come back as Base64 text, while
 * DecryptEcb takes Base64 and DecryptCbc takes raw bytes. Failures inside the cryptography calls
 * are rethrown as plain Exception objects that carry only the inner message.
 */
using System;
using System.Text;
using System.Security.Cryptography;

namespace ralriRen {
   internal class CryptoHelper {
      public static string EncryptEcb(string password, byte[] data) {
         byte[] key;
         RijndaelManaged cipher;
         ICryptoTransform transform;
         byte[] encrypted;
         string result;
         // Passwords longer than 16 characters are refused. Shorter ones are padded with spaces to
         // 16, so "abc" becomes "abc" followed by 13 spaces.
         bool flag = password.Length <= 16;
         if (!flag) {
            throw new Exception(
               "The password of encrypt should be less than 16 bit.");

         }
         flag = password.Length >= 16;
         if (!flag) {
            password = PadRight(password, ' ', 16);
         }
         try {
            // The key is the UTF-8 bytes of the padded password. Sixteen ASCII characters give a
            // 16-byte, 128-bit key, but each non-ASCII character adds bytes. A byte count other
            // than 16, 24 or 32 makes the Key setter throw, and the catch below rewraps that
            // exception.
            key = Encoding.UTF8.GetBytes(password);
            cipher = new RijndaelManaged();
            cipher.Key = key;
            cipher.Mode = CipherMode.ECB;
            // PKCS7 always adds padding, so the output is the input length rounded up to the next
            // multiple of 16. For example, 10 bytes give 16, and 16 bytes give 32, which Base64
            // encodes as 44 characters.
            cipher.Padding = PaddingMode.PKCS7;
            transform = cipher.CreateEncryptor();
            encrypted = transform.TransformFinalBlock(data, 0, data.Length);
            result = Convert.ToBase64String(encrypted, 0, encrypted.Length);
         } catch (Exception ex) {
            // The new exception keeps only the message text. The original exception is not
            // attached as InnerException, so its type and stack are lost.
            throw new Exception("Unable to decrypt value: " + ex.Message);
         }
         return result;

      }

      public static byte[] Sha1Hash(byte[] data) {
         try {
            SHA1 sha = new SHA1CryptoServiceProvider();
            return sha.ComputeHash(data);
         } catch (Exception) {
            throw new Exception("Hash SHA1 data failed,");
         }
      }

      public static byte[] HmacSha1(byte[] data, byte[] key) {
         try {
            // The second argument selects the framework's managed SHA-1 implementation. The
            // 20-byte result depends on both the key and the data.
            HMACSHA1 hmac = new HMACSHA1(key, true);
            return hmac.ComputeHash(data);
         } catch (Exception) {
            throw new Exception("Hash SHA1 data failed,");
         }
      }

      public static byte[] DecryptEcb(string password, string data) {
         byte[] key;
         RijndaelManaged cipher;
         ICryptoTransform transform;
         byte[] encrypted, decrypted, result;
         // Derives the key exactly as EncryptEcb does, so the same password reverses that method's
         // output; data must be the Base64 text EncryptEcb returned.
         bool flag = password.Length <= 16;
         if (!flag) {
            throw new Exception(
               "The password of decrypt should be less than 16 bit.");

         }
         flag = password.Length >= 16;
         if (!flag) {
            password = PadRight(password, ' ', 16);
         }
         try {
            key = System.Text.Encoding.UTF8.GetBytes(password);
            cipher = new RijndaelManaged();
            cipher.Key = key;
            cipher.Mode = CipherMode.ECB;
            cipher.Padding = PaddingMode.PKCS7;
            transform = cipher.CreateDecryptor();
            encrypted = Convert.FromBase64String(data);
            // A wrong key or altered text normally fails the PKCS7 padding check here and surfaces
            // as the wrapped exception.
            decrypted = transform.TransformFinalBlock(encrypted, 0, encrypted.Length);
            result = decrypted;
         } catch (Exception ex) {
            throw new Exception("Unable to decrypt value: " + ex.Message);
         }
         return result;

      }

      public static string EncryptCbc(byte[] data, byte[] iv, byte[] key) {
         try {
            RijndaelManaged cipher = new RijndaelManaged();
            cipher.IV = iv;
            cipher.Key = key;
            cipher.Mode = CipherMode.CBC;
            cipher.Padding = PaddingMode.PKCS7;
            // The key must be 16, 24 or 32 bytes, and the IV must be 16 bytes for the default
            // block size; otherwise the setters above throw into the catch.
            byte[] encrypted = cipher.CreateEncryptor().TransformFinalBlock(
               data, 0, data.Length);
            byte[] combined = null;
            // The output layout is the IV bytes followed by the ciphertext, Base64-encoded as one
            // string. A 16-byte IV and 32 bytes of ciphertext give 48 bytes, or 64 characters.
            combined = new byte[encrypted.Length + iv.Length];
            Buffer.BlockCopy(iv, 0, combined, 0, iv.Length);
            Buffer.BlockCopy(encrypted, 0, combined, iv.Length, encrypted.Length);
            return Convert.ToBase64String(combined);
         } catch (Exception ex) {
            throw new Exception("Unable to decrypt value: " + ex.Message);
         }
      }

      public static string DecryptCbc(byte[] data, byte[] iv, byte[] key) {
         try {
            RijndaelManaged cipher = new RijndaelManaged();
            cipher.IV = iv;
            cipher.Key = key;
            cipher.Mode = CipherMode.CBC;
            cipher.Padding = PaddingMode.PKCS7;
            // Skips the first 16 bytes, matching the IV prefix EncryptCbc writes, but decrypts
            // with the iv argument rather than that prefix. The data must be raw bytes, so
            // EncryptCbc output needs Base64 decoding first. Data shorter than 16 bytes gives a
            // negative count and throws.
            byte[] decrypted = cipher.CreateDecryptor().TransformFinalBlock(
               data, 16, data.Length - 16);
            return Encoding.UTF8.GetString(decrypted);
         } catch (Exception ex) {
            throw new Exception("Unable to decrypt value: " + ex.Message);
         }
      }

      public static string Protect(string value, string entropy, bool machineScope) {
         try {
            byte[] data = Encoding.UTF8.GetBytes(value);
            byte[] entropyBytes = Encoding.UTF8.GetBytes(entropy);
            // Entropy is mixed into the protection, so Unprotect needs the same entropy string and
            // the same scope. LocalMachine output can be read by any account on the machine, while
            // CurrentUser output can be read only by the same user.
            byte[] protectedData = ProtectedData.Protect(data, entropyBytes,
               machineScope ? DataProtectionScope.LocalMachine
               : DataProtectionScope.CurrentUser);
            return Convert.ToBase64String(protectedData);
         } catch (Exception ex) {
            throw new Exception("Unable to encrypt value: " + ex.Message);
         }
      }

      public static string Unprotect(string value, string entropy, bool machineScope) {
         try {
            byte[] data = Convert.FromBase64String(value);
            byte[] entropyBytes = Encoding.UTF8.GetBytes(entropy);
            // Throws, and the catch rewraps, when the entropy, scope or account differs from the
            // one Protect used, or when value is not valid Base64.
            byte[] plain = ProtectedData.Unprotect(data, entropyBytes,
               machineScope ? DataProtectionScope.LocalMachine
               : DataProtectionScope.CurrentUser);
            return Encoding.UTF8.GetString(plain);
         } catch (Exception ex) {
            throw new Exception("Unable to encrypt value: " + ex.Message);
         }
      }

      public static string PadRight(string value, char padChar, int length) {
         string result = value;
         int count = value.Length;
         // Appends one padChar per pass until the length is reached. A value already at or past
         // the length comes back unchanged; for example, "ab" padded to 4 gives "ab" followed by
         // two spaces.
         while (count < length) {
            result = result + padChar;
            count++;
         }
         return result;
      }

   }

}
