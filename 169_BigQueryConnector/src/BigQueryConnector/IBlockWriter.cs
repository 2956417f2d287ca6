/*
 * Receives raw bytes in both directions, plus open, close, error and server-certificate events.
 */
namespace BigQueryConnector
{
    internal interface IBlockWriter : IStatusSink
    {
        /// <summary>
        /// Only the slice given by offset and count holds this call's data.
        /// </summary>
        void OnDataIn(byte[] data, int offset, int count);
        void OnDataOut(byte[] data, int offset, int count);
        void OnOpen();
        void OnClose();
        void OnError(int errorCode, string description);
        void OnServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept);
    }
}
