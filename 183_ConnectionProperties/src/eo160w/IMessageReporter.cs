/*
 * Contract for reporting a message tagged with a procedure and a message id, and for setting an
 * error with an integer fatal flag that yields a dZw.
 */
namespace eo160w
{
	internal interface IMessageReporter
	{
		void Report(string procedure, string messageId, string message);

		dZw SetError(string exception, int isFatal);
	}
}
