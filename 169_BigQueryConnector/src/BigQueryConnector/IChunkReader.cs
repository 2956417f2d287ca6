/*
 * Receives named, indexed pieces of data, errors, and an end-of-input signal.
 */
namespace BigQueryConnector
{
    internal interface IChunkReader
    {
        void OnData(byte[] data, string name, int index);
        void OnError(int errorCode, string description);
        void OnEnd();
    }
}
