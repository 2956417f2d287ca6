/*
 * Reads, writes and uses a tag 3 packet that protects a session key with a password through an S2K
 * specifier. Version 4 stores an algorithm id and an optional CFB-encrypted key; versions 5 and 6
 * carry an AEAD id, a nonce, the encrypted key and a separate tag. DecryptSessionKey recovers the
 * session key from a parsed packet, or fills the AEAD fields when there is no encrypted key yet.
 * The setters call StartWriting only when a value changes.
 */
namespace QueryRewriting {
    using System;
    using System.Security.Cryptography;

    internal sealed class SymmetricKeyEncryptedSessionKeyPacket : Packet
    {
        private int version;

        private byte symmetricAlgorithm;

        private S2kSpecifier s2k = new S2kSpecifier();

        private byte aeadAlgorithm;

        private TextBuilder2 encryptedKey = new TextBuilder2();

        private TextBuilder2 authTag = new TextBuilder2();

        private TextBuilder2 nonce = new TextBuilder2();
        public SymmetricKeyEncryptedSessionKeyPacket() : 
                base()
        {
            // Defaults: version 4, symmetric algorithm 3, no AEAD.
            base.SetTag(3);
            this.version = 4;
            this.symmetricAlgorithm = 3;
            this.aeadAlgorithm = 0;
        }

        public int GetVersion()
        {
            this.Parse();
            return this.version;
        }

        /// <summary>
        /// Sets the version and calls StartWriting, but only when the version differs.
        /// </summary>
        public void EnsureAvailable(int newVersion) {
            if ((this.version != newVersion)) {
                this.version = newVersion;
                this.StartWriting();
            }
        }

        public byte GetSymmetricAlgorithm()
        {
            this.Parse();
            return this.symmetricAlgorithm;
        }

        public void SetSymmetricAlgorithm(byte algorithm) {
            if ((this.symmetricAlgorithm != algorithm)) {
                this.symmetricAlgorithm = algorithm;
                this.StartWriting();
            }
        }

        public S2kSpecifier GetS2k()
        {
            this.Parse();
            return this.s2k;
        }

        public byte[] GetEncryptedKey()
        {
            this.Parse();
            return this.encryptedKey.Y();
        }

        public int GetEncryptedKeyLength()
        {
            this.Parse();
            return this.encryptedKey.S();
        }

        /// <summary>
        /// Returns the AEAD algorithm id after parsing, despite its name.
        /// </summary>
        public int IsWriting()
        {
            this.Parse();
            return this.aeadAlgorithm;
        }

        /// <summary>
        /// A nonzero id forces version 6; setting it back to 0 leaves the version unchanged.
        /// </summary>
        public void SetAeadAlgorithm(byte algorithm) {
            if ((this.aeadAlgorithm != algorithm)) {
                this.aeadAlgorithm = algorithm;
                if ((this.aeadAlgorithm != 0)) {
                    this.version = 6;
                }

                this.StartWriting();
                return;
            }
        }

