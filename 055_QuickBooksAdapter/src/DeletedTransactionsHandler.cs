/*
 * Lists deleted transactions of one deletion type and writes each returned record through
 * WriteEntry. ProcessRequest sets up one QueryBatch with the deletion type, optional modified-date
 * bounds and page size. It reads the first batch, then further batches while paging is on, and
 * stops once MaxResults records are written. The finally always calls Vf, and exceptions are not
 * caught here.
 */
using System;


namespace QuickBooksAdapter
{
	internal class DeletedTransactionsHandler: QueryBase, IRequestHandler
	{
		public string GetRequestName()
		{
			string name = "";
			return name;
		}

		public void ProcessRequest(RequestContext context)
		{
			QueryBatch queryContext = new QueryBatch();
			try
			{
				queryContext.pZ("WarningCodes=500");
				queryContext.v(true);
				string maxResultsText = context.DZ("maxresults");
				bool flag = !StringHelper2.No(maxResultsText);
				if (!flag)
				{
					MaxResults = 0;
				}
				else
				{
					// A throw from BoolFormatter.Y is replaced by a ProcessingException naming
					// MaxResults. An absent value leaves MaxResults at 0, meaning no cap.
					try
					{
						MaxResults = (int)BoolFormatter.Y(maxResultsText);
					}
					catch (System.Exception)
					{
						throw new ProcessingException("A non-integral value was specified for MaxResults, which must be an integer.");
					}
				}
				queryContext.q(this.MaxResults);
				queryContext.t(38);
				string delType = context.DZ("deltype");
				flag = !StringHelper2.No(delType);
				if (!flag)
				{
					throw new ProcessingException("The TxnDelType must be specified to query DeletedTransactions.  Valid values are ARRefundCreditCard, Bill, BillPaymentCheck, BillPaymentCreditCard, BuildAssembly, Charge, Check, CreditCardCharge, CreditCardCredit, CreditMemo, Deposit, Estimate, InventoryAdjustment, Invoice, ItemReceipt, JournalEntry, PurchaseOrder, ReceivePayment, SalesOrder, SalesReceipt, SalesTaxPaymentCheck, TimeTracking, TransferInventory, VehicleMileage, VendorCredit");
				}
				// statementcharge, in any letter case, is sent as Charge; every other value is
				// sent as given.
				flag = !delType.ToLower().Equals("statementcharge");
				if (!flag)
				{
					delType = "Charge";
				}
				queryContext.pZ("DeletionType=" + delType);
				string startModified = this.t(context.DZ("startmodifieddate"));
				string endModified = this.t(context.DZ("endmodifieddate"));
				flag = StringHelper2.No(startModified);
				if (!flag)
				{
					queryContext.pZ("TransactionDateStart=" + startModified);
				}
				flag = StringHelper2.No(endModified);
				if (!flag)
				{
					queryContext.pZ("TransactionDateEnd=" + endModified);
				}
				int pageSize = 0;
				int rowCount = 0;
				string pageSizeText = context.DZ("pagesize");
				flag = StringHelper2.No(pageSizeText);
				if (!flag)
				{
					try
					{
						pageSize = (int)BoolFormatter.Y(pageSizeText);
					}
					catch (System.Exception)
					{
						throw QueryErrorFactory.CreateBadRequest("500", "A non-integral value was specified for {0}, which must be an integer.", new object[] { "PageSize" });
					}
				}
				// version is taken from queryContext.t(). Below 5.0, pageSize becomes 0, so only
				// the first batch is read.
				double version = g(queryContext.t());
				flag = !(version < 5.0);
				if (!flag)
				{
					pageSize = 0;
				}
				// q is called a second time, with pageSize, only when pageSize is positive,
				// queryContext.l() is true, and MaxResults is 0 or exceeds pageSize.
				flag = pageSize <= 0 || !queryContext.l();
				if (!flag)
				{
					flag = MaxResults > 0 && !(MaxResults > pageSize);
					if (!flag)
					{
						queryContext.q(pageSize);
					}
				}
				this.Hz(context, queryContext);
				fT(context, queryContext);
				queryContext.wb();
				m(queryContext);
				Y(context, context.DZ("entityname") + "Query", null);
				int i;
				for (i = 0; i < queryContext.d(); i++)
				{
					// The cap is checked before each record. With MaxResults 5 and 8 records
					// returned, 5 are written.
					flag = MaxResults <= 0 || rowCount < MaxResults;
					if (!flag)
					{
						break;
					}
					WriteEntry(context, queryContext.i(i));
					rowCount++;
				}
				// ww fetches another batch only while pageSize and queryContext.u() are positive.
				// rowCount carries over, so the cap spans all batches.
				while (pageSize > 0 && queryContext.u() > 0)
				{
					flag = MaxResults <= 0 || rowCount < MaxResults;
					if (!flag)
					{
						break;
					}
					queryContext.ww();
					for (i = 0; i < queryContext.d(); i++)
					{
						flag = MaxResults <= 0 || rowCount < MaxResults;
						if (!flag)
						{
							break;
						}
						WriteEntry(context, queryContext.i(i));
						rowCount++;
					}
				}
			}
			finally
			{
				Vf(context, queryContext);
			}
		}

		internal int MaxResults;
	}
}
