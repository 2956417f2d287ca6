using drarozo;

namespace drarozo
{
	/// <summary>
	/// Summary description for DateFunction.
	/// </summary>
	internal class DateFunction : ud
	{
		public DateFunction()
			: base("DATE", 5, 1, 1)
		{
		}

		public override object Ha(GBr driver, object[] args)
		{
			o(args);

			fT dt = null;

			if (args[0] is fT)
			{
				dt = (fT)args[0];
			}
			else
			{
				try
				{
					dt = ud.E.lE(args[0], null);
				}
				catch
				{
					// MS SQL server returns null if some error
				}
			}

			if (dt == null)
			{
				return null;
			}
			else
			{
				dt = new fT(dt.g(), dt.D(), dt.V());
			}

			dt.JJ(1);

			return dt;
		}
	}
}
