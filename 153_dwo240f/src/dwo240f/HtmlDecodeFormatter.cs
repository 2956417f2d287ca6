namespace dwo240f {
	using System;
	using System.Xml.Serialization;
	using System.Windows.Forms;
	using MelmeTro;
	
	/// <summary>
	/// Converts the string into an HTML decoded value.<br><BR>Syntax: [rss:attr | htmldecode()]
	/// </summary>
	/// <title>htmldecode </title>
	/// <desc>Converts the attribute value to an HTML-decoded string.</desc>
	///
	/// <remarks>
	/// <example>
	/// 	<cs:code>
	///	  	[rss:htmldata | htmldecode]
	/// 	</cs:code>
	/// 	The htmldata is decoded.
	/// </example>
	/// </remarks>
	///
	internal class HtmlDecodeFormatter : JEP, RSBFormatter {
		public String Info() {
			String o = "<rsb:info title = '[rss:attr | " + "htmldecode" + "()]' desc='Converts the attribute value to an HTML-decoded string.'><ns prefix=HTML             name=http://www.melmetro.com/formatters/html /><output desc='The result of HTML decoding.'/></rsb:info>";
			return o;
		}

		/// <summary>
		///	Formats the supplied value as HTML decoded value.
		/// </summary>
		/// <param name="value">Attribute value being formatted.</param>
		/// <param name="args">Unused parameter.</param>
		public override string Format(string value, string[] args) {
			String result;
			// Empty or missing input gives an empty string, not null, so later formatters always
			// receive text.
			if(LA.Gh(value)){
				result = "";
			}else{
				// Decoding is done by LA.sj.
				result = LA.sj(value);
			}
			return result;
		}
	}
}
