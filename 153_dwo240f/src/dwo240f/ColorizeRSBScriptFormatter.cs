/*
 * Turns markup text into HTML in which each tag is wrapped in colored spans. The constructor fills
 * the color table and builds both regexes. Format then sends each tag match to EvaluateTag, which
 * escapes and colors the tag's parts. Within the argument text, each attribute value is recolored
 * by EvaluateArg. Text between tag matches is copied unchanged.
 */
namespace dwo240f {
	using System;
	using System.Xml.Serialization;
	using System.Windows.Forms;
	using System.Text.RegularExpressions;
	using System.Collections.Specialized;
	using MelmeTro;
	
	/// <summary>
	///	Formats RSBScript for visual representation.<br><BR>Syntax: [rss:attr | colorizeRSBScript()]
	/// </summary>
	///	<title>colorize RSBScript</title>
    ///	<desc>Colorizes RSBScript for easier viewing.</desc>
	///
	/// <remarks>
	/// <example>
	/// 	<cs:code>
	///		[rss:CustomRSBScript|colorizeRSBScript()]
	/// 	</cs:code>
	/// 	The script is colorized for easier review.
	/// </example>
	/// </remarks>
	///
	internal class ColorizeRSBScriptFormatter : JEP, RSBFormatter {
        /// <summary>
        /// Captures starttag, element, args and endtag; for "&lt;rsb:set attr='x'/&gt;" these are
        /// "&lt;", "rsb:set", " attr='x'" and "/&gt;", because the lazy args group stops where
        /// endtag first fits.
        /// </summary>
        Regex tagRegex;
        /// <summary>
        /// Matches an equals sign, optional whitespace and a quoted value up to the next quote
        /// character.
        /// </summary>
        Regex argRegex;
		/// <summary>
		/// Keys here must match the lookups in EvaluateTag and EvaluateArg exactly, including "arg
		/// value" with its space.
		/// </summary>
		NameValueCollection colors;
        
		public String Info() {
			String o = "<rsb:info title='[rss:attr | " + LA.hn(this) + "()]' desc='Colorizes RSBScript for easier viewing.'><ns prefix=HTML             name=http://www.melmetro.com/formatters/html /><output desc='The colorized HTML string.' /></rsb:info>";
			return o;
		}

		/// <summary>
		///	Formats the string to have highlighted RSBScript syntax.
		/// </summary>
		/// <param name="value">Attribute value to format.</param>
		/// <param name="args">Unused parameter.</param>
		public override string Format(string value, string[] args) {
        string output = value;
        // The args parameter is ignored; each tag match is replaced by the spans EvaluateTag
        // builds.
        output = this.tagRegex.Replace(output, new MatchEvaluator(this.EvaluateTag));
        
        return output;
		}
        
		public ColorizeRSBScriptFormatter() {
            colors = new NameValueCollection();
            colors.Add("tag","#0000FF");
            colors.Add("element","#0000FF");
            colors.Add("args","#0000A0");
            colors.Add("arg value","#FF0080");
            colors.Add("comment","#008000");
            colors.Add("equals","#000000");
            
			tagRegex = new Regex("(?<starttag></*\\?*)(?<element>[^\\s?>]+)(?<args>\\s*[^>]*?)(?<endtag>/*\\?*-*>)", RegexOptions.Singleline);
			argRegex = new Regex("=\\s*[\"|'].*?[\"|']", RegexOptions.Compiled | RegexOptions.Singleline);
		}

		#region evaluators
        
		private String EvaluateTag(Match input) {
            String result = "";
            
            String starttag = input.Groups["starttag"].Value;
            String element = input.Groups["element"].Value;
            String args = input.Groups["args"].Value;
            String endtag = input.Groups["endtag"].Value;
            
            // "<!-- note -->" yields element "!--" and endtag "-->", so it takes this comment
            // branch; "<!--note-->" puts the whole text into element and falls to the else branch.
            if(element=="!--" && endtag=="-->")
            {
                result += "<span style='color:" + colors["comment"] + "'>&lt;--" + args.Replace("&","&amp;").Replace("<","&lt;").Replace(">","&gt;") + "--&gt; </span>";
            }
            else
            {
                // The delimiters, element and args text are escaped before being written into the
                // HTML.
                result += "<span style='color:" + colors["tag"] + "'>" + starttag.Replace("<","&lt;").Replace(">","&gt;") + "</span>";
                result += "<span style='color:" + colors["element"] + "'>" + element.Replace("&","&amp;").Replace("<","&lt;").Replace(">","&gt;") + "</span>";
                
                if(args!="")
                {
                    // Escaping runs before argRegex, so the regex sees the escaped text; quotes
                    // are not escaped, so values still match.
                    result += "<span style='color:" + colors["args"] + "'>" + argRegex.Replace(args.Replace("&","&amp;").Replace("<","&lt;").Replace(">","&gt;"), new MatchEvaluator(this.EvaluateArg)) + "</span>";
                }
                
                result += "<span style='color:" + colors["tag"] + "'>" + endtag.Replace("<","&lt;").Replace(">","&gt;") + "</span>";
            }
            
            return result;
		}
		private String EvaluateArg(Match input) {
            // Substring(1) drops the '=' that is already written in its own span; for "='x'" the
            // value span holds "'x'".
            return "<span style='color:" + colors["equals"] + "'>=</span><span style='color:" + colors["arg value"] + "'>" + input.Value.Substring(1) + "</span>";
		}
		#endregion
	}
}
