/*
 * Wraps a het cipher for packet encryption. T picks the suite from a name and derives the key from
 * a password and salt, k turns a payload into IV plus ciphertext, and c reverses that. When
 * cipher.q() is true, j prepares the IV, fixed associated data and, when decrypting, the trailing
 * tag. In that case j(true, ...) must run before k, because k reuses the nonce j stored; otherwise
 * k draws a fresh IV itself.
 */
using System;

namespace rys250J
{
    //加密算法类
    sealed class Xin
    {
        const int TlsAes128GcmSha256 = 0x1301;
        const int TlsAes256GcmSha384 = 0x1302;
        const int TlsRsaWithAes128CbcSha = 0x2F;
        const int TlsRsaWithAes256CbcSha = 0x35;

        het cipher = null;
        byte[] key = null;
        byte[] nonce = null;

        public void T(string cipherName, string password, string salt, bool option)
        {
            try
            {
                // Names are tested from the most to the least specific, and a name that matches
                // none of them falls back to the AES-128-CBC suite.
                if (XYn.lj("AES256GCM", cipherName))
                {
                    cipher = het.T(TlsAes256GcmSha384);
                }
                else if (XYn.lj("AES128GCM", cipherName))
                {
                    cipher = het.T(TlsAes128GcmSha256);
                }
                else if (XYn.lj("AES256", cipherName))
                {
                    cipher = het.T(TlsRsaWithAes256CbcSha);
                }
                else
                {
                    cipher = het.T(TlsRsaWithAes128CbcSha);
                }
            }
            catch (Exception exc)
            {
                throw new htc(exc);
            }

            try
            {
                byte[] saltBytes = XYn.nHa(salt);
                // The key comes from eVV.P with 1024 and sha256 over the password and salt bytes,
                // with cipher.F() as its last argument. It is installed with a null IV before any
                // packet is handled.
                key = eVV.P(1024, "sha256", password, saltBytes, cipher.F());
                cipher.r(key, null);
            }
            catch (System.Security.Cryptography.CryptographicException exc)
            {
                throw new htc(exc);
            }
        }

        //修改报文tag
        public void j(bool encrypting, byte[] packet, int offset, int length)
        {
            if (!cipher.q())
                return;

            int ivLength = cipher.j();

            byte[] iv = null;
            if (encrypting)
            {
                // The fresh IV is kept in nonce so that the following k call encrypts with it.
                nonce = edS.To(ivLength);
                iv = nonce;
            }
            else
            {
                // When decrypting, the IV is the first ivLength bytes of the packet range and the
                // tag is its last cipher.O() bytes, matching the layout that k produces and c
                // reads.
                iv = XYn.q(packet, offset, ivLength);
            }

            byte[] aad = XYn.nHa("NSRUDP_tag");

            byte[] tag = null;
            if (!encrypting)
            {
                tag = XYn.q(packet, offset + length - cipher.O(), cipher.O());
            }

            try
            {
                cipher.c(iv, aad, tag);
            }
            catch (Exception exc)
            {
                throw new htc(exc);
            }
        }

        public byte[] k(byte[] data, int offset, int length)
        {
            try
            {
                int ivLength = cipher.j();
                byte[] iv = nonce;

                if (!cipher.q())
                {
                    iv = edS.To(ivLength);
                }

                cipher.r(key, iv);

                //padding
                int total = 1 + length;
                // One leading byte holds the pad count, then come the zero pad bytes, then the
                // data, so the total is a multiple of the block size. Example: length 20 with
                // 16-byte blocks gives 21, which is 5 over a block, so the pad is 11 and the total
                // is 32 bytes.
                int blockSize = cipher.W() / 8;
                int paddingLength = total % blockSize;

                if (paddingLength != 0)
                {
                    paddingLength = blockSize - paddingLength;
                }

                eAS writer = new eAS();
                writer.nwu(paddingLength);

                if (paddingLength > 0)
                {
                    writer.nwf(new byte[paddingLength]);
                }

                writer.s(data, offset, length);

                byte[] encrypted = cipher.l(writer.T());

                // The output is the IV followed by the cipher output.
                byte[] result = new byte[ivLength + encrypted.Length];
                XWP.h(iv, 0, result, 0, ivLength);
                XWP.h(encrypted, 0, result, ivLength, encrypted.Length);

                return result;
            }
            catch (Exception exc)
            {
                throw new htc(exc);
            }
        }

        public byte[] c(byte[] data, int offset, int length)
        {
            try
            {
                int ivLength = cipher.j();
                byte[] iv = XYn.q(data, offset, ivLength);
                cipher.r(key, iv);

                // The ciphertext excludes the leading IV and, when cipher.q() holds, the trailing
                // cipher.O() tag bytes.
                int cipherLength = length - ivLength;

                if (cipher.q())
                {
                    cipherLength -= cipher.O();
                }

                byte[] encrypted = XYn.q(data, offset + ivLength, cipherLength);

                byte[] decrypted = cipher.d(encrypted);

                //移除padding

                int padding = (0xff & decrypted[0]);

                // The first decrypted byte, read as 0 to 255, is the pad count written by k; the
                // data begins after that byte and the pad bytes.
                int dataStart = padding + 1;

                // This takes the rest of the decrypted buffer after the padding.
                byte[] result = XYn.q(decrypted, dataStart, decrypted.Length - dataStart);

                return result;
            }
            catch (Exception exc)
            {
                throw new htc(exc);
            }
        }
    }
}
