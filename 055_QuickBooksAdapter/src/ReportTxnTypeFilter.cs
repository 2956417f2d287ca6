/*
 * Collects transaction-type filters into one ReportTxnTypeFilter element, adding each one only if
 * the list's Contains reports it absent. WriteBody calls each filter's WriteTo in insertion order,
 * and the element counts as active only while VX() is above zero.
 */
using System;

namespace QuickBooksAdapter
{
	internal sealed class ReportTxnTypeFilter : TagElement
	{
		private LineItemList txnTypes = new LineItemList();

		public ReportTxnTypeFilter() : base("ReportTxnTypeFilter")
		{
		}

		public void AddTxnType(TxnTypeFilter txnType)
		{
			bool flag = !this.txnTypes.Contains(txnType);
            checked
            {
                if (flag)
                {
                    this.txnTypes.Add(txnType);
                }
            }
		}

		protected override void WriteBody(QbXmlBuffer request)
		{
            checked
            {
                int i = 0;
                while (i < this.txnTypes.VX())
                {
                    ((TxnTypeFilter)this.txnTypes.O(i)).WriteTo(request);
                    i++;
                }
            }
        }

		public override bool IsActive()
		{
			bool result = this.txnTypes.VX() > 0;
			return result;
		}
	}
}
