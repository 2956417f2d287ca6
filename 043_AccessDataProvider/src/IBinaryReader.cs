/*
 * Reads primitive values from a byte source, with plain and BigEndian variants for each width,
 * plus raw bytes and encoded strings, and reports the end of data.
 */
using System.Text;

namespace AccessDataProvider {
    internal interface IBinaryReader {
        bool IsEndOfData();
        int ReadByte();
        /// <summary>
        /// 16- and 24-bit reads return int, so a 3-byte value such as 0x123456 fits easily; only
        /// the 64-bit reads return long.
        /// </summary>
        int ReadInt16();
        int ReadInt24();
        int ReadInt32();
        long ReadInt64();
        float ReadSingle();
        double ReadDouble();
        int ReadInt16BigEndian();
        int ReadInt24BigEndian();
        int ReadInt32BigEndian();
        long ReadInt64BigEndian();
        float ReadSingleBigEndian();
        double ReadDoubleBigEndian();
        byte[] ReadBytes(int count);
        /// <summary>
        /// ReadString leaves both the length and the Encoding to the caller.
        /// </summary>
        string ReadString(int length, Encoding encoding);
    }
}
