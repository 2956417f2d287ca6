/*
 * Implements the packet that derives a key from a passphrase through an S2K specifier and may also
 * carry an encrypted session key (tag 3, version 4). DecryptSessionKey derives the key into
 * sessionKey. If encrypted key bytes are present, it then runs them through a zero-IV CFB cipher
 * under that derived key and places the result in sessionKey. Getters first call ParseIfPending,
 * so they return parsed values.
 */
namespace Compression
{
    internal sealed class SymmetricKeyEncryptedSessionKeyPacket : Packet
    {
        private int version;
        private byte algorithm;
        private S2kSpecifier s2k = new S2kSpecifier();
        private TextBuffer encryptedKey = new TextBuffer();

        public SymmetricKeyEncryptedSessionKeyPacket()
        {
			this.SetTag(3);
			this.version = 4;
			// The default algorithm byte, used until SetSymmetricAlgorithm or parsing changes it.
			this.algorithm = 3;
		}

        public int GetVersion()
        {
            this.ParseIfPending();
            int result = this.version;
            return result;
        }

        /// <summary>
        /// Returns the algorithm byte, despite its name.
        /// </summary>
        public byte Reset()
        {
            this.ParseIfPending();
            byte result = this.algorithm;
            return result;
        }

        /// <summary>
        /// Setting the same value does nothing. Only a real change calls BeginBuffering.
        /// </summary>
        public void SetSymmetricAlgorithm(byte value)
        {
            bool unchanged = this.algorithm == value;
            if (!unchanged)
            {
                this.algorithm = value;
                this.BeginBuffering();
            }
        }

        public S2kSpecifier GetS2k()
        {
            this.ParseIfPending();
            S2kSpecifier result = this.s2k;
            return result;
        }

        /// <summary>
        /// Returns the encrypted session key bytes; GetBody returns their count.
        /// </summary>
        public byte[] GetTag()
        {
            this.ParseIfPending();
            byte[] result = this.encryptedKey.w();
            return result;
        }

        public int GetBody()
        {
            this.ParseIfPending();
            int result = this.encryptedKey.a();
            return result;
        }

        public void DecryptSessionKey(string passphrase, ByteBuffer2 sessionKey)
        {
            try
            {
                // The key size is given by ERR.xi(algorithm), and the derived key is written into
                // sessionKey.
                this.GetS2k().DeriveKey(sessionKey, passphrase, ERR.xi(this.algorithm));
                CfbCipher cipher;
                // With no encrypted key bytes, sessionKey is left holding the S2K output.
                bool skip = this.GetTag() == null || !(this.GetBody() > 0);
                if (!skip)
                {
                    cipher = ERR.a(this.algorithm, sessionKey.v(), new byte[ERR.v(this.algorithm) / 8], true, System.Security.Cryptography.CipherMode.CFB, System.Security.Cryptography.PaddingMode.None);
                    // sessionKey.v receives the result of cipher.h over the encrypted key bytes.
                    sessionKey.v(cipher.h(this.GetTag(), 0, this.GetBody(), true));
                }
            }
            catch (System.Exception ex)
            {
                throw new PgpException(ex, 130, ERR.xQ(130));
            }
        }

        protected internal override void WriteBody(TextBuffer output)
        {
            Packet.WriteOctets(output, this.version, 1);
            // Only the low 8 bits of the algorithm are written.
            Packet.WriteOctets(output, this.algorithm & 255, 1);
            Packet.WriteSubpacket(output, this.s2k);
            bool empty = this.encryptedKey.a() < 0;
            if (!empty)
            {
                output.e(this.encryptedKey.w(), this.encryptedKey.a());
            }
        }

        protected internal override void OnBodyParsed()
        {
            this.version = this.ReadLengthOctets(1);
            this.algorithm = (byte)this.ReadLengthOctets(1);
            // The S2K specifier is parsed before the encrypted key, because its length decides
            // where the key bytes begin.
            this.ReadSubpacket(this.s2k);
            this.encryptedKey.D();
            this.CopyBytes(this.encryptedKey, -1);
            TextBuffer message;
            // The version is checked only after the whole body has been read. A version other than
            // 4 throws code 108 with a message naming it.
            bool supported = this.version == 4;
            if (!supported)
            {
                message = new TextBuffer();
                message.o("Do not support version ");
                message.B(this.version);
                message.w(" symmetric key encrypted session key packet.");
                throw new PgpException(108, message.e());
            }
        }

        public override string ToString()
        {
            base.ToString();
            base.Output.w("\r\n\tVersion: ");
            base.Output.B(this.GetVersion());
            base.Output.w("\r\n\tSymmetric Algorithm: ");
            // The algorithm byte is written out in text form through ERR.Rj.
            base.Output.w(ERR.Rj(this.Reset()));
            base.Output.w("\r\n\tS2K: ");
            base.Output.w(this.s2k.ToString());
            base.Output.w("\r\n\tEncrypted Session Key: ");
            ERR.e(this.GetTag(), this.GetBody(), base.Output);
            string text = base.Output.e();
            return text;
        }
    }
}
