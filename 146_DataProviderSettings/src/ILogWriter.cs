/*
 * Category-tagged log writer for levelled messages, warnings and errors, flag arrays, byte data
 * with a final marker or with name, type and source, tables given as widths plus header, value and
 * footer arrays, and pairs.
 */
namespace DataProviderSettings {
    internal interface ILogWriter {
        void Write(string category, int level, string message);
        void WriteFlags(string category, int level, bool[] flags);
        void WriteData(string category, byte[] data, bool final);
        void WriteWarning(string category, int level, string message);
        void WriteError(string category, int level, string message);
        /// <summary>
        /// The only overload here with no category or level.
        /// </summary>
        void WriteError(string message);
        void WriteData(string category, byte[] data, string name, string type, string source, bool[] flags);
        void WriteTable(string category, string name, string title, int[] widths, string[] headers, string[] values, string[] footers);
        void WritePair(string name, string value);
    }
}
