/*
 * Implements a set of formatters, each of which turns an attribute value and optional string
 * parameters into a result string. Classes deriving from FormatterBase or ValueFormatterBase
 * override Evaluate(string, string[]) and work on one value. Classes implementing IFormatter
 * directly take the whole string[] of values, so the chart, QR code and implode formatters can
 * emit one piece per value. Each GetDescription shown returns an rsb:info XML fragment giving the
 * call syntax, the inputs with their defaults and the output. Optional parameters are read by
 * position, and the formatters that check a minimum parameter count throw ConfigException when it
 * is not met.
 */
namespace Formatters {
	using System;
	using System.Collections.Specialized;
	using System.IO;
	using System.Net;
	
	using System.Text.RegularExpressions;
	using System.Web;
	using System.Xml;

	/// <summary>
	/// Adds no members, so it behaves exactly as FileSizeFormatter.
	/// </summary>
	internal class DefaultFormatter2 : FileSizeFormatter {
		public DefaultFormatter2() {

    }
}
	internal class CurrentFileTimeFormatter : ValueFormatterBase, IFormatter{
	  public string GetDescription() {
	    // Unlike the other descriptions here, the HttpUtil.pL(this) text is lowercased before it
	    // goes into the title.
	    string description = "<rsb:info title='[rss:attr | " + HttpUtil.pL(this).ToLower() + "()]' desc='Returns the date and time for the current system file time.'><ns prefix='Date'           name=http://www.vendor.example/formatters/date /><output desc='Current system file time expressed as a date and time.'/></rsb:info>";

	    return description;
	  }

	  /// <summary>
	  /// Ignores both the attribute value and the parameters, so the result depends only on
	  /// ValueNormalizer.m() and the fixed "file" argument passed to sT.
	  /// </summary>
	  public override string Evaluate(string value, string[] parameters) {
		  
		  string fileTime = ValueNormalizer.m().sT("file");
		  
		  return fileTime;
	  }

		public CurrentFileTimeFormatter() {

    }
}
	internal class IndexOfFormatter : FormatterBase, IFormatter {
	  /// <summary>
	  /// The help markup is built at call time because its title embeds HttpUtil.pL(this);
	  /// formatters whose title is a fixed literal skip that call.
	  /// </summary>
	  public string GetDescription() {
	    string description = "<rsb:info title='[rss:attr | " + HttpUtil.pL(this) + "(substring[, integer_startindex]) ]' desc='Returns the lowest zero-based index at which the substring is found in the attribute value.'><ns prefix=String         name=http://www.vendor.example/formatters/string /><input name='substring' desc='The string to search for in the attribute value.' required='true' /><input name='startindex' desc='The optional index at which to start the search.' default='0' /><output desc='The index at which the substring is found.  If the substring is not found, -1 is returned.'/></rsb:info>";

	    return description;
	  }

	  /// <summary>
	  /// Finds parameters[0] inside the value, starting from an optional clamped start index, and
	  /// returns the position as text through HttpUtil.Tj.
	  /// </summary>
	  public override string Evaluate(string value, string[] parameters) {
			if (parameters.Length < 1) {
				throw new ConfigException(HttpUtil.pL(this), "You must set at least one parameter.");
			}
			
			// The optional second parameter is read through HttpUtil.P with 0 as its fallback
			// argument, and only when it is present.
			int startIndex = parameters.Length > 1 ? HttpUtil.P(parameters[1], 0) : 0;

      // Min is applied before Max so that an empty value ends at 0: Min gives -1, and Max lifts it
      // back to 0. String.IndexOf accepts a start of 0 on an empty string, but -1 would throw
      // ArgumentOutOfRangeException.
      startIndex = Math.Min(startIndex, value.Length - 1);
      startIndex = Math.Max(startIndex, 0);
      
      // String.IndexOf(string, int) compares culture-sensitively and returns -1 when there is no
      // match. For example, value "hello" with parameters ("l", "10") clamps the start to 4 and
      // yields -1, while ("l", "-3") clamps it to 0 and yields 2.
      string result = HttpUtil.Tj(value.IndexOf(parameters[0], startIndex));
      
      return result;
	  }

		public IndexOfFormatter() {

    }
}
	/// <summary>
	/// Adds nothing to IndexOfFormatter, so it behaves identically.
	/// </summary>
	internal class IndexOfAliasFormatter : IndexOfFormatter {
		public IndexOfAliasFormatter() {

    }
}
	internal class XPathFlattenFormatter : ValueFormatterBase, IFormatter{
	  public string GetDescription() {
	    string description = "<rsb:info title='[rss:attr | " + HttpUtil.pL(this) + "(xpath[, separator])]' desc='Uses the XPath to flatten an XML string. A comma is used to separate the outputs by default, but this can be changed by specifying the third parameter.'><input name='xpath' desc='The XPath used to select the nodes. The value of the nodes selected is output in a token-separated list.' required='true'/><input name='separator' desc='The optional token used to separate the items in the flattened response. Default is a comma (,).' default=','/><output desc='Result of adding the specified parameter value to the attribute value.'/></rsb:info>";

	    return description;
	  }

