/*
 * Receives errors and entries with offset, length, flags and a last-entry marker.
 */
namespace BigQueryConnector
{
    internal interface IStatusReporter
    {
        void OnError(int errorCode, string description);
        void OnEntry(int index, string name, string value, int offset, int length, int flags, string details, bool isLast);
    }
}
