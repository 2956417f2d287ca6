/*
 * Encrypts or decrypts the body of a symmetrically encrypted packet that has no integrity trailer,
 * using m_Ctx in CFB mode without padding. A setup call must come first: Decrypt checks, or
 * PrepareEncrypt builds, a prefix of m_KeySize + 2 bytes whose last two bytes repeat the two
 * before them, and m_Ctx is then rebuilt from the prefix cipher text at offset 2. DecryptTo and
 * EncryptTo handle a whole body in one call. The streaming path uses FillBuffer to read and
 * process chunks, FlushBlocks to pass whole blocks of kvb to p, and Finish for whatever remains.
 * m_IsDecrypt, set by whichever setup ran last, picks m_Ctx.t or m_Ctx.F in every later step.
 */
using System;
namespace QueryRewriting
{
    /// <summary>A symmetrically encrypted data packet.</summary>
    /// <remarks>
    /// A symmetrically encrypted data packet.
    /// <br />This class is final.
    /// </remarks>
    internal sealed class SymmetricEncDataPacket : IEncryptionStream
    {
        /// <summary>
        /// Len.x(algorithm) divided by 8. It fixes the prefix length m_KeySize + 2 and the unit
        /// that the streaming steps round down to; 16 gives an 18-byte prefix.
        /// </summary>
        private int m_KeySize;
        /// <summary>
        /// True after Decrypt and false after PrepareEncrypt. The streaming methods read it to
        /// choose m_Ctx.t or m_Ctx.F, so a setup call must come before them.
        /// </summary>
        private bool m_IsDecrypt;
        /// <summary>
        /// Built twice in each setup: first with a zero-filled array of m_KeySize bytes in the IV
        /// position, then with bytes taken from the prefix cipher text at offset 2.
        /// </summary>
        private RsaCipher m_Ctx;
        /// <summary>
        /// Receives the prefix bytes in both setups; FlushBlocks empties it before handing on any
        /// block.
        /// </summary>
        private ByteBuffer m_PrevBuf = new ByteBuffer();
        /// <summary>
        /// Carries bytes from one FillBuffer call to the next while they do not yet fill a whole
        /// multiple of m_KeySize. In streaming decryption it starts with what Decrypt read past the
        /// prefix.
        /// </summary>
        private ByteBuffer m_PrevBuf0 = new ByteBuffer();
        /// <summary>
        /// Filled by Reset when parsing and by PrepareEncrypt and EncryptTo when encrypting;
        /// WriteContents writes it out.
        /// </summary>
        private ByteBuffer m_Body = new ByteBuffer();

        public SymmetricEncDataPacket()
        {
            this.O(9);
        }

