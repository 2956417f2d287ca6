namespace dwo240f {
	using System;
	using System.Xml.Serialization;
	using System.Windows.Forms;
	using MelmeTro;

	/// <summary>
	/// IsEqualFormatter evaluates whether one value equals the other.<br><BR>Syntax: [rss:attr | isEqual(value[, ifequal][, ifnotequal])]</br><br><BR>Specify the value to check against.</BR></br><br><BR> ifequal is an optional string that is returned if the attribute value equals the value. ifnotequal is also optional, and you can specify a string that is returned if the attribute value does not equal the value.</BR></br>
	/// </summary>
	///	<title>[rss:attr | isEqual(value[, ifequal][, ifnotequal])]</title>
    ///	<desc>Returns true (or ifequal) if the attribute value is equal to the parameter value, false (or ifnotequal) otherwise.</desc>
	///	<param name="value">The numeric value to compare with the attribute value.</param>
	///	<param name="ifequal" default="true">The optional value returned if the attribute value is equal to the parameter value.</param>
	///	<param name="ifnotequal" default="false">The optional value returned if the attribute value is not equal to the parameter value.</param>
	/// <remarks>
	/// <example>
	/// 	<cs:code>
	/// 		[rss:property2 | isEqual(v1)]
	/// 		[rss:property2 | isEqual(v1, 'Property 2 Equals Value 1.', 'Property 2 Does Not Equal Value 1.')]
	/// 	</cs:code>
	/// 	When returned, the tag shows the outputs:
	/// 	<cs:code>		
	/// 		Scenario 1: Returns true if property2 equals the value of v1.
	/// 		Scenario 2: Returns Property 2 Equals Value 1 if property2 equals the value of v1.
    /// 		Otherwise, 'Property 2 Does Not Equal Value 1' is returned.
    /// 	</cs:code>
	/// </example>
	/// </remarks>
	/// 
	internal class IsEqualFormatter : JEP, RSBFormatter {
		/// <summary>
		/// Info returns information about this formatter. 
		/// </summary>
		///
		public String Info() {
			String o = "<rsb:info title='[rss:attr | " + "isequal" + "(value[, ifequal][, ifnotequal])]' desc='Returns true (or ifequal) if the attribute value is equal to the parameter value, false (or ifnotequal) otherwise.'><ns prefix=Math             name=http://www.melmetro.com/formatters/math /><input name='value' desc='The numeric value to compare with the attribute value.' required='true' /><input name='ifequal'    desc='The optional value returned if the attribute value is equal to the parameter value.' default='true'  /><input name='ifnotequal' desc='The optional value returned if the attribute value is not equal to the parameter value.' default='false' /><output desc='The string true/false or ifequal/ifnotequal as described.'/></rsb:info>";
			return o;
		}
		/// <summary>
		/// Formats the supplied value. Specify two values, and the two values are evaluated. You can add optional values to output if the values are equal or if they are not equal. Otherwise, it returns true or false. 
		/// </summary>
        /// <param name="value">Attribute value to format.</param>
        /// <param name="args">	
        ///	The value to compare with, and the optional values returned if the values are or are not equal.
    	/// </param>
		public override String Format(string value, string[] args) {
		String ifEqual = "true";
		String ifNotEqual = "false";
		// A null args array throws at this count check.
		if(args.Length < 1){
			throw new RSBException(LA.hn(this), "You must set one parameter.");
		}
		ifEqual = args != null && args.Length > 1 ?  args [1] : "true";
		ifNotEqual = args != null && args.Length > 2 ?  args [2] : "false";
		// Both sides go through JLP.U with Lf.s, so equality depends on l returning exactly zero,
		// not on the text matching.
		Lf tmp = JLP.U(value, Lf.s);
		Lf cur = JLP.U(args [0], Lf.s);

		String ret;
		ret = (tmp.l(cur) == 0) ?  ifEqual : ifNotEqual;
		return ret;
		}
	}
}
