/*
 * Tests whether the attribute value is numerically smaller than the first argument, parsing both
 * as NumericValue.Decimal. It returns ifless or ifnotless, whose defaults are "true" and "false".
 */
using System;

namespace DataProvider
{
	class IsLessFormatter : AttributeFormatterBase, IPathResolver {

		public string GetRootName() 
        {
            string info = "<rsb:info title='[rss:attr | " + StringUtil.GetTypeName(this) + "(value[, ifless][, ifnotless])]' desc='Returns true (or ifless) if the attribute value is less than the parameter value, false (or ifnotless) otherwise.'>"  
                  +"<ns prefix=Math             name=http://www.melmetro.com/formatters/math />"  
                  +"<input name='value' desc='The numeric value to compare with the attribute value.' required='true' />"  
                  +"<input name='ifless'    desc='The optional value returned if the attribute value is less than the parameter value.' default='true'  />"  
                  +"<input name='ifnotless' desc='The optional value returned if the attribute value is not less than the parameter value.' default='false' />"  
                  +"<output desc='The string true/false or ifless/ifnotless as described.'/>"  
                  +"</rsb:info>";
            return info;
        }


		public override string Apply(string value/*the given value */, string[] args/* any additional arguments*/) 
		{
			// The comparison value is required; an empty args array throws before parsing.
			if(args.Length < 1) 
			{
				throw new DetailedException(StringUtil.GetTypeName(this), "You must set one parameter.");
			}
			
			string ifTrue = (args != null && args.Length > 1) ? args[1] : "true";
			string ifFalse = (args != null && args.Length > 2) ? args[2] : "false";

			NumericValue number = DecimalHelper.ParseDecimal(value, NumericValue.Decimal);
			NumericValue other = DecimalHelper.ParseDecimal(args[0], NumericValue.Decimal);

			// The test is strict, so equal values give ifFalse. Example: value "3" with args {"3"}
			// gives "false", and with args {"3.5"} gives "true".
			string result = (number.CompareTo(other) < 0)?ifTrue:ifFalse;
			return result;
		}


	}
}
