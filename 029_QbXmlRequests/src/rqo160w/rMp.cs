using System;
using nmqpoqQ542;
using Microsoft.VisualBasic;

namespace rqo160w
{
	internal class rMp : rMn, drg
	{
		protected internal override int Qp()
		{
			int value = 0;
			return value;
		}

		/// <summary>
		/// Ne runs on the new memo before AddCreditMemo fills it, and any exception from either
		/// step is rethrown wrapped in a dpU.
		/// </summary>
		public void at(rEY input)
		{
			dqs memo = new dqs();
			try
			{
				Ne(input, memo);
				AddCreditMemo(input, memo);
			}
			catch(Exception ex)
			{
				throw new dpU(ex);
			}
		}

		/// <summary>
		/// Builds the info block line by line through roC, mixing fixed input descriptions with rUt
		/// entries, F() output and eal, then closes the tag last.
		/// </summary>
		public string Wp()
		{
			roC info = new roC();
			info.OQ("<rsb:info                   desc='Adds a Credit Memo in QuickBooks.'>");
			info.OQ(rUt.f);
			info.OQ(rUt.N);
			info.OQ("<input name=customername    desc='Customer name this Credit Memo is to be recorded under. Customer must exist in QuickBooks (in Customer list).'/>");
			info.OQ("<input name=customerid      desc='Customer id this Credit Memo is to be recorded under. Customer must exist in QuickBooks (in Customer list).'/>");
			info.OQ("<input name=referencenumber       desc='Reference number.'/>");
			info.OQ("<input name='outputitem'         desc='The type of item to output. Unless otherwise specified, each output item will be a transaction.' default='transaction' values='transaction,lineitem,linkedtxn'/>");
			info.OQ(F());
			info.OQ(rUt.p);
			info.OQ(eal);
			info.OQ("</rsb:info>");
			string result = info.ToString();
			return result;
		}

		private void AddCreditMemo(rEY input, dqs memo)
		{
			dqK customer = new dqK();
			OK(input, customer);
			string customerName = input.Ni("customername");
			string customerId = input.Ni("customerid");
			// The "500" error is thrown only when dLp.ST holds for both customername and
			// customerid.
			bool flag = !dLp.ST(customerName) || !dLp.ST(customerId);
			if (!flag)
			{
				throw nqq.C("500", "Customer name or id is missing.");
			}
			// When both are given, the name is used; the id is used only when dLp.ST holds for the
			// name.
			flag = dLp.ST(customerName);
			if (!flag)
			{
				customer.MJ(customerName);
				memo.e(customerName);
			}
			else
			{
				customer.MK(customerId);
				memo.o(customerId);
			}
			// Billing and shipping values come from D, with defaults read from the customer object
			// that OK and the name or id have set.
			memo.m(D(input, "billing", customer.e()));
			memo.jG(D(input, "shipping", customer.cV()));
			q(input, memo);
			r(input, memo);
			Y(input, memo);
			// When dLp.ST does not hold for writetofile, the memo goes through ie, n and C;
			// otherwise it is marked FullRequest=True and its rq() result goes to iL.
			flag = !dLp.ST(input.Ni("writetofile"));
			if (!flag)
			{
				memo.ie();
				n(input, memo);
				C(input, memo);
			}
			else
			{
				memo.Ha("FullRequest=True");
				iL(input, memo.rq());
			}
		}
	}
}
