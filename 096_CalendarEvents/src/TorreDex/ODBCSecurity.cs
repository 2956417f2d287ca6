/*
 * Wraps Cipher so that a failed encryption or decryption returns false instead of throwing. The
 * overloads that take no key use KeyValue.
 */
using System.Web.UI;
using CalendarEvents;

namespace TorreDex
{
    #region ODBCSecurity

    internal sealed class ODBCSecurity
    {
        /// <summary>
        /// Default key shared by the key-less Encrypt and Decrypt overloads.
        /// </summary>
        private static string KeyValue = "<encryption-key>";

        public static bool Encrypt(string encryptString, out string encrypted)
        {
            return Encrypt(encryptString, KeyValue, out encrypted);
        }
        public static bool Encrypt(string encryptString, string encryptKey, out string encrypted)
        {
            // Assigned before the try block so callers get an empty string, not an unassigned
            // value, when Cipher throws.
            encrypted = string.Empty;
            try
            {
                encrypted = Cipher.Encrypt(encryptString, encryptKey, true);
                return true;
            }
            catch
            {
                return false;
            }
        }
        public static bool Decrypt(string decryptString, out string decrypted)
        {
            return Decrypt(decryptString, KeyValue, out decrypted);
        }
        public static bool Decrypt(string decryptString, string decryptKey, out string decrypted)
        {
            decrypted = string.Empty;
            try
            {
                decrypted = Cipher.Decrypt(decryptString, decryptKey, true);
                return true;
            }
            catch
            {
                return false;
            }
        }
        public static bool IsSecurityKey(string keyword)
        {
            // Case-insensitive match against OdbcConfig.EncryptedFields. Returns false when the
            // list has no match or is empty.
            foreach (string key in OdbcConfig.EncryptedFields)
                if (StringUtil2.EqualsIgnoreCase(key, keyword))
                {
                    return true;
                }
            return false;
        }
    }

    #endregion
}
