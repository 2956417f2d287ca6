using System;

namespace qualaria {
	/*
	 <rsb:attr>
	   <input name='value'      desc='The value that will be compared with the attribute value.' required='true' />
	   <input name='ifmatch'    desc='The optional value returned if the attribute value matches the parameter value.' default='true'  />
	   <input name='ifnotmatch' desc='The optional value returned if the attribute value does not match the parameter value.' default='false' />
	   <output desc='The result of the match.'/>
	 </rsb:attr>
	 */

	// attribute that returns true or false depending on whether the attribute value matches a
	// given parameter value.
	// the return value (if a match; false if not) is configurable.
	// this attribute is case-sensitive
	internal class IfMatchesFormatter : AttributeFormatter, IFormatterInfo	{
		public string GetInfo() {
			string info = "<rsb:info title='[rss:attr | ifmatches(value[, ifmatch][, ifnotmatch])]' desc='Returns true (or ifmatch) if the attribute value matches the first parameter, otherwise false (or ifnotmatch).'><ns prefix=String         name=http://www.formatters.example/formatters/string /><input name='value'      desc='The value that will be compared with the attribute value.' required='true' /><input name='ifmatch'    desc='The optional value returned if the attribute value matches the parameter value.' default='true'  /><input name='ifnotmatch' desc='The optional value returned if the attribute value does not match the parameter value.' default='false' /><output desc='The result of the match.'/></rsb:info>";
			return info;
		}
		public override string Format(string value, string[] parameters) 	{
			String ifMatch = "true";
			String ifNotMatch = "false";
			// The parameter count is checked before ifmatch and ifnotmatch are read, so missing
			// optional slots keep their "true" and "false" defaults.
			if ( parameters.Length < 1 ) {
				throw new ReflectionException(Utilities.GetFormatterName(this), "You must set at least one parameter.");
			}
			if (parameters.Length > 1) {
				ifMatch = parameters[1];
			}
			if (parameters.Length > 2) {
				ifNotMatch = parameters[2];
			}
		
			// The comparison is delegated entirely to CoreUtilities.Matches with the attribute
			// value first and the pattern second. Swapping the arguments could change the result.
			string result = (CoreUtilities.Matches(value, parameters[0])) ? ifMatch : ifNotMatch;
			return result;
		} // Format
	}
}
