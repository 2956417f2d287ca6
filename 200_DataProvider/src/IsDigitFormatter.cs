/*
 * Tests whether every character of the attribute value is a digit. It returns ifnum or ifnotnum,
 * which default to "true" and "false" and can be set by the first two arguments.
 */
using System;
using System.Web;

namespace DataProvider
{
	class IsDigitFormatter : AttributeFormatterBase, IPathResolver {

        public string GetRootName() 
        {
             string info = "<rsb:info title='[rss:attr | "+StringUtil.GetTypeName(this)+"([ifnum][, ifnotnum])]' desc='Returns true (or ifnum) if all characters in the attribute value are digits and there is at least one character, false (or ifnotnum) otherwise.'>"  
                    +"<ns prefix=String         name=http://www.melmetro.com/formatters/string />"  
                    +"<input name='ifnum' desc='The optional value returned if the attribute value is numeric.' default= 'true' />"  
                    +"<input name='ifnotnum' desc='The optional value returned if the attribute value is not numeric.' default= 'false' />"  
                    +"<output desc='The string true/false or ifnum/ifnotnum as described.'/>"  
                    +"</rsb:info>";
            return info;
        }

		public override string Apply(string value/*the given value */, string[] args/* any additional arguments*/) 
		{
			string ifTrue = (args != null && args.Length > 0) ? args[0] : "true";
			string ifFalse = (args != null && args.Length > 1) ? args[1] : "false";
		

			// A null or empty value gives ifFalse, since at least one character is required.
			if(!StringUtil.HasValue(value)) return ifFalse;

			// Char.IsDigit accepts decimal digits from any script, but signs, decimal points and
			// spaces fail. So "123" passes while "-12" and "1.5" give ifFalse.
			for(int i=0; i<value.Length; i++)
			{
				char ch = value[i];
				if(!Char.IsDigit(ch))
				{
					return ifFalse;
				}
			}

			return ifTrue;
		}
	}
}
