namespace dwo240f {
	using System.Xml.Serialization;
	using System.Windows.Forms;
	using MelmeTro;
	
    /// <summary>
	/// InFormatter evaluates whether a string matches any one of the strings passed in.
	/// </summary>
	///	<title>[rss:attr | in(strings)]</title>
    ///	<desc>Returns true if the attribute value is matches at least one of the input strings. Otherwise, false is returned.</desc>
	///	<param name="strings">The comma-separated value to compare with the attribute value.</param>
	///
	/// <remarks>
	/// <example>
	/// 	<cs:code>
	/// 		[rss:status | in(open,new,closed)]
	/// 	</cs:code>
    /// 	When returned, the tag shows the outputs: 
	/// 	<cs:code>
	/// 		If the first value is matched, 'TRUE' will be returned.
	/// 		Else, the tag will return 'FALSE".
	/// 	</cs:code>	
	/// </example>
	/// </remarks>
	///
	internal class InFormatter : JMM {
		/// <summary>
		/// Adds no behaviour; every check comes from JMM under the formatter name in.
		/// </summary>
		public InFormatter() {}
	}
}
