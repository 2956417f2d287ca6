namespace QueryRewriting
{
	/// <summary>
	/// Declares log writes at a code and at five named levels, each taking one message string, plus
	/// parameterless BeginLog and EndLog.
	/// </summary>
	internal interface ILogWriter
	{
		void WriteLogCode(int code, string message);

		void WriteLogInfo(string message);

		void WriteLogDebug(string message);

		void WriteLogWarning(string message);

		void WriteLogError(string message);

		void WriteLogTrace(string message);

		void BeginLog();

		void EndLog();
	}
}
