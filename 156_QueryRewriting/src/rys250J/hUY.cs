/*
 * Decrypts base64 cipher text with AES (including GCM), DES or 3DES, chosen by the algorithm name
 * given to F. Data arrives in pieces through nKK and is buffered. The first ivLength bytes form
 * the IV, and everything after them is passed through the selected cipher, with nDf making the
 * last call with final set. Plaintext goes to the target processor's mo when F was given one;
 * otherwise it accumulates in result, which T returns. d performs the same decryption on a stream.
 * F must run first, because it picks the cipher object and the ivLength that the other methods
 * rely on.
 */
namespace rys250J
{
    /// <summary>
    /// The symmetric encryptor and decryptor.
    /// </summary>
    /// <remarks>
    /// Use this class to do the cipher/decipher work.
    /// </remarks>
    internal sealed class hUY : hUg
    {
        /// <summary>
        /// Processor that receives the plaintext; when it is null, the plaintext is kept in result
        /// instead.
        /// </summary>
        private hjm output;

        private hSB desCipher;

        private hAZ aesCipher;

        private hSc tripleDesCipher;

        /// <summary>
        /// 16 bytes for AES, 12 for AES GCM, and 8 for DES and 3DES.
        /// </summary>
        private int ivLength;

        /// <summary>
        /// 0 while the IV is still being collected; 1 once the IV is set and cipher text is being
        /// decrypted.
        /// </summary>
        private int state;

        private XYZ buffer = new XYZ();

        /// <summary>
        /// Holds the IV bytes gathered across nKK calls until there are ivLength of them.
        /// </summary>
        private XYZ iv = new XYZ();

        private hXc decryptedText = new hXc();

        private XYc result = new XYc();

        public hUY() : base(null, new object())
        {
        }

        /// <summary>
        /// Start to decrypt. 
        /// </summary>
        public void F(hjm target, XYZ key, string algorithm)
        {
            output = target;
            result.e();
            int keySize;
            
            if (target != null) 
            {
                q(((hjW)target).W());
            }

            base.S.c(algorithm);
            iv.s();
            decryptedText.c();

            e("Starting to decrypt data.");
            e(WD("Algorithm: {0}.", algorithm));

            state = 0;
            
            if (r()) 
            {
                aesCipher = new hAZ(null, new object());

                // The key size defaults to 128 and is raised when the name tests as AES192 or
                // AES256 through z.
                keySize = 128;
                
                if (z(base.S.V(), "AES192")) 
                {
                    keySize = 192;
                }

                if (z(base.S.V(), "AES256")) 
                {
                    keySize = 256;
                }

                aesCipher.e(4);
                aesCipher.y(keySize);
                aesCipher.G(key.j());
                ivLength = 16;
                
                // GCM names shorten the IV to 12 bytes and change the cipher settings before any
                // data arrives.
                if (i()) {
                    ivLength = 12;
                    
                    aesCipher.d(true);
                    aesCipher.b(128);
                    aesCipher.s(6);
                }
            }
            else if (hjW.b(base.S.V(), "DES")) 
            {
                // Single DES is used only when the DES test passes, and it throws when eBg.D is
                // set.
                if (eBg.D) 
                {
                    throw new htc("DES is not supported in FIPS compliant mode.");
                } 
                else 
                {
                    desCipher = new hSB(null, new object());

                    desCipher.e(4);
                    desCipher.G(key.j());
                    ivLength = 8;
                }
            } else {
                // Any name that is neither AES nor DES is treated as 3DES, which requires edS.Qb()
                // to be true.
                if (!edS.Qb()) 
                {
                    throw new htc("3DES is not supported in FIPS compliant mode.");
                } 
                else
                {
                    tripleDesCipher = new hSc(null, new object());

                    tripleDesCipher.e(4);
                    tripleDesCipher.G(key.j());
                    ivLength = 8;
                }
            }
        }

        ///<param name="content">The base64 encoded cipher text.</param>
        public override void nKK(string content)
        {
            // Each piece is base64-decoded on its own and appended to buffer before it is
            // processed.
            hBm decoder = new hBm(null, elw);

            decoder.d(XYn.nHa(content));
            decoder.q(1);
            decoder.h();
            buffer.j(decoder.V());

            ProcessBuffer(false);

        }

