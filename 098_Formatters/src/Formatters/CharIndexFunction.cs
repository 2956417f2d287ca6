/*
 * Adapts the CHARINDEX argument order to a shared IndexOfFormatter: the text to search becomes the
 * formatter's value, and the text to find, plus any start location, become its arguments.
 */
namespace Formatters
{
	internal class CharIndexFunction : IFunction, IFormatter
	{
		private static IndexOfFormatter indexOfFormatter = new IndexOfFormatter();

		public string Describe()
		{
			string result = "<rsb:info title='CHARINDEX(expressionToFind ,expressionToSearch [,start_location ])' desc='Returns the starting position of the specified expression in the character string.'><ns prefix=SqlString         name=http://www.formatters.example/formatters/string /><input name='expressionToFind' desc='The character expression to find.' req=true/><input name='expressionToSearch' desc='The character expression, typically a column, to search.' req=true/><input name='start_location' desc='The optional character position to start searching for expressionToFind in expressionToSearch.'/><output desc='The starting position if found. Otherwise, returns -1.' xs:type='int'/></rsb:info>";
			return result;
		}

		public override string Evaluate(string[] args)
		{
			// Two or three arguments are accepted; the error messages are labelled with
			// HttpUtil.pL(this).
			if (args.Length < 2)
			{
				throw ErrorFactory.L(HttpUtil.pL(this), "You must set at least two parameters.");
			}
			if (args.Length > 3)
			{
				throw ErrorFactory.L(HttpUtil.pL(this), "You can set at most three parameters.");
			}
			if (args.Length == 2)
			{
				return indexOfFormatter.Evaluate(args[1], new string[1] { args[0] });
			}
			// With three arguments, for example ("b", "abc", "1"), the formatter gets "abc" as the
			// value and { "b", "1" } as its arguments.
			return indexOfFormatter.Evaluate(args[1], new string[2] { args[0], args[2] });
		}
	}
}
