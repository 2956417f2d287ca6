namespace dwo240f {
	using System.Xml.Serialization;
	using System.Windows.Forms;
	using MelmeTro;
	
	/// <summary>
	/// GreaterFormatter evaluates whether a number is greater than the value passed into the formatter.
	/// </summary>
	///	<title>[rss:attr | greater(value[, ifgreater][, ifnotgreater])]</title>
    ///	<desc>Returns true (or ifgreater) if the attribute value is greater than the parameter value, false (or ifnotgreater) otherwise.</desc>
	///	<param name="ifgreater" default="true">The optional value returned if the attribute value is greater than the parameter value.</param>	
	///	<param name="ifnotgreater" default="false">The optional value returned if the attribute value is not greater than the parameter value.</param>	
	///
	/// <remarks>
	/// <example>
	/// 	<cs:code>
	/// 		[rss:secondryKey | greater(primKey)]
	/// 		[rss:secondryKey | greater(primKey,'Secondary Key is greater','Primary Key is greater')]
	/// 	</cs:code>
	/// 
	///		When returned, the tag shows the outputs:
	/// 	<cs:code>		
	/// 		Scenario 1: True means the secondary key is greater than the primary key.<BR>
	/// 					False means the secondary key is less than the primary key.
	/// 		Scenario 2: Secondary Key is greater means the secondary key is greater than the primary key.<BR>
	/// 					Primary Key is greater means the secondary key is less than the primary key.
	/// 	</cs:code>
	/// </example>
	/// </remarks>
	///
	internal class GreaterFormatter : IfGreaterFormatter {
	
		/// <summary>
		/// Adds no behaviour; it exists so the same comparison is reachable under a second
		/// formatter name.
		/// </summary>
		public GreaterFormatter() {}
	}
}