        /// <summary>
        /// Read the IV from the input and decrypt the rest of it to the output. 
        /// </summary>
        public void d(eLm input, eLm target)
        {
            // The stream must start with exactly ivLength bytes of IV; a short read throws before
            // any decryption takes place.
            byte[] ivBytes = new byte[ivLength];
            int read = input.nuB(ivBytes);
            if (read != ivBytes.Length) 
            {
                throw new htc("Cannot read IV");
            }

            if (r()) 
            {
                aesCipher.l(ivBytes);
                aesCipher.lv(input);
                aesCipher.lj(target);
                aesCipher.Kl();
            }
            else if (hjW.b(base.S.V(), "DES")) 
            {
                if (eBg.D) 
                {
                    throw new htc("DES is not supported in FIPS compliant mode.");
                } 
                else 
                {
                    desCipher.l(ivBytes);
                    desCipher.lv(input);
                    desCipher.lj(target);
                    desCipher.Kl();
                }
            } else {
                if (!edS.Qb()) 
                {
                    throw new htc("3DES is not supported in FIPS compliant mode.");
                } 
                else 
                {
                    tripleDesCipher.l(ivBytes);
                    tripleDesCipher.lv(input);
                    tripleDesCipher.lj(target);
                    tripleDesCipher.Kl();
                }
            }
        }

        public override void nDf()
        {
            // The final call passes any leftover buffered bytes with final set. If the IV never
            // completed, nothing reaches the cipher.
            ProcessBuffer(true);
            e("Decrypting finished.");
            z(WD("Decrypt result: {0}", decryptedText.V()));

        }

        ///<returns>
        /// The raw decrypted content.
        ///</returns>
        public byte[] T()
        {
            byte[] decrypted = result.s();
            return decrypted;
        }

        ///<param name="final">Finish buffering the content, resolve remained data
        ///whose size is less than the decryption algorithm block</param>
        private void ProcessBuffer(bool final)
        {
            // Works on a copy of all the buffered bytes.
            int length = buffer.A();
            XYZ data = new XYZ();
            data.s(buffer.j(), length);

            WO(buffer, length);

            int count;
            if (state == 0)
            {
                // In state 0 only the bytes still missing from the IV are taken. Example: with
                // ivLength 16, 10 IV bytes already held and 20 new bytes, count is 6; the IV
                // completes, state becomes 1, and the other 14 bytes are decrypted in the same
                // call. With only 4 new bytes the IV stays short and nothing is decrypted.
                count = data.A() > ivLength - iv.A() ? ivLength - iv.A() : data.A();
                if (count > 0) 
                {
                    iv.r(data.j(), count);
                    WO(data, count);
                }

                if (iv.A() == ivLength) 
                {
                    SetIv(iv.j());
                    state = 1;
                }
            }

            // Once the IV is set, every later call goes straight to Decrypt, including the final
            // call from nDf.
            if (state == 1)
            {
                Decrypt(data.j(), final);
            }
        }

        ///<param name="ivBytes">The initialization vector.</param>
        private void SetIv(byte[] ivBytes)
        {
            if (r()) 
            {
                aesCipher.l(ivBytes);
            }
            else if (hjW.b(base.S.V(), "DES")) 
            {
                if (eBg.D) 
                {
                    throw new htc("DES is not supported in FIPS compliant mode.");
                } 
                else 
                {
                    desCipher.l(ivBytes);
                }
            } else {
                if (!edS.Qb()) 
                {
                    throw new htc("3DES is not supported in FIPS compliant mode.");
                } 
                else 
                {
                    tripleDesCipher.l(ivBytes);
                }
            }
        }

        /// <summary>
        /// Uses the same algorithm test order as F, so it reaches the cipher object that F created.
        /// </summary>
        private void Decrypt(byte[] data, bool final)
        {
            byte[] plain = null;
            if (r()) 
            {
                plain = aesCipher.V(data, final);
            }
            else if (hjW.b(base.S.V(), "DES")) 
            {
                if (eBg.D) 
                {
                    throw new htc("DES is not supported in FIPS compliant mode.");
                } 
                else 
                {
                    plain = desCipher.V(data, final);
                }
            } else {
                if (!edS.Qb()) 
                {
                    throw new htc("3DES is not supported in FIPS compliant mode.");
                } 
                else 
                {
                    plain = tripleDesCipher.V(data, final);
                }
            }

            // An empty plaintext from the cipher produces no output and nothing in result.
            if (plain.Length > 0) 
            {
                AppendResult(plain);

                // Plaintext goes to the target at position 0 as text, or is added to result as
                // bytes when there is no target.
                if (output != null) 
                {
                    output.mo(0, XYn.nHQ(plain));
                } else {
                    result.W(plain);
                }
            }
        }

        ///<param name="data">The decrypted content.</param>
        private void AppendResult(byte[] data)
        {
            // Decrypted text is kept for the log line in nDf only when W() is set and nDB() equals
            // 3.
            if (this.W() != null && this.W().nDB() == 3) 
            {
                decryptedText.G(XYn.nHQ(data));
            }
        }
    }
}
