/*
 * Logs a message with an int level; the message comes first, unlike ILogSink.Log.
 */
namespace DataProvider
{
	internal interface IIndexWriter
	{
		void Log(string message, int level);
	}
}
