/*
 * Implements EXP: the single argument is converted through MathHelper.TryParseFloat, widened to
 * double and used as the power of e in Math.Pow, and the result is returned as double.ToString
 * text in the current culture.
 */
using System;

namespace Ldap.Scripts
{
	class ExpFunction : FunctionBase, IFunction
	{
		public string GetDescription()
		{
			string text = "<rsb:info title='EXP ( float_expression )' desc='Returns the exponential value of the specified float expression. For example, EXP(LOG(20)) is 20.'><ns prefix=SqlMath        name=http://www.scripts.example/formatters/string /><input name='float_expression' desc='The float expression.' req=true /><output desc='The exponent of the float expression.' xs:type='float''/></rsb:info>";
			return text;
		}
		public override string Evaluate(string[] args)
		{
			bool flag = args.Length == 1;
			checked
			{
				if (!flag)
				{
					throw ErrorFactory.c("EXP", "You must set one parameter.", new object[0]);
				}
				// Parsing to float limits the input to about seven significant digits before
				// widening, so 0.1 reaches Math.Pow as 0.100000001490116.
				float[] array = new float[1];
				flag = !MathHelper.TryParseFloat(args[0], array);
				if (flag)
				{
					MathHelper.ThrowFloatCastError("EXP", args[0]);
				}
				string result = Math.Pow(2.718281828459045, (double)array[0]).ToString();
				return result;
			}
		}
	}
}
