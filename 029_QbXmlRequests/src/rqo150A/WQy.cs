/*
 * Fetches one VendorCredit by id: LO builds a zs, runs mu and Nq(true), and rejects a null or
 * empty id. It then runs G, sets the id with Xw and calls y. Am appends ddh, ddi, l and R after
 * the inputs.
 */
using System;
namespace rqo150A
{
	internal class WQy: WbU, lhk
	{
		public void LO(lty input)
		{
			zs vendorCredit=new zs();
			mu(input, vendorCredit);
			vendorCredit.Nq(true);
			string id=input.YC("id");
			// With no try/catch in LO, exceptions from any step leave it unwrapped; a
			// whitespace-only id passes this check.
			bool flag=id!=null&&!id.Equals("");
			if (!flag)
			{
				throw new lGW("Please enter the ID of the VendorCredit you want to retrieve.");
			}
			G(input, vendorCredit);
			vendorCredit.Xw(id);
			y(input, vendorCredit);
		}
		public string Am()
		{
			lNb sb=new lNb();
			sb.SN("<rsb:info              desc='Searches VendorCredit in QuickBooks by id.'>");
			sb.SN(WRU.j);
			sb.SN(WRU.dcr);
			sb.SN("<input name=id      \t\tdesc='The VendorCredit ID.'  req='true' />");
			sb.SN("<input name='outputitem'         desc='The type of item to output. Unless otherwise specified, each output item will be a transaction.' default='transaction' values='transaction,lineitem,expenseitem,linkedtxn'/>");
			sb.SN(ddh);
			sb.SN(ddi);
			sb.SN(l);
			sb.SN(R);
			sb.SN("</rsb:info>");
			string info=sb.ToString();
			return info;
		}
	}
}
