using System;

namespace qualaria {
	/*
	 <rsb:attr>
	   <input name='value' desc='The numeric value to compare with the attribute value.' required='true' />
	   <input name='ifequal'    desc='The optional value returned if the attribute value is equal to the parameter value.' default='true'  />
	   <input name='ifnotequal' desc='The optional value returned if the attribute value is not equal to the parameter value.' default='false' />
	   <output desc='The string true/false or ifequal/ifnotequal as described.'/>
	 </rsb:attr>
	 */
	// attribute that returns true or false depending on whether the attribute value is the same as
	// a given parameter value.
	// this is sensible if the attribute values are numeric.
	// "return value" (true or false) is configurable
	internal class IsEqualFormatter : AttributeFormatter, IFormatterInfo {
		public string GetInfo() {
			string info = "<rsb:info title='[rss:attr | isequal(value[, ifequal][, ifnotequal])]' desc='Returns true (or ifequal) if the attribute value is equal to the parameter value, false (or ifnotequal) otherwise.'><ns prefix=Math             name=http://www.formatters.example/formatters/math /><input name='value' desc='The numeric value to compare with the attribute value.' required='true' /><input name='ifequal'    desc='The optional value returned if the attribute value is equal to the parameter value.' default='true'  /><input name='ifnotequal' desc='The optional value returned if the attribute value is not equal to the parameter value.' default='false' /><output desc='The string true/false or ifequal/ifnotequal as described.'/></rsb:info>";
			return info;
		}
		
		public override string Format(string value, string[] parameters) 	{
			if ( parameters.Length < 1 ) {
				throw new ReflectionException(Utilities.GetFormatterName(this), "You must set one parameter.");
			}
			// Values that do not parse become 0, so two such strings compare equal.
			double number = Utilities.ToDouble(value, 0);
			double other = Utilities.ToDouble( parameters[0], 0);
			string ifEqual = (parameters != null && parameters.Length > 1) ? parameters[1] : "true";
			string ifNotEqual = (parameters != null && parameters.Length > 2) ? parameters[2] : "false";

			// The test is exact floating-point equality, so "0.1" and "0.10" match. Results of
			// arithmetic may differ by rounding.
			String result = ( number == other ) ? ifEqual : ifNotEqual;
			return result;
		} // Format
	}
}
