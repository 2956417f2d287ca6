/*
 * Parses the fixed 32-byte header at the front of every reply: session id at offset 0, message
 * number at 8, payload length at 12, sequence number at 16, part count at 20 and options at 22.
 */
namespace SapHanaConnector {
    internal sealed class MessageHeader {
        public long SessionId;
        public int MessageNumber;
        public int PayloadLength;
        public int SequenceNumber;
        public int PartCount;
        public int Options;
        public static MessageHeader Parse(byte[] buffer, int offset, int count) {
            if (count < 32) {
                throw ResourceLocalizer.CreateException("", "Invalid HANA Response Message Head Buffer Size.", new object[0]);
            }
            MessageHeader header = new MessageHeader();
            header.SessionId = ReadHelpers.ReadInt64(buffer, offset);
            header.MessageNumber = ReadHelpers.ReadInt32At(buffer, offset + 8);
            header.PayloadLength = ReadHelpers.ReadInt32(buffer, offset + 12);
            // Rejects negative lengths and any length that would overflow once the 32 header bytes
            // are added, since callers compute PayloadLength + 32.
            if (header.PayloadLength < 0 || header.PayloadLength > int.MaxValue - 32) {
                throw ResourceLocalizer.CreateException("", "Failed to parse the reply packet, {0}", "Invalid payload length.");
            }
            header.SequenceNumber = ReadHelpers.ReadInt32(buffer, offset + 16);
            header.PartCount = ReadHelpers.ReadUInt16At(buffer, offset + 20);
            header.Options = ReadHelpers.ReadInt16At(buffer, offset + 22);
            return header;
        }
        private MessageHeader() {
        }
    }
}