	  /// <summary>
	  /// Parses the value as XML, selects nodes with the XPath in parameters[0], and collects each
	  /// node's inner text into itemList. That list is then passed to HttpUtil.Ln along with the
	  /// separator.
	  /// </summary>
	  public override string Evaluate(string value, string[] parameters) {
			ObjectList itemList = new ObjectList();
			string separator = ",";
			
			// When HttpUtil.To(value) holds or no xpath is given, parsing is skipped and itemList
			// stays empty, so a missing xpath raises no exception here.
			if (!HttpUtil.To(value) && parameters.Length > 0) {
				if (parameters.Length > 1) {
					// The separator defaults to a comma and is replaced only when a second
					// parameter exists.
					separator = parameters[1];
				}
				
				try {
					XmlDocument xmlDoc = new XmlDocument();
					// A null XmlResolver stops LoadXml from fetching any external DTD or entity
					// that the input refers to.
					xmlDoc.XmlResolver = null;
					xmlDoc.LoadXml(value);
					
					XmlElement root = xmlDoc.DocumentElement;
					
					// The XPath is evaluated with the document element as its context node, so
					// relative paths start below the root. For example, for
					// <a><b>1</b><b>2</b></a> and xpath "b", the items are "1" and "2".
					XmlNodeList nodes = root.SelectNodes(parameters[0]);
					
					foreach (XmlNode node in nodes) {
						// InnerText joins all descendant text, so a selected element that has
						// child elements contributes their text run together as one item.
						itemList.Add(node.InnerText);
					}
				} catch (Exception ex) {
					// Malformed XML and an invalid XPath both land here. The message from
					// HttpUtil.pI(ex) gets the xpath appended and is thrown as a
					// ConnectorException built from that string alone.
					throw new ConnectorException(HttpUtil.pI(ex) + " For xpath = " + parameters[0]);
				}
			}
			
			ObjectList output = new ObjectList();
			// itemList is nested as the single element of output, and that outer list is what
			// HttpUtil.Ln receives together with the separator and false.
			output.Add(itemList);
			
			string result = HttpUtil.Ln(output, separator, false);
			
			string flattened = result;
			
			return flattened;
	  }

		public XPathFlattenFormatter() {

    }
}
	internal class FloorFormatter : FormatterBase, IFormatter {
	  public string GetDescription() {
	    string description = "<rsb:info title='[rss:attr | " + HttpUtil.pL(this) + "()]' desc='Returns the largest integer less than or equal to the numeric attribute value.'><ns prefix=Math             name=http://www.vendor.example/formatters/math /><output desc='The largest integer greater than or equal to the specified attribute value.'/></rsb:info>";

	    return description;
	  }

	  public override string Evaluate(string value, string[] parameters) {
	    // Math.Floor rounds toward negative infinity, so a parsed -2.5 becomes -3 and 2.9 becomes
	    // 2. HttpUtil.m gets 0.0 as its fallback argument, and HttpUtil.Ta turns the double into
	    // the result string.
	    string result = HttpUtil.Ta(Math.Floor(HttpUtil.m(value, 0.0)));
	    return result;
	  }

		public FloorFormatter() {

    }
}
	internal class FromFileTimeFormatter : FormatterBase, IFormatter {
	  public string GetDescription() {
	    string description = "<rsb:info title='[rss:attr | fromfiletime([outputformat])]' desc='Converts a valid file time to a valid datetime value formatted as specified by the parameter if one was provided.'><ns prefix='Date'           name=http://www.vendor.example/formatters/date /><input name='outputformat' desc='The optional output format specifier. Valid specifiers include d (short date pattern), D (long date pattern), f (long date/short time pattern), F (long date/time pattern), g (general short date/time pattern), G (general short date/long time pattern), r or R (RFC1123 pattern), s (sortable date/time pattern), t (short time pattern), T (long time pattern), file (Windows file time), MM/dd/yy, etc.' /><output desc='The filetime converted to a valid datetime string.'/></rsb:info>";

	    return description;
	  }

	  public override string Evaluate(string value, string[] parameters) {
			try {
				// HttpUtil.YW receives the raw value together with ValueNormalizer.m(), and the
				// ValueNormalizer it returns is the one whose sT produces the output.
				ValueNormalizer oDateTime = HttpUtil.YW(value, ValueNormalizer.m());
				
				// With a null or empty parameters array, null is passed to sT as the format.
				return oDateTime.sT(parameters != null && parameters.Length > 0 ? parameters[0] : null);
			} catch (Exception ex) {
				// Every exception, from reading the value or from formatting it, is rethrown as a
				// ConfigException that carries only the text from HttpUtil.pI, not the inner
				// exception.
				throw new ConfigException(HttpUtil.pL(this), HttpUtil.pI(ex));
			}
	  }

		public FromFileTimeFormatter() {

    }
}
	internal class AbsolutePathFormatter : FormatterBase, IFormatter {
	  public string GetDescription() {
	    string description = "<rsb:info title='[rss:attr | " + HttpUtil.pL(this) + "()]' desc='Returns the absolute path for the specified path string.'><ns prefix='Path'           name='http://www.vendor.example/formatters/path' /><output desc='The fully qualified location path.'/></rsb:info>";

	    return description;
	  }

	  public override string Evaluate(string value, string[] parameters) {
	    string result;
			// When HttpUtil.To(value) is true, the result is the empty string and HttpUtil.TM is
			// never called.
			if (HttpUtil.To(value)) {
				result = "";
			} else {
				result = HttpUtil.TM(value);
			}
			
	    return result;
	  }

		public AbsolutePathFormatter() {

    }
}
	/// <summary>
	/// Adds nothing to AbsolutePathFormatter, so it behaves identically.
	/// </summary>
	internal class AbsolutePathAliasFormatter : AbsolutePathFormatter {
		public AbsolutePathAliasFormatter() {

    }
}
	internal class CurrentDirectoryFormatter : IFormatter{
	  public string GetDescription() {
	    string description = "<rsb:info title='[rss:attr | getcwd()]' desc='Returns the current working directory.'><ns prefix='Path'           name='http://www.vendor.example/formatters/path' /><output desc='The current working directory.'/></rsb:info>";

	    return description;
	  }

	  /// <summary>
	  /// Ignores both arguments. Directory.GetCurrentDirectory reports the working directory of the
	  /// whole process, so the result follows any change made elsewhere in the process.
	  /// </summary>
	  public string Evaluate(string[] value, string[] parameters) {
			try {
				return Directory.GetCurrentDirectory();
			} catch (IOException ex) {
				// Only IOException is translated into ConfigException; other exceptions from
				// GetCurrentDirectory propagate unchanged.
				throw new ConfigException(HttpUtil.pL(this), "Could not get current directory: " + HttpUtil.pI(ex));
			}
	  }

