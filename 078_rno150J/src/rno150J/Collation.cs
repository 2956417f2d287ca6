/*
 * Splits a five-byte collation value into its parts and converts text using the encoding that
 * follows from it. The constructor reverses the order of the value's low five bytes. It then reads
 * the LCID, flags, version and sort id from fixed bit fields of the result, and keeps the five
 * bytes for GetBytes. Encode and Decode pass text through TdsWriter.Encode and pXC.S with that
 * encoding, and rethrow any IOException as pWR with code 0.
 */
namespace rno150J {
    using System.IO;
    using System.Text;

    internal class Collation
    {
        private string name;
        private long value;
        private int lcid;
        private byte flags;
        private byte version;
        private byte sortId;
        private Encoding encoding;
        private byte[] bytes = new byte[5];

        public Collation(string name, long value)
        {
            this.name = name;
            this.value = value;
            // Byte 4 of value becomes byte 0 of num, byte 3 becomes byte 1, and so on, so the low
            // five bytes are reversed and anything above them is dropped: value 0x0102030405 gives
            // num 0x0504030201.
            long num = (0xffL & (value >> 0x20)) | (0xff00L & (value >> 0x10)) | (0xff0000L & value) | (0xff000000L & (value << 0x10)) | (0xff00000000L & (value << 0x20));
            // The LCID is the low 20 bits, 0x30201 in the example; flags take bits 20 to 27 (0x40)
            // and version takes bits 28 to 31 (0).
            this.lcid = (int) (num & LcidMask);
            this.flags = (byte) ((num >> 20) & 0xff);
            this.version = (byte) ((num >> 0x1c) & 15);
            // The sort id is bits 32 to 39, which is 0x05 in the example.
            this.sortId = (byte) ((num >> 0x20) & 0xff);
            // The stored bytes are num in little-endian order, which is value's low five bytes
            // with the most significant first: 01 02 03 04 05 for the example.
            this.bytes[0] = (byte) (num & 0xff);
            this.bytes[1] = (byte) ((num >> 8) & 0xff);
            this.bytes[2] = (byte) ((num >> 0x10) & 0xff);
            this.bytes[3] = (byte) ((num >> 0x18) & 0xff);
            this.bytes[4] = (byte) ((num >> 0x20) & 0xff);
            // The encoding is chosen from the LCID, so this line must run after lcid is set.
            this.encoding = pWU.w(this.GetLcid());
        }

        public string GetName()
        {
            return this.name;
        }

        public byte[] Encode(string text)
        {
            byte[] buffer;
            try
            {
                buffer = TdsWriter.Encode(text, this.encoding);
            }
            catch (IOException exception)
            {
                throw new pWR(0, XTv.c(exception));
            }
            return buffer;
        }

        public string Decode(byte[] data, int offset, int count)
        {
            string text;
            try
            {
                text = pXC.S(data, offset, count, this.encoding);
            }
            catch (IOException exception)
            {
                throw new pWR(0, XTv.c(exception));
            }
            return text;
        }

        public long GetValue()
        {
            return this.value;
        }

        public byte[] GetBytes()
        {
            // Returns the stored array itself, so a caller that writes into it changes what later
            // calls see.
            return this.bytes;
        }

        public int GetLcid()
        {
            return this.lcid;
        }

        public byte GetSortId()
        {
            return this.sortId;
        }

        private static long LcidMask = 0xfffffL;
    }
}
