/*
 * Receives named data for a direction, end of transfer, and errors.
 */
namespace BigQueryConnector
{
    internal interface IPayloadSink
    {
        void OnEndTransfer(int direction);
        void OnError(int errorCode, string description);
        void OnData(int direction, string name, byte[] data);
    }
}
