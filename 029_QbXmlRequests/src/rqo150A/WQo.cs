/*
 * Fetches one Sales Receipt by id: LO builds a zP and runs mA. When lGD.BI returns false for the
 * id, it runs E, sets the id with vQ and calls a. Am lists the id and outputitem inputs, then
 * appends ddf.
 */
using System;
namespace rqo150A
{
	internal class WQo: WbQ, lhk
	{
		public void LO(lty input)
		{
			zP salesReceipt=new zP();
			bool flag;
			try
			{
				mA(input, salesReceipt);
				flag=lGD.BI(input.YC("id"));
				if (!flag)
				{
					E(input, salesReceipt);
					salesReceipt.vQ(input.YC("id"));
					a(input, salesReceipt);
				}
				else
				{
					throw new lGW("Please enter the ID of the Sales Receipt you want to retrieve.");
				}
			}
			catch (Exception ex)
			{
				// Any exception here, the missing-id lGW included, is rethrown wrapped in lGW only
				// when J(ex) returns false.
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
			sb.SN("<rsb:info                   desc='Gets a single Sales Receipt in QuickBooks by ID.'>");
			sb.SN(WRU.j);
			sb.SN(WRU.dcr);
			sb.SN("<input name=id              desc='Sales Receipt ID.' required=true/>");
			sb.SN("<input name='outputitem'         desc='The type of item to output. Unless otherwise specified, each output item will be a transaction.' default='transaction' values='transaction,lineitem'/>");
			sb.SN(ddf);
			sb.SN("</rsb:info>");
			string info=sb.ToString();
			return info;
		}
	}
}
