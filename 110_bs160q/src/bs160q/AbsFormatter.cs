/*
 * Returns the absolute value of the attribute: sQ runs the value through LBL.A with 0.0 as its
 * second argument, applies Math.Abs and formats the result with LBL.BC.
 */
using System;

namespace bs160q
{
	internal class AbsFormatter : SingleValueFormatter, Ze
	{
		public string fx()
		{
			string text = string.Concat(new string[]
			{
				"<rsb:info title='[rss:attr | ",
				LBL.gV(this),
				"()]' desc='Returns the absolute value of the numeric attribute value.'><ns prefix=Math             name=http://www.melmetro.com/formatters/math /><output desc='The absolute value of the specified attribute value.'/></rsb:info>"
			});
			return text;
		}

		public override string sQ(string value, string[] parameters)
		{
			// For example, a result of -3.5 from LBL.A becomes 3.5 before LBL.BC is applied.
			return LBL.BC(Math.Abs(LBL.A(value, 0.0)));
		}
	}
}
