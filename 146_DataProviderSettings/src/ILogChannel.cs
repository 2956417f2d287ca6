/*
 * Named log channel opened and closed around plain, levelled, line, error and raw writes, with a
 * flush.
 */
namespace DataProviderSettings {
    internal interface ILogChannel {
        void Open(string name);
        void Close();
        void Write(string text);
        void Write(int level, string text);
        void WriteLine(string text);
        void WriteError(string text);
        void Flush();
        void WriteRaw(string text);
    }
}
