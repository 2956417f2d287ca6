using System;

namespace qualaria {
	/*
	 <rsb:attr>
	   <input name='ifnum' desc='The optional value returned if the attribute value is numeric.' default= 'true' />
	   <input name='ifnotnum' desc='The optional value returned if the attribute value is not numeric.' default= 'false' />
	   <output desc='The string true/false or ifnum/ifnotnum as described.'/>
	 </rsb:attr>
	 */

	// attribute that returns true or false depending on whether the attribute value is numeric.
	// "return value" (true or false) is configurable
	internal class IsNumericFormatter : AttributeFormatter, IFormatterInfo {
		public string GetInfo() {
			string info = "<rsb:info title='[rss:attr | " + Utilities.GetFormatterName(this) + "([ifnum][, ifnotnum])]' desc='Returns true (or ifnum) if all characters in the attribute value are digits and there is at least one character, false (or ifnotnum) otherwise.'><ns prefix=String         name=http://www.formatters.example/formatters/string /><input name='ifnum' desc='The optional value returned if the attribute value is numeric.' default= 'true' /><input name='ifnotnum' desc='The optional value returned if the attribute value is not numeric.' default= 'false' /><output desc='The string true/false or ifnum/ifnotnum as described.'/></rsb:info>";
			return info;
		}
		
		public override string Format(string value, string[] parameters) 	{
			String ifNumeric; // returned if numeric
			String ifNotNumeric; // returned if not numeric
			ifNumeric = (parameters != null && parameters.Length > 0) ? parameters[0] : "true";
			ifNotNumeric = (parameters != null && parameters.Length > 1) ? parameters[1] : "false";
		
			int i;
			// An empty value counts as not numeric.
			if ( Utilities.IsNullOrEmpty(value) ) {
				return ifNotNumeric;
			}
			for ( i = 0; i < value.Length; i++ ) {
				char ch = value[i];
				// Char.IsDigit accepts Unicode decimal digits beyond 0-9. It rejects a sign or
				// decimal point, so "-1" and "1.5" are not numeric.
				if ( !(Char.IsDigit(ch))) {
					return ifNotNumeric;
				}
			}
			return ifNumeric;
		}
	}
}
