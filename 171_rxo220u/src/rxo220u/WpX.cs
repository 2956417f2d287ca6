/*
 * Reads text from args[0] with WJO.m. If WJO.d reports it, WJR.F is returned; otherwise the text
 * is converted to a date. That date is passed to WJG.W.U, and WJG.f of WJG.W.w() is returned.
 */
using System;

namespace rxo220u
{
	internal sealed class WpX : WAX
	{
		public override object ov(object[] args, bool flag)
		{
			string text = WJO.m(args[0]);
			DateTime[] dates;
			object result;
			dates = new DateTime[] { default(DateTime) };
			bool ok = !WJO.d(text);
			if (!ok)
			{
				result = WJR.F;
				return result;
			}
			ok = WJO.m(text, dates, flag, true);
			if (!ok)
			{
				result = WJR.F;
				return result;
			}
			WJG.W.U(dates[0]);
			result = WJG.f(WJG.W.w());
			return result;
		}

		public override int Py()
		{
			int count = 1;
			return count;
		}

		public override int Pa()
		{
			int count = 1;
			return count;
		}

		public override string PD()
		{
			string name = "TIMEVALUE";
			return name;
		}
	}
}
