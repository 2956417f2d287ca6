/*
 * Implements DEGREES: one argument is parsed by NumericConverter.U into a single-slot double
 * array, and the value NumericConverter.t returns for it is turned into text by string.Concat.
 */
namespace Formatters
{
	internal class DegreesFunction : IFunction, IFormatter
	{
		public string GetInfo()
		{
			string info = "<rsb:info title='DEGREES ( numeric_expression )' desc='Returns the angle in degrees for the angle specified in radians.'><ns prefix=SqlMath        name=http://www.formatters.example/formatters/string /><input name='numeric_expression' desc='The angle in radians, an expression of an indeterminate numeric data type except for the bit data type.' required='true' /><output desc='The angle in degrees for the angle specified in radians.' xs:type='double'/></rsb:info>";
			return info;
		}

		public override string Invoke(string[] args)
		{
			if (args.Length != 1)
			{
				throw ErrorFactory.L("DEGREES", "You must set one parameter.");
			}
			// The one-element array is handed to U, and param[0] is read after the call; the slot
			// starts at 0.0.
			double[] param = new double[1];
			bool ok = NumericConverter.U(args[0], param);
			// A false result from U sends the function name and the raw argument to
			// NumericConverter.Y before param[0] is read.
			if (!ok)
			{
				NumericConverter.Y("DEGREES", args[0]);
			}
			return string.Concat(new object[]
			{
				NumericConverter.t(param[0])
			});
		}
	}
}
