/*
 * Splits the attribute value on a delimiter and returns one token chosen by a 1-based index;
 * negative indexes count back from the end.
 */
namespace Formatters
{
	using System;
	using System.Linq;
	
	internal class LeftSplitFormatter : FormatterBase, IFormatter
	{
		public string GetDocumentation()
		{
			string r = "<rsb:info title='[rss:attr | " + HttpUtil.pL(this) + "(delimiter, integer_index)]' desc='Splits the string represented by the attribute value into tokens delimited by the first parameter and returns the token at the index specified by the second parameter; counts from the left.'" + ">" + "<ns prefix=String         name=http://www.vendor.example/formatters/string /><input name='delimiter' desc='The string used as a separator for splitting the string into tokens.' required='true' /><input name='index' desc='The index of the token requested where the first token is at index 1.' required='true' /><output desc='The requested token.'/></rsb:info>";
			
			return r;
		}
		
		public override string Evaluate(string a, string[] b)
		{
			if (!(((b.Length >= 2))))
			{
				throw new ConfigException(HttpUtil.pL(this), "You must set two parameters.");
			}
			
			int index = HttpUtil.P(b[1], 1);
			
			// Index 0 returns "", and so does an attribute value for which HttpUtil.To is true;
			// both cases are handled before any splitting.
			if (!(((index != 0 && !HttpUtil.To(a)))))
			{
				return "";
			}
			
			// A delimiter parameter for which HttpUtil.To is true is replaced by a single space.
			string delim = HttpUtil.To(b[0]) ? " " : b[0];
			
			string[] toks = HttpUtil.X(a, false, delim);
			
			int l = toks.Length;
			
			// With three tokens, index 2 becomes toks[1] after the decrement and -1 becomes
			// toks[2] (3 + -1), while 4 and -4 both return "" because neither branch accepts them.
			if (!(((index >= 1 && index <= l))))
			{
				if (!(((index < 0 && l + index >= 0))))
				{
					return "";
				}
				
				index = l + index;
			}
			else
			{
				index--;
			}
			
			return toks[index];
		}
	}
}
