using System;

namespace ConnectionProperties
{
	/// <summary>
	/// Report has two overloads, one taking a CommandHandle and one taking a CommandContext. Log
	/// also has two, one taking a string with an ErrorContext and one taking a code with a string.
	/// </summary>
	interface IErrorSink
	{
		void ReportError(CommandHandle handle, string message, bool fatal, int code);

		void Report(CommandHandle handle, string message);

		void ReportCode(CommandHandle handle, string message, int code);

		void Report(CommandContext context, string message);

		void ReportMessage(string message);

		void ReportException(Exception exception, QueryResult result);

		void Log(string message, ErrorContext context);

		void Log(int code, string message);

		void ReportNode(INodeInfo info, NodeKey key);

		void Reset(CommandHandle handle);

		void Clear();

		string GetMessage();

		void Flush();
    }
}
