/*
 * Encrypts a byte array into a Base64 string and decrypts such a string back into bytes, using
 * Rijndael in ECB mode with PKCS7 padding. Both directions build the key the same way,
 * right-padding the password with spaces to 16 characters through PadString, so DecryptBytes
 * recovers data only under the password given to Encrypt.
 */
using System;
using System.Text;
using System.Security.Cryptography;

namespace QueryEngine
{
    internal class AesEcbCipher
    {
        public static string Encrypt(string password, byte[] data)
        {
            if (password.Length > 16)
            {
                throw new Exception("The password of encrypt should be less than 16 bit.");
            }
            // Shorter passwords are padded with spaces, so "abc" and "abc " produce the same key.
            if (password.Length < 16)
            {
                password = PadString(password, ' ', 16);
            }
            try
            {
                byte[] keyBytes = Encoding.UTF8.GetBytes(password);

                RijndaelManaged rijndael = new RijndaelManaged();
                rijndael.Key = keyBytes;
                rijndael.Mode = CipherMode.ECB;
                rijndael.Padding = PaddingMode.PKCS7;
                ICryptoTransform ictE = rijndael.CreateEncryptor();
                // PKCS7 always adds 1 to 16 bytes, so a 20-byte input yields 32 bytes of
                // ciphertext.
                byte[] outB = ictE.TransformFinalBlock(data, 0, data.Length);
                return Convert.ToBase64String(outB, 0, outB.Length);
            }
            catch (Exception ex)
            {
                throw new Exception("Unable to decrypt value: " + ex.Message);
            }
        }
        public static byte[] DecryptBytes(string password, string encryptedText)
        {
            if (password.Length > 16)
            {
                throw new Exception("The password of decrypt should be less than 16 bit.");
            }
            if (password.Length < 16)
            {
                password = PadString(password, ' ', 16);
            }
            try
            {
                byte[] keyBytes = Encoding.UTF8.GetBytes(password);
                RijndaelManaged rijndael = new RijndaelManaged();
                rijndael.Key = keyBytes;
                rijndael.Mode = CipherMode.ECB;
                rijndael.Padding = PaddingMode.PKCS7;
                ICryptoTransform ictD = rijndael.CreateDecryptor();
                // Malformed Base64 throws here and is rewrapped by the catch below like any other
                // failure.
                byte[] encrypted = Convert.FromBase64String(encryptedText);
                // The PKCS7 padding is stripped here, so the original byte count comes back.
                return ictD.TransformFinalBlock(encrypted, 0, encrypted.Length);
            }
            catch (Exception ex)
            {
                throw new Exception("Unable to decrypt value: " + ex.Message);
            }
        }
        /// <summary>
        /// A value already at or past length is returned unchanged.
        /// </summary>
        public static string PadString(string value, char padChar, int length)
        {
            string x = value;
            for (int index = value.Length; index < length; index++)
            {
                x = x + padChar;
            }
            return x;
        }
    }
}
