/*
 * Writes a row batch (header, columns, values, keys and data that may append) and ends it with
 * Finish.
 */
namespace AccessDataProvider {
    internal interface IRowBatchWriter : IStatementWriter {
        void WriteHeader(int id, string text);
        void WriteColumn(string name, int id, string type);
        void WriteData(byte[] data, bool append);
        void WriteValue(int id, string value);
        void WriteKey(int id, string key);
        void Finish();
    }
}
