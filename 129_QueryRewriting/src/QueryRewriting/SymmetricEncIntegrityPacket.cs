/*
 * Encrypts or decrypts an integrity-protected packet body with m_Ctx in CFB mode without padding.
 * The body starts with a prefix of m_KeySize + 2 bytes whose last two bytes repeat the two before
 * them. It ends with a 22-byte trailer: the marker bytes 211 and 20 followed by 20 bytes of
 * Checksum output. Unlike the plain packet, m_Ctx is not rebuilt after the prefix, and a version
 * byte of 1 precedes the body. Checksum is created in Decrypt or PrepareEncrypt and fed the prefix
 * and every body byte in order; when encrypting, Finish or EncryptTo append the marker and
 * Checksum output before the last cipher call. When decrypting, FillBuffer or DecryptTo hold the
 * last 22 processed bytes back in m_PrevBuf, and VerifyIntegrity, called after all data, compares
 * them.
 */
using System;
namespace QueryRewriting
{
    /// <summary>A symmetrically encrypted integrity protected data packet.</summary>
    /// <remarks>
    /// A symmetrically encrypted integrity protected data packet.
    /// <br />This class is final.
    /// </remarks>
    internal sealed class SymmetricEncIntegrityPacket : IEncryptionStream
    {
        /// <summary>
        /// Parsed by Reset, which accepts only 1; WriteContents writes it as one byte.
        /// </summary>
        private int m_Version;
        private int m_KeySize;
        private bool m_IsDecrypt;
        private RsaCipher m_Ctx;
        /// <summary>
        /// Bytes waiting at the start of m_CipherBuf. After each non-final FillBuffer round, fewer
        /// than m_KeySize of them remain.
        /// </summary>
        private int m_PendingLen;
        /// <summary>
        /// Fed by Len.k and Len.H in the same order as the data passes through. A call made out of
        /// order, or twice, changes the value VerifyIntegrity compares.
        /// </summary>
        internal RsaCipher Checksum;
        private ByteBuffer m_Data = new ByteBuffer();
        /// <summary>
        /// Holds the prefix after PrepareEncrypt, or the bytes Decrypt processed past the prefix
        /// when a whole body is decrypted.
        /// </summary>
        private ByteBuffer m_PrevBuf0 = new ByteBuffer();
        /// <summary>
        /// Processed output held back during decryption; its last 22 bytes are kept for
        /// VerifyIntegrity.
        /// </summary>
        private ByteBuffer m_PrevBuf = new ByteBuffer();
        /// <summary>
        /// Twice the 131072-byte read size. Fewer than m_KeySize bytes remain after a non-final
        /// round, so the next read always fits behind them.
        /// </summary>
        private byte[] m_CipherBuf = new byte[262144];

        public SymmetricEncIntegrityPacket()
        {
            this.O(18);
            m_Version = 1;
            m_IsDecrypt = false;
            m_KeySize = 0;
            m_PendingLen = 0;
        }

        /// <summary>Gets the version of the packet.</summary>
        /// <returns>The version of the packet.</returns>
        public int ReadVersion()
        {
            this.H();
            int GNR = m_Version;
            return GNR;
        }

        /// <summary>Gets the encrypted data bytes of the body.</summary>
        /// <returns>The encrypted data bytes of the body.</returns>
        public byte[] GetData()
        {
            this.H();
            byte[] GNR = m_Data.O();
            return GNR;
        }

        /// <summary>Gets the length of the encrypted data of the body.</summary>
        /// <returns>The length of the encrypted data of the body.</returns>
        public int GetDataLength()
        {
            this.H();
            int GNR = m_Data.e();
            return GNR;
        }

        /// <summary>Gets the number of header bytes that precede the encrypted data in the body.</summary>
        /// <returns>The number of header bytes of the body.</returns>
        public override int GetVersion()
        {
            // 1, matching the one version byte WriteContents puts before m_Data.
            int GNR = 1;
            return GNR;
        }

