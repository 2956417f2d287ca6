/*
 * Mirrors IBufferSink member for member, except the levelled WriteData, which takes a long
 * position, a count and then the data instead of data, offset and count. The rest write lines,
 * entries, headers with or without a level, pairs, fields, flags, records, labels, breaks and
 * indentation.
 */
namespace DataProviderSettings {
    internal interface IRecordWriter2 {
        void WriteLine(int level, string text);
        void WriteEntry(string name, int level, string value);
        void Write(int level, string text);
        void WriteBreak(int count);
        void WriteHeader(int level, string text);
        void WritePair(string name, string value);
        void WriteField(int level, string name, string value);
        void WriteFlags(string name, bool[] flags);
        void WriteRecord(string name, string type, string value, string source, string target, bool quoted);
        void WriteData(byte[] data, string name, string type, string source, bool[] flags);
        void WriteHeader(string text);
        void SetIndent(int level);
        void WriteLabel(string name, int level, string value);
        /// <summary>
        /// Data comes last here, unlike IBufferSink's levelled WriteData, where it comes second.
        /// </summary>
        void WriteData(int level, long position, int count, byte[] data);
    }
}
