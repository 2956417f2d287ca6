/*
 * Accepts indented text output: lines, entries, headers, labels, name-value pairs, fields, flag
 * arrays, records and byte data. Many members take an indent level as their first or second
 * argument, and SetIndent and WriteBreak control layout between writes.
 */
namespace DataProviderSettings {
    internal interface IBufferSink {
        void WriteLine(int level, string text);
        void WriteEntry(string name, int level, string value);
        void Write(int level, string text);
        void WriteHeader(int level, string text);
        void WritePair(string name, string value);
        void WriteField(int level, string name, string value);
        void WriteFlags(string name, bool[] flags);
        void WriteRecord(string name, string type, string value, string source, string target, bool quoted);
        void WriteData(byte[] data, string name, string type, string source, bool[] flags);
        /// <summary>
        /// Header overload with no level, separate from the levelled WriteHeader above.
        /// </summary>
        void WriteHeader(string text);
        void SetIndent(int level);
        void WriteBreak(int count);
        void WriteLabel(string name, int level, string value);
        void WriteData(int level, byte[] data, int offset, int count);
    }
}
