/*
 * Fetches one Sales Order: LO builds a zt and runs mt and q(true) before the id check. It then
 * runs a, sets the id with kV and hands the order to W. Am describes the id and outputitem inputs
 * and appends the inherited b text.
 */
using System;
namespace rqo150A
{
	internal class WQN: Wbb, lhk
	{
		public void LO(lty input)
		{
			zt salesOrder=new zt();
			bool flag;
			try
			{
				mt(input, salesOrder);
				salesOrder.q(true);
				flag=lGD.BI(input.YC("id"));
				if (!flag)
				{
					a(input, salesOrder);
					salesOrder.kV(input.YC("id"));
					W(input, salesOrder);
				}
				else
				{
					throw new lGW("Please enter the ID of the Sales Order you want to retrieve.");
				}
			}
			catch (Exception ex)
			{
				// Exceptions, the missing-id lGW included, are rethrown wrapped in lGW only when
				// J(ex) returns false.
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
			sb.SN("<rsb:info             desc='Gets a single Sales Order in QuickBooks. Not supported when using QuickBooks Online Edition.'>");
			sb.SN(WRU.j);
			sb.SN(WRU.dcr);
			sb.SN("<input name=id        desc='Sales Order ID.' required=true/>");
			sb.SN("<input name='outputitem'         desc='The type of item to output. Unless otherwise specified, each output item will be a transaction.' default='transaction' values='transaction,lineitem,linkedtxn'/>");
			sb.SN(b);
			sb.SN("</rsb:info>");
			string info=sb.ToString();
			return info;
		}
	}
}
