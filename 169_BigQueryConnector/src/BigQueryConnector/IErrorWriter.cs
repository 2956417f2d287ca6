/*
 * Receives errors, warnings and log lines, each with a numeric code or level.
 */
namespace BigQueryConnector
{
    internal interface IErrorWriter
    {
        void OnError(int errorCode, string description);
        void OnLog(int logLevel, string message, string logType);
        void OnWarning(int code, string description);
    }
}
