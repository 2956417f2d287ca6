namespace dwo240f {
	using System;
	using System.Xml.Serialization;
	using System.Windows.Forms;
	using MelmeTro;
	
	/// <summary>
	/// IfGreaterFormatter evaluates whether the attribute value is greater than the value passed into the formatter. <br><br>Syntax: [rss:attr | ifgreater(value[, ifgreater][, ifnotgreater])]</br></br>
	/// </summary>
	///	<title>ifgreater Formatter</title>
    ///	<desc>Returns true (or ifgreater) if the attribute value is greater than the parameter value, false (or ifnotgreater) otherwise.</desc>
	///	<param name="value">The numeric value to compare with the attribute value.</param>
	///	<param name="ifgreater" default="true">The optional value returned if the attribute value is greater than the parameter value.</param>
	///	<param name="ifnotgreater" default="false">The optional value returned if the attribute value is not greater than the parameter value.</param>
	///
	internal class IfGreaterFormatter : JEP, RSBFormatter {
		/// <summary>
		/// Info returns information about this formatter. <br><br>Syntax: [rss:attr | ifgreater(value[, ifgreater][, ifnotgreater])]</br></br>
		/// </summary>
		///
		public string Info() {
		// The text is built on each call so that the title names this formatter by whatever LA.hn
		// returns, which lets GreaterFormatter reuse it under its own name.
		String o = "<rsb:info title='[rss:attr | " + LA.hn(this) + "(value[, ifgreater][, ifnotgreater])]' desc='Returns true (or ifgreater) if the attribute value is greater than the parameter value, false (or ifnotgreater) otherwise.'><ns prefix=Math             name=http://www.melmetro.com/formatters/math /><input name='value' desc='The numeric value to compare with the attribute value.' required='true' /><input name='ifgreater'    desc='The optional value returned if the attribute value is greater than the parameter value.' default='true'  /><input name='ifnotgreater' desc='The optional value returned if the attribute value is not greater than the parameter value.' default='false' /><output desc='The string true/false or ifgreater/ifnotgreater as described.'/></rsb:info>";
			return o;
		}
		/// <summary>
		/// Compares the supplied value with the first parameter.
		/// </summary>
        /// <param name="value">String attribute value being formatted.</param>
        /// <param name="args">	
		///	The value to compare with, and the optional values returned if the attribute value is or is not greater.
		/// </param>
        public override string Format(string value, string[] args) {
		string lowerbound, upperbound;
		Lf  l, r;
		String ret;
		// Reading args.Length here throws if args is null, so the null checks below only guard the
		// optional parameters.
		if(args.Length<1){
			throw new RSBException(LA.hn(this), "You must set one parameter.");
		}
		// The names lowerbound and upperbound hold the results for greater and not greater, not
		// range limits.
		lowerbound = (args != null && args.Length>1) ? args[1] : "true";
		upperbound = (args != null && args.Length>2) ? args[2] : "false";
		// Both sides are converted with JLP.U and the same Lf.s argument so that l compares them
		// on one footing.
		l = JLP.U(value, Lf.s);
		r = JLP.U(args[0], Lf.s);
		// Only a strictly positive comparison picks the first result, so equal values give the
		// not-greater result.
		ret = l.l(r) > 0 ? lowerbound : upperbound;
		return ret;
		}
		
	}
}
