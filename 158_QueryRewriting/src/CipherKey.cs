/*
 * Holds the IV and key for a cipher. Unencrypted instances keep both fields null. Encrypted ones
 * get a fresh 32-byte Iv and a 32-byte Key, taken from the decoded key text or, when none is
 * given, from a built-in value. Default is an unencrypted instance, or null if building it throws.
 */
using System;
namespace QueryRewriting
{
    class CipherKey : BaseCipher
    {
        public readonly bool IsEncrypted;
        public readonly byte[] Iv;
        public readonly byte[] Key;
        private static CipherKey CreateDefault() { try { return new CipherKey(null, false); } catch (Exception) { return null; } }
        public CipherKey(string keyText, bool encrypted)
        {
            IsEncrypted = encrypted;
            if (!IsEncrypted) { Iv = null; Key = null; }
            else
            {
                // Iv comes from DataTypeConverter.RandomBytes on every construction, whatever
                // keyText holds.
                Iv = DataTypeConverter.RandomBytes(32); byte[] keyBytes = null;
                // A key text that fails to decode is rejected rather than replaced by the built-in key.
                if (!StringUtil.IsNullOrEmpty(keyText)) { try { keyBytes = StringUtil.DecodeBytes(keyText); } catch (Exception e) { throw new ArgumentException("The encryption key could not be decoded.", nameof(keyText), e); } }
                // This branch runs only for null or empty key text. If decrypting the built-in
                // value throws, the error is swallowed and Key stays null.
                if (keyBytes == null)
                {
                    byte[] seed = new byte[] { 0, 0, 0, 0, 0, 0, 0 }; byte[] defaultKey = null;
                    try
                    { defaultKey = CryptoHelper.DecryptToBytes(StringUtil.GetString(seed), "ENCRYPTED_DEFAULT_KEY_PLACEHOLDER"); }
                    catch (Exception) { }
                    Key = defaultKey;
                }
                else if (keyBytes.Length == 32) { Key = keyBytes; }
                else if (keyBytes.Length > 32)
                {
                    // Longer keys keep only their first 32 bytes; for example, a 48-byte key loses
                    // its last 16.
                    Key = new byte[32];
                    ArrayUtil.Copy(keyBytes, 0, Key, 0, Math.Min(keyBytes.Length, 32));
                }
                else
                {
                    // A 16-byte key reports 256 expected bits against 128 actual bits.
                    throw CacheErrorFactory.Create(ErrorCode.NotSupported, "The encryption key length is invalid. The provided key must be {0} bits, but the actual length is {1} bits.", new object[] { 256, keyBytes.Length * 8 });
                }
            }
        }
        public void Clear() { }
        public static CipherKey Default = CreateDefault();
    }
}
