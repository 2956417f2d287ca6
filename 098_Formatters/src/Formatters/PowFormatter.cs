/*
 * Raises the attribute value to the power given by the optional first parameter, 2 when none is
 * given, and formats the result through HttpUtil.Ta.
 */
namespace Formatters
{
	using System;
	
	internal class PowFormatter : FormatterBase, IFormatter
	{
		public string GetDocumentation()
		{
			string r = "<rsb:info title='[rss:attr | " + HttpUtil.pL(this) + "([value])]' desc='Returns the numeric attribute value raised to the power specified by the parameter value.'" + ">" + "<ns prefix=Math             name=http://www.vendor.example/formatters/math /><input name='value' desc='The optional power to raise the attribute value to. Default is 2.' default='2' /><output desc='Result of raising the attribute value to the specified power.'/></rsb:info>";
			
			return r;
		}
		public override string Evaluate(string a, string[] b)
		{		
			double power = 2;
			
			// A null or empty parameter array keeps the power at 2, so an attribute value that
			// HttpUtil.m reads as 3 yields 9.
			if (!(((b == null || !(b.Length > 0)))))
			{
				power = HttpUtil.m(b[0], 2);
			}
			
			return HttpUtil.Ta(Math.Pow(HttpUtil.m(a, 0), power));
		}
	}
}
