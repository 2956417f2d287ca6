using System;

namespace qualaria {
	/*
	 <rsb:attr>
	   <input name='iflower' desc='The optional value returned if the attribute value is lowercase.' default= 'true' />
	   <input name='ifnotlower' desc='The optional value returned if the attribute value is not lowercase.' default= 'false' />
	   <output desc='The string true/false or iflower/ifnotlower as described.'/>
	 </rsb:attr>
	 */
	// attribute that returns true or false depending on whether the attribute value is all lower-case.
	// The "return value" (true or false) is configurable.
	internal class IsLowerFormatter : AttributeFormatter, IFormatterInfo {
		public string GetInfo() {
			string info = "<rsb:info title='[rss:attr | islower([iflower][, ifnotlower])]'desc='Returns true (or iflower) if all letters in the attribute value are lowercase and there is at least one character that is a letter, false (or ifnotlower) otherwise.'><ns prefix=String         name=http://www.formatters.example/formatters/string /><input name='iflower' desc='The optional value returned if the attribute value is lowercase.' default= 'true' /><input name='ifnotlower' desc='The optional value returned if the attribute value is not lowercase.' default= 'false' /><output desc='The string true/false or iflower/ifnotlower as described.'/></rsb:info>";
			return info;
		}
		public override string Format(string value, string[] parameters) 	{
			String ifLower; // returned if lowercase
			String ifNotLower; // returned if not lowercase
			ifLower = (parameters != null && parameters.Length > 0) ? parameters[0] : "true";
			ifNotLower = (parameters != null && parameters.Length > 1) ? parameters[1] : "false";
		
			int i;
			// An empty value counts as not lowercase.
			if ( Utilities.IsNullOrEmpty(value) ) {
				return ifNotLower;
			}
			bool hasLetter = false;
			for ( i = 0; i < value.Length; i++ ) {
				char ch = value[i];
				// Only letters must be lowercase, so "abc 1" passes; at least one letter is
				// required.
				if ( !Char.IsLetter(ch) ) continue;
				hasLetter = true;
				if ( !( Char.IsLower(ch))) {
					return ifNotLower;
				}
			}
			return hasLetter ? ifLower : ifNotLower;
		} 
	}
}
