/*
 * Turns Base-64 text into bytes using a 128-entry lookup table built once in the static
 * constructor. Decode collects four table values into a quad, skipping any byte that is 128 or
 * above or whose entry is -1. It converts each full quad into one, two or three bytes. The quad
 * and its fill count are instance fields, so a group split across two Decode calls is finished on
 * the next call; one decoder should therefore serve one continuous run of input.
 */
using System.Text;
using System.Security.Cryptography;

namespace ConnectionProperties
{
    /// <summary>
    /// Base-64 Decoder
    /// </summary>
    internal sealed class Base64Decoder
    {
        /// <summary>
        /// Indexed by input byte value: -1 marks bytes to skip, 0 to 63 are six-bit values, and 99
        /// is a marker that Decode checks for in the last two quad slots.
        /// </summary>
        private static sbyte[] DecodeTable;
        /// <summary>
        /// Always 128; Decode compares each input byte against it before indexing, so no byte
        /// outside the table is looked up.
        /// </summary>
        private static int DecodeTableLength;

        static Base64Decoder()
        {
            DecodeTable = new sbyte[128];
            DecodeTableLength = DecodeTable.Length;

            int index = 0;
            // Every entry set to -1 is a byte that Decode steps over without counting it toward a
            // group.
            DecodeTable[index++] = -1; // 0x00
            DecodeTable[index++] = -1; // 0x01
            DecodeTable[index++] = -1; // 0x02
            DecodeTable[index++] = -1; // 0x03
            DecodeTable[index++] = -1; // 0x04
            DecodeTable[index++] = -1; // 0x05
            DecodeTable[index++] = -1; // 0x06
            DecodeTable[index++] = -1; // 0x07
            DecodeTable[index++] = -1; // 0x08
            DecodeTable[index++] = -1; // 0x09
            DecodeTable[index++] = -1; // 0x0a
            DecodeTable[index++] = -1; // 0x0b
            DecodeTable[index++] = -1; // 0x0c
            DecodeTable[index++] = -1; // 0x0d
            DecodeTable[index++] = -1; // 0x0e
            DecodeTable[index++] = -1; // 0x0f
            DecodeTable[index++] = -1; // 0x10
            DecodeTable[index++] = -1; // 0x11
            DecodeTable[index++] = -1; // 0x12
            DecodeTable[index++] = -1; // 0x13
            DecodeTable[index++] = -1; // 0x14
            DecodeTable[index++] = -1; // 0x15
            DecodeTable[index++] = -1; // 0x16
            DecodeTable[index++] = -1; // 0x17
            DecodeTable[index++] = -1; // 0x18
            DecodeTable[index++] = -1; // 0x19
            DecodeTable[index++] = -1; // 0x1a
            DecodeTable[index++] = -1; // 0x1b
            DecodeTable[index++] = -1; // 0x1c
            DecodeTable[index++] = -1; // 0x1d
            DecodeTable[index++] = -1; // 0x1e
            DecodeTable[index++] = -1; // 0x1f
            DecodeTable[index++] = -1; // 0x20
            DecodeTable[index++] = -1; // 0x21
            DecodeTable[index++] = -1; // 0x22
            DecodeTable[index++] = -1; // 0x23
            DecodeTable[index++] = -1; // 0x24
            DecodeTable[index++] = -1; // 0x25
            DecodeTable[index++] = -1; // 0x26
            DecodeTable[index++] = -1; // 0x27
            DecodeTable[index++] = -1; // 0x28
            DecodeTable[index++] = -1; // 0x29
            DecodeTable[index++] = -1; // 0x2a
            DecodeTable[index++] = 62; // 0x2b
            DecodeTable[index++] = -1; // 0x2c
            DecodeTable[index++] = -1; // 0x2d
            DecodeTable[index++] = -1; // 0x2e
            DecodeTable[index++] = 63; // 0x2f
            DecodeTable[index++] = 52; // 0x30
            DecodeTable[index++] = 53; // 0x31
            DecodeTable[index++] = 54; // 0x32
            DecodeTable[index++] = 55; // 0x33
            DecodeTable[index++] = 56; // 0x34
            DecodeTable[index++] = 57; // 0x35
            DecodeTable[index++] = 58; // 0x36
            DecodeTable[index++] = 59; // 0x37
            DecodeTable[index++] = 60; // 0x38
            DecodeTable[index++] = 61; // 0x39
            DecodeTable[index++] = -1; // 0x3a
            DecodeTable[index++] = -1; // 0x3b
            DecodeTable[index++] = -1; // 0x3c
            // This entry's 99 is outside the six-bit range; in the third or fourth quad slot it
            // shortens that quad's output instead of adding bits.
            DecodeTable[index++] = 99; // 0x3d
            DecodeTable[index++] = -1; // 0x3e
            DecodeTable[index++] = -1; // 0x3f
            DecodeTable[index++] = -1; // 0x40
            DecodeTable[index++] = 0; // 0x41
            DecodeTable[index++] = 1; // 0x42
            DecodeTable[index++] = 2; // 0x43
            DecodeTable[index++] = 3; // 0x44
            DecodeTable[index++] = 4; // 0x45
            DecodeTable[index++] = 5; // 0x46
            DecodeTable[index++] = 6; // 0x47
            DecodeTable[index++] = 7; // 0x48
            DecodeTable[index++] = 8; // 0x49
            DecodeTable[index++] = 9; // 0x4a
            DecodeTable[index++] = 10; // 0x4b
            DecodeTable[index++] = 11; // 0x4c
            DecodeTable[index++] = 12; // 0x4d
            DecodeTable[index++] = 13; // 0x4e
            DecodeTable[index++] = 14; // 0x4f
            DecodeTable[index++] = 15; // 0x50
            DecodeTable[index++] = 16; // 0x51
            DecodeTable[index++] = 17; // 0x52
            DecodeTable[index++] = 18; // 0x53
            DecodeTable[index++] = 19; // 0x54
            DecodeTable[index++] = 20; // 0x55
            DecodeTable[index++] = 21; // 0x56
            DecodeTable[index++] = 22; // 0x57
            DecodeTable[index++] = 23; // 0x58
            DecodeTable[index++] = 24; // 0x59
            DecodeTable[index++] = 25; // 0x5a
            DecodeTable[index++] = -1; // 0x5b
            DecodeTable[index++] = -1; // 0x5c
            DecodeTable[index++] = -1; // 0x5d
            DecodeTable[index++] = -1; // 0x5e
            DecodeTable[index++] = -1; // 0x5f
            DecodeTable[index++] = -1; // 0x60
            DecodeTable[index++] = 26; // 0x61
            DecodeTable[index++] = 27; // 0x62
            DecodeTable[index++] = 28; // 0x63
            DecodeTable[index++] = 29; // 0x64
            DecodeTable[index++] = 30; // 0x65
            DecodeTable[index++] = 31; // 0x66
            DecodeTable[index++] = 32; // 0x67
            DecodeTable[index++] = 33; // 0x68
            DecodeTable[index++] = 34; // 0x69
            DecodeTable[index++] = 35; // 0x6a
            DecodeTable[index++] = 36; // 0x6b
            DecodeTable[index++] = 37; // 0x6c
            DecodeTable[index++] = 38; // 0x6d
            DecodeTable[index++] = 39; // 0x6e
            DecodeTable[index++] = 40; // 0x6f
            DecodeTable[index++] = 41; // 0x70
            DecodeTable[index++] = 42; // 0x71
            DecodeTable[index++] = 43; // 0x72
            DecodeTable[index++] = 44; // 0x73
            DecodeTable[index++] = 45; // 0x74
            DecodeTable[index++] = 46; // 0x75
            DecodeTable[index++] = 47; // 0x76
            DecodeTable[index++] = 48; // 0x77
            DecodeTable[index++] = 49; // 0x78
            DecodeTable[index++] = 50; // 0x79
            DecodeTable[index++] = 51; // 0x7a
        }
        
