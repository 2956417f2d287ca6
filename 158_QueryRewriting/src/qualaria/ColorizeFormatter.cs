using System;
using System.Text.RegularExpressions;
using System.Collections.Specialized;

namespace qualaria {
	/*
	 <rsb:attr>
	   <output desc='The colorized HTML string.'/>
	 </rsb:attr>
	 */
	// attribute that colorizes a piece of rss script
	internal class ColorizeFormatter : AttributeFormatter, IFormatterInfo 
	{
		private Regex tagRegex;
		private Regex argValueRegex;
		// format of the colorized script
		private NameValueCollection colors; // hmm, there don't seem to be multivalued dictionaries, have to use this.

		public string GetInfo() {
			string info = "<rsb:info title='[rss:attr | " + Utilities.GetFormatterName(this) + "()]' desc='Colorizes RSBScript for easier viewing.'><ns prefix=HTML             name=http://www.formatters.example/formatters/html /><output desc='The colorized HTML string.' /></rsb:info>";
			return info;
		}

		public override string Format(string value, string[] parameters) 	{
			String colorized = value;

			// Each match is replaced as a whole, and text outside tags passes through unchanged.
			colorized = tagRegex.Replace(colorized, new MatchEvaluator(FormatTag));

			String result = colorized;
			return result;
		}

		// all tags begin with < and end with > , e.g., <foobar blah blah>
		// this includes <? xml blah blah ?>
		// <% scriptlets like this %>
		public ColorizeFormatter() {
			colors = new NameValueCollection();
			colors.Add("tag", "#0000FF");
			colors.Add("element", "#0000FF");
			colors.Add("args", "#0000A0");
			colors.Add("arg value", "#FF0080");
			colors.Add("comment", "#008000");
			colors.Add("equals", "#000000");

			// The tag pattern is lazy in its args group, so args stop at the first '>' even inside
			// a quoted value. Singleline lets a tag span newlines.
			tagRegex = new Regex("(?<starttag></*\\?*)(?<element>[^\\s?>]+)(?<args>\\s*[^>]*?)(?<endtag>/*\\?*-*>)", RegexOptions.Singleline);
			argValueRegex = new Regex("=\\s*[\"|'].*?[\"|']", RegexOptions.Compiled | RegexOptions.Singleline);
		}
		// format a single HTML tag
		private string FormatTag(Match m)
		{
			string outpStr = "";
			string beginTag = m.Groups["starttag"].Value;
			string element = m.Groups["element"].Value;
			string args = m.Groups["args"].Value;
			string endTag = m.Groups["endtag"].Value;
			// A comment is only recognised when the element group captured exactly "!--" and the
			// closing run ends in "-->", e.g. "<!-- x -->".
			if (element == "!--" && endTag == "-->") {
				// it's a <!-- comment -->
				outpStr += "<span style='color:" + colors["comment"] + "'>&lt;!--" + args.Replace("&","&amp;").Replace("<","&lt;").Replace(">","&gt;") + "--&gt; </span>";
			}
			else {
				// The delimiters' angle brackets are escaped so they show as text instead of being
				// parsed as markup; element and args text is HTML-escaped as well.
				outpStr += "<span style='color:" + colors["tag"] + "'>" + beginTag.Replace("<", "&lt;").Replace(">", "&gt;") + "</span>";
				outpStr += "<span style='color:" + colors["element"] + "'>" + element.Replace("&","&amp;").Replace("<","&lt;").Replace(">","&gt;") + "</span>";
				if (args != "") {
					// Only args that are not empty get wrapped, so a bare tag like "<br>" emits no
					// empty args span.
					outpStr += "<span style='color:" + colors["args"] + "'>" + argValueRegex.Replace(args.Replace("&","&amp;").Replace("<","&lt;").Replace(">","&gt;"), new MatchEvaluator(FormatArgValue)) + "</span>";
				}
				outpStr += "<span style='color:" + colors["tag"] + "'>" + endTag.Replace("<", "&lt;").Replace(">", "&gt;") + "</span>";
			}
			return outpStr;
		}
		private string FormatArgValue(Match m) {
			// Substring(1) drops the leading '=' because a separate span already renders it in the
			// equals colour.
			string formatted = "<span style='color:" + colors["equals"] + "'>=</span><span style='color:" + colors["arg value"] + "'>" + m.Value.Substring(1) + "</span>";
			return formatted;
		}
	}
}
