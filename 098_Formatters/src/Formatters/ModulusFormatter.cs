/*
 * Returns the floating-point remainder of the attribute value divided by one required parameter,
 * formatted through HttpUtil.Ta.
 */
namespace Formatters
{
	using System;
	
	internal class ModulusFormatter : FormatterBase, IFormatter
	{
		public string GetDocumentation()
		{
			string r = "<rsb:info title='[rss:attr | " + HttpUtil.pL(this) + "(value)]' desc='Returns the modulus of the numeric attribute value divided by the specified parameter value.'" + ">" + "<ns prefix=Math             name=http://www.vendor.example/formatters/math /><input name='value' desc='The number to divide the attribute value by.' required='true' /><output desc='The modulus of the attribute value divided by the specified parameter.'/></rsb:info>";
			
			return r;
		}
		
		public override string Evaluate(string a, string[] b)
		{
			if (!(((b.Length >= 1))))
			{
				throw new ConfigException(HttpUtil.pL(this), "You must set one parameter.");
			}
			
			// The double % operator keeps the sign of the dividend, so 7.5 % 2 gives 1.5 and -7 %
			// 3 gives -1; a zero divisor gives NaN rather than an exception.
			string k = HttpUtil.Ta(HttpUtil.m(a, 0) % HttpUtil.m(b[0], 1));
			
			return k;
		}
	}
}