        /// <summary>
        /// First runs the S2K over the password, writing a key of the algorithm's key size into
        /// sessionKey. If an encrypted key exists, version 4 decrypts it with that key, and version
        /// 6 decrypts it with an AEAD key derived from it. Either way the result replaces
        /// sessionKey. With no encrypted key, a version 6 packet with an AEAD id seals the
        /// sessionKey bytes into encryptedKey and authTag.
        /// </summary>
        public void DecryptSessionKey(string password, ByteBuffer3 sessionKey) {
            try {
                S2kSpecifier specifier = this.GetS2k();
                specifier.DeriveKey(sessionKey, password, PgpHelpers.GetCipherKeyBits(this.symmetricAlgorithm));
                if (((this.GetEncryptedKey() != null) 
                            && (this.GetEncryptedKeyLength() > 0))) {
                    if ((this.version == 4)) {
                        CryptoEngine engine = PgpHelpers.CreateSymmetricCipher(this.symmetricAlgorithm, sessionKey.c(), new byte[(PgpHelpers.GetCipherBlockSize(this.symmetricAlgorithm) / 8)], true, CipherMode.CFB, PaddingMode.None);
                        byte[] decrypted = engine.DecryptAead(this.GetEncryptedKey(), 0, this.GetEncryptedKeyLength(), true);
                        // The first decrypted byte replaces the symmetric algorithm id; the
                        // remaining bytes become the session key.
                        this.symmetricAlgorithm = decrypted[0];
                        sessionKey.b(StringHelper2.W(decrypted, 1, (decrypted.Length - 1)));
                        return;
                    }
                    if ((this.version == 6)) {
                        byte[] associatedData = this.BuildAssociatedData();
                        // The key-encryption key is derived from the S2K output and the 4-byte
                        // associated data, and is as long as the algorithm's key.
                        byte[] keyEncryptionKey = PgpHelpers.DeriveKeyMaterial(3, associatedData, CryptoSettings.a, sessionKey.c(), (PgpHelpers.GetCipherKeyBits(this.symmetricAlgorithm) / 8));
                        CryptoEngine engine = PgpHelpers.CreateAeadCipher(this.symmetricAlgorithm, this.aeadAlgorithm, keyEncryptionKey, this.nonce.Y(), associatedData, PgpHelpers.GetAeadTagSize(this.aeadAlgorithm), true);
                        sessionKey.Y();
                        ByteBuffer3 encrypted = new ByteBuffer3();
                        // The AEAD cipher expects ciphertext followed by tag, so authTag is
                        // appended back onto encryptedKey.
                        encrypted.k(this.GetEncryptedKey(), this.GetEncryptedKeyLength());
                        encrypted.k(this.authTag.Y(), this.authTag.S());
                        sessionKey.b(engine.DecryptBlockData(encrypted.c(), 0, encrypted.J(), true));
                        return;
                    }
                    throw new PgpException(108, "Unsupport version of Session key Packet.");
                }
                if (((this.aeadAlgorithm != 0) 
                            && (this.version == 6))) {
                    int tagSize = PgpHelpers.GetAeadTagSize(this.aeadAlgorithm);
                    int nonceSize = PgpHelpers.GetAeadNonceSize(this.aeadAlgorithm);
                    // Appends nonceSize new bytes to nonce; they must be in place before the
                    // cipher is built and before WriteBody.
                    PgpHelpers.AppendCurveOid(this.nonce, nonceSize);
                    byte[] associatedData = this.BuildAssociatedData();
                    byte[] keyEncryptionKey = PgpHelpers.DeriveKeyMaterial(3, associatedData, CryptoSettings.a, sessionKey.c(), (PgpHelpers.GetCipherKeyBits(this.symmetricAlgorithm) / 8));
                    CryptoEngine engine = PgpHelpers.CreateAeadCipher(this.symmetricAlgorithm, this.aeadAlgorithm, keyEncryptionKey, this.nonce.Y(), associatedData, tagSize, false);
                    byte[] encrypted = engine.EncryptBlockData(sessionKey.c(), 0, sessionKey.J(), true);
                    // The sealed output ends with the tag; its last tagSize bytes are split off
                    // into authTag.
                    this.encryptedKey.S(StringHelper2.W(encrypted, 0, (encrypted.Length - tagSize)));
                    this.authTag.S(StringHelper2.W(encrypted, (encrypted.Length - tagSize), tagSize));
                    this.StartWriting();
                }
            }
            catch (Exception ex) {
                throw new PgpException(ex, 130, PgpHelpers.GetErrorText(130));
            }
        }

        /// <summary>
        /// Version 4 writes version, algorithm, S2K and the raw encrypted key. Any other version
        /// uses the length-prefixed layout with AEAD id, S2K length, nonce, encrypted key and tag.
        /// </summary>
        protected internal override void WriteBody(TextBuilder2 output)
        {
            TextBuilder2 s2kBytes;
            int s2kLength;
            int fieldsLength;
            if ((this.version == 4))
            {
                Packet.WriteUInt(output, this.version, 1);
                Packet.WriteUInt(output, (this.symmetricAlgorithm & 255), 1);
                Packet.WriteSerialized(output, this.s2k);
                if ((this.encryptedKey.S() >= 0))
                {
                    output.R(this.encryptedKey.Y(), this.encryptedKey.S());
                }
                return;
            }
            Packet.WriteUInt(output, this.version, 1);
            s2kBytes = new TextBuilder2();
            Packet.WriteSerialized(s2kBytes, this.s2k);
            s2kLength = s2kBytes.S();
            // Counts the algorithm, AEAD and S2K-length bytes plus the S2K and nonce; e.g. an
            // 18-byte S2K and a 16-byte nonce give 37.
            fieldsLength = ((3 + s2kLength) 
                        + this.nonce.S());
            Packet.WriteUInt(output, fieldsLength, 1);
            Packet.WriteUInt(output, (int)this.symmetricAlgorithm, 1);
            Packet.WriteUInt(output, (int)this.aeadAlgorithm, 1);
            Packet.WriteUInt(output, s2kLength, 1);
            output.R(s2kBytes.Y(), s2kBytes.S());
            output.R(this.nonce.Y(), this.nonce.S());
            output.R(this.encryptedKey.Y(), this.encryptedKey.S());
            output.R(this.authTag.Y(), this.authTag.S());
        }

