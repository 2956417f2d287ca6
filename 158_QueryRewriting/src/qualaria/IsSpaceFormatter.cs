using System;

namespace qualaria {
	/*
	 <rsb:attr>
	   <input name='ifspace' desc='The optional value returned if the attribute value is a space.' default= 'true' />
	   <input name='ifnotspace' desc='The optional value returned if the attribute value is not a space.' default= 'false' />
	   <output desc='The string true/false or ifspace/ifnotspace as described.'/>
	 </rsb:attr>
	 */

	// attribute that returns true or false depending on whether the attribute value is all spaces.
	// (space includes carriage-return, tab, newline...)
	internal class IsSpaceFormatter : AttributeFormatter, IFormatterInfo {
		public string GetInfo() {
			string info = "<rsb:info title='[rss:attr | isspace([ifspace][, ifnotspace])]' desc='Return true (or ifspace) if there are only white-space characters in the attribute value and there is at least one character, false (or ifnotspace) otherwise.'><ns prefix=String         name=http://www.formatters.example/formatters/string /><input name='ifspace' desc='The optional value returned if the attribute value is a space.' default= 'true' /><input name='ifnotspace' desc='The optional value returned if the attribute value is not a space.' default= 'false' /><output desc='The string true/false or ifspace/ifnotspace as described.'/></rsb:info>";
			return info;
		}
		
		public override string Format(string value, string[] parameters) 	{
			String ifSpace; // returned if white space
			String ifNotSpace; // returned if not white space
			ifSpace = (parameters != null && parameters.Length > 0) ? parameters[0] : "true";
			ifNotSpace = (parameters != null && parameters.Length > 1) ? parameters[1] : "false";
		
			int i;
			// An empty value counts as not white space.
			if ( Utilities.IsNullOrEmpty(value) ) {
				return ifNotSpace;
			}
			for ( i = 0; i < value.Length; i++ ) {
				char ch = value[i];
				// Char.IsWhiteSpace also accepts tab, newline and other Unicode spaces, not just '
				// '.
				if ( !( Char.IsWhiteSpace(ch))) {
					return ifNotSpace;
				}
			}
			return ifSpace;
		} 
	}
}
