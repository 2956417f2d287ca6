/*
 * Sends a payload with a logger and state; handled is an array the sender can write back into.
 */
namespace BigQueryConnector
{
    internal interface IRequestSender
    {
        void Send(ILogger logger, byte[] payload, object state, bool[] handled);
        bool IsReady();
    }
}
