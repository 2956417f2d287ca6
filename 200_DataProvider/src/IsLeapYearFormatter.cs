/*
 * Reports whether the attribute value, read as a year, is a leap year according to
 * DateTimeParser.IsLeapYear. It returns ifleap or ifnotleap, which default to "true" and "false".
 */
namespace DataProvider
{
	class IsLeapYearFormatter : AttributeFormatterBase, IPathResolver {
        public string GetRootName() 
        {
            string info = "<rsb:info title='[rss:attr | " + StringUtil.GetTypeName(this) + "([ifleap][, ifnotleap])]' desc='Returns true (or ifleap) if the 4-digit year represented by the attribute value is a leap year, false (or ifnotleap) otherwise.'>" +
                  "<ns prefix='Date'           name=http://www.melmetro.com/formatters/date />" +
                  "<input name='ifleap'    desc='The optional value returned if the attribute value is a leap year.' default='true'  />"+
                  "<input name='ifnotleap' desc='The optional value returned if the attribute value is not a leap year.' default='false' />"+
                  "<output desc='True (or ifleap) if the year is leap. False (or ifnotleap) otherwise.' />"+
                  "</rsb:info>";
            return info;
        }

		public override string Apply(string value/*the given value */, string[] args/* any additional arguments*/) 
		{
			
			string ifTrue = (args != null && args.Length > 0) ? args[0] : "true";
			string ifFalse = (args != null && args.Length > 1) ? args[1] : "false";
			
			string result;
			
			// A null or empty value returns ifFalse without parsing.
			if(!StringUtil.HasValue(value))
			{
				result = ifFalse;
			}
			else
			{
				// A value ToInt cannot read becomes year 1, and that year is then passed to
				// IsLeapYear rather than rejected.
				int year = StringUtil.ToInt(value, 1);
				result = DateTimeParser.IsLeapYear(year)?ifTrue:ifFalse;
			}
			
			return result;
		}


	}
}
