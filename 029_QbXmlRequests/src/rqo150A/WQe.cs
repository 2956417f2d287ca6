/*
 * Fetches one Purchase Order: LO builds a zD and runs mv and n(true). When lGD.BI returns false
 * for the id, it runs x, sets the id with mo and passes the order to J(input, purchaseOrder). Am
 * describes the id and outputitem inputs and appends G.
 */
using System;
namespace rqo150A
{
	internal class WQe: Wbl, lhk
	{
		public void LO(lty input)
		{
			zD purchaseOrder=new zD();
			bool flag;
			try
			{
				mv(input, purchaseOrder);
				purchaseOrder.n(true);
				flag=lGD.BI(input.YC("id"));
				if (!flag)
				{
					x(input, purchaseOrder);
					purchaseOrder.mo(input.YC("id"));
					J(input, purchaseOrder);
				}
				else
				{
					throw new lGW("Please enter either referencenumber or ID of the Purchase Order you want to delete.");
				}
			}
			catch (Exception ex)
			{
				// This is not the two-argument J above: this overload takes the exception, and a
				// false result rethrows it wrapped in lGW.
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
			sb.SN("<rsb:info                   desc='Gets a single Purchase Order in QuickBooks. Not supported when using QuickBooks Online Edition.'>");
			sb.SN(WRU.j);
			sb.SN(WRU.dcr);
			sb.SN("<input name=id              desc='Purchase Order ID.' required=true/>");
			sb.SN("<input name='outputitem'         desc='The type of item to output. Unless otherwise specified, each output item will be a transaction.' default='transaction' values='transaction,lineitem,linkedtxn'/>");
			sb.SN(G);
			sb.SN("</rsb:info>");
			string info=sb.ToString();
			return info;
		}
	}
}
