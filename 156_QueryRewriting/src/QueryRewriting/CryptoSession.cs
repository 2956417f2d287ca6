using System;
using System.Security.Cryptography;

namespace QueryRewriting
{
    internal sealed class CryptoSession // AES session encryptor
    {
        private KeyDeriver cipher = null;
        private Byte[] sessionKey = null;
        private byte[] serverIv = null;

        /// <summary> Selects the cipher and derives the session key. </summary>
        public void InitializeCipher(string algorithm, string password, string salt, bool isServer)
        {
            try
            {
                if (StringHelper2.IsEqual("AES256GCM", algorithm))
                {
                    cipher = KeyDeriver.Create(4866);
                }
                else if (StringHelper2.IsEqual("AES128GCM", algorithm))
                {
                    cipher = KeyDeriver.Create(4865);
                }
                else if (StringHelper2.IsEqual("AES256", algorithm))
                {
                    cipher = KeyDeriver.Create(53);
                }
                else // AES128 CBC
                {
                    cipher = KeyDeriver.Create(47);
                }

            }
            catch (Exception ex)
            {
                throw new PgpException(ex);
            }

            try
            {
                byte[] saltBytes = StringHelper2.GetBytes(salt);
                
                sessionKey = Pbkdf1Deriver.DeriveKey(1024, "sha256", password, saltBytes, cipher.GetKeySize()); 
                cipher.Init(sessionKey, null);
            }
            catch (System.Security.Cryptography.CryptographicException cs)
            {
                throw new PgpException(cs);
            }
        }

        public void Authenticate(bool isServer, byte[] data, int offset, int length)
        {
            // authentication is only used by AEAD ciphers
            if (!cipher.IsAead()) return;

            int ivLength = cipher.GetIvLength();
            byte[] iv = null;
            if (isServer) // the server generates the IV
            {
                if (serverIv == null)
                {
                    Byte[] newIv = CryptoEngine.RandomBytes(ivLength);
                    serverIv = newIv;
                }

                iv = serverIv;
            }
            else
            {
                iv = StringHelper2.SubArray(data, offset, ivLength);
            }

            Byte[] aad = StringHelper2.GetBytes("NSRUDP_tag");
            Byte[] tag = null;
            if (!isServer)
            {
                tag = StringHelper2.SubArray(data, offset + length - cipher.GetTagLength(), cipher.GetTagLength());
            }

            try
            {
                cipher.SetAeadParameters(iv, aad, tag);
            }
            catch (Exception pe)
            {
                throw new PgpException(pe);
            }
        }

        public byte[] Encrypt(byte[] data, int offset, int length)
        {
            byte[] ret;
            try
            {
                int ivLength = cipher.GetIvLength();
                byte[] iv = CryptoEngine.RandomBytes(ivLength);
                if (cipher.IsAead())
                {
                    // every segment gets its own IV under the session key
                    serverIv = iv;
                    cipher.SetAeadParameters(iv, StringHelper2.GetBytes("NSRUDP_tag"), null);
                }

                cipher.Init(sessionKey, iv);

                // layout: [padding length][zero padding][data], padded to the block size
                int plainLength = 1 + length;
                int blockSize = cipher.GetBlockSize() / 8;
                int padding = plainLength % blockSize;
                if (padding != 0)
                {
                    padding = blockSize - padding;
                }

                BitBuffer writer = new BitBuffer();

                writer.WriteByte(padding);
                if (padding > 0)
                {
                    writer.WriteBytes(new byte[padding]);
                }

                writer.WriteRange(data, offset, length);

                byte[] encrypted = cipher.Encrypt(writer.ToArray());
                byte[] cipher_text = new byte[ivLength + encrypted.Length];

                ArrayUtil.Copy(iv, 0, cipher_text, 0, ivLength);
                ArrayUtil.Copy(encrypted, 0, cipher_text, ivLength, encrypted.Length);
                ret = cipher_text;
            }
            catch (Exception ex)
            {
                 throw new PgpException(ex);
            }

            return ret;
        }

        public byte[] Decrypt(byte[] data, int offset, int length)
        {
            byte[] val;
            try
            {
                int ivLength = cipher.GetIvLength();
                byte[] iv = StringHelper2.SubArray(data, offset, ivLength);
                cipher.Init(sessionKey, iv);

                int cipherLength = length - ivLength;
                if (cipher.IsAead())
                {
                    cipherLength -= cipher.GetTagLength();
                }

                byte[] cipherText = StringHelper2.SubArray(data, offset + ivLength, cipherLength);
                byte[] plain = cipher.Decrypt(cipherText);

                int padLength = plain[0] & 0xFF;
                int start = padLength + 1;
                val = StringHelper2.SubArray(plain, start, plain.Length - start);
            }
            catch (Exception ex)
            {
                throw new PgpException(ex);
            }

            return val;
        }
    }
}
