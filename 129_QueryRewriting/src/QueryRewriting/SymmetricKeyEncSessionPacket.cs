/*
 * Holds a session key packet: a version, a symmetric algorithm byte, an S2K specifier and optional
 * encrypted key bytes. Reset parses these in that order, and WriteContents writes them in the same
 * order. DecryptSessionKey runs the passphrase through the S2K specifier into h. When encrypted
 * key bytes exist, it processes them with a CFB context keyed by h's bytes and hands the result to
 * h.G.
 */
using System;

namespace QueryRewriting
{
    /// <summary>A symmetric key encrypted session key packet.</summary>
    /// <remarks>
    /// A symmetric key encrypted session key packet.
    /// <br />This class is final.
    /// </remarks>
    internal sealed class SymmetricKeyEncSessionPacket : PacketBase
    {
        /// <summary>
        /// Defaults to 4, the only version Reset accepts.
        /// </summary>
        private int m_Version;

        /// <summary>
        /// Defaults to 3; WriteContents writes it as one byte.
        /// </summary>
        private byte m_SymmetricAlgorithm;

        private S2kSpecifier m_S2K = new S2kSpecifier();

        /// <summary>
        /// May be empty, in which case DecryptSessionKey skips h.G and h keeps the derived bytes.
        /// </summary>
        private ByteBuffer m_EncData = new ByteBuffer();

        public SymmetricKeyEncSessionPacket()
        {
            this.O(3);
            m_Version = 4;
            m_SymmetricAlgorithm = 3;
        }

        /// <summary>Gets the version of the packet.</summary>
        /// <returns>The version of the packet.</returns>
        public int ReadVersion()
        {
            this.H();
            int GNR = m_Version;
            return GNR;
        }

        /// <summary>Gets the symmetric algorithm.</summary>
        /// <returns>The symmetric algorithm identifier.</returns>
        public byte GetAlgorithm()
        {
            this.H();
            byte GNR = m_SymmetricAlgorithm;
            return GNR;
        }

        /// <summary>Sets the symmetric algorithm.</summary>
        /// <param name="f">The new symmetric algorithm identifier.</param>
        public void SetAlgorithm(byte f)
        {
            // A() runs only when the value changes; setting the current value does nothing.
            bool h = m_SymmetricAlgorithm == f;
            if (!h)
            {
                m_SymmetricAlgorithm = f;
                this.A();
            }
        }

        /// <summary>Gets the string-to-key specifier.</summary>
        /// <returns>The string-to-key specifier.</returns>
        public S2kSpecifier GetS2K()
        {
            this.H();
            S2kSpecifier GNR = m_S2K;
            return GNR;
        }

        /// <summary>
        /// Derives the key from the passphrase and decrypts the session key if one is present.
        /// <br />The session key is decrypted in CFB mode.
        /// </summary>
        /// <param name="f">The passphrase.</param>
        /// <param name="h">The derived key; receives the decrypted session key.</param>
        /// <exception cref="PgpException">
        /// On decryption error or if the key is invalid.
        /// </exception>
        public void DecryptSessionKey(string f, SymmetricCipher h)
        {
            try
            {
                // The S2K step gets h, the passphrase and Len.Di of the algorithm; h then supplies
                // the key bytes for the context below.
                this.GetS2K().c(h, f, Len.Di(m_SymmetricAlgorithm));
                if ((this.GetEncryptedKey() != null && this.GetEncryptedKeyLength() > 0))
                {
                    // The IV-position array is zero-filled with Len.x(algorithm) / 8 bytes, which
                    // is 16 when Len.x gives 128. CFB mode and no padding match the data packets.
                    RsaCipher ctx = Len.p((int)m_SymmetricAlgorithm, h.n(), new byte[Len.x((int)m_SymmetricAlgorithm) / 8], true, System.Security.Cryptography.CipherMode.CFB, System.Security.Cryptography.PaddingMode.None);
                    h.G(ctx.t(GetEncryptedKey(), 0, this.GetEncryptedKeyLength(), true));
                }
            }
            catch (System.Exception ex)
            {
                // Any failure, including one in the S2K step, is rewrapped with code 130.
                throw new PgpException(ex, 130, Len.DS(130));
            }
        }

        /// <summary>Gets the encrypted session key.</summary>
        /// <returns>The encrypted session key bytes.</returns>
        public byte[] GetEncryptedKey()
        {
            this.H();
            byte[] GNR = m_EncData.O();
            return GNR;
        }

        /// <summary>Gets the length of the encrypted session key.</summary>
        /// <remarks>Gets the length of the encrypted session key.</remarks>
        /// <returns>the Length of the encrypted session key.</returns>
        public int GetEncryptedKeyLength()
        {
            this.H();
            int GNR = m_EncData.e();
            return GNR;
        }

        /// <summary>Writes the packet body to the given buffer.</summary>
        /// <param name="to">The buffer to which the body bytes will be written.</param>
        protected internal override void WriteContents(ByteBuffer to)
        {
            // Uses the same order Reset reads: the version byte, the algorithm byte masked to
            // 0–255, the S2K specifier, then the encrypted key bytes.
            PacketBase.c(to, m_Version, 1);
            PacketBase.c(to, m_SymmetricAlgorithm & 255, 1);
            PacketBase.H(to, m_S2K);
            if ((m_EncData.e() >= 0))
            {
                to.H(m_EncData.O(), m_EncData.e());
            }
        }

        /// <summary>Parses the parameters of the session key packet from the input stream.</summary>
        protected internal override void Reset()
        {
            // Every field, including the trailing key bytes, is read before the version check, so
            // an unsupported version fails with code 108 only after the whole body is parsed.
            m_Version = V(1);
            m_SymmetricAlgorithm = (byte)V(1);
            d(m_S2K);
            // Cleared first so key bytes from an earlier parse do not stay.
            m_EncData.x();
            A(m_EncData, -1);
            ByteBuffer s;
            if ((m_Version != 4))
            {
                s = new ByteBuffer();
                s.p("Do not support version ");
                s.L(m_Version);
                s.k(" symmetric key encrypted session key packet.");
                throw new PgpException(108, s.s());
            }
        }

        /// <summary>Gets a String representation of the session key packet parameters.</summary>
        /// <returns>A String representation of the session key packet parameters.</returns>
        public override string ToString()
        {
            base.ToString();
            kuv.k("\r\n\tVersion: ");
            kuv.L(ReadVersion());
            kuv.k("\r\n\tSymmetric Algorithm: ");
            // Prints Len.fu's text for the algorithm byte rather than the raw value.
            kuv.k(Len.fu(GetAlgorithm()));
            kuv.k("\r\n\tS2K: ");
            kuv.k(m_S2K.ToString());
            kuv.k("\r\n\tEncrypted Session Key: ");
            Len.y(GetEncryptedKey(), this.GetEncryptedKeyLength(), kuv);
            string GNR = kuv.s();
            return GNR;
        }
    }
}
