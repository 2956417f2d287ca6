namespace dwo240f {
	using System.Xml.Serialization;
	using System.Windows.Forms;
	using MelmeTro;
	
	/// <summary>
	/// AlphaFormatter evaluates whether all characters in the value are alphabetic.
	/// </summary>
	/// <title> alpha</title>
    /// <desc>Returns true (or ifalpha) if all characters in the attribute value are alphabetic and there is at least one character, false (or ifnotalpha) otherwise.</desc>
	/// <param name="ifalpha" default= "true">The optional value returned if the attribute value is alphabetic.</param>
	/// <param name="ifnotalpha" default= "false">The optional value returned if the attribute value is not alphabetic.</param>
	/// <remarks>
	/// <example> 	
	/// <cs:code>
	///		[rss:name | alpha]
	///		[rss:name | alpha(alpha, notAlpha)]
	/// </cs:code>
	///</example>
	/// </remarks>
	///
	
	internal class AlphaFormatter : IsAlphaFormatter {
		/// <summary>
		/// Creates a new instance of AlphaFormatter.
		/// </summary>
		///	
		public AlphaFormatter() {}
	}
}
