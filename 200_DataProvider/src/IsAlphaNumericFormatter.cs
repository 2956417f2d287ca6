/*
 * Tests whether every character of the attribute value is a letter or a digit. It returns
 * ifalphanum or ifnotalphanum, which default to "true" and "false" and can be overridden by the
 * first two arguments.
 */
using System;

namespace DataProvider
{
	class IsAlphaNumericFormatter : AttributeFormatterBase, IPathResolver {
        public string GetRootName() 
        {
            string info = "<rsb:info title='[rss:attr | " + StringUtil.GetTypeName(this) + "([ifalphanum][, ifnotalphanum]) ]' desc='Returns true (or ifalphanum) if all characters in the attribute value are alphanumeric and there is at least one character, false (or ifnotalphanum) otherwise.'>" +
           "<ns prefix=String         name=http://www.melmetro.com/formatters/string />" + 
            "<input name='ifalphanum' desc='The optional value returned if the attribute value contains only alphabetic or numeric characters.' default= 'true' />" +
            "<input name='ifnotalphanum' desc='The optional value returned if the attribute value contains nonalphabetic or nonnumeric characters.' default= 'false' />" +
            "<output desc='The string true/false or ifalphanum/ifnotalphanum as described.'/>" +
        "</rsb:info>";

            return info;
        }

		public override string Apply(string value/*the given value */, string[] args/* any additional arguments*/) 
		{
			string ifTrue = (args != null && args.Length > 0) ? args[0] : "true";
			string ifFalse = (args != null && args.Length > 1) ? args[1] : "false";
		

			// A null or empty value gives ifFalse, since at least one character is required.
			if(!StringUtil.HasValue(value)) return ifFalse;

			// Char.IsLetterOrDigit accepts letters and decimal digits of any script, so "ab12"
			// passes. "ab-12" and "a b" fail at the dash or the space, which ends the loop early.
			for(int i=0; i<value.Length; i++)
			{
				char ch = value[i];
				if(!Char.IsLetterOrDigit(ch))
				{
					return ifFalse;
				}
			}

			return ifTrue;
		}
	}
}
