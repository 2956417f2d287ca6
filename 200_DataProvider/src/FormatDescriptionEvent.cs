/*
 * Format-description event with type code 15, holding versions, header length and post-header
 * lengths; the checksum codes 0 and 1 are public static fields.
 */
namespace DataProvider {
    internal class FormatDescriptionEvent : BinlogEvent {
        public static int ChecksumNone = 0;

        public static int ChecksumCrc32 = 1;

        public int BinlogVersion;

        public string ServerVersion;

        public int CreateTimestamp;

        public int HeaderLength;

        public byte[] PostHeaderLengths;

        public FormatDescriptionEvent() : base(15) {
        }
    }
}
