/*
 * Turns a short password into a 16-byte AES key, then encrypts a byte array to Base64 text or
 * decrypts Base64 text back to bytes. Encrypt and Decrypt build the key the same way through
 * PadWithChar, so data is read back only with the same password.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Security.Cryptography;
using System.Text;

namespace ur190W
{
    class AesEcbCipher
    {
        /// <summary>
        /// The first argument is the password that becomes the key. The second is the data that
        /// gets encrypted.
        /// </summary>
        public static string Encrypt(string str, byte[] key)
        {
            if (str.Length > 16) { throw new Exception("The password of encrypt should be less than 16 bit."); } //秘密鍵が16byteを超えていたらエラー
            // A 5-character password gains 11 trailing spaces, giving 16 characters and, for ASCII
            // text, a 128-bit key.
            if (str.Length < 16) { str = PadWithChar(str, ' ', 16); } //16byteに足りないとこ' 'で埋める

            string base64Str;
            try
            {
                //Key
                byte[] bytesOfPassword = Encoding.UTF8.GetBytes(str);
                //暗号化
                RijndaelManaged crypto = new RijndaelManaged();
                crypto.Key = bytesOfPassword;
                crypto.Mode = CipherMode.ECB; //暗号モード
                crypto.Padding = PaddingMode.PKCS7; //パディング
                ICryptoTransform encryptor = crypto.CreateEncryptor();
                // PKCS7 padding lets input of any length go through in one final block, so 20
                // bytes come out as 32.
                byte[] encrypted = encryptor.TransformFinalBlock(key, 0, key.Length);
                base64Str = Convert.ToBase64String(encrypted, 0, encrypted.Length);
            }
            catch (Exception ex)
            { throw new Exception("Unable to decrypt value: " + ex.Message); }
            return base64Str;
        }

        /// <summary>
        /// Here s is the Base64 text, and the password is padded exactly as in Encrypt.
        /// </summary>
        public static byte[] Decrypt(string str, string s)
        {
            if (str.Length > 16) { throw new Exception("The password of decrypt should be less than 16 bit."); } //秘密鍵が16byteを超えていたらエラー
            if (str.Length < 16) { str = PadWithChar(str, ' ', 16); } //16byteに足りないとこ' 'で埋める
            
            byte[] decrypted;
            try
            {
                //Key
                byte[] bytesOfPassword = Encoding.UTF8.GetBytes(str);
                //復号化
                RijndaelManaged crypto = new RijndaelManaged();
                crypto.Key = bytesOfPassword;
                crypto.Mode = CipherMode.ECB; //暗号モード
                crypto.Padding = PaddingMode.PKCS7; //パディング
                ICryptoTransform decryptor = crypto.CreateDecryptor();
                byte[] encrypted = Convert.FromBase64String(s);
                // The padding is removed here, so the result has the original byte length.
                decrypted = decryptor.TransformFinalBlock(encrypted, 0, encrypted.Length);
            }
            catch (Exception ex)
            { throw new Exception("Unable to decrypt value: " + ex.Message); }

            return decrypted;
        }
        
        public static string PadWithChar(string str, char b, int a)
        {
            string s;
            s = str;
            // Appends b until the string reaches length a. A string already that long is returned
            // unchanged.
            for (int i = str.Length; i < a; i++)
            { s += b; }
            return s;
        }
    }
}