		public CurrentDirectoryFormatter() {

    }
}
	internal class LengthFormatter : FormatterBase, IFormatter {
	  public string GetDescription() {
	    string description = "<rsb:info title='[rss:attr | getlength()]' desc='Returns the number of characters in the attribute value.'><ns prefix=String         name=http://www.vendor.example/formatters/string /><output desc='The number of characters.'/></rsb:info>";

	    return description;
	  }

	  public override string Evaluate(string value, string[] parameters) {
	    string result;
			
			// When HttpUtil.To(value) holds, the length is reported through HttpUtil.Tj(0) without
			// reading value.Length.
			if (HttpUtil.To(value)) {
	      result = HttpUtil.Tj(0);
	    } else {
	      // String.Length counts UTF-16 code units, so a character outside the Basic Multilingual
	      // Plane adds 2.
	      result = HttpUtil.Tj(value.Length);
	    }
	    
	    return result;
	  }

		public LengthFormatter() {

    }
}
	internal class RootDirectoryFormatter : FormatterBase, IFormatter {
	  public string GetDescription() {
	    string description = "<rsb:info title='[rss:attr | " + HttpUtil.pL(this) + "()]' desc='Returns the root directory for the specified path string.'><ns prefix='Path'           name='http://www.vendor.example/formatters/path' /><output desc='The root directory path.'/></rsb:info>";

	    return description;
	  }

	  public override string Evaluate(string value, string[] parameters) {
	    string result;
	    // When HttpUtil.To(value) is true, the result is the empty string and HttpUtil.Te is not
	    // called.
	    if (HttpUtil.To(value)){
	      result = "";
	    } else {
	      result = HttpUtil.Te(value);
	    }
	    
	    return result;
	  }

		public RootDirectoryFormatter() {

    }
}
	internal class GoogleMeterChartFormatter : IFormatter{
	  public string GetDescription() {
	    string description = "<rsb:info title='[rss:attr | googlemeter([label][, integer_width][, integer_height])]' desc='Returns a Google-o-meter chart pointing to the specified attribute value.'><ns prefix='Graphic'    name='http://www.vendor.example/formatters/graphics' /><input name='label'  desc='The optional chart label.' default='' /><input name='width'  desc='The optional width of the chart. Default is 400.' default='400' /><input name='height' desc='The optional height of the chart. Default is 600.' default='600' /><output desc='Google-o-meter chart pointing to the specified attr value.'/></rsb:info>";

	    return description;
	  }

	  /// <summary>
	  /// Emits one img element per entry of value, all concatenated with no separator, so an empty
	  /// array returns an empty string.
	  /// </summary>
	  public string Evaluate(string[] value, string[] parameters) {
      string result = "";
      
	    // Width and height default to 225 and 125 and are taken from parameters[1] and
	    // parameters[2], because parameters[0] holds the label.
	    string width = "225";
      string height = "125";
			
			if (parameters.Length > 1) {
				width = parameters[1];
			}
			
			if (parameters.Length > 2) {
				height = parameters[2];
			}
      
      for (int i = 0; i < value.Length; i++) {
        // The label defaults to the value followed by a percent sign, but any parameters[0]
        // replaces it for every value alike. For example, value {"40"} with no parameters produces
        // chs=225x125&cht=gom&chd=t:40&chl=40%25.
        string percentValue = value[i] + "%";
        if (parameters.Length > 0) {
          percentValue = parameters[0];
        }
        
        result += "<img src='";
				string chartUrl = "http://chart.apis.google.com/chart?chs=" + WebUtility.UrlEncode(width) + "x" + WebUtility.UrlEncode(height) + "&cht=gom&chd=t:" + WebUtility.UrlEncode(value[i]) + "&chl=" + WebUtility.UrlEncode(percentValue);
				// Each piece is URL-encoded before joining, then the whole URL is HTML-encoded so
				// that its & separators become &amp; inside the single-quoted src attribute.
				result += WebUtility.HtmlEncode(chartUrl);
        result += "'>";
      }
      
      string html = result;
      return html;
	  }

		public GoogleMeterChartFormatter() {

    }
}
	internal class GoogleQrCodeFormatter : IFormatter{
	  public string GetDescription() {
	    string description = "<rsb:info title='[rss:attr | googleqrcode([integer_width][, integer_height][, encoding])]' desc='Returns a QR code that encodes the attribute value.'><ns prefix='Graphic'    name='http://www.vendor.example/formatters/graphics' /><input name='width'  desc='The optional width of the output. Default is 400.' default='400' /><input name='height' desc='The optional height of the output. Default is 600.' default='600' /><input name='encoding' desc='The optional encoding of the output. Available encodings are Shift_JIS, UTF-8, or ISO-8859-1. Default is UTF-8.' /><output desc='Google-o-meter chart pointing to the specified attr value.'/></rsb:info>";

	    return description;
	  }

	  /// <summary>
	  /// Parameters here are positional as width, height and encoding, defaulting to 150, 150 and
	  /// UTF-8, and there is no label parameter.
	  /// </summary>
	  public string Evaluate(string[] value, string[] parameters) {
      string result = "";
			
			string encoding = "UTF-8";
	    string width = "150";
      string height = "150";
      
      if (parameters.Length > 0) {
        width = parameters[0];
			}
			
			if (parameters.Length > 1) {
				height = parameters[1];
			}
			
			if (parameters.Length > 2) {
				encoding = parameters[2];
			}
			
      
      for (int i = 0; i < value.Length; i++) {
        result += "<img src='";
				// Each value goes into chl, so every entry yields its own img. For example, value
				// {"hi"} with no parameters gives chs=150x150&cht=qr&chl=hi&choe=UTF-8 before HTML
				// encoding.
				string chartUrl = "http://chart.apis.google.com/chart?chs=" + WebUtility.UrlEncode(width) + "x" + WebUtility.UrlEncode(height) + "&cht=qr&chl=" + WebUtility.UrlEncode(value[i]) + "&choe=" + WebUtility.UrlEncode(encoding);
				result += WebUtility.HtmlEncode(chartUrl);
        result += "'>";
      }
      
      string html = result;
      return html;
	  }

