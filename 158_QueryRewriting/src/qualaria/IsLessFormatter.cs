using System;

namespace qualaria {
	/*
	 <rsb:attr>
	   <input name='value' desc='The numeric value to compare with the attribute value.' required='true' />
	   <input name='ifless'    desc='The optional value returned if the attribute value is less than the parameter value.' default='true'  />
	   <input name='ifnotless' desc='The optional value returned if the attribute value is not less than the parameter value.' default='false' />
	   <output desc='The string true/false or ifless/ifnotless as described.'/>
	 </rsb:attr>
	 */
	// attribute that returns true or false depending on whether the attribute value is less than
	// a given parameter value.
	// "return value" (true or false) is configurable
	internal class IsLessFormatter : AttributeFormatter, IFormatterInfo {
		public string GetInfo() {
			string info = "<rsb:info title='[rss:attr | " + Utilities.GetFormatterName(this) + "(value[, ifless][, ifnotless])]' desc='Returns true (or ifless) if the attribute value is less than the parameter value, false (or ifnotless) otherwise.'><ns prefix=Math             name=http://www.formatters.example/formatters/math /><input name='value' desc='The numeric value to compare with the attribute value.' required='true' /><input name='ifless'    desc='The optional value returned if the attribute value is less than the parameter value.' default='true'  /><input name='ifnotless' desc='The optional value returned if the attribute value is not less than the parameter value.' default='false' /><output desc='The string true/false or ifless/ifnotless as described.'/></rsb:info>";
			return info;
		}
		public override string Format(string value, string[] parameters) 	{
			if ( parameters.Length < 1 ) {
				throw new ReflectionException(Utilities.GetFormatterName(this), "You must set one parameter.");
			}
			// A value that does not parse counts as 0, so "abc" is less than "5".
			double number = Utilities.ToDouble(value, 0);
			double other = Utilities.ToDouble( parameters[0], 0);
			string ifLess = (parameters != null && parameters.Length > 1) ? parameters[1] : "true";
			string ifNotLess = (parameters != null && parameters.Length > 2) ? parameters[2] : "false";

			// The comparison is strict, so equal numbers yield ifNotLess.
			String result = ( number < other ) ? ifLess : ifNotLess;
			return result;
		} // Format
	}
}
