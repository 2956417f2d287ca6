/*
 * Fetches one Journal Entry by id: LO builds an ii and runs mf. When lGD.BI returns false for the
 * id, it runs J(input, journalEntry), sets the id through Mx and calls o. Am describes the id and
 * outputitem inputs, then appends k.
 */
using System;
using rqo150A;
namespace rqo150A
{
	internal class WQP: Wcy, lhk
	{
		public void LO(lty input)
		{
			ii journalEntry=new ii();
			bool flag;
			try
			{
				mf(input, journalEntry);
				flag=lGD.BI(input.YC("id"));
				if (!flag)
				{
					J(input, journalEntry);
					journalEntry.Mx(input.YC("id"));
					o(input, journalEntry);
				}
			}
			catch (Exception ex)
			{
				// J(ex) is a one-argument overload, unlike the J call above; a false result
				// rethrows the exception wrapped in lGW.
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
			sb.SN("<rsb:info                   desc='Gets a single Journal Entry in QuickBooks by ID.'>");
			sb.SN(WRU.j);
			sb.SN(WRU.dcr);
			sb.SN("<input name=id              desc='Journal Entry ID.' required=true/>");
			sb.SN("<input name='outputitem'         desc='The type of item to output. Unless otherwise specified, each output item will be a transaction.' default='transaction' values='transaction,lineitem'/>");
			sb.SN(k);
			sb.SN("</rsb:info>");
			string info=sb.ToString();
			return info;
		}
	}
}
