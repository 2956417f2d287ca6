/*
 * Offers string encryption helpers: Encrypt and DecryptBytes drive a CipherEngine with a key
 * padded to 16 chars, and ProtectString and UnprotectString wrap the Windows data protection API,
 * with caller-supplied entropy and Base64 text. Every method except PadRight reports errors
 * through ExceptionConverter with an ErrorRecord. Text from ProtectString is read back only by
 * UnprotectString given the same entropy and encryptAll flag, and ProtectedData runs only on
 * Windows.
 */
using System;
using System.Text;
using System.Security;
using EvdeFen.Sql;

namespace QueryRewriting
{
    class StringCrypto
    {
        private static CipherSettings settings = new CipherSettings();

        public static string Encrypt(string key, byte[] value)
        {
            // Keys over 16 chars are rejected before any cipher work and shorter ones are
            // space-padded, so the engine always receives 16 chars: "abc" becomes "abc" plus 13
            // spaces.
            if (key.Length > 16)
            {
                throw ExceptionConverter.WrapRecord(new ErrorRecord("The password of encrypt should be less than 16 bit."));
            }
            else if (key.Length < 16)
            {
                key = PadRight(key, ' ', 16);
            }

            try
            {
                    CipherEngine aes = new CipherEngine();
                    var keyBytes = StringUtil2.gl(key, "utf-8");
                    aes.A(keyBytes, 0, keyBytes.Length);
                    aes.dCC(1);
                    aes.dCi(0);
                    aes.I(value);
                    aes.UU();
                    var bytes = aes.l();
                    string result = StringUtil2.vq(bytes);
                    return result;
            }
            catch (Exception ex)
            {
                // Failures inside the cipher calls are rethrown with the original exception
                // attached.
                throw ExceptionConverter.WrapWithRecord(ex, new ErrorRecord("Unable to decrypt value: " + ex.Message));
            }
        }

        public static byte[] DecryptBytes(string key, string value)
        {
            if (key.Length > 16)
            {
                throw ExceptionConverter.WrapRecord(new ErrorRecord("The password of decrypt should be less than 16 bit."));
            }
            else if (key.Length < 16)
            {
                key = PadRight(key, ' ', 16);
            }

            try
            {
               
                    CipherEngine aes = new CipherEngine();
                    aes.dCC(1);
                    aes.dCi(0);
                    // The padded key string goes to N directly, whereas Encrypt passes
                    // StringUtil2.gl output to A.
                    aes.N(key);
                    aes.I(StringUtil2.vl(value));
                    aes.Uf();
                    var bytes = aes.l();
                    return bytes;
            }
            catch (Exception ex)
            {
                throw ExceptionConverter.WrapWithRecord(ex, new ErrorRecord("Unable to decrypt value: " + ex.Message));
            }
        }

        /// <summary>
        /// encryptAll picks LocalMachine scope, which any account on the machine can unprotect;
        /// otherwise CurrentUser ties the data to the calling user.
        /// </summary>
        public static string ProtectString(string value, string entropy, bool encryptAll)
        {
            try
            {
                // Convert the current value to a byte array.
                byte[] valueBytes = Encoding.UTF8.GetBytes(value);

                // Convert the entropy to a byte array.
                byte[] entropyBytes = Encoding.UTF8.GetBytes(entropy);

                // Create a new password, using the current password and entropy.
                byte[] encryptedData = System.Security.Cryptography.ProtectedData.Protect(
                    valueBytes, entropyBytes, encryptAll ? System.Security.Cryptography.DataProtectionScope.LocalMachine : System.Security.Cryptography.DataProtectionScope.CurrentUser);

                // Base64 makes the protected bytes storable as text; UnprotectString decodes them
                // first.
                return Convert.ToBase64String(encryptedData);
            }
            catch (Exception ex)
            {
                throw ExceptionConverter.WrapWithRecord(ex, new ErrorRecord("Unable to encrypt value: " + ex.Message));
            }
        }

        public static string UnprotectString(string value, string entropy, bool encryptAll)
        {
            try
            {
                // Convert the current password to a byte array.
                byte[] encryptedDataBytes = Convert.FromBase64String(value);
                // Entropy goes through the same UTF-8 encoding as in ProtectString, so the same
                // string yields the same bytes.
                byte[] entropyBytes = Encoding.UTF8.GetBytes(entropy);

                // Decrypt the password.
                byte[] decryptedData = System.Security.Cryptography.ProtectedData.Unprotect(
                    encryptedDataBytes, entropyBytes, encryptAll ? System.Security.Cryptography.DataProtectionScope.LocalMachine : System.Security.Cryptography.DataProtectionScope.CurrentUser);

                return Encoding.UTF8.GetString(decryptedData);
            }
            catch (Exception ex)
            {
                throw ExceptionConverter.WrapWithRecord(ex, new ErrorRecord("Unable to encrypt value: " + ex.Message));
            }
        }

        public static string PadRight(string str, char ch, int count)
        {
            string result = str;
            // A string already count chars long or longer is returned unchanged; PadRight("ab", '
            // ', 4) gives "ab  ".
            for (int i = str.Length; i < count; i++)
            {
                result += ch;
            }

            return result;
        }
    }
}
