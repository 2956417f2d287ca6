/*
 * Tests whether the attribute value consists only of letters. It returns ifalpha or ifnotalpha,
 * which default to "true" and "false" and can be set by the first two arguments.
 */
using System;

namespace DataProvider
{
	class IsAlphaFormatter : AttributeFormatterBase, IPathResolver {
        public string GetRootName() 
        {
            string info = "<rsb:info title='[rss:attr | " + StringUtil.GetTypeName(this) + "([ifalpha][, ifnotalpha])]' desc='Returns true (or ifalpha) if all characters in the attribute value are alphabetic and there is at least one character, false (or ifnotalpha) otherwise.'>" +
           "<ns prefix=String         name=http://www.melmetro.com/formatters/string />" + 
            "<input name='ifalpha' desc='The optional value returned if the attribute value is alphabetic.' default= 'true' />" +
            "<input name='ifnotalpha' desc='The optional value returned if the attribute value is not alphabetic.' default= 'false' />" +
            "<output desc='The string true/false or ifalpha/ifnotalpha as described.'/>" +
        "</rsb:info>";

            return info;
        }

		public override string Apply(string value/*the given value */, string[] args/* any additional arguments*/) 
		{
			// The two result strings fall back to their defaults independently, and null args is
			// accepted.
			string ifTrue = (args != null && args.Length > 0) ? args[0] : "true";
			string ifFalse = (args != null && args.Length > 1) ? args[1] : "false";
		

			// A null or empty value counts as not alphabetic.
			if(!StringUtil.HasValue(value)) return ifFalse;

			// Char.IsLetter accepts letters from any script, so "Émile" passes. "abc1" and "a b"
			// return ifFalse at the first character that is not a letter.
			for(int i=0; i<value.Length; i++)
			{
				char ch = value[i];
				if(!Char.IsLetter(ch))
				{
					return ifFalse;
				}
			}

			return ifTrue;
		}
	}
}