        /// <summary>
        /// Version 4 reads algorithm, S2K and the rest as the encrypted key. Versions 5 and 6
        /// accept only AEAD ids 2 and 3. The nonce length comes from the field count, and the
        /// trailing tagSize bytes of the rest become authTag. Other versions throw error 108.
        /// </summary>
        protected internal override void ParseBody() {
            this.version = this.ReadUInt(1);
            if ((this.version == 4)) {
                this.symmetricAlgorithm = ((byte)(this.ReadUInt(1)));
                this.ReadFrom(this.s2k);
                this.encryptedKey.c();
                this.ReadFixedBytes(this.encryptedKey, -1);
                return;
            }
            if (((this.version == 5) 
                        || (this.version == 6))) {
                int fieldsLength = this.ReadUInt(1);
                this.symmetricAlgorithm = ((byte)(this.ReadUInt(1)));
                this.aeadAlgorithm = ((byte)(this.ReadUInt(1)));
                if (((this.aeadAlgorithm != 2) 
                            && (this.aeadAlgorithm != 3))) {
                    string message = ("Do not support AEAD Algorithm ID " 
                                + this.aeadAlgorithm);
                    throw new PgpException(108, message);
                }
                int s2kLength = this.ReadUInt(1);
                this.ReadFrom(this.s2k);
                // Reverses the WriteBody count: fieldsLength 37 with an 18-byte S2K gives a
                // 16-byte nonce.
                int nonceLength = ((fieldsLength - 3) 
                            - s2kLength);
                this.nonce.c();
                this.ReadFixedBytes(this.nonce, nonceLength);
                TextBuilder2 rest = new TextBuilder2();
                this.ReadFixedBytes(rest, -1);
                // The remaining bytes are the encrypted key followed by the tag, so the key length
                // is the total minus the tag size.
                int keyLength = (rest.S() - PgpHelpers.GetAeadTagSize(this.aeadAlgorithm));
                this.encryptedKey.t(rest.Y(), keyLength);
                this.authTag.S(rest.Rc(keyLength));
                return;
            }
            TextBuilder2 error = new TextBuilder2();
            error.V("Do not support version ");
            error.J(this.version);
            error.R(" symmetric key encrypted session key packet.");
            throw new PgpException(108, error.b());
        }

        private byte[] BuildAssociatedData() {
            // 4 bytes: packet tag | 192 (3 | 192 = 195), version, symmetric algorithm, AEAD id.
            // DecryptSessionKey uses them for both key derivation and AEAD.
            byte[] associatedData = new byte[4]{((byte)((this.GetTag() | 192))), ((byte)(this.version)), this.symmetricAlgorithm, this.aeadAlgorithm};
            return associatedData;
        }

        /// <summary>
        /// Describes version, algorithm, S2K and encrypted key, and adds the AEAD id, nonce and tag
        /// for versions above 4.
        /// </summary>
        public override string ToString() {
            base.ToString();
            int packetVersion = this.GetVersion();
            this.descriptionBuffer.R("\r\n\tVersion: ");
            this.descriptionBuffer.J(packetVersion);
            this.descriptionBuffer.R("\r\n\tSymmetric Algorithm: ");
            this.descriptionBuffer.R(PgpHelpers.GetSymmetricName(this.GetSymmetricAlgorithm()));
            this.descriptionBuffer.R("\r\n\tS2K: ");
            this.descriptionBuffer.R(this.s2k.ToString());
            this.descriptionBuffer.R("\r\n\tEncrypted Session Key: ");
            PgpHelpers.AppendEncodedBytes(this.GetEncryptedKey(), this.GetEncryptedKeyLength(), this.descriptionBuffer);
            if ((packetVersion > 4)) {
                this.descriptionBuffer.R("\r\n\tAEAD algorithm: ");
                this.descriptionBuffer.R(PgpHelpers.GetAeadName(this.IsWriting()));
                this.descriptionBuffer.R("\r\n\tAEAD Nonce: ");
                PgpHelpers.AppendEncodedBytes(this.nonce.Y(), this.nonce.S(), this.descriptionBuffer);
                this.descriptionBuffer.R("\r\n\tAEAD Tag: ");
                PgpHelpers.AppendEncodedBytes(this.authTag.Y(), this.authTag.S(), this.descriptionBuffer);
            }

            string description = this.descriptionBuffer.b();
            return description;
        }
    }
}
