/*
 * Writes a journal with a header, name-value properties, detailed file-like records and a footer,
 * on top of log and statement writing.
 */
namespace AccessDataProvider {
    internal interface IJournalWriter : ILogWriter, IStatementWriter {
        void WriteHeader(string name, string type, string version, string source);
        void WriteProperty(string name, string value);
        /// <summary>
        /// WriteRecord passes size as a long and the created and modified times as strings, so the
        /// caller does the formatting.
        /// </summary>
        void WriteRecord(
            string name, string type, long size,
            string created, string modified, string owner,
            string description, string location,
            bool isSystem, bool isHidden
        );
        void WriteFooter(string text);
    }
}
