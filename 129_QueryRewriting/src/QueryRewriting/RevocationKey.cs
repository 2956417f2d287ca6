/*
 * Handles the tag 12 subpacket: a one-byte class, a one-byte public-key algorithm and a
 * fingerprint. Every getter decodes the body first. SignaturePacket.GetRevocationKeyFingerprint
 * reads the fingerprint from it.
 */
using System.Data.SqlClient;
using System.Transactions;

namespace QueryRewriting {
    /// <summary>The Revocation Key sub-packet.</summary>
    internal sealed class RevocationKey : PacketBase {
        
        public RevocationKey() {
            this.SetSubpacketType(12, false);
            revocationClass = 0;
            publicKeyAlgorithm = 0;
        }
        
        public int GetRevocationClass() {
            this.EnsureDecoded();
            int ha = revocationClass;
            return ha;
        }
        
        
        public int GetPublicKeyAlgorithm() {
            this.EnsureDecoded();
            int ha = publicKeyAlgorithm;
            return ha;
        }
        
        /// <summary>
        /// The returned array may be longer than the fingerprint, so callers pair it with
        /// GetFingerprintLength, as ToString does.
        /// </summary>
        public byte[] GetFingerprint() {
            this.EnsureDecoded();
            byte[] ha = fingerprint.GetBytes();
            return ha;
        }
        
        public int GetFingerprintLength() {
            this.EnsureDecoded();
            int ha = fingerprint.GetLength();
            return ha;
        }

        /// <summary>
        /// Decode always takes exactly 0x14 fingerprint bytes, but Encode writes whatever length
        /// the buffer holds. A round trip therefore keeps the body unchanged only while the
        /// fingerprint is 0x14 bytes long.
        /// </summary>
        protected internal override void Encode(ByteBuffer output)
        {
            PacketBase.WriteInt(output, revocationClass, 1);
            PacketBase.WriteInt(output, publicKeyAlgorithm, 1);

            output.Append(fingerprint.GetBytes(), fingerprint.GetLength());
        }
        
        protected internal override void Decode()
        {
            revocationClass = ReadInt(1);
            publicKeyAlgorithm = ReadInt(1);
            fingerprint.Clear();
            this.ReadBytes(fingerprint, 0x14);
        }
        
        public override string ToString()
        {
            base.ToString();
            info.AppendText("\r\n\t\t\tClass: ");
            info.AppendNumber(GetRevocationClass());
            info.AppendText("\r\n\t\t\tPublic-key Algorithm: ");
            info.AppendText(PgpUtil.GetPublicKeyAlgorithmName(this.GetPublicKeyAlgorithm()));
            info.AppendText("\r\n\t\t\tFingerprint: ");
            PgpUtil.AppendHex(GetFingerprint(), GetFingerprintLength(), info);
            return info.GetText();
        }
        
        private int revocationClass;
        
        private int publicKeyAlgorithm;
        
        private ByteBuffer fingerprint = new ByteBuffer();
    }
}
