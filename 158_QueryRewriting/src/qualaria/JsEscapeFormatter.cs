using System;

namespace qualaria {
	/*
	 <rsb:attr>
	   <input name='padwithquotes' desc='Whether to pad quotes for the escaped value.' def='false' />
	   <output desc='A JavaScript-escaped value.'/>
	 </rsb:attr>
	 */
	// Escapes attribute value so that it can be used within a Javascript string literal.
	internal class JsEscapeFormatter : AttributeFormatter, IFormatterInfo {
		public string GetInfo() {
			string info = "<rsb:info title='[rss:attr | jsescape([padwithquotes])]' desc='Converts the value to a JavaScript-escaped, single-line string.'><ns prefix=String         name=http://www.formatters.example/formatters/string /><input name='padwithquotes' desc='Whether to pad quotes for the escaped value.' def='false' /><output desc='A JavaScript-escaped value.'/></rsb:info>";
			return info;
		}
		public override string Format(string value, string[] parameters) 	{
			bool padWithQuotes = false;
			// Only the exact text "true", in any case, enables quote padding. Any other value
			// leaves it off.
			if (parameters != null && parameters.Length > 0 && "true".Equals(parameters[0].ToLower()))
			{
				padWithQuotes = true;
			}
			string result = Utilities.JsEscape(value, padWithQuotes);
			return result;
		}
	}
}
