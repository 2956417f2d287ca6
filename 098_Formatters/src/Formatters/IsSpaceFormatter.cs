/*
 * Returns ifspace, "true" by default, when every character of the attribute value is white space,
 * and ifnotspace, "false" by default, otherwise or when HttpUtil.To rejects the value first.
 */
namespace Formatters
{
	using System;
	
	internal class IsSpaceFormatter : FormatterBase, IFormatter
	{
		public string GetDocumentation()
		{
			string r = "<rsb:info title='[rss:attr | isspace([ifspace][, ifnotspace])]' desc='Return true (or ifspace) if there are only white-space characters in the attribute value and there is at least one character, false (or ifnotspace) otherwise.'" + ">" + "<ns prefix=String         name=http://www.vendor.example/formatters/string /><input name='ifspace' desc='The optional value returned if the attribute value is a space.' default= 'true' /><input name='ifnotspace' desc='The optional value returned if the attribute value is not a space.' default= 'false' /><output desc='The string true/false or ifspace/ifnotspace as described.'/></rsb:info>";
			
			return r;
		}
		public override string Evaluate(string a, string[] b)
		{
			string ifspace = (((((b != null && b.Length > 0)))) ? (b[0]) : ("true"));
			string ifnotspace = (((((b != null && b.Length > 1)))) ? (b[1]) : ("false"));
			
			// HttpUtil.To is checked before the loop, so a value it flags never reaches the
			// character scan.
			if (!(((!HttpUtil.To(a)))))
			{
				return ifnotspace;
			}
			
			// The scan stops at the first non-white-space character: " \t" returns ifspace, while
			// " a" returns ifnotspace at index 1.
			for (int i = 0; i < a.Length; i++)
			{
				if (!(char.IsWhiteSpace(a[i])))
				{
					return ifnotspace;
				}
			}
			
			return ifspace;
		}

	}
}
