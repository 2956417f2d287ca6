/*
 * Converts the first argument to a double and returns the text of NumericConverter.F applied to
 * it.
 */
namespace Formatters
{
	internal class CeilingFunction : IFunction, IFormatter
	{
		public string Describe()
		{
			string result = "<rsb:info title='CEILING ( numeric_expression )' desc='Returns the smallest integer greater than or equal to the specified numeric expression.'><ns prefix=SqlMath        name=http://www.formatters.example/formatters/string /><input name='numeric_expression' desc='The expression of an indeterminate numeric data type except for the bit data type.' required='true' /><output desc='The smallest integer greater than or equal to the specified numeric expression.' xs:type='int'/></rsb:info>";
			return result;
		}

		public override string Evaluate(string[] args)
		{
			// Only an empty argument list is rejected; arguments after the first are ignored,
			// unlike ATAN, which demands exactly one.
			if (args.Length < 1)
			{
				throw ErrorFactory.L("CEILING", "At least one parameter is required.");
			}
			// On a failed conversion Y receives the CEILING name and the raw text.
			double[] value = new double[1];
			if (!NumericConverter.U(args[0], value))
			{
				NumericConverter.Y("CEILING", args[0]);
			}
			return string.Concat(NumericConverter.F(value[0]));
		}
	}
}
