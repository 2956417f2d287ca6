/*
 * Handles the tag 31 subpacket: a one-byte public-key algorithm, a one-byte hash algorithm and a
 * hash filling the rest of the body. Every getter decodes the body first, and Encode and Decode
 * keep the same field order.
 */
using System.Data.SqlClient;
using System.Transactions;

namespace QueryRewriting {
    /// <summary>The Signature Target sub-packet.</summary>
    internal sealed class SignatureTarget : PacketBase {
        
        public SignatureTarget() {
            this.SetSubpacketType(31, false);
            publicKeyAlgorithm = 0;
            hashAlgorithm = 0;
        }
        
        public int GetPublicKeyAlgorithm() {
            this.EnsureDecoded();
            int ha = publicKeyAlgorithm;
            return ha;
        }
        
        public int GetHashAlgorithm() {
            this.EnsureDecoded();
            int ha = hashAlgorithm;
            return ha;
        }
        
        /// <summary>
        /// The returned array may be longer than the hash, so it is paired with GetHashLength, as
        /// ToString does.
        /// </summary>
        public byte[] GetHash() {
            this.EnsureDecoded();
            byte[] ha = hash.GetBytes();
            return ha;
        }
        
        public int GetHashLength() {
            this.EnsureDecoded();
            int ha = hash.GetLength();
            return ha;
        }

        protected internal override void Encode(ByteBuffer output)
        {
            PacketBase.WriteInt(output, publicKeyAlgorithm, 0x01);
            PacketBase.WriteInt(output, hashAlgorithm, 0x01);
            // The hash has no length prefix, so it must stay last; Decode takes whatever follows
            // the two algorithm bytes.
            output.Append(hash.GetBytes(), hash.GetLength());
        }
        
        protected internal override void Decode()
        {
            publicKeyAlgorithm = ReadInt(1);
            hashAlgorithm = ReadInt(1);
            hash.Clear();
            // A length of -1 reads to the end of the body, matching Encode, which writes no
            // length.
            this.ReadBytes(hash, -1);
        }
        
        public override string ToString()
        {
            base.ToString();
            info.AppendText("\r\n\t\t\tPublic-key Algorithm: ");
            info.AppendText(PgpUtil.GetPublicKeyAlgorithmName(GetPublicKeyAlgorithm()));
            info.AppendText("\r\n\t\t\tHash Algorithm: ");
            info.AppendText(PgpUtil.GetHashAlgorithmName(this.GetHashAlgorithm()));
            info.AppendText("\r\n\t\t\tHash: ");
            PgpUtil.AppendHex(this.GetHash(), this.GetHashLength(), info);
            return info.GetText();
        }
        
        private int publicKeyAlgorithm;
        
        private int hashAlgorithm;
        
        private ByteBuffer hash = new ByteBuffer();
    }
}
