/*
 * Computes the remainder of two arguments in the widest type either one carries. The types are
 * checked in the order decimal, double, float, ulong, long, uint, and int is used otherwise.
 */
namespace DataProvider
{
	internal class ModFunction : ScalarFunction
	{
		public ModFunction() : base("MOD", -99, 2, 2) {}

		public override object Evaluate(FormulaContext executionContext, object[] arg)
		{
			ValidateArguments(arg);
			object arg1 = arg[0];
            object arg2 = arg[1];
            object result;

			if (IsTrueValue(arg1) || IsTrueValue(arg2))
			{
				result = null;
			}
			else if(arg1.GetType() == typeof(decimal) || arg2.GetType() == typeof(decimal))
			{
				decimal d1 = Functions.wu(arg1, 0);
				decimal d2 = Functions.wu(arg2, 0);
				result = d1 % d2;
			}
			else if(arg1.GetType() == typeof(double) || arg2.GetType() == typeof(double))
			{
				// A double paired with an int takes this branch, so 7.5 and 2 give 1.5.
				double d1 = Functions.VS(arg1, 0);
				double d2 = Functions.VS(arg2, 0);
				result = d1 % d2;
			}
			else if(arg1.GetType() == typeof(float) || arg2.GetType() == typeof(float))
			{
				float f1 = Functions.VZ(arg1, 0);
				float f2 = Functions.VZ(arg2, 0);
				result = f1 % f2;
			}
			else if(arg1.GetType() == typeof(ulong) || arg2.GetType() == typeof(ulong))
			{
				ulong l1 = (ulong)Functions.eV(arg1, 20, 0, 0UL);
				ulong l2 = (ulong)Functions.eV(arg2, 20, 0, 0UL);
				result = l1 % l2;
			}
			else if(arg1.GetType() == typeof(long) || arg2.GetType() == typeof(long))
			{
				long l1 = Functions.VO(arg1, 0);
				long l2 = Functions.VO(arg2, 0);
				result = l1 % l2;
			}
			else if(arg1.GetType() == typeof(uint) || arg2.GetType() == typeof(uint))
			{
				uint u1 = (uint)Functions.eV(arg1, 19, 0, 0U);
				uint u2 = (uint)Functions.eV(arg2, 19, 0, 0U);
				result = u1 % u2;
			}
			else
			{
				// Here, as in the decimal and other integral branches, a zero divisor throws
				// DivideByZeroException, whereas the double and float branches give NaN. The sign
				// of the result follows the dividend, so -7 and 3 give -1.
				int i1 = Functions.Vi(arg1, 0);
				int i2 = Functions.Vi(arg2, 0);
				result = i1 % i2;
			}
			return result;
		}
	}
}
