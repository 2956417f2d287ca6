using System;

namespace qualaria {
	/*
	 <rsb:attr>
	   <input name='escapespaces' desc='The optional boolean value specifying whether or not to encode spaces in the value. The default value is false.'/>
	   <output desc='The result of HTML encoding.'/>
	 </rsb:attr>
	 */
	internal class HtmlEncodeFormatter : AttributeFormatter, IFormatterInfo {
		public string GetInfo() {
			string info = "<rsb:info title = '[rss:attr | htmlencode([escapespaces])]' desc='Converts the attribute value to an HTML-encoded string.'><ns prefix=HTML             name=http://www.formatters.example/formatters/html /><input name='escapespaces' desc='The optional boolean value specifying whether or not to encode spaces in the value. The default value is false.'/><output desc='The result of HTML encoding.'/></rsb:info>";
			return info;
		}
		
		public override string Format(string value, string[] parameters) {
			// A null input becomes an empty string rather than null.
			if ( Utilities.IsNullOrEmpty(value) ) {
				return "";
			}
			if ( parameters != null && parameters.Length > 0 ) // expect a boolean
			{
				// Only the exact text "true", in any case, turns on space encoding. "1" or "yes"
				// leaves it off.
				return Utilities.HtmlEncode(value, parameters[0].ToLower().Equals("true"));
			}
			return Utilities.HtmlEncode(value, false);
		}
	}
}
