using System;

namespace qualaria {
	/*
	 <rsb:attr>
	   <input name='lowvalue' desc='The lower bound of the range to check.' required='true' />
	   <input name='highvalue' desc='The higher bound of the range to check.' required='true' />
	   <input name='ifbetween'    desc='The optional value returned if the attribute value is greater than or equal to the first parameter value and less than or equal to the second parameter value.' default='true'  />
	   <input name='ifnotbetween' desc='The optional value returned if the attribute value is less than the first parameter value or greater than the second parameter value.' default='false' />
	   <output desc='The string true/false or ifbetween/ifnotbetween as described.'/>
	 </rsb:attr>
	 */
	// attribute that returns true or false depending on whether the attribute value falls within a given range.
	// the return value (true or false) is configurable.
	// the range is inclusive
	internal class IsBetweenFormatter : AttributeFormatter, IFormatterInfo {
		public string GetInfo() {
			string info = "<rsb:info title='[rss:attr | isbetween(integer_lowvalue, integer_highvalue[, ifbetween][, ifnotbetween])]' desc='Returns true (or ifbetween) if the attribute value is greater than or equal to the first parameter value and less than or equal to the second parameter value, false (or ifnotbetween) otherwise.'><ns prefix=Math             name=http://www.formatters.example/formatters/math /><input name='lowvalue' desc='The lower bound of the range to check.' required='true' /><input name='highvalue' desc='The higher bound of the range to check.' required='true' /><input name='ifbetween'    desc='The optional value returned if the attribute value is greater than or equal to the first parameter value and less than or equal to the second parameter value.' default='true'  /><input name='ifnotbetween' desc='The optional value returned if the attribute value is less than the first parameter value or greater than the second parameter value.' default='false' /><output desc='The string true/false or ifbetween/ifnotbetween as described.'/></rsb:info>";
			return info;
		}
		
		public override string Format(string value, string[] parameters) 	{
			if ( parameters.Length < 2 ) {
				throw new ReflectionException(Utilities.GetFormatterName(this), "You must set two parameters.");
			}
			// A value that does not parse counts as 0, so "abc" is treated as between -1 and 1.
			double number = Utilities.ToDouble(value, 0);
			double low = Utilities.ToDouble( parameters[0], 0);
			double high = Utilities.ToDouble(parameters[1], 0);
			// The checks against null here come after parameters.Length has already been read, so
			// they change no outcome.
			string ifBetween = (parameters != null && parameters.Length > 2) ? parameters[2] : "true";
			string ifNotBetween = (parameters != null && parameters.Length > 3) ? parameters[3] : "false";

			// Both bounds are inclusive. If low is greater than high, no number satisfies both
			// tests and the result is always ifNotBetween.
			String result = ( ( number >= low ) && ( number <= high ) ) ? ifBetween : ifNotBetween;
			return result;
		} 
	}
}
