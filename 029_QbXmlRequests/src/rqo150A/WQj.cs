/*
 * Fetches one ReceivePayment by id: LO builds a zv and runs ml. When lGD.BI returns false for the
 * id, it runs a, sets the id through Bh and calls D with a success message. Am lists the id and
 * outputitem inputs, then appends H.
 */
using System;
namespace rqo150A
{
	internal class WQj: WbR, lhk
	{
		public string Am()
		{
			lNb sb=new lNb();
			sb.SN("<rsb:info             desc='Gets a single ReceivePayment in QuickBooks by ID.'>");
			sb.SN(WRU.j);
			sb.SN(WRU.dcr);
			sb.SN("<input name=id        desc='ReceivePayment ID.' required=true/>");
			sb.SN("<input name='outputitem'         desc='The type of item to output. Unless otherwise specified, each output item will be a transaction.' default='transaction' values='transaction,applyto'/>");
			sb.SN(H);
			sb.SN("</rsb:info>");
			string info=sb.ToString();
			return info;
		}
		public void LO(lty input)
		{
			zv receivePayment=new zv();
			bool flag;
			try
			{
				ml(input, receivePayment);
				flag=lGD.BI(input.YC("id"));
				if (!flag)
				{
					a(input, receivePayment);
					receivePayment.Bh(input.YC("id"));
					D(input, receivePayment, "Get ReceivePayment Success.");
				}
				else
				{
					throw new lGW("Please enter the ID of the Invoice you want to retrieve.");
				}
			}
			catch (Exception ex)
			{
				// A false result from J(ex) rethrows the exception, the missing-id lGW included,
				// wrapped in lGW.
				flag=J(ex);
				if (!flag)
				{
					throw new lGW(ex);
				}
			}
		}
	}
}