		public GoogleQrCodeFormatter() {

    }
}
	internal class GreaterThanFormatter : FormatterBase, IFormatter {
	  public string GetDescription() {
	    string description = "<rsb:info title='[rss:attr | " + HttpUtil.pL(this) + "(value[, ifgreater][, ifnotgreater])]' desc='Returns true (or ifgreater) if the attribute value is greater than the parameter value, false (or ifnotgreater) otherwise.'><ns prefix=Math             name=http://www.vendor.example/formatters/math /><input name='value' desc='The numeric value to compare with the attribute value.' required='true' /><input name='ifgreater'    desc='The optional value returned if the attribute value is greater than the parameter value.' default='true'  /><input name='ifnotgreater' desc='The optional value returned if the attribute value is not greater than the parameter value.' default='false' /><output desc='The string true/false or ifgreater/ifnotgreater as described.'/></rsb:info>";

	    return description;
	  }

	  /// <summary>
	  /// Requires the comparison value in parameters[0]; the optional parameters[1] and
	  /// parameters[2] replace the "true" and "false" results.
	  /// </summary>
	  public override string Evaluate(string value, string[] parameters) {
			if (parameters.Length < 1) {
				throw new ConfigException(HttpUtil.pL(this), "You must set one parameter.");
			}
			
			double tmpValue = HttpUtil.m(value, 0);
			double numValue = HttpUtil.m(parameters[0], 0);
			
			string ifgreater = parameters != null && parameters.Length > 1 ? parameters[1] : "true";
			string ifnotgreater = parameters != null && parameters.Length > 2 ? parameters[2] : "false";
			
			// The comparison is a strict > on the two doubles from HttpUtil.m, each with a
			// fallback of 0, so equal numbers pick ifnotgreater. For example, value "5" against
			// parameter "5" returns "false".
			string result = (tmpValue > numValue) ? ifgreater : ifnotgreater;
			
			return result;
	  }

		public GreaterThanFormatter() {

    }
}
	/// <summary>
	/// Adds nothing to GreaterThanFormatter, so it behaves identically.
	/// </summary>
	internal class GreaterThanAliasFormatter : GreaterThanFormatter {
		public GreaterThanAliasFormatter() {

    }
}
	internal class GuidFormatter : ValueFormatterBase, IFormatter{
	  public string GetDescription() {
	    string description = "<rsb:info title='[rss:attr | guid([printslashes])]' desc='Returns a new GUID.  If true is specified as a parameter, the slashes will be included.'><ns prefix=Miscellaneous    name=http://www.vendor.example/formatters/misc /><input name='printslashes' desc='The optional boolean value specifying whether to include slashes in the new GUID.' default='False'/><output desc='The new GUID.'/></rsb:info>";

	    return description;
	  }

	  public override string Evaluate(string value, string[] parameters) {
	    bool includeSlashes = false;
	    
			if (!(parameters == null || parameters.Length == 0)) {
				// Only parameters[0] is read, through HttpUtil.C with false as its fallback; with
				// no parameters, includeSlashes stays false.
				includeSlashes = HttpUtil.C(parameters[0], false);
			}
	    
	    string result = Guid.NewGuid().ToString();
	    
	    if (!includeSlashes) {
	      // Guid.ToString() gives the 36-character form with four hyphens, so removing them leaves
	      // 32 hex digits. Keeping them needs includeSlashes to be true.
	      result = result.Replace("-", "");
	    }
	    
	    return result;
	  }

		public GuidFormatter() {

    }
}
	/// <summary>
	/// Only the text matched by tagRegex is rewritten. ColorizeTag turns each match into colored
	/// spans, and ColorizeAttributeValue recolors quoted values inside a tag's attribute text.
	/// </summary>
	internal class RssScriptColorizer : FormatterBase, IFormatter {
	  public string GetDescription() {
	    string description = "<rsb:info title='[rss:attr | " + HttpUtil.pL(this) + "()]' desc='Colorizes RSBScript for easier viewing.'><ns prefix=HTML             name=http://www.vendor.example/formatters/html /><output desc='The colorized HTML string.' /></rsb:info>";

	    return description;
	  }

	  public override string Evaluate(string value, string[] parameters) {
	    string result = value;
	    
	    // Regex.Replace calls ColorizeTag once for each non-overlapping match, from left to right,
	    // and splices in the string it returns.
	    result = tagRegex.Replace(result, new MatchEvaluator(ColorizeTag));
	    
	    return result;
	  }

		/// <summary>
		/// Maps each token kind to the CSS color used in its span. It is filled once in the
		/// constructor and only read afterwards by the two colorizing methods.
		/// </summary>
		private NameValueCollection colors;
		
		/// <summary>
		/// Captures four groups: the opener ("&lt;" plus any slashes and question marks), the
		/// element name, lazy attribute text, and the closer (slashes, question marks and dashes
		/// before "&gt;"). For example, &lt;rsb:set attr="x"/&gt; splits into "&lt;", "rsb:set", "
		/// attr=\"x\"" and "/&gt;".
		/// </summary>
		private Regex tagRegex;
		/// <summary>
		/// Matches "=", optional whitespace and a quoted run up to the nearest following quote. It
		/// runs on attribute text after &amp;, &lt; and &gt; have been escaped, and it still
		/// matches because quotes are left as they are.
		/// </summary>
		private Regex attributeValueRegex;
		
