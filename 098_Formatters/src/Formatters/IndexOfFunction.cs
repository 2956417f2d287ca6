/*
 * Implements INDEXOF by accepting two or three arguments and forwarding them to a static
 * IndexOfFormatter shared by all instances. The search text is the formatter input and the
 * remaining arguments form the parameter array.
 */
namespace Formatters
{
	internal class IndexOfFunction : IFunction, IFormatter
	{
		public string GetInfo()
		{
			string info = "<rsb:info title='INDEXOF(expressionToSearch, expressionToFind [,start_location ])' desc='Returns the starting position of the specified expression in the character string.'><ns prefix=SqlString         name=http://www.formatters.example/formatters/string /><input name='expressionToSearch' desc='The character expression, typically a column, to search.' req=true/><input name='expressionToFind' desc='The character expression to find.' req=true/><input name='start_location' desc='The optional character position to start searching for expressionToFind in expressionToSearch.'/><output desc='The starting position if found. Otherwise, returns -1.' xs:type='int'/></rsb:info>";
			return info;
		}

		public override string Invoke(string[] args)
		{
			if (args.Length < 2)
			{
				throw ErrorFactory.L(HttpUtil.pL(this), "You must set at least two parameters.");
			}
			if (args.Length > 3)
			{
				// Four or more arguments are rejected, so the accepted range is two or three.
				throw ErrorFactory.L(HttpUtil.pL(this), "You can set at most three parameters.");
			}
			string result;
			// The parameter array mirrors the call, with one element when no start location is
			// given and two when it is, so the optional start location is passed only when
			// supplied.
			if (args.Length == 2)
			{
				result = IndexOfFunction.indexOfFormatter.Evaluate(args[0], new string[]
				{
					args[1]
				});
			}
			else
			{
				result = IndexOfFunction.indexOfFormatter.Evaluate(args[0], new string[]
				{
					args[1],
					args[2]
				});
			}
			return result;
		}

		private static IndexOfFormatter indexOfFormatter = new IndexOfFormatter();
	}
}
