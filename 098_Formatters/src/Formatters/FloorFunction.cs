/*
 * Implements FLOOR: the single argument is parsed by NumericConverter.U, rounded down with
 * Math.Floor, passed through NumericConverter.v to an int and returned as text.
 */
using System;

namespace Formatters
{
	internal class FloorFunction : IFunction, IFormatter
	{
		public string GetInfo()
		{
			string info = "<rsb:info title='FLOOR ( numeric_expression )' desc='Returns the largest integer less than or equal to the numeric expression.'><ns prefix=SqlMath        name=http://www.formatters.example/formatters/string /><input name='numeric_expression' desc='The expression of an indeterminate numeric data type except for the bit data type.' required='true' /><output desc='The largest integer less than or equal to the specified number.' xs:type='int'/></rsb:info>";
			return info;
		}

		public override string Invoke(string[] args)
		{
			if (args.Length != 1)
			{
				throw ErrorFactory.L("FLOOR", "You must set one parameter.");
			}
			double[] param = new double[1];
			bool ok = NumericConverter.U(args[0], param);
			if (!ok)
			{
				NumericConverter.Y("FLOOR", args[0]);
			}
			// Math.Floor moves toward negative infinity, so 2.7 gives 2.0 and -2.5 gives -3.0
			// before the int conversion.
			int result = NumericConverter.v(Math.Floor(param[0]));
			return string.Concat(new object[]
			{
				result
			});
		}
	}
}
