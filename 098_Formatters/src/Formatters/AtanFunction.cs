/*
 * Returns the arc tangent of a single numeric string argument as text, and rejects any other
 * argument count.
 */
using System;

namespace Formatters
{
	internal class AtanFunction : IFunction, IFormatter
	{
		public string Describe()
		{
			string result = "<rsb:info title='ATAN ( float_expression )' desc='Returns the arc tangent, the angle in radians whose tangent is the specified float expression.'><ns prefix=SqlMath        name=http://www.formatters.example/formatters/string /><input name='float_expression' desc='The float expression that specifies the tangent of the angle to be returned.' required='true' /><output desc='The angle in radians.' xs:type='double'/></rsb:info>";
			return result;
		}

		public override string Evaluate(string[] args)
		{
			if (args.Length != 1)
			{
				throw ErrorFactory.L("ATAN", "You must set one parameter.");
			}
			// U is given a one-element array to fill; if it reports false, Y is called with the
			// function name and the raw text before the result is read.
			double[] value = new double[1];
			if (!NumericConverter.U(args[0], value))
			{
				NumericConverter.Y("ATAN", args[0]);
			}
			return Math.Atan(value[0]).ToString();
		}
	}
}
