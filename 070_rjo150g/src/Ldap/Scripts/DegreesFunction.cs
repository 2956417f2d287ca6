/*
 * Implements DEGREES: the single argument is converted by MathHelper.TryParseDouble into a
 * one-element array, and the MathHelper.DegreesFromRadians result is returned through
 * double.ToString, which follows the current culture.
 */
namespace Ldap.Scripts
{
	class DegreesFunction : FunctionBase, IFunction
	{
		public string GetDescription()
		{
			string text = "<rsb:info title='DEGREES ( numeric_expression )' desc='Returns the angle in degrees for the angle specified in radians.'><ns prefix=SqlMath        name=http://www.scripts.example/formatters/string /><input name='numeric_expression' desc='The angle in radians, an expression of an indeterminate numeric data type except for the bit data type.' required='true' /><output desc='The angle in degrees for the angle specified in radians.' xs:type='double'/></rsb:info>";
			return text;
		}
		public override string Evaluate(string[] args)
		{
			bool flag = args.Length == 1;
			checked
			{
				if (!flag)
				{
					throw ErrorFactory.c("DEGREES", "You must set one parameter.", new object[0]);
				}
				// Output slot for TryParseDouble; it starts at 0.0.
				double[] array = new double[1];
				flag = !MathHelper.TryParseDouble(args[0], array);
				if (flag)
				{
					// On a failed conversion, ThrowNumberCastError receives the function name and
					// the raw argument text.
					MathHelper.ThrowNumberCastError("DEGREES", args[0]);
				}
				string text = MathHelper.DegreesFromRadians(array[0]).ToString();
				return text;
			}
		}
	}
}
