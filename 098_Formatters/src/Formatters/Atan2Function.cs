/*
 * Computes the two-argument arc tangent of two numeric strings, with the first argument as the
 * y-coordinate and the second as x, and returns the angle as text.
 */
using System;

namespace Formatters
{
	internal class Atan2Function : IFunction, IFormatter
	{
		public string Describe()
		{
			string result = "<rsb:info title='ATN2 ( float_expression1 , float_expression2 )' desc='Returns the angle in radians between the positive x-axis and the ray from the origin to the point (y, x) where x and y are the values of the two specified float expressions.'><ns prefix=SqlMath        name=http://www.formatters.example/formatters/string /><input name='float_expression1' desc='The float expression that is the y-coordinate.' required='true' /><input name='float_expression2' desc='The float expression that is the x-coordinate.' required='true' /><output desc='The angle in radians between the two coordinates.' xs:type='double'/></rsb:info>";
			return result;
		}

		public override string Evaluate(string[] args)
		{
			if (args.Length != 2)
			{
				throw ErrorFactory.L("ATN2", "Two parameters are required.");
			}
			// One array is reused for both conversions, so y is copied out before the second call
			// to U fills it again.
			double[] value = new double[1];
			if (!NumericConverter.U(args[0], value))
			{
				NumericConverter.Y("ATN2", args[0]);
			}
			double y = value[0];
			if (!NumericConverter.U(args[1], value))
			{
				NumericConverter.Y("ATN2", args[1]);
			}
			double x = value[0];
			// Without a format provider, ToString uses the current culture, so the decimal
			// separator may vary.
			return Math.Atan2(y, x).ToString();
		}
	}
}
