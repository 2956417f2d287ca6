/*
 * Tests whether every letter in the attribute value is lowercase and at least one letter exists.
 * It returns iflower or ifnotlower, which default to "true" and "false".
 */
using System;

namespace DataProvider
{
	class IsLowerFormatter : AttributeFormatterBase, IPathResolver {
        public string GetRootName() 
        {
            string info = "<rsb:info title='[rss:attr | islower([iflower][, ifnotlower])]'"  
                  +"desc='Returns true (or iflower) if all letters in the attribute value are lowercase and there is at "  
                  +"least one character that is a letter, false (or ifnotlower) otherwise.'>"  
                  +"<ns prefix=String         name=http://www.melmetro.com/formatters/string />"  
                  +"<input name='iflower' desc='The optional value returned if the attribute value is lowercase.' default= 'true' />"  
                  +"<input name='ifnotlower' desc='The optional value returned if the attribute value is not lowercase.' default= 'false' />"  
                  +"<output desc='The string true/false or iflower/ifnotlower as described.'/>"  
                  +"</rsb:info>";

            return info;
        }

		public override string Apply(string value/*the given value */, string[] args/* any additional arguments*/) 
		{
			string ifTrue = (args != null && args.Length > 0) ? args[0] : "true";
			string ifFalse = (args != null && args.Length > 1) ? args[1] : "false";
		

			// A null or empty value gives ifFalse before the scan.
			if(!StringUtil.HasValue(value)) return ifFalse;

			bool hasLetter = false;
			for(int i=0; i<value.Length; i++)
			{
				char ch = value[i];
				// Only letters must be lowercase, so digits, spaces and punctuation are skipped;
				// "ab c" passes. At least one letter is required.
				if(!Char.IsLetter(ch)) continue;
				hasLetter = true;
				// Char.IsLower is false for uppercase letters and for letters without case, such
				// as most CJK characters, so those also return ifFalse.
				if(!Char.IsLower(ch))
				{
					return ifFalse;
				}
			}

			// A value with no letters at all, such as "123", ends here with ifFalse.
			return hasLetter ? ifTrue : ifFalse;
		}
	}
}
