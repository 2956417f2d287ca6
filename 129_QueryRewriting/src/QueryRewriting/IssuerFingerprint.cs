/*
 * Handles the tag 33 subpacket: a one-byte version followed by a fingerprint whose length is not
 * fixed. Decode and Encode use the same field order, and ToString prints the version and the
 * fingerprint in hex.
 */
using System.Data.SqlClient;
using System.Transactions;

namespace QueryRewriting {
    /// <summary>The Issuer Fingerprint sub-packet.</summary>
    internal sealed class IssuerFingerprint : ChunkBase {
        public IssuerFingerprint() {
            InitSubpacket(33, 0x04, false);
            version = 4;
            format = 0x03;
        }
        
        /// <summary>
        /// Unlike the getters of the other subpacket classes, these two do not call EnsureDecoded
        /// first.
        /// </summary>
        public byte[] GetFingerprint() {
            byte[] ha = fingerprint.GetBytes();
            return ha;
        }
        
        public int GetFingerprintLength() {
            int ha = fingerprint.GetLength();
            return ha;
        }

        protected internal override void Encode(ByteBuffer output)
        {
            // The version is masked to its low eight bits and written as a single character.
            output.AppendChar((char) (version & 0xFF));
            output.Append(fingerprint.GetBytes(), fingerprint.GetLength());
        }
        
        protected internal override void Decode()
        {
            // The fingerprint is read with a length of -1, not the fixed 0x14 bytes that
            // RevocationKey reads.
            version = ReadInt(1);
            fingerprint.Clear();
            this.ReadBytes(fingerprint, -1);
        }
        
        public override string ToString() {
            base.ToString();
            info.AppendText("\r\n\t\t\tVersion: ");
            info.AppendNumber(version);
            info.AppendText("\r\n\t\t\tIssuer Fingerprint: ");
            PgpUtil.AppendHex(GetFingerprint(), GetFingerprintLength(), info);
            return info.GetText();
        }
        
        private int version;
        
        private ByteBuffer fingerprint = new ByteBuffer();
    }
}
