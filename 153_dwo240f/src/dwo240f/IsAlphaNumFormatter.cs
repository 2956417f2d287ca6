namespace dwo240f {
	using System.Xml.Serialization;
	using System.Windows.Forms;
	using MelmeTro;
	
	/// <summary>
	/// IsAlphaNumFormatter evaluates whether all characters in the value are alphanumeric.<br><BR>Syntax: [rss:attr | isAlphaNum([ifalphanum][, ifnotalphanum])]</br><br><BR>Returns true if all characters in the attribute value are alphanumeric, false otherwise.</BR></br>
	/// </summary>
	/// <title> alphanum characters</title>
    /// <desc>Returns true (or ifalphanum) if all characters in the attribute value are alphanumeric and there is at least one character, false (or ifnotalphanum) otherwise.</desc>
	/// <param name="ifalphanum" default= "true">The optional value returned if the attribute value contains only alphabetic or numeric characters.</param>
	/// <param name="ifnotalphanum" default= "false">The optional value returned if the attribute value contains nonalphabetic or nonnumeric characters.</param>
	/// <remarks>
	/// <example> 	
	/// <cs:code>
	///		[rss:name | isAlphaNum]
	///		[rss:name | isAlphaNum(alphanum, notAlphanum)]
	/// </cs:code>
	///</example>
	/// </remarks>
	///
	internal class IsAlphaNumFormatter : AlphaNumFormatter {
		/// <summary>
		/// Creates a new instance of IsAlphaNumFormatter.
		/// </summary>
		///	
		public IsAlphaNumFormatter() {}
	}
}
