/*
 * Event callbacks for data slices with offset and length, packets flagged final, status codes,
 * named progress against a total in a unit, errors with detail, and info messages.
 */
namespace DataProviderSettings {
    internal interface IEventSink {
        void OnData(byte[] buff, string name, string type, string source, int offset, int length);
        void OnPacket(byte[] buff, string name, string type, string source, bool final);
        void OnStatus(int code, string message);
        void OnProgress(string name, int current, string unit, int total);
        void OnError(int code, string message, string detail);
        void OnInfo(string message);
    }
}
