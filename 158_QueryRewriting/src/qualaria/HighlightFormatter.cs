using System;
using System.Text.RegularExpressions;

namespace qualaria {
	/*
	 <rsb:attr>
	   <input name='keyword' desc='The keyword to highlight.' required='true'/>
	   <output desc='The highlighted HTML string.'/>
	 </rsb:attr>
	 */
	// attribute that highlights keywords in source for easier viewing. (Uses yellow marker by default.)
	// Does not check whether the keyword is inside a SPAN tag.
	// uses Regex.IgnoreCase for case-insensitive find-and-replace.
	// e.g. [rss:object/jdbc.source command/"select * from objecttypes" | highlight/db/]
	//      will return all instances of the string "db" in the JDBC object types query,
	//      highlighted in yellow
	internal class HighlightFormatter : AttributeFormatter, IFormatterInfo 	{
		public string GetInfo() {
			string info = "<rsb:info title='[rss:attr | " + Utilities.GetFormatterName(this) + "(keyword)]' desc='Highlights occurrences of the specified keyword for easier viewing.'><ns prefix=HTML             name=http://www.formatters.example/formatters/html /><input name='keyword' desc='The keyword to highlight.' required='true'/><output desc='The highlighted HTML string.' /></rsb:info>";
			return info;
		}
		public override string Format(string value, string[] parameters) 	{
			if ( parameters.Length < 1 ) {
				throw new ReflectionException(Utilities.GetFormatterName(this), "You must set one parameter.");
			}
			// An empty keyword returns the input untouched, which avoids a pattern of two bare
			// word boundaries.
			if (Utilities.IsNullOrEmpty(parameters[0])) {
				return value;
			}
			// The replacement shows the keyword as the caller typed it, so a case-insensitive hit
			// on "DB" is rewritten to "db".
			string highlighted = "<span style='background-color:#FFFF00'>" + parameters[0] + "</span>";
			// The keyword is escaped so characters like '.' or '*' match literally, and \b limits
			// hits to whole words.
			string pattern = @"\b" + Utilities.EscapeRegex(parameters[0]) + @"\b";
			string result = Regex.Replace(value, pattern, highlighted, RegexOptions.IgnoreCase);
			return result;
		} // Format
	}
}
