namespace Archiving {
    using System.Text;
    using System.Security.Cryptography;

    /// <summary>
    /// Revocation key (subpacket 12): a class byte, an algorithm byte and a fingerprint. Decoding
    /// always reads 20 fingerprint bytes.
    /// </summary>
    internal sealed class RevocationKeySubpacket : Packet {
        /// <summary>
        /// OpenPGP Field
        /// </summary>
        private int revocationClass = 0;

        /// <summary>
        /// OpenPGP Field
        /// </summary>
        private int publicKeyAlgorithm = 0;

        /// <summary>
        /// OpenPGP Field
        /// </summary>
        private TextBuffer fingerprint = new TextBuffer();

        public RevocationKeySubpacket() {
            Initialize(12, false);
            this.revocationClass = 0x00;
            publicKeyAlgorithm = 0x00;
        }

        public int RevocationClass() {
            EnsureDecoded();
            return this.revocationClass;
        }

        public void SetRevocationClass(int value) {
            if (this.revocationClass != value) {
                this.revocationClass = value;
                MarkModified();
            }
        }

        /// <summary>
        /// Sensitive sets the class to 0xC0, otherwise 0x80. Either value replaces the whole class
        /// byte.
        /// </summary>
        public void SetSensitive(bool value) {
            SetRevocationClass(value ? 0xC0 : 0x80);
        }

        /// <summary>
        /// Public key algorithm id.
        /// </summary>
        public int PublicKeyAlgorithm() {
            EnsureDecoded();
            return publicKeyAlgorithm;
        }

        public byte[] Fingerprint() {
            EnsureDecoded();
            return fingerprint.GetBytes();
        }

        /// <summary>
        /// Length of fingerprint.
        /// </summary>
        public int FingerprintLength() {
            EnsureDecoded();
            return fingerprint.GetLength();
        }

        public void SetFingerprint(byte[] value, int length) {
            fingerprint.SetBytes(value, length);
            MarkModified();
        }

        protected internal override void EncodeBody(TextBuffer buffer) {
            WriteInt(buffer, revocationClass, 1);
            WriteInt(buffer, publicKeyAlgorithm, 1);
            buffer.Append(fingerprint.GetBytes(), fingerprint.GetLength());
        }

        protected internal override void DecodeBody() {
            this.revocationClass = ReadInt(1);
            publicKeyAlgorithm = ReadInt(1);
            fingerprint.Clear();
            ReadBytes(fingerprint, 20);
        }

        /// <summary>
        /// Prints out the contents of the packet to form a readable string.
        /// </summary>
        /// <returns>A text string listing the contents of the parameters</returns> 
        public override string ToString() {
            base.ToString();
            output.AppendString("\r\n\t\t\tClass: ");
            output.AppendNumber(RevocationClass());
            output.AppendString("\r\n\t\t\tPublic-key Algorithm: ");
            output.AppendString(PgpHelpers.GetPublicKeyAlgorithmName(PublicKeyAlgorithm()));
            output.AppendString("\r\n\t\t\tFingerprint: ");
            PgpHelpers.AppendEncodedBytes(Fingerprint(), FingerprintLength(), output);
            return output.GetString();
        }
    }

    /// <summary>
    /// Revocation reason (subpacket 29): a code byte followed by the reason text, which runs to the
    /// end of the body.
    /// </summary>
    internal sealed class RevocationReasonSubpacket : Packet {
        /// <summary>
        /// OpenPGP Field
        /// </summary>
        private int code = 0x00;
        /// <summary>
        /// OpenPGP Field
        /// </summary>
        private TextBuffer reason = new TextBuffer();

        /// <summary>
        /// OpenPGP Class used by SignatureClasses. </summary>
        public RevocationReasonSubpacket() {
            Initialize(29, false);
            code = 0x00;
        }

        public int Code() {
            EnsureDecoded();
            return code;
        }

        /// <summary>
        /// Reason Code. </summary>
        public void SetCode(int value) {
            if (code != value) {
                code = value;
                MarkModified();
            }
        }

        /// <summary>
        /// Reason. </summary>
        public string Reason() {
            EnsureDecoded();
            return reason.GetString();
        }

        /// <summary>
        /// Reason. </summary>
        public void SetReason(string value) {
            if (!reason.EqualsString(value)) {
                reason.SetString(value);
                MarkModified();
            }
        }

        protected internal override void EncodeBody(TextBuffer buffer) {
            WriteInt(buffer, code, 1);
            Packet.WriteString(buffer, reason.GetString());
        }

        protected internal override void DecodeBody() {
            code = ReadInt(1);
            reason.Clear();
            // -1 reads the rest of the body as the reason.
            ReadString(reason, -1);
        }

        /// <summary>
        /// Prints out the contents of the packet to form a readable string.
        /// </summary>
        /// <returns>A text string listing the contents of the parameters</returns> 
        public override string ToString() {
            base.ToString();
            output.AppendString("\r\n\t\t\tCode: ");
            output.AppendNumber(Code());
            output.AppendString("\r\n\t\t\tReason: ");
            output.AppendString(Reason());
            return output.GetString();
        }
    }

    /// <summary>
    /// Signature target (subpacket 31): algorithm bytes, then the hash, which runs to the end of
    /// the body.
    /// </summary>
    internal sealed class SignatureTargetSubpacket : Packet {
        private int publicKeyAlgorithm;

        private int hashAlgorithm;

        private TextBuffer hash = new TextBuffer();

        public SignatureTargetSubpacket() {
            Initialize(31, false);
            publicKeyAlgorithm = 0x00;
            hashAlgorithm = 0x00;
        }

        public int PublicKeyAlgorithm() {
            EnsureDecoded();
            return publicKeyAlgorithm;
        }

        public int HashAlgorithm() {
            EnsureDecoded();
            return hashAlgorithm;
        }

        public byte[] Hash() {
            EnsureDecoded();
            return hash.GetBytes();
        }

        public int HashLength() {
            EnsureDecoded();
            return hash.GetLength();
        }

        protected internal override void EncodeBody(TextBuffer buffer) {
            WriteInt(buffer, publicKeyAlgorithm, 1);
            WriteInt(buffer, hashAlgorithm, 1);
            buffer.Append(hash.GetBytes(), hash.GetLength());
        }

        protected internal override void DecodeBody() {
            publicKeyAlgorithm = ReadInt(1);
            hashAlgorithm = ReadInt(1);
            hash.Clear();
            ReadBytes(hash, -1);
        }

        /// <summary>
        /// Prints out the contents of the packet to form a readable string.
        /// </summary>
        /// <returns>A text string listing the contents of the parameters</returns> 
        public override string ToString() {
            base.ToString();
            output.AppendString("\r\n\t\t\tPublic-key Algorithm: ");
            output.AppendString(PgpHelpers.GetPublicKeyAlgorithmName(PublicKeyAlgorithm()));
            output.AppendString("\r\n\t\t\tHash Algorithm: ");
            output.AppendString(PgpHelpers.GetHashName(HashAlgorithm()));
            output.AppendString("\r\n\t\t\tHash: ");
            PgpHelpers.AppendEncodedBytes(Hash(), HashLength(), output);
            return output.GetString();
        }
    }
}
