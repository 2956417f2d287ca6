/*
 * Writes log sections opened and closed by id, with entries, pairs, details, numeric ranges and
 * data blocks in between.
 */
namespace AccessDataProvider {
    internal interface ILogWriter : IStatementWriter {
        void BeginSection(int id);
        void WriteEntry(int id, string text);
        void WritePair(string name, string value);
        void WriteDetail(int id, string name, string value);
        /// <summary>
        /// WriteRange uses long bounds, so a range can pass 2^31, while the count stays an int.
        /// </summary>
        void WriteRange(
            int id,
            long start,
            long end,
            int count
        );
        void EndSection(int id);
        void WriteBlock(int id, long offset, int length, byte[] data);
    }
}
