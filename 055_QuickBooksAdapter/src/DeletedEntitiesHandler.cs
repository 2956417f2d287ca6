/*
 * Lists deleted list entities of one deletion type, or of all twelve item types when deltype is
 * item, and writes each returned record through WriteEntry. ProcessRequest sets up one QueryBatch
 * with the max-results, modified-date and page-size options, then calls QueryDeletionType once per
 * type on that same QueryBatch. The finally always calls Vf, and exceptions are not caught here.
 * MaxResults is an instance field that QueryDeletionType reads and applies separately on each
 * call.
 */
using System;


namespace QuickBooksAdapter
{
	internal class DeletedEntitiesHandler: QueryBase, IRequestHandler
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
					this.MaxResults = 0;
				}
				else
				{
					// A throw from BoolFormatter.Y is replaced by a ProcessingException naming
					// MaxResults.
					try
					{
						this.MaxResults = (int)BoolFormatter.Y(maxResultsText);
					}
					catch (System.Exception)
					{
						throw new ProcessingException("A non-integral value was specified for MaxResults, which must be an integer.");
					}
				}
				queryContext.q(this.MaxResults);
				queryContext.t(34);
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
				// version is taken from queryContext.t(). Below 5.0, pageSize becomes 0, which
				// also stops QueryDeletionType from reading further batches.
				double version = g(queryContext.t());
				flag = !(version < 5.0);
				if (!flag)
				{
					pageSize = 0;
				}
				// q is called a second time, with pageSize, only when pageSize is positive,
				// queryContext.l() is true, and MaxResults is 0 or larger than pageSize.
				flag = pageSize <= 0 || !queryContext.l();
				if (!flag)
				{
					flag = this.MaxResults > 0 && !(this.MaxResults > pageSize);
					if (!flag)
					{
						queryContext.q(pageSize);
					}
				}
				this.Hz(context, queryContext);
				string delType = context.DZ("deltype");
				flag = !StringHelper2.No(delType);
				if (!flag)
				{
					throw new ProcessingException("The ListDelType must be specified to query DeletedEntities.  Valid values are Account, BillingRate, Class, Currency, Customer, CustomerMsg, CustomerType, DateDrivenTerms, Employee, InventorySite, ItemDiscount, ItemFixedAsset, ItemGroup, ItemInventory, ItemInventoryAssembly, ItemNonInventory, ItemOtherCharge, ItemPayment, ItemSalesTax, ItemSalesTaxGroup, ItemService, ItemSubtotal, JobType, OtherName, PaymentMethod, PayrollItemNonWage, PayrollItemWage, PriceLevel, SalesRep, SalesTaxCode, ShipMethod, StandardTerms, ToDo, UnitOfMeasureSet, Vehicle, Vendor, VendorType, WorkersCompCode");
				}
				// deltype is compared with item case-insensitively. Any other value is passed
				// through unchanged.
				flag = !delType.ToLower().Equals("item");
				if (!flag)
				{
					for (int n = 0; n < this.itemTypes.Length; n++)
					{
						this.QueryDeletionType(context, queryContext, this.itemTypes[n], pageSize);
					}
				}
				else
				{
					this.QueryDeletionType(context, queryContext, delType, pageSize);
				}
			}
			finally
			{
				this.Vf(context, queryContext);
			}
		}

		internal int MaxResults;
		/// <summary>
		/// results is local, so MaxResults caps each call separately: deltype item with MaxResults
		/// 10 can write up to 10 records per item type, 120 in all. DeletionType is added to the
		/// shared queryContext on every call, before fT, wb and m.
		/// </summary>
		private void QueryDeletionType(RequestContext context, QueryBatch queryContext, string deletionType, int pageSize)
		{
			int results = 0;
			bool flag;
			queryContext.pZ("DeletionType=" + deletionType);
			this.fT(context, queryContext);
			queryContext.wb();
			this.m(queryContext);
			this.Y(context, context.DZ("entityname") + "Query", null);
			int i;
			for (i = 0; i < queryContext.d(); i++)
			{
				flag = this.MaxResults <= 0 || results < this.MaxResults;
				if (!flag)
				{
					break;
				}
				this.WriteEntry(context, queryContext.i(i));
				results++;
			}
			// Further batches are read with ww only while pageSize and queryContext.u() are both
			// positive. The cap is checked before each batch and before each record.
			while (pageSize > 0 && queryContext.u() > 0)
			{
				flag = this.MaxResults <= 0 || results < this.MaxResults;
				if (!flag)
				{
					break;
				}
				queryContext.ww();
				for (i = 0; i < queryContext.d(); i++)
				{
					flag = this.MaxResults <= 0 || results < this.MaxResults;
					if (!flag)
					{
						break;
					}
					this.WriteEntry(context, queryContext.i(i));
					results++;
				}
			}
		}

		/// <summary>
		/// Item deletion types, queried in this order when deltype is item.
		/// </summary>
		private string[] itemTypes = new string[] {
			"ItemDiscount",
			"ItemFixedAsset",
			"ItemGroup",
			"ItemInventory",
			"ItemInventoryAssembly",
			"ItemNonInventory",
			"ItemOtherCharge",
			"ItemPayment",
			"ItemSalesTax",
			"ItemSalesTaxGroup",
			"ItemService",
			"ItemSubtotal"
		};
	}
}
