/*
 * Writes named byte runs and id-tagged messages, with a flush.
 */
namespace DataProviderSettings {
    internal interface IMessageWriter {
        void WriteBytes(byte[] buff, string name, int length);
        void WriteMessage(int id, string message);
        void Flush();
    }
}
