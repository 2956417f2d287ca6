namespace dwo240f {
	using System;
	using System.Xml.Serialization;
	using System.Windows.Forms;
	using System.Text.RegularExpressions;
	using MelmeTro;
	
	/// <summary>
	///	Highlights a specified keyword within a string.<br><BR>Syntax: [rss:attr | colorizeKeyword(value)]</br><br><BR>Specify the keyword to highlight in the value parameter.</BR></br>
	/// </summary>
	///	<title>colorizeKeyword</title>
    ///	<desc>Highlights occurrences of the specified keyword for easier viewing.</desc>
	///	<param name="keyword" required="true">The keyword to highlight.</param>
	///
	/// <remarks>
	/// <example>
	/// 	<cs:code>
	/// 		[rss:sqlQuery|colorizeKeyword('fromWhen')]
	/// 	</cs:code>
	/// 	The SQL query is returned, and the keyword fromWhen is colorized.
	/// </example>
	/// </remarks>
	///	
	internal class ColorizeKeywordFormatter : JEP, RSBFormatter {
		public String Info() {
			String o = "<rsb:info title='[rss:attr | " + LA.hn(this) + "(keyword)]' desc='Highlights occurrences of the specified keyword for easier viewing.'><ns prefix=HTML             name=http://www.melmetro.com/formatters/html /><input name='keyword' desc='The keyword to highlight.' required='true'/><output desc='The highlighted HTML string.' /></rsb:info>";
			return o;
		}
        
		public override string Format(string value, string[] args) {
		String span, regSearch, val;
		// As with the other formatters, a null args array throws here before the count check.
		if(args.Length < 1){
			throw new RSBException(LA.hn(this), "You must set one parameter.");
		}
		// An empty keyword returns the value untouched, without building a pattern.
		if(LA.Gh(args[0])){
			val = value;
		}else{
			span = "<span style='background-color:#FFFF00'>" + args[0] + "</span>";
			// The keyword is passed through LA.sd before being placed between the word-boundary
			// anchors.
			regSearch = "\\b" + LA.sd(args[0]) + "\\b";
			// Matching ignores case, but every match is replaced with the keyword as typed, so
			// "FROM" highlighted with "from" becomes "from".
			val = Regex.Replace(value, regSearch, span, RegexOptions.IgnoreCase);
		}
		return val;
		}
	}
}
