/*
 * Returns the current time via hM.M when D holds for driver.YP() and ATB.bs, otherwise as an fT
 * built from a tick count.
 */
using drarozo;

namespace drarozo
{
	/// <summary>
	/// Summary description for CurrentTimeFunction.
	/// </summary>
	internal class CurrentTimeFunction : ud
	{
		public CurrentTimeFunction()
			: base("CURRENT_TIME", 17, 0, 0)
		{
		}

		public override object Ha(GBr driver, object[] args)
		{
			o(args);
			fT date = fT.A();

			if (D(driver.YP(), ATB.bs, false))
			{
				return hM.M(date.mC(), date.mT(), date.mj(), date.mE());
			}
			else
			{
				int hour = date.mC() % 24;
				// Weights equal .NET ticks per hour, minute, second and millisecond; e.g. hour 1
				// and mT() 30 add 54,000,000,000 before Gfr.O.
				long time = hour * 36000000000L + (long)date.mT() * 600000000L + (long)date.mj() * 10000000L
							+ (long)date.mE() * 10000L + Gfr.O;
				fT date1 = new fT(time, false);
				date1.JJ(2);

				return date1;
			}
		}
	}
}
