namespace dwo240f {
	using System;
	using System.Xml.Serialization;
	using System.Windows.Forms;
	using MelmeTro;
	
	/// <summary>
	/// AlphaNumFormatter evaluates whether all characters in the value are alphanumeric.
	/// </summary>
	///	<title> alphanum</title>
    ///	<desc>Returns true (or ifalphanum) if all characters in the attribute value are alphanumeric and there is at least one character, false (or ifnotalphanum) otherwise.</desc>
	/// <param name="ifalphanum" default= "true">The optional value returned if the attribute value contains only alphabetic or numeric characters.</param>
	/// <param name="ifnotalphanum" default= "false">The optional value returned if the attribute value contains nonalphabetic or nonnumeric characters.</param>
	/// <remarks>
	/// <example> 	
	/// <cs:code>
	///		[rss:name | alphanum]
	///		[rss:name | alphanum(alphanum, notAlphanum)]
	/// </cs:code>
	///</example>
	/// </remarks>
	///
	internal class AlphaNumFormatter : JEP, RSBFormatter {
		public string Info() {
			String o = "<rsb:info title='[rss:attr | " + LA.hn(this) + "([ifalphanum][, ifnotalphanum]) ]' desc='Returns true (or ifalphanum) if all characters in the attribute value are alphanumeric and there is at least one character, false (or ifnotalphanum) otherwise.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='ifalphanum' desc='The optional value returned if the attribute value contains only alphabetic or numeric characters.' default= 'true' /><input name='ifnotalphanum' desc='The optional value returned if the attribute value contains nonalphabetic or nonnumeric characters.' default= 'false' /><output desc='The string true/false or ifalphanum/ifnotalphanum as described.'/></rsb:info>";
			return o;
		}
		/// <summary>
		/// Formats the supplied value as true (or false) if all characters in the value are alphanumeric or not.
		/// </summary>
		/// <param name="value">String attribute value being formatted.</param>
		/// <param name="args">The optional values returned if the attribute value is or is not alphanumeric.</param>
		public override string Format(string value, string[] args) {
		String ifAlphaNum = args != null && args.Length > 0 ? args[0] : "true";
		String ifNotAlphaNum = args != null && args.Length > 1 ? args[1] : "false";
		int i;
		char alphaNum;
		String ret;
		// Empty input gives the not-alphanumeric result, so at least one character is needed for a
		// pass.
		if(LA.Gh(value)){
			ret = ifNotAlphaNum;
		}else{
			ret = ifAlphaNum;
			for(i = 0; i < value.Length; i++){
				alphaNum = value[i];
				// char.IsLetterOrDigit accepts Unicode letters and decimal digits; spaces, signs
				// and decimal points fail.
				if(!char.IsLetterOrDigit(alphaNum)){
					ret = ifNotAlphaNum;
					break;
				}
			}
		}
		return ret;
		}
	}
}
