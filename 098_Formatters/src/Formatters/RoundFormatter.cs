/*
 * Rounds the attribute value to the number of decimal places given by the optional first
 * parameter, 2 by default, by scaling it up, rounding to a whole number and scaling back down.
 */
namespace Formatters
{
	using System;
	
	internal class RoundFormatter : FormatterBase, IFormatter
	{
		public string GetDocumentation()
		{
			string r = "<rsb:info title='[rss:attr | " + HttpUtil.pL(this) + "([integer_value])]' desc='Returns the numeric attribute value rounded to the number of decimal places specified by the parameter.'" + ">" + "<ns prefix=Math             name=http://www.vendor.example/formatters/math /><input name='value' desc='The optional number of decimal places. Default is 2.' default='2' /><output desc='Result of rounding the attribute value to the specified number of decimal places.'/></rsb:info>";
			
			return r;
		}
		public override string Evaluate(string a, string[] b)
		{
			// Default value is 2 decimal places.
			
			int places = 2;
			
			if (!(((b == null || !(b.Length > 0)))))
			{
				places = HttpUtil.P(b[0], 2);
			}
			
			// This may lose precision.
			
			double dbl = HttpUtil.m(a, 0);
			
			dbl *= Math.Pow(10, places);
			
			// Math.Round with no mode rounds halves to even: 0.125 at 2 places scales to 12.5,
			// rounds to 12 and comes back as 0.12, while 1.2345 goes to 123.45, then 123, then
			// 1.23.
			dbl =  Math.Round(dbl);
			
			dbl /=  Math.Pow(10, places);
			
			return HttpUtil.Ta(dbl);
		}
	}
}
