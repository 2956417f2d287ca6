/*
 * Extends the statement writer with calls for headers, columns, values, indexes, properties,
 * flags, relations, keys and raw blocks, between BeginBatch and EndBatch, which take the same kind
 * of int id.
 */
namespace AccessDataProvider {
    internal interface IBatchWriter : IStatementWriter {
        void WriteHeader(int id, string text);
        void WriteColumn(
            string name, int id,
            string type
        );
        void WriteValue(int id, string value);
        void BeginBatch(int id);
        void WriteIndex(int id, string name);
        void WriteProperty(string name, string value);
        void WriteEntry(int id, string name, string value);
        void WriteFlags(string name, bool[] flags);
        /// <summary>
        /// WriteRelation takes both table names, each side's columns as one string, and an
        /// enforcement flag, so a whole relation goes out in one call.
        /// </summary>
        void WriteRelation(
            string name, string primaryTable, string primaryColumns,
            string foreignTable, string foreignColumns, bool enforced
        );
        void WriteKey(
            string name, int id,
            string columns
        );
        void EndBatch(int id);
        /// <summary>
        /// WriteBlock pairs a long offset with an int length, so a block can sit past the 2 GB mark
        /// while one chunk stays within int range.
        /// </summary>
        void WriteBlock(
            int id, long offset, int length,
            byte[] data
        );
    }
}