		public RssScriptColorizer() {
			colors = new NameValueCollection();
			
			colors.Add("tag", "#0000FF");
			colors.Add("element", "#0000FF");
			colors.Add("args", "#0000A0");
			colors.Add("arg value", "#FF0080");
			colors.Add("comment", "#008000");
			colors.Add("equals", "#000000");
			
			tagRegex = new Regex("(?<starttag></*\\?*)(?<element>[^\\s?>]+)(?<args>\\s*[^>]*?)(?<endtag>/*\\?*-*>)", RegexOptions.Singleline);
			
			attributeValueRegex = new Regex("=\\s*[\"|'].*?[\"|']", RegexOptions.Compiled | RegexOptions.Singleline);
		}

		/// <summary>
		/// Builds the replacement for one tag match. Comments become a single span, and every other
		/// tag becomes separate spans for the opener, the element, the attributes and the closer.
		/// </summary>
		private string ColorizeTag(Match match) {
			string result = "";

			string vtag = match.Groups["starttag"].Value;
			string velement = match.Groups["element"].Value;
			string vargs = match.Groups["args"].Value;
			string vendtag = match.Groups["endtag"].Value;
			
			// This branch needs the element group to be exactly "!--", so whitespace must follow
			// "<!--". For example, "<!--x-->" yields the element "!--x--" with closer ">" and is
			// colored as an ordinary tag.
			if (velement == "!--" && vendtag == "-->") {
				result += "<span style='color:" + colors["comment"] + "'>&lt;--" + vargs.Replace("&","&amp;").Replace("<","&lt;").Replace(">","&gt;") + "--&gt; </span>";
				return result;
			}

			// The opener, closer, element name and attribute text are escaped before being written
			// into the HTML.
			result += "<span style='color:" + colors["tag"] + "'>" + vtag.Replace("<", "&lt;").Replace(">", "&gt;") + "</span>";
			
			result += "<span style='color:" + colors["element"] + "'>" + velement.Replace("&","&amp;").Replace("<","&lt;").Replace(">","&gt;") + "</span>";
			
			// A tag without attribute text gets no args span at all.
			if (vargs != "") {
				// The attribute text is escaped first and then recolored. For example, attr="x"
				// becomes an args span containing attr, an "=" span and a span holding "x" with
				// its quotes.
				result += "<span style='color:" + colors["args"] + "'>" + attributeValueRegex.Replace(vargs.Replace("&","&amp;").Replace("<","&lt;").Replace(">","&gt;"), new MatchEvaluator(ColorizeAttributeValue)) + "</span>";
			}
			
			result += "<span style='color:" + colors["tag"] + "'>" + vendtag.Replace("<", "&lt;").Replace(">", "&gt;") + "</span>";

			return result;
		}

		private string ColorizeAttributeValue(Match match) {
			// Substring(1) drops the leading "=" because a separate span draws it; any whitespace
			// after the "=" stays inside the value span.
			return "<span style='color:" + colors["equals"] + "'>=</span><span style='color:" + colors["arg value"] + "'>" + match.Value.Substring(1) + "</span>";
		}
}
	internal class KeywordHighlightFormatter : FormatterBase, IFormatter {
	  public string GetDescription() {
	    string description = "<rsb:info title='[rss:attr | " + HttpUtil.pL(this) + "(keyword)]' desc='Highlights occurrences of the specified keyword for easier viewing.'><ns prefix=HTML             name=http://www.vendor.example/formatters/html /><input name='keyword' desc='The keyword to highlight.' required='true'/><output desc='The highlighted HTML string.' /></rsb:info>";

	    return description;
	  }

	  /// <summary>
	  /// Requires the keyword in parameters[0]. Every whole-word occurrence, found
	  /// case-insensitively, is wrapped in a yellow-background span.
	  /// </summary>
	  public override string Evaluate(string value, string[] parameters) {
	    string result;
			if (parameters.Length < 1) {
				throw new ConfigException(HttpUtil.pL(this), "You must set one parameter.");
			}
			
			// When HttpUtil.To(parameters[0]) holds, the value is returned untouched, with no
			// regex built.
			if (HttpUtil.To(parameters[0])) {
				result = value;
			} else {
				string replaceValue = "<span style='background-color:#FFFF00'>" + parameters[0] + "</span>";
				// The keyword goes through HttpUtil.pC and is then placed between \b anchors, so a
				// match must begin and end at word boundaries.
				string pattern = @"\b" + HttpUtil.pC(parameters[0]) + @"\b";
				// Each match is replaced by the keyword text as written, so with IgnoreCase the
				// matched text takes the keyword's casing. Regex.Replace also reads that
				// replacement text for $ substitutions.
				result = Regex.Replace(value, pattern, replaceValue, RegexOptions.IgnoreCase);
			}
	    
	    return result;
	  }

		public KeywordHighlightFormatter() {

    }
}
	internal class HtmlDecodeFormatter : FormatterBase, IFormatter {
	  public string GetDescription() {
	    string description = "<rsb:info title = '[rss:attr | htmldecode()]' desc='Converts the attribute value to an HTML-decoded string.'><ns prefix=HTML             name=http://www.vendor.example/formatters/html /><output desc='The result of HTML decoding.'/></rsb:info>";

	    return description;
	  }

	  public override string Evaluate(string value, string[] parameters) {
	    string result;
	    // When HttpUtil.To(value) is true, the result is the empty string and HttpUtil.pp is
	    // skipped.
	    if (HttpUtil.To(value)) {
	      result = "";
	    } else {
	      result = HttpUtil.pp(value);
	    }
	    
	    return result;
	  }

		public HtmlDecodeFormatter() {

    }
}
	internal class HtmlEncodeFormatter : FormatterBase, IFormatter {
	  public string GetDescription() {
	    string description = "<rsb:info title = '[rss:attr | htmlencode([escapespaces])]' desc='Converts the attribute value to an HTML-encoded string.'><ns prefix=HTML             name=http://www.vendor.example/formatters/html /><input name='escapespaces' desc='The optional boolean value specifying whether or not to encode spaces in the value. The default value is false.'/><output desc='The result of HTML encoding.'/></rsb:info>";

	    return description;
	  }

