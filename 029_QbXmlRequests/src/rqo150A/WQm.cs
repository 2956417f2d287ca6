/*
 * Fetches one StatementCharge: LO prepares a ze with mr and W, sets the id through PD when lGD.BI
 * returns false for it, throws otherwise, and then calls o. Am describes the id input.
 */
using System;
namespace rqo150A
{
	internal class WQm: WbA, lhk
	{
		public void LO(lty input)
		{
			ze statementCharge=new ze();
			bool flag;
			try
			{
				mr(input, statementCharge);
				W(input, statementCharge);
				flag=lGD.BI(input.YC("id"));
				if (!flag)
				{
					statementCharge.PD(input.YC("id"));
				}
				else
				{
					throw new lGW("Id must be provided.");
				}
				o(input, statementCharge);
			}
			catch (Exception ex)
			{
				// Rethrown wrapped in lGW only when J(ex) returns false.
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
			sb.SN("<rsb:info                  desc='Gets a single StatementCharge in QuickBooks.'>");
			sb.SN(WRU.j);
			sb.SN(WRU.dcr);
			sb.SN("<input name='id'      \t\t  desc='The StatementCharge ID.' required='true' />");
			sb.SN(b);
			sb.SN("</rsb:info>");
			string info=sb.ToString();
			return info;
		}
	}
}
