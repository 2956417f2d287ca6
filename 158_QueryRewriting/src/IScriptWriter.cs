/*
 * Text output with line and call writes, three Format overloads and named record reads and writes.
 * The overloads fill a template from names paired with values, a record, or a single value.
 */
namespace QueryRewriting {
	internal interface IScriptWriter
	{
		void WriteLine(string text);

		void WriteCall(string target, string method, string arguments);

		string Format(string template, string[] names, string[] values);

		string Format(string template, IStringList record, string[] names);

		string Format(string template, string value, string[] names);

		IStringList ReadRecord(string name);

		void WriteRecord(string name, IStringList record);
	}
}
