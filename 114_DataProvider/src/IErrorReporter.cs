/*
 * Reports an int code with a message, the same shape as ICodeSink.
 */
namespace DataProvider
{
	internal interface IErrorReporter
	{
		void Report(int code, string message);
	}
}
