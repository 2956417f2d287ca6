/*
 * Mirrors the binary reader for output: writes each integer width and float type in plain and
 * BigEndian forms, raw bytes and encoded strings.
 */
namespace AccessDataProvider {
    internal interface IBinaryWriter {
        void WriteByte(int value);
        void WriteInt16(int value);
        void WriteInt24(int value);
        void WriteInt32(int value);
        void WriteInt64(long value);
        void WriteSingle(float value);
        void WriteDouble(double value);
        void WriteInt16BigEndian(int value);
        void WriteInt24BigEndian(int value);
        void WriteInt32BigEndian(int value);
        void WriteInt64BigEndian(long value);
        void WriteSingleBigEndian(float value);
        void WriteDoubleBigEndian(double value);
        void WriteBytes(byte[] data);
        /// <summary>
        /// WriteString is the only member that returns a value, an int handed back to the caller
        /// after the encoded write.
        /// </summary>
        int WriteString(string value, System.Text.Encoding encoding);
    }
}