        /// <summary>Gets the number of header bytes that precede the encrypted data in the body.</summary>
        /// <returns>The number of header bytes of the body.</returns>
        public override int GetVersion()
        {
            // Zero, since WriteContents writes m_Body with no version byte in front, unlike the
            // integrity packet.
            int GNR = 0;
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
            // The catch below rewraps every failure with code 130, including the "Not enough
            // data." and "The key is invalid." exceptions thrown inside, so their messages travel
            // only as the inner exception.
            try
            {
                m_IsDecrypt = true;
                m_KeySize = Len.x(algorithm) / 8;
                m_Ctx = Len.p(algorithm, key, new byte[m_KeySize], true, System.Security.Cryptography.CipherMode.CFB, System.Security.Cryptography.PaddingMode.None);
                // With m_KeySize 16, mdcLen is 18 and inLen is 32, so two blocks are read to cover
                // the whole prefix.
                int mdcLen = m_KeySize + 2;
                int inLen = m_KeySize * 2;
                byte[] inData = new byte[inLen];
                // When n() holds, the prefix is read through m; otherwise it is copied from the
                // start of s().
                if (n())
                {
                    int inOff = 0;
                    // One m call may return fewer than inLen bytes, hence the follow-up loop.
                    inOff = m(inData, inLen);
                    if (inOff < inLen && t())
                    {
                        int offIn = inOff;
                        byte[] remBuf = new byte[inLen];
                        // Appends further reads at offIn until inLen bytes are gathered, t() turns
                        // false, or a read returns zero or less. Reads of 20 and then 12 bytes
                        // fill all 32.
                        while (offIn < inLen && t() && inOff > 0)
                        {
                            inOff = m(remBuf, inLen - offIn);
                            if (inOff <= 0)
                            {
                                break;
                            }
                            Len.G(remBuf, 0, inData, offIn, inOff);
                            offIn += inOff;
                        }
                        // inOff now counts every gathered byte, not just the last read.
                        inOff = offIn;
                    }
                    inLen = Len.ga(inLen, inOff);
                }
                else
                {
                    inLen = Len.ga(inLen, O());
                    Len.G(s(), 0, inData, 0, inLen);
                }
                // Fewer than mdcLen bytes cannot hold the check bytes, so the cipher is never run
                // on them.
                if (inLen < mdcLen)
                {
                    throw new PgpException(130, "Not enough data.");
                }
                ByteBuffer iv = new ByteBuffer();
                // All gathered bytes pass through m_Ctx.t with false as the last argument, but
                // only the first mdcLen results are checked.
                byte[] decMDC = m_Ctx.t(inData, 0, inLen, false);
                iv.m(decMDC);
                // With mdcLen 18, byte 15 must equal byte 17 and byte 14 must equal byte 16, which
                // is the copy PrepareEncrypt makes; any other result rejects the key.
                if (!(iv.Ds(mdcLen - 3) == iv.Ds(mdcLen - 1) && iv.Ds(mdcLen - 4) == iv.Ds(mdcLen - 2)))
                {
                    throw new PgpException(130, "The key is invalid.");
                }
                // The context restarts with the prefix cipher text from offset 2 in the IV
                // position, as PrepareEncrypt does, so both directions continue from the same
                // state.
                m_Ctx = Len.p(algorithm, key, ByteUtil.y(inData, 2, m_KeySize), true, System.Security.Cryptography.CipherMode.CFB, System.Security.Cryptography.PaddingMode.None);
                // m_PrevBuf takes the gathered cipher text, and Dn is applied with the prefix
                // length mdcLen.
                m_PrevBuf.c(inData, inLen);
                m_PrevBuf.Dn(mdcLen);
                // In streaming decryption these bytes move to m_PrevBuf0, where FillBuffer adds
                // new reads after them before processing.
                if (n())
                {
                    m_PrevBuf0.DY(m_PrevBuf);
                    m_PrevBuf.x();
                }
            }
            catch (System.Exception ex)
            {
                throw new PgpException(ex, 130, Len.DS(130));
            }
        }

        /// <summary>Prepares decryption and decrypts the packet body into the given buffer.</summary>
        /// <param name="key">The symmetric key with which to decrypt the data.</param>
        /// <param name="offset">Offset of the key.</param>
        /// <param name="algorithm">Symmetric algorithm identifier.</param>
        /// <param name="output">The buffer that receives the decrypted data.</param>
        /// <exception cref="PgpException">If the key is invalid or an error decrypting the packet occurs.</exception>
        public void DecryptTo(byte[] key, int offset, int algorithm, ByteBuffer output)
        {
            try
            {
                Decrypt(key, offset, algorithm);
                // Skips the prefix: with m_KeySize 16 and O() equal to 100, 82 bytes starting at
                // offset 18 of s() are processed, with true as the last argument.
                output.m(m_Ctx.t(s(), m_KeySize + 2, O() - m_KeySize - 2, true));
            }
            catch (System.Exception ex)
            {
                throw new PgpException(ex, 130, Len.DS(130));
            }
        }