        /// <summary>
        /// Prepares decryption of the packet body with the given key and algorithm
        /// and checks the key against the encrypted prefix.
        /// </summary>
        /// <param name="key">Symmetric key with which to decrypt the data.</param>
        /// <param name="offset">Offset of the key.</param>
        /// <param name="algorithm">Symmetric algorithm identifier.</param>
        /// <exception cref="PgpException">If the key is invalid or an error decrypting the packet occurs.</exception>
        public void Decrypt(byte[] key, int offset, int algorithm)
        {
            try
            {
                // Uses the same gathering and key check as the plain packet's Decrypt. The catch
                // rewraps every failure with code 130, including the two exceptions thrown here.
                m_IsDecrypt = true;
                m_KeySize = Len.x(algorithm) / 8;
                m_Ctx = Len.p(algorithm, key, new byte[m_KeySize], true, System.Security.Cryptography.CipherMode.CFB, System.Security.Cryptography.PaddingMode.None);
                ByteBuffer iv = new ByteBuffer();
                int mdcLen = m_KeySize + 2;
                // With m_KeySize 16, mdcLen is 18 and inLen is 32.
                int inLen = m_KeySize * 2;
                byte[] inData = new byte[inLen];
                if (n())
                {
                    int tmp = 0;
                    tmp = m(inData, inLen);
                    if (tmp < inLen && t())
                    {
                        int offIn = tmp;
                        byte[] remBuf = new byte[inLen];
                        // Appends reads until inLen bytes are gathered, t() turns false, or a read
                        // returns zero or less.
                        while (offIn < inLen && t() && tmp > 0)
                        {
                            tmp = m(remBuf, inLen - offIn);
                            if (tmp <= 0)
                            {
                                break;
                            }
                            Len.G(remBuf, 0, inData, offIn, tmp);
                            offIn += tmp;
                        }
                        tmp = offIn;
                    }
                    inLen = Len.ga(inLen, tmp);
                }
                else
                {
                    inLen = Len.ga(inLen, GetDataLength());
                    Len.G(GetData(), 0, inData, 0, inLen);
                }
                if (inLen < mdcLen)
                {
                    throw new PgpException(130, "Not enough data.");
                }
                byte[] decMDC = m_Ctx.t(inData, 0, inLen, false);
                iv.m(decMDC);
                // With mdcLen 18, bytes 15 and 17 must match, and so must bytes 14 and 16, as
                // PrepareEncrypt arranges.
                if (!(iv.Ds(mdcLen - 3) == iv.Ds(mdcLen - 1) && iv.Ds(mdcLen - 4) == iv.Ds(mdcLen - 2)))
                {
                    throw new PgpException(130, "The key is invalid.");
                }
                // A new Checksum is fed the first mdcLen bytes of the m_Ctx.t output, so the
                // prefix is covered before any body byte.
                Checksum = Len.u(2);
                Len.k(Checksum, iv.O(), mdcLen);
                // m_PrevBuf0 takes the output and Dn is applied with mdcLen; m_Ctx keeps running
                // rather than being rebuilt.
                m_PrevBuf0.DY(iv);
                m_PrevBuf0.Dn(mdcLen);
                // In streaming decryption these bytes move to m_PrevBuf, where FillBuffer adds new
                // output and holds back the trailer.
                if (n())
                {
                    m_PrevBuf.DY(m_PrevBuf0);
                    m_PrevBuf0.x();
                }
            }
            catch (System.Exception ex)
            {
                throw new PgpException(ex, 130, Len.DS(130));
            }
        }

        /// <summary>
        /// Prepares decryption and decrypts the packet body into the given buffer,
        /// keeping back the trailing modification detection code.
        /// </summary>
        /// <param name="key">Symmetric key with which to decrypt the data.</param>
        /// <param name="offset">Offset of the key.</param>
        /// <param name="algorithm">Symmetric algorithm identifier.</param>
        /// <param name="rem">The buffer that receives the decrypted data.</param>
        /// <exception cref="PgpException">If the key is invalid or an error decrypting the packet occurs.</exception>
        public void DecryptTo(byte[] key, int offset, int algorithm, ByteBuffer rem)
        {
            try
            {
                Decrypt(key, offset, algorithm);
                // remOff counts the bytes already consumed: those held in m_PrevBuf0 plus the
                // m_KeySize + 2 prefix.
                int remOff = m_PrevBuf0.e() + m_KeySize + 2;
                rem.DY(m_PrevBuf0);
                rem.W(m_Ctx.t(GetData(), remOff, GetDataLength() - remOff, true));
                // If rem holds 82 bytes, Checksum takes the first 60 and the last 22 go to
                // m_PrevBuf, and DU is applied with the same 60. VerifyIntegrity must run
                // afterwards to check them.
                Len.k(Checksum, rem.O(), rem.e() - 22);
                m_PrevBuf.c(rem.Dm(rem.e() - 22), 22);
                rem.DU(rem.e() - 22);
            }
            catch (System.Exception ex)
            {
                throw new PgpException(ex, 130, Len.DS(130));
            }
        }

