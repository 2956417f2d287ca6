namespace dwo240f {
	using System;
	using System.Xml.Serialization;
	using System.Windows.Forms;
	using MelmeTro;
	
	/// <summary>
	/// GuidFormatter generates new globally unique IDs (Guids).
	/// </summary>
	///	<title>[rss:attr | guid([printslashes])]</title>
    ///	<desc>Returns a new GUID.  If true is specified as a parameter, the slashes will be included.</desc>
	///	<param name="printslashes" type="boolean" default="false">The optional boolean value specifying whether to include slashes in the new GUID.</param>	
	///
	/// <remarks>
	/// <example>
	/// 	<cs:code>
	/// 		[rss:id | guid(true)]
	/// 		[rss:id | guid(false)]
	/// 	</cs:code>
	///
    /// 	When returned, the tag shows the outputs: 
	/// 	<cs:code>
	/// 		Scenario 1: 3c10c477-c267-487b-837f-5a9b03898c2b<BR>
	/// 		Scenario 2: 3c10c477c267487b837f5a9b03898c2b
	/// 	</cs:code>	
	/// </example>
	/// </remarks>
	///
	internal class GuidFormatter : JEI, RSBFormatter {
		/// <summary>
		/// Info returns information about this formatter.
		/// </summary>
		///
		public string Info() {
			String o = "<rsb:info title='[rss:attr | " + "guid" + "([printslashes])]' desc='Returns a new GUID.  If true is specified as a parameter, the slashes will be included.'><ns prefix=Miscellaneous    name=http://www.melmetro.com/formatters/misc /><input name='printslashes' desc='The optional boolean value specifying whether to include slashes in the new GUID.' default='False'/><output desc='The new GUID.'/></rsb:info>";
			return o;
		}
		/// <summary>
		/// Formats the supplied value as a new GUID.
		/// </summary>
        /// <param name="value">String attribute value being formatted, which is not used in this formatter.</param>
        /// <param name="args">	
		///	Optional. Specify true to keep the separators in the new GUID.
    	/// </param> 
		public override string Format(string value, string[] args) {
		Boolean  printslashes = false;
		String ctrlguid;
		// With no arguments, or a null array, the separators are stripped.
		if(!(args == null) && args.Length > 0){
			// LA.LS is given false as its fallback, so text it does not read as true leaves
			// printslashes off.
			printslashes = LA.LS(args[0], false);
		}
		ctrlguid = LA.F();
		// Only the hyphens are removed, so a 36-character GUID becomes 32 characters, as in the
		// class example.
		if(!printslashes){
			ctrlguid = ctrlguid.Replace("-", "");
		}
		return ctrlguid;
		}
		
	}
}
