/*
 * Record log with levelled text, headers and footers, named entries, byte data with a final flag
 * or with name, type, source and flags, and a flush.
 */
namespace DataProviderSettings {
    internal interface IRecordLog {
        void Write(int level, string text);
        void WriteEntry(string name, int level, string value);
        void WriteData(byte[] data, bool final);
        void WriteHeader(int level, string text);
        void WriteFooter(int level, string text);
        void Flush();
        void WriteData(byte[] data, string name, string type, string source, bool[] flags);
        void WriteEntry(string text);
    }
}