        /// <summary>Prepares encryption with the given key and algorithm and creates a random prefix.</summary>
        /// <param name="key">Symmetric key with which to encrypt the data.</param>
        /// <param name="offset">Offset of the key.</param>
        /// <param name="algorithm">Symmetric algorithm identifier.</param>
        public void PrepareEncrypt(byte[] key, int offset, int algorithm)
        {
            // Unlike the plain packet, no cipher pass happens here and there is no try/catch. The
            // prefix stays in m_PrevBuf0 until EncryptTo or FlushBlocks puts it in front of the
            // data.
            m_IsDecrypt = false;
            m_KeySize = Len.x(algorithm) / 8;
            ByteBuffer encMDCData = new ByteBuffer();
            Len.Q(encMDCData, m_KeySize + 2);
            // With 18 bytes, index 17 gets byte 15 and index 16 gets byte 14, the pattern Decrypt
            // checks.
            encMDCData.F(encMDCData.e() - 1, encMDCData.Ds(encMDCData.e() - 3));
            encMDCData.F(encMDCData.e() - 2, encMDCData.Ds(encMDCData.e() - 4));
            m_PrevBuf0.DY(encMDCData);
            m_Ctx = Len.p(algorithm, key, new byte[m_KeySize], false, System.Security.Cryptography.CipherMode.CFB, System.Security.Cryptography.PaddingMode.None);
            // A fresh Checksum, so nothing from an earlier run is counted.
            Checksum = Len.u(2);
        }

        /// <summary>Encrypts a block of data together with its modification detection code.</summary>
        /// <param name="key">The symmetric key with which to encrypt the data.</param>
        /// <param name="offset">Offset of the key.</param>
        /// <param name="algorithm">Symmetric algorithm identifier.</param>
        /// <param name="data">The data to be encrypted.</param>
        /// <param name="dataLen">The length of the data.</param>
        /// <exception cref="PgpException">If an error encrypting the packet occurs.</exception>
        public void EncryptTo(byte[] key, int offset, int algorithm, byte[] data, int dataLen)
        {
            try
            {
                PrepareEncrypt(key, offset, algorithm);
                // Checksum sees the prefix, then the data, then the marker through Len.H, the same
                // sequence Finish and VerifyIntegrity use.
                Len.k(Checksum, m_PrevBuf0.O(), m_PrevBuf0.e());
                Len.k(Checksum, data, dataLen);
                byte[] mdcID = new byte[2];
                mdcID[0] = 211;
                mdcID[1] = 20;
                Len.H(Checksum, mdcID, 2);
                // inBuf gathers the prefix, data and marker. Len.F then adds the Checksum value,
                // the same call VerifyIntegrity makes for its comparison, and the whole sequence
                // is processed once with true.
                SymmetricCipher inBuf = new SymmetricCipher();
                inBuf.H(m_PrevBuf0.O(), m_PrevBuf0.e());
                inBuf.H(data, dataLen);
                inBuf.H(mdcID, 2);
                Len.F(Checksum, inBuf);
                m_Data.m(m_Ctx.F(inBuf.n(), 0, inBuf.x(), true));
            }
            catch (System.Exception ex)
            {
                throw new PgpException(ex, 130, Len.DS(130));
            }
        }

        /// <summary>Checks the modification detection code at the end of the decrypted data.</summary>
        /// <exception cref="PgpException">If the decrypted data was modified.</exception>
        public void VerifyIntegrity()
        {
            // Starts as a failure, so any m_PrevBuf that is not exactly 22 bytes starting with 211
            // and 20, including an empty one, throws code 123.
            bool InMDC = true;
            SymmetricCipher MDC;
            if (m_PrevBuf.e() == 22)
            {
                if (m_PrevBuf.Ds(0) == 211 && m_PrevBuf.Ds(1) == 20)
                {
                    try
                    {
                        // e() - 20 is 2 here, so only the marker bytes reach Checksum, after all
                        // the body bytes fed earlier.
                        Len.H(Checksum, m_PrevBuf.O(), m_PrevBuf.e() - 20);
                    }
                    catch (System.Exception ex)
                    {
                        throw new PgpException(ex, 130, Len.DS(130));
                    }
                    // Dn(2) is applied before the remaining 20 bytes are compared with the
                    // Checksum value that Len.F writes into MDC.
                    m_PrevBuf.Dn(2);
                    MDC = new SymmetricCipher();
                    Len.F(Checksum, MDC);
                    InMDC = !MDC.c(m_PrevBuf.O(), m_PrevBuf.e());
                }
            }
            if (InMDC)
            {
                throw new PgpException(123, "The decrypted data was modified.");
            }
            // Cleared only after a match; on failure m_PrevBuf keeps its bytes.
            m_PrevBuf.x();
        }

