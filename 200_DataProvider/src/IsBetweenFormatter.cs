/*
 * Checks whether the attribute value lies within a numeric range. The value and both bounds are
 * parsed as NumericValue.Decimal and compared with CompareTo. The optional third and fourth
 * arguments replace the default "true" and "false" results.
 */
using System;

namespace DataProvider
{
	class IsBetweenFormatter : AttributeFormatterBase, IPathResolver {

		 public string GetRootName() 
        {            
            string info = "<rsb:info title='[rss:attr | isbetween(integer_lowvalue, integer_highvalue[, ifbetween][, ifnotbetween])]' desc='Returns true (or ifbetween) if the attribute value is greater than or equal to the first parameter value and less than or equal to the second parameter value, false (or ifnotbetween) otherwise.'>"  
                +"<ns prefix=Math             name=http://www.melmetro.com/formatters/math />"  
                  +"<input name='lowvalue' desc='The lower bound of the range to check.' required='true' />"
                  +"<input name='highvalue' desc='The higher bound of the range to check.' required='true' />"
                  +"<input name='ifbetween'    desc='The optional value returned if the attribute value is greater than or equal to the first parameter value and less than or equal to the second parameter value.' default='true'  />"
                  +"<input name='ifnotbetween' desc='The optional value returned if the attribute value is less than the first parameter value or greater than the second parameter value.' default='false' />"
                  +"<output desc='The string true/false or ifbetween/ifnotbetween as described.'/>" 
                  +"</rsb:info>";
            return info;
        }

		public override string Apply(string value/*the given value */, string[] args/* any additional arguments*/) 
		{
			// Both bounds are required; fewer than two arguments throws before any parsing.
			if(args.Length < 2) 
			{
				throw new DetailedException(StringUtil.GetTypeName(this), "You must set two parameters.");
			}

			// args is already known to be non-null here, since args.Length was read above.
			string ifTrue = (args != null && args.Length > 2) ? args[2] : "true";
			string ifFalse = (args != null && args.Length > 3) ? args[3] : "false";

			// All three strings are parsed the same way, so decimals such as "2.5" work although
			// the markup names integer bounds.
			NumericValue number = DecimalHelper.ParseDecimal(value, NumericValue.Decimal);
			NumericValue low = DecimalHelper.ParseDecimal(args[0], NumericValue.Decimal);
			NumericValue high = DecimalHelper.ParseDecimal(args[1], NumericValue.Decimal);

			// Both ends are inclusive. Example: value "5" with args {"1","5"} gives "true", while
			// "5.01" gives "false". If the low bound is above the high bound, no value can pass.
			string result = ((number.CompareTo(low) >= 0) && (number.CompareTo(high) <= 0))?ifTrue:ifFalse;
			return result;
		}
	}
}
