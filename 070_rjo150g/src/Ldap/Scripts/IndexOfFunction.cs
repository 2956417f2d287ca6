/*
 * Implements INDEXOF by checking that two or three arguments were given and forwarding the search
 * text plus the remaining arguments to a StringSearchHelper shared by all instances; the helper's
 * string result is returned as is.
 */
namespace Ldap.Scripts
{
	class IndexOfFunction : FunctionBase, IFunction
	{
		private static StringSearchHelper helper = new StringSearchHelper();
		public string GetDescription()
		{
			string text = "<rsb:info title='INDEXOF(expressionToSearch, expressionToFind [,start_location ])' desc='Returns the starting position of the specified expression in the character string.'><ns prefix=SqlString         name=http://www.scripts.example/formatters/string /><input name='expressionToSearch' desc='The character expression, typically a column, to search.' req=true/><input name='expressionToFind' desc='The character expression to find.' req=true/><input name='start_location' desc='The optional character position to start searching for expressionToFind in expressionToSearch.'/><output desc='The starting position if found. Otherwise, returns -1.' xs:type='int'/></rsb:info>";
			return text;
		}
		public override string Evaluate(string[] args)
		{
			bool flag = args.Length >= 2;
			if (!flag)
			{
				throw ErrorFactory.c(Xor.EQ(this), "You must set at least two parameters.", new object[0]);
			}
			// Both bounds are checked before any work, so one argument or four arguments fail
			// without reaching the helper.
			flag = (args.Length > 3);
			if (flag)
			{
				throw ErrorFactory.c(Xor.EQ(this), "You can set at most three parameters.", new object[0]);
			}
			// The two branches differ only in whether start_location joins the option array.
			flag = (args.Length == 2);
			string result;
			if (flag)
			{
				string position = IndexOfFunction.helper.Lh(args[0], new string[]
				{
					args[1]
				});
				result = position;
			}
			else
			{
				// The start location is forwarded as raw text, with no parsing or range check in
				// this method.
				string position = IndexOfFunction.helper.Lh(args[0], new string[]
				{
					args[1],
					args[2]
				});
				result = position;
			}
			return result;
		}
	}
}