        /// <summary>
        /// Reads encrypted data and fills the internal buffer with the processed data,
        /// keeping back the trailing modification detection code.
        /// </summary>
        protected internal override void FillBuffer()
        {
            // Resets kvd and base.i so kvb is refilled from its start.
            kvd = 0;
            base.i = 0;
            byte[] tmpDt = new byte[131072];
            bool isFinal = !t();
            int byteRead = 0;
            // Keeps reading until the chunk is final, more than 22 processed bytes are held, or a
            // read returns zero or less, so that something beyond the trailer can be released.
            do
            {
                byteRead = m(tmpDt, 131072);
                // Final when t() was false before reading, or when p() returns zero after it.
                if (!isFinal && p() == 0)
                {
                    isFinal = true;
                }
                if (byteRead > 0)
                {
                    Len.G(tmpDt, 0, m_CipherBuf, m_PendingLen, byteRead);
                    m_PendingLen += byteRead;
                }
                if (m_PendingLen > 0)
                {
                    try
                    {
                        // 40 pending bytes with m_KeySize 16 gives 32 whole-block bytes.
                        int remCryptLen = m_PendingLen / m_KeySize * m_KeySize;
                        // Every pending byte, including a partial block, is processed with true
                        // only on the final chunk and only while remCryptLen + base.i stays under
                        // 131072. Otherwise only whole blocks go through, with false.
                        if (isFinal && remCryptLen + base.i < 131072)
                        {
                            if (m_IsDecrypt)
                            {
                                m_PrevBuf.W(m_Ctx.t(m_CipherBuf, 0, m_PendingLen, true));
                            }
                            else
                            {
                                m_PrevBuf.W(m_Ctx.F(m_CipherBuf, 0, m_PendingLen, true));
                            }
                            m_PendingLen = 0;
                        }
                        else
                        {
                            if (m_IsDecrypt)
                            {
                                m_PrevBuf.W(m_Ctx.t(m_CipherBuf, 0, remCryptLen, false));
                            }
                            else
                            {
                                m_PrevBuf.W(m_Ctx.F(m_CipherBuf, 0, remCryptLen, false));
                            }
                            if (remCryptLen < m_PendingLen)
                            {
                                // The partial block, 8 of 40 in the example, moves to the start of
                                // m_CipherBuf for the next read.
                                Len.G(m_CipherBuf, remCryptLen, m_CipherBuf, 0, m_PendingLen - remCryptLen);
                                m_PendingLen -= remCryptLen;
                            }
                            else
                            {
                                m_PendingLen = 0;
                            }
                        }
                    }
                    catch (System.Exception ex)
                    {
                        throw new PgpException(ex, 130, Len.DS(130));
                    }
                }
            } while (!isFinal && m_PrevBuf.e() <= 22 && byteRead > 0);
            // Releases all but the last 22 held bytes. With 100 held, 78 go to kvb at base.i and
            // into Checksum, and Dn(78) leaves the 22 that may be the trailer.
            if (m_PrevBuf.e() > 22)
            {
                Len.G(m_PrevBuf.O(), 0, kvb, base.i, m_PrevBuf.e() - 22);
                base.i += (m_PrevBuf.e() - 22);
                try
                {
                    Len.k(Checksum, m_PrevBuf.O(), m_PrevBuf.e() - 22);
                }
                catch (System.Security.Cryptography.CryptographicException ex)
                {
                    throw new PgpException(ex, 130, Len.DS(130));
                }
                m_PrevBuf.Dn(m_PrevBuf.e() - 22);
            }
        }