        /// <summary>Prepares encryption with the given key and algorithm and encrypts a random prefix.
        /// </summary>
        /// <param name="key">Symmetric key with which to encrypt the data.</param>
        /// <param name="offset">Offset of the key.</param>
        /// <param name="algorithm">Symmetric algorithm identifier.</param>
        /// <exception cref="PgpException">If an error encrypting the packet occurs.</exception>
        public void PrepareEncrypt(byte[] key, int offset, int algorithm)
        {
            try
            {
                m_IsDecrypt = false;
                m_KeySize = Len.x(algorithm) / 8;
                ByteBuffer encMDCData = new ByteBuffer();
                // Len.Q is given m_KeySize + 2, the prefix length Decrypt expects.
                Len.Q(encMDCData, m_KeySize + 2);
                // Copies bytes e()-3 and e()-4 into the last two places. With 18 bytes, index 17
                // gets byte 15 and index 16 gets byte 14, the pattern Decrypt checks.
                encMDCData.F(encMDCData.e() - 1, encMDCData.Ds(encMDCData.e() - 3));
                encMDCData.F(encMDCData.e() - 2, encMDCData.Ds(encMDCData.e() - 4));
                m_PrevBuf.DY(encMDCData);
                m_Ctx = Len.p(algorithm, key, new byte[m_KeySize], false, System.Security.Cryptography.CipherMode.CFB, System.Security.Cryptography.PaddingMode.None);
                // The prefix goes through a context with a zero-filled array in the IV position,
                // and its output opens m_Body.
                m_Body.m(m_Ctx.F(m_PrevBuf.O(), 0, m_PrevBuf.e(), true));
                // Rebuilds the context from m_Body bytes at offset 2, as Decrypt does from inData,
                // so later data follows the same state on both sides.
                m_Ctx = Len.p(algorithm, key, ByteUtil.y(m_Body.O(), 2, m_KeySize), false, System.Security.Cryptography.CipherMode.CFB, System.Security.Cryptography.PaddingMode.None);
            }
            catch (System.Exception ex)
            {
                throw new PgpException(ex, 130, Len.DS(130));
            }
        }

        /// <summary>Prepares encryption and encrypts the given data into the packet body.
        /// </summary>
        /// <param name="key">The symmetric key with which to encrypt the data.</param>
        /// <param name="offset">Offset of the key.</param>
        /// <param name="algorithm">Symmetric algorithm identifier.</param>
        /// <param name="data">The data to be encrypted.</param>
        /// <param name="dataLen">The length of the data to be encrypted.</param>
        /// <exception cref="PgpException">If an error encrypting the packet occurs.</exception>
        public void EncryptTo(byte[] key, int offset, int algorithm, byte[] data, int dataLen)
        {
            try
            {
                PrepareEncrypt(key, offset, algorithm);
                // The data is processed with true as the last argument and added to m_Body after
                // the prefix cipher text.
                m_Body.W(m_Ctx.F(data, 0, dataLen, true));
            }
            catch (System.Exception ex)
            {
                throw new PgpException(ex, 130, Len.DS(130));
            }
        }

        /// <summary>
        /// Reads encrypted data and fills the internal buffer with the processed data.
        /// </summary>
        protected internal override void FillBuffer()
        {
            // Resets kvd and base.i so kvb is refilled from its start on each call.
            kvd = 0;
            base.i = 0;
            byte[] tmpDt = new byte[131072];
            // The chunk counts as final when t() is false before the read, or when p() returns
            // zero after it.
            bool isFinal = !t();
            int byteRead = 0;
            byteRead = m(tmpDt, 131072);
            if (!isFinal && p() == 0)
            {
                isFinal = true;
            }
            if (byteRead > 0)
            {
                m_PrevBuf0.H(tmpDt, byteRead);
            }
            if (m_PrevBuf0.e() > 0)
            {
                try
                {
                    // Rounds down to whole blocks: 40 bytes with m_KeySize 16 gives 32.
                    int remCryptLen = m_PrevBuf0.e() / m_KeySize * m_KeySize;
                    ByteBuffer plainDt = new ByteBuffer();
                    // All bytes, including a partial block, are processed with true only on the
                    // final chunk and only while remCryptLen + base.i stays under 131072.
                    // Otherwise only whole blocks go through, with false.
                    if (isFinal && remCryptLen + base.i < 131072)
                    {
                        if (m_IsDecrypt)
                        {
                            plainDt.m(m_Ctx.t(m_PrevBuf0.O(), 0, m_PrevBuf0.e(), true));
                        }
                        else
                        {
                            plainDt.m(m_Ctx.F(m_PrevBuf0.O(), 0, m_PrevBuf0.e(), true));
                        }
                        m_PrevBuf0.x();
                        Len.G(plainDt.O(), 0, kvb, base.i, plainDt.e());
                        base.i += plainDt.e();
                    }
                    else
                    {
                        if (m_IsDecrypt)
                        {
                            plainDt.m(m_Ctx.t(m_PrevBuf0.O(), 0, remCryptLen, false));
                        }
                        else
                        {
                            plainDt.m(m_Ctx.F(m_PrevBuf0.O(), 0, remCryptLen, false));
                        }
                        // Dn is applied with remCryptLen, so in the example the 8 bytes after the
                        // first 32 wait for the next call.
                        m_PrevBuf0.Dn(remCryptLen);
                        Len.G(plainDt.O(), 0, kvb, base.i, plainDt.e());
                        base.i += remCryptLen;
                    }
                }
                catch (System.Exception ex)
                {
                    throw new PgpException(ex, 130, Len.DS(130));
                }
            }
        }

