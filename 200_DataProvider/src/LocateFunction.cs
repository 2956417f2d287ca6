/*
 * Passes the second and first arguments to a shared LeftFindFormatter's wD. It shifts positions so
 * that both the start and the result are one-based.
 */
namespace DataProvider
{
	internal class LocateFunction : ScalarFunction
	{
		public LocateFunction() : base("LOCATE", 11, 2, 3) {}

		public override object Evaluate(FormulaContext executionContext, object[] arg)
		{
			ValidateArguments(arg);
			object result;

			if (IsTrueValue(arg[0]) || IsTrueValue(arg[1]))
			{
				result = null;
			}
			else
			{
				string single = Functions.VN(arg[0], null);
				string within = Functions.VN(arg[1], null);
				string res;

				if (arg.Length == 2)
				{
					res = finder.wD(within, single);
				}
				else
				{
					// The optional start is lowered by one, so a start of 3 is passed as "2".
					int begin = Functions.Vi(arg[2], 0) - 1;
					res = finder.wD(within, single, begin.ToString());
				}

				// When Functions.Vi returns -1, adding 1 makes the result 0.
				result = Functions.Vi(res, -1)+1;
			}

			return result;
		}
		
        private static LeftFindFormatter finder = new LeftFindFormatter();
	}
}
