/*
 * Processes record objects and handles writer messages.
 */
namespace DataProviderSettings {
    internal interface IWriterSink {
        void ProcessRecord(object obj);
        void HandleMessage(WriterMessage mcb);
    }
}
