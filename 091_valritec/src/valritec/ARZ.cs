/*
 * Turns RSBScript markup into HTML with inline colour spans. Jh runs tagRegex over the text and
 * lets ColorizeTag rebuild each tag with escaped, coloured parts. Inside attribute text,
 * ColorizeArgValue colours each quoted value found by argValueRegex. Text between tags is passed
 * through unescaped.
 */
using System.Collections.Specialized;
using System.Text.RegularExpressions;

namespace valritec
{
	// Colorizes RSBScript for easier viewing.
	internal class ARZ : Ank, gU
    {
        private Regex tagRegex;
        private Regex argValueRegex;
        private NameValueCollection colors;

        public ARZ()
		{
			colors = new NameValueCollection();
			colors.Add("tag", "#0000FF");
			colors.Add("element", "#0000FF");
			colors.Add("args", "#0000A0");
			colors.Add("arg value", "#FF0080");
			colors.Add("comment", "#008000");
			colors.Add("equals", "#000000");

			// For <rsb:set attr='x'/> the groups are <, rsb:set, attr='x' with its leading space,
			// and />. The lazy args group also lets endtag match -->.
			tagRegex = new Regex("(?<starttag></*\\?*)(?<element>[^\\s?>]+)(?<args>\\s*[^>]*?)(?<endtag>/*\\?*-*>)",RegexOptions.Singleline);
			argValueRegex = new Regex("=\\s*[\"|'].*?[\"|']",RegexOptions.Compiled|RegexOptions.Singleline);
		}

		public string fz()
		{
			var info = "<rsb:info title='[rss:attr | " + Any.Ql(this) + "()]' desc='Colorizes RSBScript for easier viewing.'><ns prefix=HTML             name=http://www.formatters.example/formatters/html /><output desc='The colorized HTML string.' /></rsb:info>";
			return info;
		}

		public override string Jh(string value, string[] parameters)
		{
		    var html = value;
			html = tagRegex.Replace(html, ColorizeTag);
		    var result = html;
		    return result;
		}

		private string ColorizeTag(Match match)
		{
			var html = "";
			var startTag = match.Groups["starttag"].Value;
			var element = match.Groups["element"].Value;
			var args = match.Groups["args"].Value;
			var endTag = match.Groups["endtag"].Value;

			// A comment is recognised by the element !-- with the closer -->, and its inner text
			// becomes one comment-coloured span.
			if(element=="!--" && endTag == "-->") {
				html += "<span style='color:" + colors["comment"] + "'>&lt;--" + args.Replace("&","&amp;").Replace("<","&lt;").Replace(">","&gt;") + "--&gt; </span>";
			} else {
				html += "<span style='color:" + colors["tag"] + "'>" + startTag.Replace("<", "&lt;").Replace(">", "&gt;") + "</span>";
				html += "<span style='color:" + colors["element"] + "'>" + element.Replace("&","&amp;").Replace("<","&lt;").Replace(">","&gt;") + "</span>";

				if(args!="") {
					// Escaping happens before argValueRegex runs, so the spans that
					// ColorizeArgValue inserts are not escaped in turn.
					html += "<span style='color:" + colors["args"] + "'>" + argValueRegex.Replace(args.Replace("&","&amp;").Replace("<","&lt;").Replace(">","&gt;"),ColorizeArgValue) + "</span>";
				}

				html += "<span style='color:" + colors["tag"] + "'>" + endTag.Replace("<", "&lt;").Replace(">", "&gt;") + "</span>";
			}

            var result = html;
			return result;
		}

		private string ColorizeArgValue(Match match)
		{
    		// Substring(1) drops the leading = of the match so that it can get its own span; ="a"
    		// becomes = plus "a".
    		var result = "<span style='color:" + colors["equals"] + "'>=</span>" + "<span style='color:" + colors["arg value"] + "'>" + match.Value.Substring(1) + "</span>";
			return result;
		}
	}
}
