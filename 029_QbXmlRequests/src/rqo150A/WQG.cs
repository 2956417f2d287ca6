/*
 * Fetches one TimeTracking record: LO prepares a zN with mj and, when lGD.BI returns false for the
 * id, runs n, sets the id through Cl and calls b, and otherwise throws. Am describes the id input.
 */
using System;
namespace rqo150A
{
	internal class WQG: Wbk, lhk
	{
		public void LO(lty input)
		{
			zN timeTracking=new zN();
			bool flag;
			try
			{
				mj(input, timeTracking);
				flag=lGD.BI(input.YC("id"));
				if (!flag)
				{
					n(input, timeTracking);
					timeTracking.Cl(input.YC("id"));
					b(input, timeTracking);
				}
				else
				{
					throw new lGW("Either id must be provided.");
				}
			}
			catch (Exception ex)
			{
				// Exceptions, including that throw, are rethrown wrapped in lGW only when J(ex)
				// returns false.
				flag=J(ex);
				if (!flag)
				{
					throw new lGW(ex);
				}
			}
		}
		public string Am()
		{
			lNb sb=new lNb();
			sb.SN("<rsb:info              desc='Gets a single TimeTracking record in QuickBooks.'>");
			sb.SN(WRU.j);
			sb.SN(WRU.dcr);
			sb.SN("<input name=id      \t\tdesc='The TimeTracking ID.' required='true' />");
			sb.SN(l);
			sb.SN("</rsb:info>");
			string info=sb.ToString();
			return info;
		}
	}
}