        /// <summary>Processes the whole blocks in the internal buffer and passes them on.
        /// </summary>
        protected internal override void FlushBlocks()
        {
            // Empties m_PrevBuf before any block is handed on.
            if (m_PrevBuf.e() > 0)
            {
                m_PrevBuf.x();
            }
            // Rounds base.i down to whole blocks: 50 bytes with m_KeySize 16 gives 48.
            int blockLen = base.i / m_KeySize * m_KeySize;
            if (blockLen > 0)
            {
                byte[] decBuf;
                try
                {
                    if (m_IsDecrypt)
                    {
                        decBuf = m_Ctx.t(kvb, 0, blockLen, false);
                    }
                    else
                    {
                        decBuf = m_Ctx.F(kvb, 0, blockLen, false);
                    }
                }
                catch (System.Exception ex)
                {
                    // Failures while streaming blocks use code 123, where the setup methods use
                    // 130.
                    throw new PgpException(ex, 123, Len.DS(123));
                }
                p(decBuf, blockLen);
            }
            // The leftover bytes, 2 in the example, move to the start of kvb for the next round.
            base.i = base.i - blockLen;
            Len.G(kvb, blockLen, kvb, 0, base.i);
        }

        /// <summary>Encrypts or decrypts remained data that have not been processed.
        /// </summary>
        /// <remarks>Encrypts or decrypts remained data that have not been processed.
        /// </remarks>
        protected internal override void Finish()
        {
            ByteBuffer result = new ByteBuffer();
            try
            {
                // Runs even when base.i is 0: inBuf then stays empty and the cipher is still
                // called with true as the last argument.
                ByteBuffer inBuf = new ByteBuffer();
                if (base.i > 0)
                {
                    inBuf.H(kvb, base.i);
                }
                if (m_IsDecrypt)
                {
                    result.m(m_Ctx.t(inBuf.O(), 0, inBuf.e(), true));
                }
                else
                {
                    result.m(m_Ctx.F(inBuf.O(), 0, inBuf.e(), true));
                }
            }
            catch (System.Exception ex)
            {
                throw new PgpException(ex, 123, Len.DS(123));
            }
            // The result reaches p outside the try, so failures in p are not rewrapped.
            p(result.O(), result.e());
        }

        /// <summary>Writes the packet body to the given buffer.</summary>
        /// <param name="to">The buffer to which the body bytes will be written.</param>
        protected internal override void WriteContents(ByteBuffer to)
        {
            // An empty body is an error with code 113 unless d() holds.
            if (!d() && m_Body.e() <= 0)
            {
                throw new PgpException(113, Len.DS(113));
            }
            to.H(m_Body.O(), m_Body.e());
        }

        /// <summary>Parses the packet body.</summary>
        protected internal override void Reset()
        {
            // Cleared first so nothing from an earlier parse or encryption stays before A(m_Body,
            // -1) runs.
            m_Body.x();
            A(m_Body, -1);
        }

        /// <summary>Gets a String representation of the data.</summary>
        /// <remarks>Gets a String representation of the data.</remarks>
        /// <returns>The String representation of the data.</returns>
        public override string ToString()
        {
            base.ToString();
            kuv.k("\r\n\tEncrypted Data: ");
            string GNR;
            // For n() or d(), only a marker is printed instead of the body bytes, plus the value
            // of p() when n() holds; otherwise Len.y gets s() and O().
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
                Len.y(s(), O(), kuv);
            }
            GNR = kuv.s();
            return GNR;
        }
    }
}