        /// <summary>
        /// Holds table values for the group being assembled; together with quadCount it carries a
        /// partial group from one Decode call to the next.
        /// </summary>
        private sbyte[] quad = new sbyte[4];
        private int quadCount = 0;
        
        /// <summary>
        /// Decodes data[offset] through data[offset + length - 1] and returns only the bytes
        /// produced during this call. Example: the values 19, 22, 5 and 46 give (19&lt;&lt;2 |
        /// 22&gt;&gt;4) = 77, (22&lt;&lt;4 | 5&gt;&gt;2) &amp; 255 = 97 and (5&lt;&lt;6 | 46) &amp;
        /// 255 = 110.
        /// </summary>
        public byte[] Decode(byte[] data, int offset, int length)
        {
            int end = length + offset;
            ByteBuffer output = new ByteBuffer();
            int pos = offset;

            while (pos < end)
            {
                while (quadCount < 4)
                {
                    // Input ran out mid-group, so the partial quad stays in the fields and the
                    // bytes decoded so far are returned.
                    if (pos >= end)
                    {
                        return output.ToArray();
                    }
                    // Only bytes with a table entry of zero or more are counted, so skipped bytes
                    // may appear anywhere, even inside a group.
                    if ((data[pos] < DecodeTableLength) && (DecodeTable[(int)data[pos]] >= 0))
                    {
                        this.quad[quadCount++] = DecodeTable[(int)data[pos]];
                    }
                    pos++;
                }

                // A 99 in the fourth slot gives two bytes, or one byte when the third slot also
                // holds 99; otherwise all three bytes are emitted.
                int byteCount = (this.quad[3] == 99) ? ((this.quad[2] == 99) ? 1 : 2) : 3;
                switch (byteCount)
                {
                    case 1:
                        output.AppendByte((byte)((this.quad[0] << 2 | this.quad[1] >> 4) & 255));
                        break;
                    case 2:
                        output.AppendByte((byte)((this.quad[0] << 2 | this.quad[1] >> 4) & 255));
                        output.AppendByte((byte)((this.quad[1] << 4 | this.quad[2] >> 2) & 255));
                        break;
                    case 3:
                        output.AppendByte((byte)((this.quad[0] << 2 | this.quad[1] >> 4) & 255));
                        output.AppendByte((byte)((this.quad[1] << 4 | this.quad[2] >> 2) & 255));
                        // Masking with 255 keeps the low eight bits, dropping the high bits of the
                        // third value that already went into the second byte.
                        output.AppendByte((byte)((this.quad[2] << 6 | (byte)this.quad[3]) & 255));
                        break;
                }
                // Reset so the next group starts filling from slot 0.
                this.quadCount = 0;
            }
            return output.ToArray();
        }
    }
}
