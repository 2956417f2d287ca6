/*
 * Returns null when IsTrueValue holds for the argument, 0 when StringUtil.vO holds for its text,
 * and otherwise the text's Length.
 */
namespace DataProvider
{
	internal class LengthFunction : ScalarFunction
	{
		public LengthFunction() : base("LEN", 11, 1, 1) {}

		public override object Evaluate(FormulaContext executionContext, object[] arg)
		{
			ValidateArguments(arg);
			object result;

			if (IsTrueValue(arg[0]))
			{
				result = null;
			}
			else
			{
				string value = Functions.VN(arg[0], null);
				if (StringUtil.vO(value))
				{
					result = 0;
				}
				else
				{
					result = value.Length;
				}
			}

			return result;
		}
	}
}
