/*
 * Composite formatting with a format string and params arguments.
 */
namespace QueryRewriting {
	internal interface IFormatter
	{
		string Format(string format, params object[] args);
	}
}
