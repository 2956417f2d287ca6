namespace dwo240f {
	using System;
	using System.Xml.Serialization;
	using System.Windows.Forms;
	using MelmeTro;
	
	/// <summary>
	/// IsBetweenFormatter evaluates whether a number is between two values.
	/// </summary>
	///	<title>[rss:attr | isBetween(integer_lowvalue, integer_highvalue[, ifbetween][, ifnotbetween])]</title>
    ///	<desc>Returns true (or ifbetween) if the attribute value is greater than or equal to the first parameter value and less than or equal to the second parameter value, false (or ifnotbetween) otherwise.</desc>
	///	<param name="lowvalue">The lower bound of the range to check.</param>
	///	<param name="highvalue">The higher bound of the range to check.</param>
	///	<param name="ifbetween" default="true">The optional value returned if the attribute value is greater than or equal to the first parameter value and less than or equal to the second parameter value.</param>
	///	<param name="ifnotbetween" default="false">The optional value returned if the attribute value is less than the first parameter value or greater than the second parameter value.</param>
	/// <remarks>
	/// <example>
	/// 	<cs:code>
	/// 		[rss:hours | isBetween(8, 17)]
	///			[rss:hours | isBetween(8, 17, 'You work between 8 and 17.', 'You work outside of 8 and 17.')]
	/// 	</cs:code>
	/// 	When returned, the tag shows the outputs:
	/// 	<cs:code>		
	/// 		Scenario 1: Returns true if the hours variable is between 8 and 17- otherwise, false.
	/// 		Scenario 2: 'You work between 8 and 17' if the hours variable is between 8 and 17- otherwise, 
	/// 		'You work outside of 8 and 17.'
	/// 	</cs:code>
	/// </example>
	/// </remarks>
	///
	internal class IsBetweenFormatter : JEP, RSBFormatter {
		/// <summary>
		/// Info returns information about this formatter.
		/// </summary>
		///
		public string Info() {
			String o = "<rsb:info title='[rss:attr | " + "isbetween" + "(integer_lowvalue, integer_highvalue[, ifbetween][, ifnotbetween])]' desc='Returns true (or ifbetween) if the attribute value is greater than or equal to the first parameter value and less than or equal to the second parameter value, false (or ifnotbetween) otherwise.'><ns prefix=Math             name=http://www.melmetro.com/formatters/math /><input name='lowvalue' desc='The lower bound of the range to check.' required='true' /><input name='highvalue' desc='The higher bound of the range to check.' required='true' /><input name='ifbetween'    desc='The optional value returned if the attribute value is greater than or equal to the first parameter value and less than or equal to the second parameter value.' default='true'  /><input name='ifnotbetween' desc='The optional value returned if the attribute value is less than the first parameter value or greater than the second parameter value.' default='false' /><output desc='The string true/false or ifbetween/ifnotbetween as described.'/></rsb:info>";
			return o;
		}
		/// <summary>
		/// Formats the supplied value as an IsBetween.
		/// </summary>
        /// <param name="value">String attribute value being formatted.</param>
        /// <param name="args">	
		///	The lower and higher bounds, and the optional values returned if the attribute value is or is not between them. 
    	/// </param> 
		public override string Format(string value, string[] args) {
			// A null args array throws at this count check, so the later null checks only guard
			// the optional arguments.
			if (args.Length < 2)
			{
				throw new RSBException(LA.hn(this), "You must set two parameters.");
			}

			String ifBetween = (args != null && args.Length > 2) ? args[2] : "true";
			String ifNotBetween = (args != null && args.Length > 3) ? args [3] : "false";
			
			// All three values pass through JLP.U with the same Lf.s so that l compares them
			// alike.
			Lf tmp = JLP.U(value, Lf.s);
			Lf low = JLP.U(args [0], Lf.s);
			Lf high = JLP.U(args [1], Lf.s);
			
			// Both limits are inclusive: with bounds 8 and 17, the values 8 and 17 count as
			// between. If low exceeds high, nothing is between.
			String ret = (tmp.l(low) >= 0 && tmp.l(high) <= 0) ? ifBetween : ifNotBetween;
			return ret;
		}
	}
}
