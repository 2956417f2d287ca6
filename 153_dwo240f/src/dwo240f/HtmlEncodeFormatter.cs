namespace dwo240f {
	using System;
	using System.Xml.Serialization;
	using System.Windows.Forms;
	using MelmeTro;
	
	/// <summary>
	/// Converts the HTML format string to an HTML encoded value.<br><BR>Syntax: [rss:attr | htmlencode([escapespaces])]<BR><BR>Specify true to encode spaces as well as reserved Html characters.</BR>
	/// </summary>
	/// <title>http encode string </title>
	/// <desc>Converts the attribute value to an HTML-encoded string.</desc>
	///	<param name="escapespaces">The optional boolean value specifying whether or not to encode spaces in the value. The default value is false.</param>
	/// <remarks>
	/// <example>
	/// 	<cs:code>
	///	  	[rss:htmldata | htmlencode]
	///	  	[rss:htmldata | htmlencode(true)]
	/// 	</cs:code>
	/// 	The htmldata is encoded.
	/// </example>
	/// </remarks>
	///
	internal class HtmlEncodeFormatter : JEP, RSBFormatter {
		public String Info() {
			String o = "<rsb:info title = '[rss:attr | " + "htmlencode" + "([escapespaces])]' desc='Converts the attribute value to an HTML-encoded string.'><ns prefix=HTML             name=http://www.melmetro.com/formatters/html /><input name='escapespaces' desc='The optional boolean value specifying whether or not to encode spaces in the value. The default value is false.'/><output desc='The result of HTML encoding.'/></rsb:info>";
			return o;
		}

		/// <summary>
		///	Formats the supplied value as an HTML encoded value.
		/// </summary>
		/// <param name="value">Attribute value being formatted.</param>
		/// <param name="args">	
		///	Empty string or true. Specify true to encode spaces in the attribute value.
		/// </param>
		public override string Format(string value, string[] args) {
			String result;
			// Empty or missing input gives an empty string without touching args.
			if(LA.Gh(value)){
				result = "";
			}else{
				if(!(args == null) && args.Length > 0){
					// Only the text "true" in any case turns on space encoding; any other text,
					// such as "yes" or "1", leaves it off.
					result = LA.Ew(value, args[0].ToLower().Equals("true"));
				}else{
					result = LA.Ew(value, false);
				}
			}
			return result;
		}
	}
}
