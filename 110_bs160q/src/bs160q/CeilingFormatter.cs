/*
 * Returns the ceiling of the attribute value: sQ runs it through LBL.A with 0.0 as its second
 * argument, applies Math.Ceiling and formats the result with LBL.BC.
 */
using System;

namespace bs160q
{
	internal class CeilingFormatter : SingleValueFormatter, Ze
	{
		public string fx()
		{
			string text = string.Concat(new string[]
			{
				"<rsb:info title='[rss:attr | ",
				LBL.gV(this),
				"()]' desc='Returns the smallest integer greater than or equal to a numeric attribute value.'><ns prefix=Math             name=http://www.melmetro.com/formatters/math /><output desc='The smallest integer greater than or equal to the specified attribute value.'/></rsb:info>"
			});
			return text;
		}

		public override string sQ(string value, string[] parameters)
		{
			// For example, 2.1 becomes 3 and -2.1 becomes -2.
			return LBL.BC(Math.Ceiling(LBL.A(value, 0.0)));
		}
	}
}
