namespace dwo240f {
	using System;
	using System.Xml.Serialization;
	using System.Windows.Forms;
	using MelmeTro;

	/// <summary>
	/// IsNumFormatter evaluates whether a value is numeric.
	/// </summary>
	///	<title>int integer </title>
    ///	<desc>Returns true (or ifnum) if all characters in the attribute value are digits and there is at least one character, false (or ifnotnum) otherwise.</desc>
	///	<param name="ifnum" default= "true">The optional value returned if the attribute value is numeric.</param>
	///	<param name="ifnotnum" default= "false">The optional value returned if the attribute value is not numeric.</param>
	///<remarks>
	///	<example> 	
	///	<cs:code>
	///		[rss:result | isNum]
	///		[rss:result | isNum('Is a number', 'Is not a number')]
	///</cs:code>
	///	<br>When returned, the tag shows the outputs:</br>
	///	<cs:code>
	///		If result is a number, returns true.
	///		If result is not a number, returns false.
	///		If result is a number, returns Is a number.
	///		If result is not a number, returns 'Is not a number'
	///	</cs:code></example>
	///</remarks>

	internal class IsNumFormatter : JEP, RSBFormatter {
		public string Info() {
			String o = "<rsb:info title='[rss:attr | " + LA.hn(this) + "([ifnum][, ifnotnum])]' desc='Returns true (or ifnum) if all characters in the attribute value are digits and there is at least one character, false (or ifnotnum) otherwise.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='ifnum' desc='The optional value returned if the attribute value is numeric.' default= 'true' /><input name='ifnotnum' desc='The optional value returned if the attribute value is not numeric.' default= 'false' /><output desc='The string true/false or ifnum/ifnotnum as described.'/></rsb:info>";
			return o;
		}

		/// <summary>
		/// Formats the supplied value as true (or false) if all characters in the value are digits or not.
		/// </summary>
		/// <param name="value">String attribute value being formatted.</param>
		/// <param name="args">The optional values returned if the attribute value is or is not numeric.</param>
		public override string Format(string value, string[] args) {
		String ifNum = (args != null && args.Length > 0) ? args [0] : "true";
		String ifNotNum = (args != null && args.Length > 1) ? args [1] : "false";
		int i;
		char num;
		String ret;
		
		
		// Empty input gives the not-numeric result.
		if(LA.Gh(value)){
			ret = ifNotNum;
		}else{
			ret = ifNum;
			for(i = 0; i < value.Length; i++){
				num = value[i];
				// char.IsDigit accepts only decimal digits, so "-5" and "1.5" fail although they
				// are numbers.
				if(!char.IsDigit(num))
				{
					ret = ifNotNum;
					break;
				}

			}
		}
		return ret;
		}
	}
}
