/*
 * Subtracts the optional first parameter, 1 by default, from the attribute value and formats the
 * difference through HttpUtil.Ta.
 */
namespace Formatters
{
	using System;
	
	internal class SubtractFormatter : FormatterBase, IFormatter
	{
		public string GetDocumentation()
		{
			string r = "<rsb:info title='[rss:attr | " + HttpUtil.pL(this) + "([value])]' desc='Returns the difference between the numeric attribute value and the value specified by the parameter.'" + ">" + "<ns prefix=Math             name=http://www.vendor.example/formatters/math /><input name='value' desc='The optional numeric value to subtract the attribute value by.' default='1' /><output desc='Result of subtracting the specified parameter value from the attribute value .'/></rsb:info>";
			
			return r;
		}
		public override string Evaluate(string a, string[] b)
		{		
			double amt = 1;
			
			// With no parameters the result is the attribute value minus 1; a given parameter is
			// read with HttpUtil.m, which gets 1 as its second argument.
			if (!(((b == null || !(b.Length > 0)))))
			{
				amt = HttpUtil.m(b[0], 1);
			}
			
			return HttpUtil.Ta(HttpUtil.m(a, 0) - amt);
		}
	}
}
