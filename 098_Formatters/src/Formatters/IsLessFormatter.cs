/*
 * Compares the attribute value with one required parameter as doubles and returns a caller-chosen
 * string for less-than or not, "true" and "false" by default.
 */
namespace Formatters
{
	using System;
	
	internal class IsLessFormatter : FormatterBase, IFormatter
	{
		public string GetDocumentation()
		{
			string r = "<rsb:info title='[rss:attr | " + HttpUtil.pL(this) + "(value[, ifless][, ifnotless])]' desc='Returns true (or ifless) if the attribute value is less than the parameter value, false (or ifnotless) otherwise.'" + ">" + "<ns prefix=Math             name=http://www.vendor.example/formatters/math /><input name='value' desc='The numeric value to compare with the attribute value.' required='true' /><input name='ifless'    desc='The optional value returned if the attribute value is less than the parameter value.' default='true'  /><input name='ifnotless' desc='The optional value returned if the attribute value is not less than the parameter value.' default='false' /><output desc='The string true/false or ifless/ifnotless as described.'/></rsb:info>";
			
			return r;
		}
		public override string Evaluate(string a, string[] b)
		{
			// Without at least one parameter there is nothing to compare against, so a
			// ConfigException is thrown with HttpUtil.pL(this) as its first argument.
			if (!(((b.Length >= 1))))
			{
				throw new ConfigException(HttpUtil.pL(this), "You must set one parameter.");
			}
			
			double attr;
			double parm;
			
			attr = HttpUtil.m(a, 0);
			parm = HttpUtil.m(b[0], 0);

			string ifless, ifnotless;
			
			ifless    = (((((b != null && b.Length > 1)))) ? (b[1]) : ("true"));
			ifnotless = (((((b != null && b.Length > 2)))) ? (b[2]) : ("false"));
			
			// The test is strict: if HttpUtil.m gives 5 for both sides, 5 < 5 is false and
			// ifnotless is returned; a NaN on either side also makes the comparison false.
			return attr < parm ? ifless : ifnotless;
		}
	}
}
