namespace dwo240f {
	using System;
	using System.Xml.Serialization;
	using System.Windows.Forms;
	using MelmeTro;
	
	
	/// <summary>
	/// IfMatchesFormatter evaluates whether the attribute value matches the value passed in.
	/// </summary>
	///	<title>[rss:attr | ifmatches(value[, ifmatch][, ifnotmatch])]</title>
    ///	<desc>Returns true (or ifmatch) if the attribute value matches the first parameter, otherwise false (or ifnotmatch).</desc>
	///	<param name="value">The value that will be compared with the attribute value.</param>
	///	<param name="ifmatch">The optional value returned if the attribute value matches the parameter value.</param>
	///	<param name="ifnotmatch">The optional value returned if the attribute value does not match the parameter value.</param>
	/// <remarks>
	/// <example>
	/// 	<cs:code>
	/// 		[rss:status | ifmatches(open)]
	///			[rss:status | ifmatches(open, 'Match found.', 'No match found.')]
	/// 	</cs:code>
    /// 	When returned, the tag shows the outputs: 
	/// 	<cs:code>
	/// 		If the value is matched, 'TRUE' will be returned.
	/// 		Else, the tag will return 'FALSE".
	/// 		Match Found means the tag returned TRUE.
	/// 		No Match Found means the tag returned FALSE.
	/// 	</cs:code>	
	/// </example>
	/// </remarks>

	internal class IfMatchesFormatter: JEP, RSBFormatter {
		public string Info() {
			String o = "<rsb:info title='[rss:attr | ifmatches(value[, ifmatch][, ifnotmatch])]' desc='Returns true (or ifmatch) if the attribute value matches the first parameter, otherwise false (or ifnotmatch).'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='value'      desc='The value that will be compared with the attribute value.' required='true' /><input name='ifmatch'    desc='The optional value returned if the attribute value matches the parameter value.' default='true'  /><input name='ifnotmatch' desc='The optional value returned if the attribute value does not match the parameter value.' default='false' /><output desc='The result of the match.'/></rsb:info>";
			return o;
		}
		public override string Format(string value, string[] args) {
		String ifMatch = "true";
		String ifNotMatch = "false";
		String out1;
		// A null args array throws at this count check.
		if(args.Length < 1){
			throw new RSBException(LA.hn(this), "You must set at least one parameter.");
		}
		if(args.Length > 1){
			ifMatch = args[1];
		}
		if(args.Length > 2){
			ifNotMatch = args[2];
		}
		// Whether the value matches is decided by Ls.t against the first argument; the two
		// optional arguments are only the results.
		out1 = Ls.t(value, args[0]) ? ifMatch : ifNotMatch;
		return out1;
		}
		
	}
}
