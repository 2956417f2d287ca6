namespace dwo240f {
	using System;
	using System.Xml.Serialization;
	using System.Windows.Forms;
	using MelmeTro;
	
	
	/// <summary>
	/// IsTrueFormatter evaluates whether the attribute value is true.
	/// </summary>
	///	<title>[rss:attr | isTrue([iftrue][, iffalse])]</title>
    ///	<desc>Checks the attribute value and returns true (or iftrue) if true and false (or iffalse) if false.</desc>
	///	<param name="iftrue" default= "true">The optional value returned if the attribute value is true.</param>
	///	<param name="iffalse" default="false">The optional value returned if the attribute value is false.</param>
	/// <remarks>
	/// <example>
	/// 	<cs:code>
	/// 		[rss:property2 | isTrue]
	/// 		[rss:property2 | isTrue(providerURLRef, providerURLDef)]
	/// 	</cs:code>
	/// 	When returned, the tag shows the outputs:
	/// 	<cs:code>		
	/// 		Scenario 1: Returns false if property2 is false.
	/// 		Scenario 2: Returns providerURLRef if property2 is true.
	/// 	</cs:code>
	/// </example>
	/// </remarks>
	///
	internal class IsTrueFormatter : JEI, RSBFormatter {
		#pragma warning disable
		public string Info() {

		String o = "<rsb:info title='[rss:attr | " + LA.hn(this) + "([iftrue][, iffalse])]' desc='Checks the attribute value and returns true (or iftrue) if true and false (or iffalse) if false.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='iftrue' desc='The optional value returned if the attribute value is true.' default= 'true' /><input name='iffalse' desc='The optional value returned if the attribute value is false.' default= 'false' /><output desc='The string true/false or iftrue/iffalse as described.'/></rsb:info>";
		return o;
		}
		#pragma warning restore

		public override string Format(string value, string[] args) {
		String true1 = "true";
		String false1 = "false";
		String out1;
		// Unlike most formatters here, no argument is required; both results have defaults.
		if(args.Length > 0) {
			true1 = args[0];
		}
		if(args.Length > 1) {
			false1 = args[1];
		}
		try {
			// Any exception from reading the value gives the false result, and text LA.LS cannot
			// read falls back to false.
			out1 = LA.LS(value, false) ? true1 : false1;
		} catch (Exception) {
			out1 = false1;
		}
		return out1;
		}
		
	}
}