	  public override string Evaluate(string value, string[] parameters) {
	    string result;
	    if (HttpUtil.To(value)){
	      result = "";
	    } else {
	      if (!(parameters == null || parameters.Length == 0)) {
	        // The flag is true only when parameters[0], lowercased, equals "true", so "True" and
	        // "TRUE" both enable it and any other text disables it.
	        result = HttpUtil.YI(value, parameters[0].ToLower().Equals("true"));
	      } else {
	        result = HttpUtil.YI(value, false);
	      }
	    }
	    
	    return result;
	  }

		public HtmlEncodeFormatter() {

    }
}
	/// <summary>
	/// Adds no members, so it behaves as EqualsFormatter.
	/// </summary>
	internal class FormatterBaseAlias : EqualsFormatter {
		public FormatterBaseAlias() {

    }
}
	internal class IfMatchesFormatter : FormatterBase, IFormatter {
	  public string GetDescription() {
	    string description = "<rsb:info title='[rss:attr | ifmatches(value[, ifmatch][, ifnotmatch])]' desc='Returns true (or ifmatch) if the attribute value matches the first parameter, otherwise false (or ifnotmatch).'><ns prefix=String         name=http://www.vendor.example/formatters/string /><input name='value'      desc='The value that will be compared with the attribute value.' required='true' /><input name='ifmatch'    desc='The optional value returned if the attribute value matches the parameter value.' default='true'  /><input name='ifnotmatch' desc='The optional value returned if the attribute value does not match the parameter value.' default='false' /><output desc='The result of the match.'/></rsb:info>";

	    return description;
	  }

	  /// <summary>
	  /// Requires the pattern in parameters[0]; the optional parameters[1] and parameters[2]
	  /// replace the "true" and "false" results.
	  /// </summary>
	  public override string Evaluate(string value, string[] parameters) {
			string ifmatch = "true";
      string ifnotmatch = "false";
      
			if (parameters.Length < 1) {
				throw new ConfigException(HttpUtil.pL(this), "You must set at least one parameter.");
			}
      
      if (parameters.Length > 1) {
      ifmatch = parameters[1];
      }
      
      if (parameters.Length > 2) {
      ifnotmatch = parameters[2];
      }
			
			// LikeMatcher.W receives the attribute value first and the pattern second, and its
			// bool chooses between ifmatch and ifnotmatch.
			string result = LikeMatcher.W(value, parameters[0]) ? ifmatch : ifnotmatch;
			
			return result;
		}

		public IfMatchesFormatter() {

    }
}
	internal class ImplodeFormatter : IFormatter{
	  public string GetDescription() {
	    string description = "<rsb:info title='[rss:attr | " + HttpUtil.pL(this) + "([separator])]' desc='Implodes multiple values to a string separated by a separator.'><ns prefix=String         name=http://www.vendor.example/formatters/string /><input name='separator' desc='The optional separator.' default=' ' /><output desc='All the values of the attribute concatenated using the separator.'/>.'</rsb:info>";

	    return description;
	  }

	  /// <summary>
	  /// Joins every entry of value in order and places the separator only between entries.
	  /// </summary>
	  public string Evaluate(string[] value, string[] parameters) {
			string separator = " ";
			
			string result = "";
			
			if (value == null) {
        // A null array is rejected, while an empty array passes this check and yields "".
        throw new ConfigException(HttpUtil.pL(this), "The attribute must exist for it to be exploded.");
			}
			
			if (!(parameters == null || parameters.Length == 0)) {
				separator = parameters[0];
			}
			
      // For example, {"a","b","c"} with separator "-" gives "a-b-c", and with no parameters the
      // default single space gives "a b c".
      for (int j = 0; j < value.Length; j++) {
				if (j != 0) {
					result += separator;
				}
				result += value[j];
      }
			
			string imploded = result;
			return imploded;
	  }

		public ImplodeFormatter() {

    }
}
	internal class InsertStringFormatter : FormatterBase, IFormatter {
	  public string GetDescription() {
	    string description = "<rsb:info title='[rss:attr | insert(integer_index, string)]' desc='Inserts the specified string at the specified index.'><ns prefix=String         name=http://www.vendor.example/formatters/string /><input name='index' desc='The zero-based index of the position in the original value where the new string should be inserted.' required='true' /><input name='string' desc='The string to insert into the original value.' required='true' /><output desc='The updated string.'/></rsb:info>";

	    return description;
	  }

	  /// <summary>
	  /// Requires an index and the text to insert.
	  /// </summary>
	  public override string Evaluate(string value, string[] parameters) {
			if (parameters.Length < 2) {
				throw new ConfigException(HttpUtil.pL(this), "Not enough arguments.");
			}
			
			int i = HttpUtil.P(parameters[0], 0);
			// Max is applied before Min, so the index ends within 0..value.Length. For example,
			// "10" on "abc" becomes 3 and "-1" becomes 0, and an empty value always gives 0.
			i = Math.Max(i, 0);
			i = Math.Min(i, value.Length);
			
			string tmpStr = parameters[1];
			// StringUtil.Q(value, 0, i) and StringUtil.N(value, i) are placed on either side of
			// parameters[1].
			string result = StringUtil.Q(value, 0, i) + tmpStr + StringUtil.N(value, i);
			
			return result;
	  }

		public InsertStringFormatter() {

    }
}
	internal class IfAlphaFormatter : FormatterBase, IFormatter {
	  public string GetDescription() {
	    string description = "<rsb:info title='[rss:attr | " + HttpUtil.pL(this) + "([ifalpha][, ifnotalpha])]' desc='Returns true (or ifalpha) if all characters in the attribute value are alphabetic and there is at least one character, false (or ifnotalpha) otherwise.'><ns prefix=String         name=http://www.vendor.example/formatters/string /><input name='ifalpha' desc='The optional value returned if the attribute value is alphabetic.' default= 'true' /><input name='ifnotalpha' desc='The optional value returned if the attribute value is not alphabetic.' default= 'false' /><output desc='The string true/false or ifalpha/ifnotalpha as described.'/></rsb:info>";

	    return description;
	  }

