/*
 * Starts messages by id and writes text or named byte data for an id.
 */
namespace DataProviderSettings {
    internal interface IMessageSink {
        void Begin(int id);
        void Write(int id, string message);
        void WriteData(int id, string name, byte[] data);
    }
}
