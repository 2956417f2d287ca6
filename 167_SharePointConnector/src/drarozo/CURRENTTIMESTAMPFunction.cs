/*
 * Returns fT.A() as is, without rebuilding it the way CURRENT_DATE and CURRENT_TIME do.
 */
using drarozo;

namespace drarozo
{
	/// <summary>
	/// Summary description for CurrentTimestampFunction.
	/// </summary>
	internal class CurrentTimestampFunction : ud
	{
		public CurrentTimestampFunction()
			: base("CURRENT_TIMESTAMP", 6, 0, 0)
		{
		}

		public override object Ha(GBr driver, object[] args)
		{
			o(args);
			return fT.A();
		}
	}
}
