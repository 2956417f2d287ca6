/*
 * Converts the single argument with Functions.VN and returns the result of StringUtil.It for it.
 */
namespace DataProvider
{
	internal class LeftTrimFunction : ScalarFunction
	{
		public LeftTrimFunction() : base("LTRIM", 16, 1, 1) {}

		public override object Evaluate(FormulaContext executionContext, object[] arg)
		{
			ValidateArguments(arg);
			object result = StringUtil.It(Functions.VN(arg[0], null));
			return result;
		}
	}
}
