namespace dwo240f {
	using System;
	using System.IO;
	using System.Xml.Serialization;
	using System.Windows.Forms;
	using MelmeTro;
	
	/// <summary>
	/// IsChildFormatter evaluates whether a path is a child of another path.<br><BR>Syntax: [rss:attr | isChild(path[, ifchild][, ifnotchild])]</br><br><BR>Specify the parent path. ifchild is optional. It specifies the value returned when the specified path is a child of the current path. ifnotchild is also optional. It specifies the value when the specified path is not a child of the current path.</BR></br>
	/// </summary>
	///	<title>[rss:attr | isChild(path[, ifchild][, ifnotchild])]</title>
    ///	<desc>Returns true (or ifchild) if the parameter value is a child of the path represented by the attribute value, false (or ifnotchild) otherwise.</desc>
	///	<param name="path">The path to compare with the path represented by the attribute value.</param>
	///	<param name="ifchild">The optional value returned if the parameter value is a child of the path represented by the attribute value.</param>
	///	<param name="ifnotchild">The optional value returned if the parameter value is not a child of the path represented by the attribute value.</param>
	/// <remarks>
	/// <example>
	///<cs:code>
	///	  	[rss:property1 | isChild(C:\\temp\\)]
	///	  	[rss:property1 | isChild(C:\\temp\\, 'Is Child', 'Not Child')]
	///</cs:code>
	///<BR>When returned, the tag shows the outputs:</BR>
	///<cs:code>	
	///		Scenario 1: Returns true if property1 is a child of C:\\temp- otherwise, false.
	///		Scenario 2: Returns Is Child if property1 is a child of C:\\temp. Returns Not Child 
	///		if property1 is not a child of C:\\temp
	///</cs:code>
	///</example>
	///</remarks>

	internal class IsChildFormatter : JEP, RSBFormatter {
		/// <summary>
		/// Info returns information about this formatter.
		/// </summary>
		///
		public string Info() {
			String o = "<rsb:info title='[rss:attr | " + LA.hn(this) + "(path[, ifchild][, ifnotchild])]' desc='Returns true (or ifchild) if the parameter value is a child of the path represented by the attribute value, false (or ifnotchild) otherwise.'><ns prefix='Path'           name='http://www.melmetro.com/formatters/path' /><input name='path' desc='The path to compare with the path represented by the attribute value.' required='true' /><input name='ifchild'    desc='The optional value returned if the parameter value is a child of the path represented by the attribute value.' default='true'  /><input name='ifnotchild' desc='The optional value returned if the parameter value is not a child of the path represented by the attribute value.' default='false' /><output desc='The string true/false or ifchild/ifnotchild as described.'/></rsb:info>";
			return o;
		}
		/// <summary>
		/// Formats the supplied boolean value as a child path.
		/// </summary>
        /// <param name="value">String attribute value being formatted.</param>
        /// <param name="args">	
		///	The parameter must be a valid path in the file system. 
		/// </param>
		public override string Format(string value, string[] args) {
		if(args.Length < 1){
			throw new RSBException(LA.hn(this), "You must set one parameter.");
		}
		// The attribute value is the path being tested and the argument is the parent it must
		// start with.
		JAE p1 = new JAE(value);
		JAE p2 = new JAE(args[0]);
		Boolean result = false;
		try
		{
			// The test is a prefix match on whatever o returns that must end at a separator, so
			// "C:\tempdir" is not a child of "C:\temp"; letter case is ignored.
			String child = p1.o();
			String parent = p2.o().TrimEnd('\\', '/');
			result = child.StartsWith(parent, StringComparison.OrdinalIgnoreCase) && (child.Length == parent.Length || child[parent.Length] == '\\' || child[parent.Length] == '/');
		}
		catch (Exception)
		{
			// Any failure while reading either path gives the not-child result, not an exception.
			result = false;
		}
		// The optional results are read only after the test.
		String ifChild = (args != null && args.Length > 1) ? args [1] : "true";
		String ifNotChild = (args != null && args.Length > 2) ? args [2] : "false";
		String ret = (result) ? ifChild : ifNotChild;
		return ret;
		}
		
	}
}
