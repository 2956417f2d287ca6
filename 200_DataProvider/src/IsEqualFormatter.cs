/*
 * Compares the attribute value with the first argument as numbers, parsing both as
 * NumericValue.Decimal. It returns ifequal or ifnotequal, whose defaults are "true" and "false".
 */
using System;

namespace DataProvider
{
	class IsEqualFormatter : AttributeFormatterBase, IPathResolver {
		
		public string GetRootName() 
        {
            string info = "<rsb:info title='[rss:attr | isequal(value[, ifequal][, ifnotequal])]' desc='Returns true (or ifequal) if the attribute value is equal to the parameter value, false (or ifnotequal) otherwise.'>"  
                  +"<ns prefix=Math             name=http://www.melmetro.com/formatters/math />"  
                  +"<input name='value' desc='The numeric value to compare with the attribute value.' required='true' />"  
                  +"<input name='ifequal'    desc='The optional value returned if the attribute value is equal to the parameter value.' default='true'  />"  
                  +"<input name='ifnotequal' desc='The optional value returned if the attribute value is not equal to the parameter value.' default='false' />"  
                  +"<output desc='The string true/false or ifequal/ifnotequal as described.'/>"  
                  +"</rsb:info>";
            return info;
        }

		public override string Apply(string value/*the given value */, string[] args/* any additional arguments*/) 
		{
			// The comparison value is required; an empty args array throws.
			if(args.Length < 1) 
			{
				throw new DetailedException(StringUtil.GetTypeName(this), "You must set one parameter.");
			}
			
			string ifTrue = (args != null && args.Length > 1) ? args[1] : "true";
			string ifFalse = (args != null && args.Length > 2) ? args[2] : "false";

			// Equality is decided by CompareTo on the parsed values rather than on the text, so
			// the outcome follows ParseDecimal's reading of each string, not their spelling.
			NumericValue number = DecimalHelper.ParseDecimal(value, NumericValue.Decimal);
			NumericValue other = DecimalHelper.ParseDecimal(args[0], NumericValue.Decimal);

			string result = (number.CompareTo(other) == 0)?ifTrue:ifFalse;
			return result;
		}
	}
}
