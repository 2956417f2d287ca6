/*
 * Handles the tag 29 subpacket: a one-byte reason code followed by free text. Both getters decode
 * the body first. SignaturePacket returns code 0 and empty text when this subpacket is absent.
 */
using System.Data.SqlClient;
using System.Transactions;

namespace QueryRewriting {
    /// <summary>The Reason for Revocation sub-packet.</summary>
    internal sealed class RevocationReason : PacketBase {
        public RevocationReason() {
            this.SetSubpacketType(29, false);
            reasonCode = 0;
        }
        
        public int GetReasonCode() {
            base.EnsureDecoded();
            int ha = reasonCode;
            return ha;
        }
        
        public string GetReasonText() {
            base.EnsureDecoded();
            string ha = reasonText.GetText();
            return ha;
        }

        protected internal override void Encode(ByteBuffer output)
        {
            // The text has no length prefix, so it must stay last; Decode takes everything after
            // the code byte.
            PacketBase.WriteInt(output, reasonCode, 0x01);
            PacketBase.WriteText(output, reasonText.GetText());
        }
        
        protected internal override void Decode()
        {
            reasonCode = ReadInt(1);
            reasonText.Clear();
            // A length of -1 reads the text to the end of the body, matching Encode, which writes
            // no length.
            ReadText(reasonText, -1);
        }
        
        public override string ToString()
        {
            base.ToString();
            info.AppendText("\r\n\t\t\tCode: ");
            info.AppendNumber(GetReasonCode());
            info.AppendText("\r\n\t\t\tReason: ");
            info.AppendText(GetReasonText());
            return info.GetText();
        }
        
        private int reasonCode;
        
        private ByteBuffer reasonText = new ByteBuffer();
    }
}