	  /// <summary>
	  /// Starts from ifalpha and switches to ifnotalpha at the first character that is not a
	  /// letter, stopping the scan there. When HttpUtil.To(value) holds, the scan is skipped and
	  /// ifnotalpha is returned.
	  /// </summary>
	  public override string Evaluate(string value, string[] parameters) {
	    string ifnumstr = parameters != null && parameters.Length > 0 ? parameters[0] : "true";
	    string ifnotnumstr = parameters != null && parameters.Length > 1 ? parameters[1] : "false";
	    
	    string result;
	    if (HttpUtil.To(value)) {
					result=ifnotnumstr;
			} else {
				result=ifnumstr;
				
				for (int i = 0; i < value.Length; i++) {
					char ch = value[i];
					// Char.IsLetter recognizes Unicode letters, so "été" passes while "abc1" and
					// "a b" fail.
					if (!Char.IsLetter(ch)) {
						result = ifnotnumstr;
						break;
					}
				}
			}
				
			return result;
	  }

		public IfAlphaFormatter() {

    }
}
	/// <summary>
	/// Adds nothing to IfAlphaFormatter, so it behaves identically.
	/// </summary>
	internal class IfAlphaAliasFormatter : IfAlphaFormatter {
		public IfAlphaAliasFormatter() {

    }
}
	internal class IfAlphaNumFormatter : FormatterBase, IFormatter {
	  public string GetDescription() {
	    string description = "<rsb:info title='[rss:attr | " + HttpUtil.pL(this) + "([ifalphanum][, ifnotalphanum]) ]' desc='Returns true (or ifalphanum) if all characters in the attribute value are alphanumeric and there is at least one character, false (or ifnotalphanum) otherwise.'><ns prefix=String         name=http://www.vendor.example/formatters/string /><input name='ifalphanum' desc='The optional value returned if the attribute value contains only alphabetic or numeric characters.' default= 'true' /><input name='ifnotalphanum' desc='The optional value returned if the attribute value contains nonalphabetic or nonnumeric characters.' default= 'false' /><output desc='The string true/false or ifalphanum/ifnotalphanum as described.'/></rsb:info>";

	    return description;
	  }

	  public override string Evaluate(string value, string[] parameters) {
	    string ifnumstr = parameters != null && parameters.Length > 0 ? parameters[0] : "true";
	    string ifnotnumstr = parameters != null && parameters.Length > 1 ? parameters[1] : "false";
	    
	    string result;
	    if (HttpUtil.To(value)) {
					result=ifnotnumstr;
			} else {
				result = ifnumstr;
				
				for (int i = 0; i < value.Length; i++) {
					char ch = value[i];
					// Char.IsLetterOrDigit accepts any Unicode letter or decimal digit, so
					// "abc123" passes and "12.5" fails at the dot.
					if (!Char.IsLetterOrDigit(ch)) {
						result = ifnotnumstr;
						break;
					}
				}
			}
				
			return result;
	  }

		public IfAlphaNumFormatter() {

    }
}
	/// <summary>
	/// Adds nothing to IfAlphaNumFormatter, so it behaves identically.
	/// </summary>
	internal class IfAlphaNumAliasFormatter : IfAlphaNumFormatter {
		public IfAlphaNumAliasFormatter() {

    }
}
	internal class IsBetweenFormatter : FormatterBase, IFormatter {
	  public string GetDescription() {
	    string description = "<rsb:info title='[rss:attr | isbetween(integer_lowvalue, integer_highvalue[, ifbetween][, ifnotbetween])]' desc='Returns true (or ifbetween) if the attribute value is greater than or equal to the first parameter value and less than or equal to the second parameter value, false (or ifnotbetween) otherwise.'><ns prefix=Math             name=http://www.vendor.example/formatters/math /><input name='lowvalue' desc='The lower bound of the range to check.' required='true' /><input name='highvalue' desc='The higher bound of the range to check.' required='true' /><input name='ifbetween'    desc='The optional value returned if the attribute value is greater than or equal to the first parameter value and less than or equal to the second parameter value.' default='true'  /><input name='ifnotbetween' desc='The optional value returned if the attribute value is less than the first parameter value or greater than the second parameter value.' default='false' /><output desc='The string true/false or ifbetween/ifnotbetween as described.'/></rsb:info>";

	    return description;
	  }

	  public override string Evaluate(string value, string[] parameters) {
			if (parameters.Length < 2) {
				throw new ConfigException(HttpUtil.pL(this), "You must set two parameters.");
			}
			
			double tmpValue = HttpUtil.m(value, 0);
			double arg1 = HttpUtil.m(parameters[0], 0);
			double arg2 =  HttpUtil.m(parameters[1], 0);
			
			string ifbetween = parameters != null && parameters.Length > 2 ? parameters[2] : "true";
			string ifnotbetween = parameters != null && parameters.Length > 3 ? parameters[3] : "false";
			
			// Both bounds are inclusive, so value 5 with bounds 1 and 5 returns ifbetween. The
			// bounds are not reordered, so a low bound above the high bound never matches.
			string result = (tmpValue >= arg1 && tmpValue <= arg2) ? ifbetween : ifnotbetween;
			
			return result;
	  }

		public IsBetweenFormatter() {

    }
}
	internal class IsChildFormatter : FormatterBase, IFormatter {
	  public string GetDescription() {
	    string description = "<rsb:info title='[rss:attr | " + HttpUtil.pL(this) + "(path[, ifchild][, ifnotchild])]' desc='Returns true (or ifchild) if the parameter value is a child of the path represented by the attribute value, false (or ifnotchild) otherwise.'><ns prefix='Path'           name='http://www.vendor.example/formatters/path' /><input name='path' desc='The path to compare with the path represented by the attribute value.' required='true' /><input name='ifchild'    desc='The optional value returned if the parameter value is a child of the path represented by the attribute value.' default='true'  /><input name='ifnotchild' desc='The optional value returned if the parameter value is not a child of the path represented by the attribute value.' default='false' /><output desc='The string true/false or ifchild/ifnotchild as described.'/></rsb:info>";

	    return description;
	  }

