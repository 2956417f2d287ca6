/*
 * Returns the cosine, in radians, of the first argument as text.
 */
using System;

namespace Formatters
{
	internal class CosFunction : IFunction, IFormatter
	{
		public string Describe()
		{
			string result = "<rsb:info title='COS ( float_expression )' desc='Returns the trigonometric cosine of the specified angle in radians in the specified expression.'><ns prefix=SqlMath        name=http://www.formatters.example/formatters/string /><input name='float_expression' desc='The float expression of the specified angle in radians.' required='true' /><output desc='The trigonometric cosine of the angle.' xs:type='double'/></rsb:info>";
			return result;
		}

		public override string Evaluate(string[] args)
		{
			// Only a missing argument is rejected; extra arguments are ignored.
			if (args.Length < 1)
			{
				throw ErrorFactory.L("COS", "You must set one parameter.");
			}
			// On a failed conversion Y receives the COS name and the raw text; the result uses the
			// current culture's number format.
			double[] value = new double[1];
			if (!NumericConverter.U(args[0], value))
			{
				NumericConverter.Y("COS", args[0]);
			}
			return Math.Cos(value[0]).ToString();
		}
	}
}
