/*
 * Maps CONTAINS(search, find) onto a shared ContainsFormatter, handing it the search text as its
 * value and the find text together with "1" and "0" as its arguments.
 */
namespace Formatters
{
	internal class ContainsFunction : IFunction, IFormatter
	{
		private static ContainsFormatter containsFormatter = new ContainsFormatter();

		public string Describe()
		{
			string result = "<rsb:info title='CONTAINS(expressionToSearch, expressionToFind)' desc='Returns 1 if expressionToFind is found within expressionToSearch; otherwise, 0.'><ns prefix=SqlString         name=http://www.formatters.example/formatters/string /><input name='expressionToSearch' desc='The character expression, typically a column, to search.' req='true'/><input name='expressionToFind' desc='The character expression to find.' req='true'/><output desc='Returns 1 if expressionToFind is found within expressionToSearch; otherwise, 0.' xs:type='int'/></rsb:info>";
			return result;
		}

		public override string Evaluate(string[] args)
		{
			if (args.Length != 2)
			{
				throw ErrorFactory.L(HttpUtil.pL(this), "Two parameters are required.");
			}
			// Exactly two arguments must be present; for ("hello", "ell") the formatter receives
			// "hello" and { "ell", "1", "0" }.
			return containsFormatter.Evaluate(args[0], new string[3] { args[1], "1", "0" });
		}
	}
}