	  /// <summary>
	  /// Decides whether the value's path lies under the path in parameters[0], and returns
	  /// parameters[1] or parameters[2], which default to "true" and "false".
	  /// </summary>
	  public override string Evaluate(string value, string[] parameters) {
	    if (parameters.Length < 1) {
	      throw new ConfigException(HttpUtil.pL(this), "You must set one parameter.");
	    }
	    
	    SettingsFile thisPath = new SettingsFile(value);
	    SettingsFile otherpath = new SettingsFile(parameters[0]);
	    
	    bool isParent = false;
	    
	    try {
	      // The path is counted as a child when the normalized form of the value starts with the
	      // normalized form of the parameter at a folder boundary, so "C:\\data2" does not count
	      // as under "C:\\data". Any error from either path gives ifnotchild.
	      string child = thisPath.Uo();
	      // Trailing separators are trimmed from the parent, so parameters "C:\\data\\" and
	      // "C:\\data" behave alike. A bare "/" trims to "", after which any child whose Uo result
	      // begins with a slash counts.
	      string parent = otherpath.Uo().TrimEnd('\\', '/');
	      // StartsWith(string) here is case-sensitive. For example, a child of "C:\\data\\x" under
	      // the parent "C:\\data" passes because the next character is "\\", and an exact match
	      // passes on equal length.
	      isParent = child.StartsWith(parent)
	        && (child.Length == parent.Length || child[parent.Length] == '\\' || child[parent.Length] == '/');
	    } catch (Exception) {
	      isParent = false;
	    }
	    
	    string arg1 = parameters != null && parameters.Length > 1 ? parameters[1] : "true";
	    string arg2 = parameters != null && parameters.Length > 2 ? parameters[2] : "false";
	    
	    string result = isParent ? arg1 : arg2;
	    
	    return result;
	  }

		public IsChildFormatter() {

    }
}
	internal class IfNumericFormatter : FormatterBase, IFormatter {
	  public string GetDescription() {
	    string description = "<rsb:info title='[rss:attr | " + HttpUtil.pL(this) + "([ifnum][, ifnotnum])]' desc='Returns true (or ifnum) if all characters in the attribute value are digits and there is at least one character, false (or ifnotnum) otherwise.'><ns prefix=String         name=http://www.vendor.example/formatters/string /><input name='ifnum' desc='The optional value returned if the attribute value is numeric.' default= 'true' /><input name='ifnotnum' desc='The optional value returned if the attribute value is not numeric.' default= 'false' /><output desc='The string true/false or ifnum/ifnotnum as described.'/></rsb:info>";

	    return description;
	  }

	  /// <summary>
	  /// Starts from ifnum and switches to ifnotnum at the first non-digit. When HttpUtil.To(value)
	  /// holds, ifnotnum is returned without scanning.
	  /// </summary>
	  public override string Evaluate(string value, string[] parameters) {
	    string ifnumstr = parameters != null && parameters.Length > 0 ? parameters[0] : "true";
	    string ifnotnumstr = parameters != null && parameters.Length > 1 ? parameters[1] : "false";
	    
	    string result;
	    if (HttpUtil.To(value)) {
					result=ifnotnumstr;
			} else {
				result = ifnumstr;
				
				for (int i = 0; i < value.Length; i++) {
					char ch = value[i];
					// Char.IsDigit accepts only decimal digits, so "-5" and "1.5" give ifnotnum,
					// while decimal digits from other scripts pass.
					if (!Char.IsDigit(ch)) {
						result = ifnotnumstr;
						break;
					}
				}
			}
				
			return result;
	  }

		public IfNumericFormatter() {

    }
}
	/// <summary>
	/// Adds nothing to IfNumericFormatter, so it behaves identically.
	/// </summary>
	internal class IfNumericAliasFormatter : IfNumericFormatter {
		public IfNumericAliasFormatter() {

    }
}
	internal class IsEqualFormatter : FormatterBase, IFormatter {
	  public string GetDescription() {
	    string description = "<rsb:info title='[rss:attr | isequal(value[, ifequal][, ifnotequal])]' desc='Returns true (or ifequal) if the attribute value is equal to the parameter value, false (or ifnotequal) otherwise.'><ns prefix=Math             name=http://www.vendor.example/formatters/math /><input name='value' desc='The numeric value to compare with the attribute value.' required='true' /><input name='ifequal'    desc='The optional value returned if the attribute value is equal to the parameter value.' default='true'  /><input name='ifnotequal' desc='The optional value returned if the attribute value is not equal to the parameter value.' default='false' /><output desc='The string true/false or ifequal/ifnotequal as described.'/></rsb:info>";

	    return description;
	  }

	  public override string Evaluate(string value, string[] parameters) {
			if (parameters.Length < 1) {
				throw new ConfigException(HttpUtil.pL(this), "You must set one parameter.");
			}
			
			double tmpValue = HttpUtil.m(value, 0);
			double numValue = HttpUtil.m(parameters[0], 0);
			
			string ifEqual = parameters != null && parameters.Length > 1 ? parameters[1] : "true";
			string ifNotEqual = parameters != null && parameters.Length > 2 ? parameters[2] : "false";
			
			// The two doubles from HttpUtil.m, each with a fallback of 0, are compared for exact
			// equality, so numbers that differ only far past the decimal point pick ifnotequal.
			string result = (tmpValue == numValue) ? ifEqual : ifNotEqual;
			
			return result;
	  }

		public IsEqualFormatter() {

    }
}
}
