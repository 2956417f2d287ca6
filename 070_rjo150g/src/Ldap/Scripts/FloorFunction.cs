/*
 * Implements FLOOR: the single argument goes through MathHelper.TryParseDouble, Math.Floor rounds
 * it toward negative infinity, and the MathHelper.ToLong result is returned through ToString.
 */
using System;

namespace Ldap.Scripts
{
	class FloorFunction : FunctionBase, IFunction
	{
		public string GetDescription()
		{
			string text = "<rsb:info title='FLOOR ( numeric_expression )' desc='Returns the largest integer less than or equal to the numeric expression.'><ns prefix=SqlMath        name=http://www.scripts.example/formatters/string /><input name='numeric_expression' desc='The expression of an indeterminate numeric data type except for the bit data type.' required='true' /><output desc='The largest integer less than or equal to the specified number.' xs:type='int'/></rsb:info>";
			return text;
		}
		public override string Evaluate(string[] args)
		{
			bool flag = args.Length == 1;
			checked
			{
				if (!flag)
				{
					throw ErrorFactory.c("FLOOR", "You must set one parameter.", new object[0]);
				}
				double[] array = new double[1];
				flag = !MathHelper.TryParseDouble(args[0], array);
				if (flag)
				{
					MathHelper.ThrowNumberCastError("FLOOR", args[0]);
				}
				// Negative values move away from zero: -2.5 floors to -3.0 and 2.5 to 2.0 before
				// the conversion.
				string result = MathHelper.ToLong(Math.Floor(array[0])).ToString();
				return result;
			}
		}
	}
}
