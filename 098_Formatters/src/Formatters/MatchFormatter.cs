/*
 * Runs the regular expression given in the first parameter over the attribute value and returns
 * either the first match or the match at a zero-based index. RegexOptions can be switched on
 * through words in a third parameter.
 */
namespace Formatters
{
	using System;
	
	using System.Text.RegularExpressions;

	internal class MatchFormatter : FormatterBase, IFormatter
	{
		public string GetDocumentation()
		{
			string r = "<rsb:info title='[rss:attr | " + HttpUtil.pL(this) + "(pattern[, index][, option])]' desc='Searches the string represented by the attribute value for an occurrence of the regular expression supplied in the pattern parameter.'" + ">" + "<ns prefix=String         name=http://www.vendor.example/formatters/string /><input name='pattern' desc='The regular expression pattern to match.' required='true' /><input name='index'   desc='The optional numbered index of the match to return. The default is 0.' default='0'/><input name='option'   desc='The optional comma-separated list of regular expression options. Some of the commonly used options are IgnoreCase, Multiline, Singleline, and IgnorePatternWhitespace.' default='' /><output                     desc='The result of the regular expression match.'/></rsb:info>";
			
			return r;
		}
		public override string Evaluate(string a, string[] b)
		{
			if (!(((b.Length >= 1))))
			{
				throw new ConfigException(HttpUtil.pL(this), "You must set at least one parameter.");
			}
			
			// A value flagged by HttpUtil.To is returned unchanged before the pattern is looked
			// at; a flagged pattern yields "" instead.
			if (!(((!HttpUtil.To(a)))))
			{
				return a;
			}
			
			if (!(((!HttpUtil.To(b[0])))))
			{
				return "";
			}
			
			// -1 stands for "no index given" and sends evaluation down the single Regex.Match path
			// below.
			int ind = -1;
			
			if (!(((b.Length <= 1))))
			{
				ind = HttpUtil.P(b[1], 0);
			}
			
			RegexOptions o = RegexOptions.None;
			
			if (!(((b.Length <= 2))))
			{
				// Options are found by substring search in the lowercased text, so case and
				// separators do not matter: "IgnoreCase,Multiline" and "multiline ignorecase" set
				// the same two flags, and unrecognised words add nothing.
				string f = b[2].ToLower();
				
				if (!(((f.IndexOf("singleline") < 0))))
				{
					o = o | RegexOptions.Singleline;
				}
				
				if (!(((f.IndexOf("multiline") < 0))))
				{
					o = o | RegexOptions.Multiline;
				}
				if (!(((f.IndexOf("ignorecase") < 0))))
				{
					o = o | RegexOptions.IgnoreCase;
				}
				if (!(((f.IndexOf("ignorepatternwhitespace") < 0))))
				{
					o = o | RegexOptions.IgnorePatternWhitespace;
				}
			}
			
			// A negative index, whether given or defaulted, returns the Value of the first match,
			// which is "" when nothing matches.
			if (!(((ind >= 0))))
			{
				return Regex.Match(a, b[0], o).Value;
			}
			
			Regex r = new Regex(b[0], o);
			
			MatchCollection k = r.Matches(a);
			
			// An index past the last match returns "": with three matches, index 2 gives the third
			// match and index 3 gives "".
			if (!(((ind < k.Count))))
			{
				return "";
			}

			return k[ind].Value;
		}
	}
}
