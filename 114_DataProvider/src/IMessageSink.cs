/*
 * Reports an int code with a message.
 */
namespace DataProvider
{
	internal interface IMessageSink
	{
		void Report(int code, string message);
	}
}
