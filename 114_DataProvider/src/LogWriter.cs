/*
 * Logs a message with an int level, the same shape as ILogTarget.
 */
namespace DataProvider
{
	internal interface LogWriter
	{
		void Log(string message, int level);
	}
}
