/*
 * Receives only error reports, each with a code and description.
 */
namespace BigQueryConnector
{
    internal interface IRecordNotifier
    {
        void OnError(int errorCode, string description);
    }
}
