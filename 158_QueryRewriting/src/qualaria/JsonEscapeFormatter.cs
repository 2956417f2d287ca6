namespace qualaria {
	/*
	 <rsb:attr>
	   <output desc='A JSON-escaped version of the attribute value.'/>
	 </rsb:attr>
	 */
	// Escapes attribute value so that it can be used within a JSON string literal.
	internal class JsonEscapeFormatter : AttributeFormatter, IFormatterInfo {
		public string GetInfo() {
			string info = "<rsb:info title='[rss:attr | jsonescape()]' desc='Converts the attribute value to a JSON-escaped, single-line string.'><ns prefix=String         name=http://www.formatters.example/formatters/string /><output desc='A JSON-escaped version of the attribute value.'/></rsb:info>";
			return info;
		}
		public override string Format(string value, string[] parameters) 	{
			// Parameters are ignored, and the value is passed straight to the JSON escaper.
			string result = Utilities.JsonEscape(value);
			return result;
		}
	}
}
