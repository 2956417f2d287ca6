/*
 * Holds a notation: four bytes of flags, then a name and a value, each with a two-byte length.
 * Every getter decodes the body first. Encode writes a fixed eight-byte header with both lengths
 * ahead of both texts, and Decode reads them back in the same order.
 */
using System.Data.SqlClient;
using System.Transactions;

namespace QueryRewriting {
    /// <summary>The Notation Data sub-packet.</summary>
    internal sealed class NotationData : PacketBase {
        public NotationData() {
            this.SetSubpacketType(20, false);
            flags = 0;
        }
        
        public int GetFlags() {
            this.EnsureDecoded();
            int ha = flags;
            return ha;
        }
        
        public string GetName() {
            this.EnsureDecoded();
            string ha = name.GetText();
            return ha;
        }
        
        public string GetValue() {
            this.EnsureDecoded();
            string ha = value.GetText();
            return ha;
        }

        /// <summary>
        /// Each text is encoded into its own buffer first, so the lengths written are encoded byte
        /// counts, not character counts. For example, a 3-byte name and a 1-byte value give an
        /// 8-byte header, then 4 bytes of text.
        /// </summary>
        protected internal override void Encode(ByteBuffer output)
        {
            ByteBuffer tempName = new ByteBuffer();
            ByteBuffer temp = new ByteBuffer();
            
            PacketBase.WriteText(tempName, name.GetText());
            PacketBase.WriteText(temp, value.GetText());
            PacketBase.WriteInt(output, flags, 0x04);
            PacketBase.WriteInt(output, tempName.GetLength(), 0x02);
            PacketBase.WriteInt(output, temp.GetLength(), 0x02);
            
            output.Append(tempName.GetBytes(), tempName.GetLength());
            output.Append(temp.GetBytes(), temp.GetLength());
        }
        
        protected internal override void Decode()
        {
            // Both lengths must be read before either text, because each ReadText call needs its
            // byte count.
            flags = ReadInt(0x04);
            int nameSize = ReadInt(0x02);
            int valueSize = ReadInt(0x02);
            name.Clear();
            ReadText(name, nameSize);
            value.Clear();
            ReadText(value, valueSize);
        }
        
        public override string ToString()
        {
            base.ToString();
            info.AppendText("\r\n\t\t\tFlags: ");
            info.AppendNumber(GetFlags());
            info.AppendText("\r\n\t\t\tName: ");
            info.AppendText(GetName());
            info.AppendText("\r\n\t\t\tValue: ");
            info.AppendText(this.GetValue());
            return info.GetText();
        }
        
        private int flags;
        
        private ByteBuffer name = new ByteBuffer();
        
        private ByteBuffer value = new ByteBuffer();
    }
}
