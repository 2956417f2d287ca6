/*
 * Implements EXP by parsing its single argument with NumericConverter.U and raising Euler's number
 * to that power with Math.Pow.
 */
using System;

namespace Formatters
{
	internal class ExpFunction : IFunction, IFormatter
	{
		public string GetInfo()
		{
			string info = "<rsb:info title='EXP ( float_expression )' desc='Returns the exponential value of the specified float expression. For example, EXP(LOG(20)) is 20.'><ns prefix=SqlMath        name=http://www.formatters.example/formatters/string /><input name='float_expression' desc='The float expression.' req=true /><output desc='The exponent of the float expression.' xs:type='float''/></rsb:info>";
			return info;
		}

		public override string Invoke(string[] args)
		{
			if (args.Length != 1)
			{
				throw ErrorFactory.L("EXP", "You must set one parameter.");
			}
			// The argument is parsed as a double, so it keeps full precision before the power is
			// taken.
			double[] param = new double[1];
			bool ok = NumericConverter.U(args[0], param);
			if (!ok)
			{
				// On a parse failure, the function name and the raw argument are passed to
				// NumericConverter.m.
				NumericConverter.m("EXP", args[0]);
			}
			// The base is the double closest to e, so an argument of 1 gives 2.718281828459045 and
			// an argument of 0 gives exactly 1.
			double result = Math.Pow(2.718281828459045, param[0]);
			// string.Concat uses the double's ToString, so the decimal separator follows the
			// current culture.
			return string.Concat(new object[]
			{
				result
			});
		}
	}
}
