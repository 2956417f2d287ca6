/*
 * Returns the cotangent of the first argument, computed as its cosine divided by its sine.
 */
using System;

namespace Formatters
{
	internal class CotFunction : IFunction, IFormatter
	{
		public string Describe()
		{
			string result = "<rsb:info title='COT ( float_expression )' desc='Returns the trigonometric cotangent of the angle in radians specified by float_expression.'><ns prefix=SqlMath        name=http://www.formatters.example/formatters/string /><input name='float_expression' desc='The float expression of the angle in radians.' required='true' /><output desc='Returns the trigonometric cotangent of the angle in radians.' xs:type='double'/></rsb:info>";
			return result;
		}

		public override string Evaluate(string[] args)
		{
			if (args.Length < 1)
			{
				throw ErrorFactory.L("COT", "You must set one parameter.");
			}
			double[] value = new double[1];
			if (!NumericConverter.U(args[0], value))
			{
				NumericConverter.Y("COT", args[0]);
			}
			// Double division does not throw: an input of 0 gives 1 / 0, which formats as
			// infinity, and Math.PI gives a very large negative value because its sine is not
			// exactly zero.
			return (Math.Cos(value[0]) / Math.Sin(value[0])).ToString();
		}
	}
}
