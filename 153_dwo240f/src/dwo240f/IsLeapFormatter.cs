namespace dwo240f {
	using System;
	using System.Xml.Serialization;
	using System.Windows.Forms;
	using MelmeTro;

	/// <summary>
	/// IsLeapFormatter evaluates whether a value is a leap year.<br><BR>Syntax: [rss:attr | isLeap([ifleap][, ifnotleap])]</br><br><BR>Returns true if the attribute value contains the year of a leap year, false otherwise.</BR></br>
	/// </summary>
	///	<title>IsLeap</title>
    ///	<desc>Returns true (or ifleap) if the 4-digit year represented by the attribute value is a leap year, false (or ifnotleap) otherwise.</desc>
	///	<param name="ifleap" default="true">The optional value returned if the attribute value is a leap year.</param>
	///	<param name="ifnotleap" default="false">The optional value returned if the attribute value is not a leap year.</param>
	/// <remarks>
	/// <example>
	/// 	<cs:code>
	///		 [rss:CurrentYear | isLeap] or [rss:CurrentYear | isLeap('This is a leap year.', 'This is not a leap year.')]
	/// 	</cs:code>
	/// 	Returns True (or 'This is a leap year.') if the year is a leap year, or False otherwise.
	/// 	 	When returned, the tag shows the outputs:
	/// 	<cs:code>
	/// 		If CurrentYear is 2016, True is returned. If CurrentYear is 2015, False is returned.
	///		</cs:code>
	/// </example>
	/// </remarks>
	///	
	internal class IsLeapFormatter : JEP, RSBFormatter {
		public String Info() {
			String o = "<rsb:info title='[rss:attr | " + LA.hn(this) + "([ifleap][, ifnotleap])]' desc='Returns true (or ifleap) if the 4-digit year represented by the attribute value is a leap year, false (or ifnotleap) otherwise.'><ns prefix='Date'           name=http://www.melmetro.com/formatters/date /><input name='ifleap'    desc='The optional value returned if the attribute value is a leap year.' default='true'  /><input name='ifnotleap' desc='The optional value returned if the attribute value is not a leap year.' default='false' /><output desc='True (or ifleap) if the year is leap. False (or ifnotleap) otherwise.' /></rsb:info>";
			return o;
		}
		public override string Format(string value, string[] args) {
		String ifLeap = (args != null && args.Length > 0) ? args [0] : "true";
		String ifNotLeap = (args != null && args.Length > 1) ? args [1] : "false";
		int year;
		String ret;
		// Empty input gives the not-leap result without parsing.
		if(LA.Gh(value)){
			ret = ifNotLeap;
		}else{
			// Text that cannot be read as a number becomes 1, and Af.v decides for that year.
			year = LA.LQ(value, 1);
			ret = Af.v(year) ? ifLeap : ifNotLeap;
		}
		return ret;
		}
	}
}