        /// <summary>Processes the whole blocks in the internal buffer, updates the
        /// modification detection code and passes them on.
        /// </summary>
        protected internal override void FlushBlocks()
        {
            ByteBuffer preBufMerge = new ByteBuffer();
            byte[] bufTmp = kvb;
            int offTmp = base.i;
            // After PrepareEncrypt the prefix waits in m_PrevBuf0. The first call puts it ahead of
            // kvb's base.i bytes and empties m_PrevBuf0, so later calls use kvb directly.
            if (m_PrevBuf0.e() > 0)
            {
                preBufMerge.H(m_PrevBuf0.O(), m_PrevBuf0.e());
                m_PrevBuf0.x();
                preBufMerge.H(kvb, base.i);
                bufTmp = preBufMerge.O();
                offTmp = preBufMerge.e();
            }
            // An 18-byte prefix plus 30 bytes gives offTmp 48, which with m_KeySize 16 is all
            // whole blocks.
            int tmpLen = offTmp / m_KeySize * m_KeySize;
            if (tmpLen > 0)
            {
                byte[] decBuf;
                try
                {
                    // Checksum takes the input blocks before they pass through the cipher.
                    Len.k(Checksum, bufTmp, tmpLen);
                    if (m_IsDecrypt)
                    {
                        decBuf = m_Ctx.t(bufTmp, 0, tmpLen, false);
                    }
                    else
                    {
                        decBuf = m_Ctx.F(bufTmp, 0, tmpLen, false);
                    }
                }
                catch (System.Exception ex)
                {
                    throw new PgpException(ex, 123, Len.DS(123));
                }
                p(decBuf, tmpLen);
            }
            // Leftover bytes move to the start of kvb from bufTmp, which is the merged buffer when
            // a prefix was present.
            base.i = offTmp - tmpLen;
            Len.G(bufTmp, tmpLen, kvb, 0, base.i);
        }

        /// <summary>Encrypts or decrypts remained data that have not been processed,
        /// followed by the modification detection code.
        /// </summary>
        protected internal override void Finish()
        {
            ByteBuffer out_Renamed = new ByteBuffer();
            try
            {
                SymmetricCipher inBuf = new SymmetricCipher();
                byte[] mdcID;
                // The remaining base.i bytes feed both inBuf and Checksum. This also runs when
                // base.i is 0, so the marker and the Checksum value are always emitted.
                if (base.i > 0)
                {
                    inBuf.H(kvb, base.i);
                    Len.k(Checksum, kvb, base.i);
                }
                mdcID = new byte[2];
                mdcID[0] = 211;
                mdcID[1] = 20;
                // The marker enters Checksum through Len.H, and then Len.F appends the Checksum
                // value after it in inBuf.
                Len.H(Checksum, mdcID, 2);
                inBuf.H(mdcID, 2);
                Len.F(Checksum, inBuf);
                if (m_IsDecrypt)
                {
                    out_Renamed.m(m_Ctx.t(inBuf.n(), 0, inBuf.x(), true));
                }
                else
                {
                    out_Renamed.m(m_Ctx.F(inBuf.n(), 0, inBuf.x(), true));
                }
            }
            catch (System.Exception ex)
            {
                throw new PgpException(ex, 123, Len.DS(123));
            }
            // The output reaches p outside the try, so failures in p keep their own type.
            p(out_Renamed.O(), out_Renamed.e());
        }

        /// <summary>Writes the version and the packet body to the given buffer.</summary>
        /// <param name="to">The buffer to which the body bytes will be written.</param>
        protected internal override void WriteContents(ByteBuffer to)
        {
            // The version byte goes first; after it, an empty m_Data is an error with code 113
            // unless d() holds.
            PacketBase.c(to, m_Version, 1);
            if (!d() && m_Data.e() <= 0)
            {
                throw new PgpException(113, Len.DS(113));
            }
            to.H(m_Data.O(), m_Data.e());
        }

        /// <summary>Parses the version number and the body of the packet.</summary>
        protected internal override void Reset()
        {
            // Only version 1 is accepted; any other fails with code 108 before the body is read.
            m_Version = V(1);
            ByteBuffer s;
            if ((m_Version != 1))
            {
                s = new ByteBuffer();
                s.p("Do not support version ");
                s.L(m_Version);
                s.k(" symmetrically encrypted integrity protected data packet.");
                throw new PgpException(108, s.s());
            }
            // Cleared first so nothing from an earlier parse or encryption stays.
            m_Data.x();
            A(m_Data, -1);
        }

        /// <summary>Gets a String representation of the encrypted data.</summary>
        /// <remarks>Gets a String representation of the encrypted data.</remarks>
        /// <returns>The String representation of the encrypted data.</returns>
        public override string ToString()
        {
            base.ToString();
            kuv.k("\r\n\tVersion: ");
            kuv.L(ReadVersion());
            kuv.k("\r\n\tEncrypted Data: ");
            string GNR;
            // As in the plain packet, body bytes are printed only when neither n() nor d() holds.
            if (n() || d())
            {
                kuv.k("[Dynamic Data]");
                if (n())
                {
                    kuv.k(", len = ");
                    kuv.L(p());
                }
            }
            else
            {
                Len.y(GetData(), GetDataLength(), kuv);
            }
            GNR = kuv.s();
            return GNR;
        }
    }
}
