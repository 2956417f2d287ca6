/*
 * Decrypts a Base64 string with a text password used as a Rijndael key in ECB mode with PKCS7
 * padding, returning the raw plaintext bytes. Passwords shorter than 16 characters are padded with
 * spaces by PadKey first.
 */
using System;
using System.Text;
using System.Security.Cryptography;

namespace TwitterConnector
{
    class CryptoHelper
    {

        /// <summary>
        /// 解密字符串
        /// </summary>
        /// <param name="password">密钥</param>
        /// <param name="cipherText">要解密的字符串</param>
        /// <returns>解密后的字节</returns>
        public static byte[] Decrypt(string password, string cipherText)
        {

            // Passwords longer than 16 characters are rejected before any decryption is attempted.
            if (password.Length > 16)
            {
                throw new Exception("The password of decrypt should be less than 16 bit.");
            }
            if (password.Length < 16)
            {
                // For example, "abc" becomes "abc" followed by 13 spaces, giving 16 characters and
                // so 16 UTF-8 key bytes when every character is ASCII.
                password = PadKey(password, ' ', 16);
            }
            try
            {
                byte[] keys = System.Text.Encoding.UTF8.GetBytes(password);
                System.Security.Cryptography.RijndaelManaged rDel = new System.Security.Cryptography.RijndaelManaged();
                rDel.Key = keys;
                rDel.Mode = System.Security.Cryptography.CipherMode.ECB;
                rDel.Padding = System.Security.Cryptography.PaddingMode.PKCS7;
                System.Security.Cryptography.ICryptoTransform cTransform = rDel.CreateDecryptor();
                byte[] inputByteArray = Convert.FromBase64String(cipherText);
                return cTransform.TransformFinalBlock(inputByteArray, 0, inputByteArray.Length);
            }
            catch (Exception ex)
            {
                // Bad Base64, a wrong key or bad padding all end up here, rethrown as a plain
                // Exception that carries only the inner message.
                throw new Exception("Unable to decrypt value: " + ex.Message);
            }
        }

        /// <summary>
        /// Appends padChar until the result reaches length; a value already at or beyond length
        /// comes back unchanged.
        /// </summary>
        public static string PadKey(string value, char padChar, int length)
        {
            string result = value;
            for (int index = value.Length; index < length; index++)
            {
                result = result + padChar;
            }
            return result;
        }
    }
}
