/*
 * Adds a number to the attribute. sQ runs the attribute through LBL.A with 0.0 as its second
 * argument, adds an addend, and formats the sum with LBL.BC. fx returns the descriptor markup that
 * documents the optional parameter.
 */
using System;

namespace bs160q
{
	internal class AddFormatter : SingleValueFormatter, Ze
	{
		public string fx()
		{
			string text = string.Concat(new string[]
			{
				"<rsb:info title='[rss:attr | ",
				LBL.gV(this),
				"([value])]' desc='Returns the sum of the numeric attribute value and the value specified by the parameter.'><ns prefix=Math             name=http://www.melmetro.com/formatters/math /><input name='value' desc='The optional numeric value to add to the specified attribute value. Default is 1.' default='1'/><output desc='Result of adding the specified parameter value to the attribute value.'/></rsb:info>"
			});
			return text;
		}

		public override string sQ(string value, string[] parameters)
		{
			double num = LBL.A(value, 0.0);
			// The addend stays 1.0 when parameters is null or empty; otherwise the first parameter
			// goes through LBL.A with 1.0 as its second argument.
			double num2 = 1.0;
			if (parameters != null && parameters.Length > 0)
			{
				num2 = LBL.A(parameters[0], 1.0);
			}
			// For example, with no parameters and a value that LBL.A reads as 4, the sum passed to
			// LBL.BC is 5.
			return LBL.BC(num + num2);
		}
	}
}
