/*
 * Builds a time value from hour, minute and second integers. It sets WJG.W through h on 1 January
 * 1900 twice, once with the given time and once at midnight. It then returns the difference of the
 * two numbers WJO.n produces from the R() results.
 */
using System;

namespace rxo220u
{
	internal sealed class WpV : WAX
	{
		public override object ov(object[] args, bool flag)
		{
			int[] hours, minutes, seconds;
			DateTime time, start;
			double[] timeValue, startValue;
			object result;
			hours = new int[] { 0 };
			minutes = new int[] { 0 };
			seconds = new int[] { 0 };
			bool ok = WJO.V(args[0], hours, flag) && WJO.V(args[1], minutes, flag) && WJO.V(args[2], seconds, flag);
			if (!ok)
			{
				result = WJR.F;
				return result;
			}
			WJG.W.h(1900, 1, 1, hours[0], minutes[0], seconds[0]);
			time = WJG.W.R();
			// The second h call reuses WJG.W, so the first R() result must be taken into time
			// before it.
			WJG.W.h(1900, 1, 1, 0, 0, 0);
			start = WJG.W.R();
			timeValue = new double[] { 0 };
			startValue = new double[] { 0 };
			ok = WJO.n(time, timeValue, flag) && WJO.n(start, startValue, flag);
			if (ok)
			{
				result = timeValue[0] - startValue[0];
			}
			else
			{
				result = WJR.F;
			}
			return result;
		}

		public override int Py()
		{
			int count = 3;
			return count;
		}

		public override int Pa()
		{
			int count = 3;
			return count;
		}

		public override string PD()
		{
			string name = "TIME";
			return name;
		}
	}
}
