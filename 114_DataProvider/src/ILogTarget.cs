/*
 * Logs a message with an int level, the same shape as IIndexWriter and LogWriter.
 */
namespace DataProvider
{
	internal interface ILogTarget
	{
		void Log(string message, int level);
	}
}
