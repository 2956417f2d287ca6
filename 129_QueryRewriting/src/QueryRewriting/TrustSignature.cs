/*
 * Handles the tag 5 subpacket: a level byte followed by an amount byte. Both getters decode the
 * body first. Encode writes the two values back in the order Decode reads them.
 */
using System.Data.SqlClient;
using System.Transactions;

namespace QueryRewriting {
    /// <summary>Trust signature sub-packet.</summary>
    internal sealed class TrustSignature : PacketBase {
        
        public TrustSignature() {
            this.SetSubpacketType(5, false);
            level = 0;
            amount = 0;
        }
        
        public int GetLevel() {
            this.EnsureDecoded();
            int ha = level;
            return ha;
        }
        
        public int GetAmount() {
            this.EnsureDecoded();
            int ha = amount;
            return ha;
        }
        
        protected internal override void Encode(ByteBuffer output)
        {
            // Each value is written as a single byte, so the body is always two bytes long.
            PacketBase.WriteInt(output, level, 1);
            PacketBase.WriteInt(output, amount, 1);
        }
        
        protected internal override void Decode()
        {
            level = ReadInt(1);
            amount = ReadInt(1);
        }
        
        public override string ToString()
        {
            base.ToString();
            info.AppendText("\r\n\t\t\tLevel: ");
            info.AppendNumber(GetLevel());
            info.AppendText("\r\n\t\t\tAmount: ");
            info.AppendNumber(GetAmount());
            return info.GetText();
        }
        
        private int level;
        private int amount;
    }
}
