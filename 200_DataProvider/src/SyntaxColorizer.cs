/*
 * Turns tag-based script text into HTML with coloured spans. The constructor builds a colour table
 * and two regular expressions. Apply runs the tag expression over the value, ColorizeTag rebuilds
 * each match from its start, element, argument and end groups, and ColorizeArgument colours each
 * quoted argument value inside a tag. Text outside tags is passed through by Regex.Replace as it
 * is.
 */
using System;
using System.Text.RegularExpressions; 
using System.Collections.Specialized;
using System.Net.Sockets;

namespace DataProvider
{
	class SyntaxColorizer : AttributeFormatterBase, IPathResolver {
		Regex tagRegex;
		Regex argumentRegex;
		NameValueCollection colors;

        public string GetRootName() 
        {
            string info = "<rsb:info title='[rss:attr | "+StringUtil.GetTypeName(this)+"()]' desc='Colorizes RSBScript for easier viewing.'>" +
                    "<ns prefix=HTML             name=http://www.melmetro.com/formatters/html />"+
                    "<output desc='The colorized HTML string.' />"+
                    "</rsb:info>";
            return info;
        }

		public override string Apply(string value/*the given value */, string[] args/* any additional arguments*/) 
		{
			string result = value;

			result = tagRegex.Replace(result, new MatchEvaluator(ColorizeTag));

			return result;
		}

		public SyntaxColorizer() : base()
		{
			// Colour lookups by these keys feed every span the two evaluator methods write.
			colors = new NameValueCollection() ;
			colors.Add("tag", "#0000FF") ;
			colors.Add("element", "#0000FF") ;
			colors.Add("args", "#0000A0") ;
			colors.Add("arg value", "#FF0080") ;
			colors.Add("comment", "#008000") ;
			colors.Add("equals", "#000000") ;
			
			// Example: "<rsb:set x='1'/>" splits into starttag "<", element "rsb:set", args "
			// x='1'" and endtag "/>". The lazy args group stops at the first position where the
			// end group can match.
			tagRegex = new Regex(@"(?<starttag></*\?*)(?<element>[^\s?>]+)(?<args>\s*[^>]*?)(?<endtag>/*\?*-*>)", RegexOptions.Singleline);
			// Matches "=", optional whitespace, a quote character, and the shortest run up to the
			// next quote character.
			argumentRegex = new Regex(@"=\s*[""|'].*?[""|']", RegexOptions.Compiled|RegexOptions.Singleline);

		}

		private string ColorizeTag(Match match)
		{
			string result = "";

			string startTag = match.Groups["starttag"].Value;
			string element = match.Groups["element"].Value;
			string arguments = match.Groups["args"].Value;
			string endTag = match.Groups["endtag"].Value;
			// The comment path is taken only when the element group is exactly "!--" and the end
			// group is "-->". So "<!-- note -->" qualifies, but "<!--note-->" does not, because
			// its element group takes "!--note--" and it is coloured as an ordinary tag.
			if (element == "!--" && endTag == "-->")
			{
				result = result + "<span style='color:" + colors["comment"] + "'>&lt;--" + arguments.Replace("&","&amp;").Replace("<","&lt;").Replace(">","&gt;") + "--&gt; </span>";
				return result;
			}
			// Each part is HTML-escaped before being wrapped so the tag shows as text. The start
			// and end groups only need "<" and ">" replaced.
			result = result + "<span style='color:" + colors["tag"] + "'>" + startTag.Replace("<", "&lt;").Replace(">", "&gt;")+"</span>";
			result = result + "<span style='color:"+colors["element"]+"'>"+element.Replace("&","&amp;").Replace("<","&lt;").Replace(">","&gt;")+"</span>";
			if(arguments != "")
			{
				// The arguments are escaped before argumentRegex runs, so the quoted values are
				// found in the escaped text; each match becomes a separately coloured "=" and
				// value.
				result = result + "<span style='color:" + colors["args"] + "'>" + argumentRegex.Replace(arguments.Replace("&","&amp;").Replace("<","&lt;").Replace(">","&gt;"), new MatchEvaluator(ColorizeArgument)) + "</span>";
			}
			result = result + "<span style='color:" + colors["tag"] + "'>" + endTag.Replace("<", "&lt;").Replace(">", "&gt;") + "</span>";

			return result;
		}

		private string ColorizeArgument(Match match)
		{
			// Substring(1) drops the leading "=", which is written in its own span. Any spaces
			// between "=" and the quote stay in the coloured value.
			string result = "<span style='color:" + colors["equals"] + "'>=</span>"
						+ "<span style='color:" + colors["arg value"] + "'>" + match.Value.Substring(1) + "</span>";
			return result;
		}
	}
}
