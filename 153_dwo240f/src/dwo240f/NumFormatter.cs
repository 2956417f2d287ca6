namespace dwo240f {
	using System.Xml.Serialization;
	using System.Windows.Forms;
	using MelmeTro;

	/// <summary>
	/// NumFormatter evaluates whether a value is numeric.<br><BR>Syntax: [rss:attr | num([ifnum][, ifnotnum])]</br><br><BR>Returns true if all characters in the attribute value are numeric, false otherwise.</BR></br>
	/// </summary>
	///	<title>int integer </title>
    ///	<desc>Returns true (or ifnum) if all characters in the attribute value are digits and there is at least one character, false (or ifnotnum) otherwise.</desc>
	///	<param name="ifnum" default= "true">The optional value returned if the attribute value is numeric.</param>
	///	<param name="ifnotnum" default= "false">The optional value returned if the attribute value is not numeric.</param>
	///<remarks>
	///	<example> 	
	///	<cs:code>
	///		[rss:result | num]
	///		[rss:result | num('Is a number', 'Is not a number')]
	///</cs:code>
	///	<br>When returned, the tag shows the <b>outputs</b>:</br>
	///	<cs:code>
	///		If result is a number, returns true.
	///		If result is not a number, returns false.
	///		If result is a number, returns Is a number.
	///		If result is not a number, returns 'Is not a number'
	///	</cs:code></example>
	///</remarks>

	internal class NumFormatter : IsNumFormatter {
		/// <summary>
		/// Creates a new instance of NumFormatter.
		/// </summary>
		public NumFormatter() {}
	}
}
