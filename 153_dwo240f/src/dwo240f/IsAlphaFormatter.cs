namespace dwo240f {
	using System;
	using System.Xml.Serialization;
	using System.Windows.Forms;
	using MelmeTro;
	
	/// <summary>
	/// IsAlphaFormatter evaluates whether all characters in the value are alphabetic.<br><BR>Syntax: [rss:attr | isAlpha([ifalpha][, ifnotalpha])]</br><br><BR>Returns true if all characters in the attribute value are alphabetic, false otherwise.</BR></br>
	/// </summary>
	/// <title> alpha characters</title>
    /// <desc>Returns true (or ifalpha) if all characters in the attribute value are alphabetic and there is at least one character, false (or ifnotalpha) otherwise.</desc>
	/// <param name="ifalpha" default= "true">The optional value returned if the attribute value is alphabetic.</param>
	/// <param name="ifnotalpha" default= "false">The optional value returned if the attribute value is not alphabetic.</param>
	/// <remarks>
	/// <example> 	
	/// <cs:code>
	///		[rss:name | isAlpha]
	///		[rss:name | isAlpha(alpha, notAlpha)]
	/// </cs:code>
	///</example>
	/// </remarks>
	///
	internal class IsAlphaFormatter : JEP, RSBFormatter {
		public string Info() {
			String o = "<rsb:info title='[rss:attr | " + LA.hn(this) + "([ifalpha][, ifnotalpha])]' desc='Returns true (or ifalpha) if all characters in the attribute value are alphabetic and there is at least one character, false (or ifnotalpha) otherwise.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='ifalpha' desc='The optional value returned if the attribute value is alphabetic.' default= 'true' /><input name='ifnotalpha' desc='The optional value returned if the attribute value is not alphabetic.' default= 'false' /><output desc='The string true/false or ifalpha/ifnotalpha as described.'/></rsb:info>";
			return o;
		}
		/// <summary>
		/// Formats the supplied value as true (or false) if all characters in the value are alphabetic or not.
		/// </summary>
		/// <param name="value">String attribute value being formatted.</param>
		/// <param name="args">The optional values returned if the attribute value is or is not alphabetic.</param>
		public override string Format(string value, string[] args) {
		String ifAlpha = args != null && args.Length > 0 ? args [0] : "true";
		String ifNotAlpha = args != null && args.Length > 1 ? args [1] : "false";
		int i;
		char alpha;
		String ret;
		
		// Empty input gives the not-alphabetic result, since a test over zero characters would
		// otherwise pass.
		if (LA.Gh(value)) {
			ret = ifNotAlpha;
		} else {
			ret = ifAlpha;
			for (i = 0; i < value.Length; i++) {
				alpha = value [i];
				// char.IsLetter accepts Unicode letters from any script, not only A to Z, and
				// tests each UTF-16 unit on its own.
				if (!char.IsLetter(alpha)) {
					ret = ifNotAlpha;
					break;
				}
			}
		}
		return ret;
		}
	}
}
