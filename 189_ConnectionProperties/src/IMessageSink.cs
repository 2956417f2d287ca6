namespace ConnectionProperties
{
	interface IMessageSink
	{
		void Info(string message);

		void Flush();

		void Warn(string message);

		void Debug(int level, string message);

		void Trace(string message);

		void Notice(string message);

		void Reset();

		void Error(string message);
    }
}
