/*
 * Leveled text logging, with one Write that takes an explicit int level.
 */
namespace QueryRewriting {
	internal interface ILogWriter
	{
		void Info(string message);

		void Warn(string message);

		void Write(int level, string message);

		void Debug(string message);

		void Error(string message);
	}
}
