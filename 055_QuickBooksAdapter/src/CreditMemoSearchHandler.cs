/*
 * Runs a paged credit memo query and writes one output row per selected record through
 * ProcessOutput. A first request stores its QueryBatch in BaseRequestBuilder.gig under
 * connectionGUID, adds the reference, customer, account and date filters, and reads the first
 * batch. A later request that carries rows@next and the same connectionGUID takes that QueryBatch
 * back out of gig and resumes counting from the number rows@next holds. Hg is called with the
 * query and connectionGUID when maxResults is reached exactly, when query.u() is 0, and on any
 * exception, which is then rethrown as ProcessingException.
 */
using System;


namespace QuickBooksAdapter
{
	internal class CreditMemoSearchHandler: CreditMemoMapper, IRequestHandler
	{
		public void ProcessRequest(RequestContext context)
		{
			int rowCount = 0;
			// nextPageCommand and connectionGUID together decide, below, whether this call starts
			// a new query or continues one held in BaseRequestBuilder.gig.
			string nextPageCommand = context.DZ("rows@next");
			string connectionGUID = context.DZ("connectionguid");
			string outputItem = StringHelper2.sl(context.DZ("outputitem"), "transaction");
			System.Exception error = null;
			QueryBatch query = new QueryBatch();
			query.pZ("WarningCodes=500");
			string includeRetElements = context.DZ("includeretelements");
			StringSet<string> retElements = new StringSet<string>();
			BaseRequestBuilder.VH(includeRetElements, retElements);
			bool flag;
			try
			{
				int maxResults = 0;
				int pageSize = 0;
				string versionText = context.DZ("");
				string maxResultsText = context.DZ("maxresults");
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
						// A throw from BoolFormatter.Y becomes a bad-request error naming
						// PageSize. Like every exception in this try, it is then caught below, Hg
						// runs, and it is rethrown as ProcessingException.
						throw QueryErrorFactory.CreateBadRequest("500", "A non-integral value was specified for {0}, which must be an integer.", new object[] { "PageSize" });
					}
				}
				double version = g(versionText);
				// A version below 5.0 forces pageSize to 0. That turns off every paging branch: q
				// never gets a page size, maxresults is never parsed, and a continuation request
				// always ends in Hg.
				flag = !(version < 5.0);
				if (!flag)
				{
					pageSize = 0;
				}
				flag = pageSize <= 0;
				if (!flag)
				{
					flag = StringHelper2.No(maxResultsText);
					if (!flag)
					{
						// maxResults is parsed only when pageSize is positive, and a throw here
						// goes straight to the outer catch. Without a page size, maxResults stays
						// 0, which the loops treat as no cap.
						maxResults = (int)BoolFormatter.Y(maxResultsText);
					}
					// q(pageSize) is skipped only when a positive maxResults fits in one page.
					// With pageSize 100, maxResults 50 skips it, while maxResults 0 or 200 calls
					// q(100).
					flag = maxResults > 0 && !(maxResults > pageSize);
					if (!flag)
					{
						query.q(pageSize);
					}
				}
				bool isNewQuery = true;
				// Continuation needs StringHelper2.No to be false for both nextPageCommand and
				// connectionGUID, and connectionGUID must already be a key of gig.
				flag = StringHelper2.No(nextPageCommand) || StringHelper2.No(connectionGUID) || !BaseRequestBuilder.gig.ContainsKey(connectionGUID);
				if (!flag)
				{
					isNewQuery = false;
				}
				else
				{
					// At least one of those conditions failed. If StringHelper2.No is still false
					// for nextPageCommand, the stored connection cannot be used and the request is
					// rejected.
					flag = StringHelper2.No(nextPageCommand);
					if (!flag)
					{
						throw QueryErrorFactory.CreateBadRequest("500", "Unable to retrieve next page of results from a closed connection.", new object[0]);
					}
					// With no usable nextPageCommand, a connectionGUID that is already a key of
					// gig is rejected as well, so a fresh query cannot take over a registered
					// connection.
					flag = StringHelper2.No(connectionGUID) || !BaseRequestBuilder.gig.ContainsKey(connectionGUID);
					if (!flag)
					{
						throw QueryErrorFactory.CreateBadRequest("500", "Attempted to retrieve next page of results without a starting point.", new object[0]);
					}
				}
				flag = !isNewQuery;
				if (!flag)
				{
					// The query is stored before it is built, so a later rows@next request with
					// this connectionGUID finds it through gig.J.
					BaseRequestBuilder.gig.l(connectionGUID, query);
					z(context, query, connectionGUID);
					query.t(5);
					string referenceNumber = context.DZ("referencenumber");
					string customerName = context.DZ("customername");
					string customerId = context.DZ("customerid");
					string accountsReceivable = context.DZ("accountsreceivable");
					string accountsReceivableId = context.DZ("accountsreceivableid");
					string startDate = BaseRequestBuilder.s(context.DZ("startdate"));
					string endDate = BaseRequestBuilder.s(context.DZ("enddate"));
					flag = StringHelper2.No(context.DZ(""));
					if (!flag)
					{
						startDate = BaseRequestBuilder.s(context.DZ(""));
					}
					flag = StringHelper2.No(context.DZ(""));
					if (!flag)
					{
						endDate = BaseRequestBuilder.s(context.DZ(""));
					}
					// The single date value fills both bounds only when StringHelper2.No is false
					// for date and true for both startDate and endDate.
					flag = StringHelper2.No(context.DZ("date")) || !StringHelper2.No(startDate) || !StringHelper2.No(endDate);
					if (!flag)
					{
						startDate = BaseRequestBuilder.s(context.DZ("date"));
						endDate = BaseRequestBuilder.s(context.DZ("date"));
					}
					string startModifiedDate = fr(context, context.DZ("startmodifieddate"));
					string endModifiedDate = fr(context, context.DZ("endmodifieddate"));
					flag = StringHelper2.No(includeRetElements);
					if (!flag)
					{
						query.pZ("IncludeRetElements=" + includeRetElements);
					}
					g(context, query, referenceNumber, customerName, customerId, accountsReceivable, accountsReceivableId, startDate, endDate, startModifiedDate, endModifiedDate, maxResultsText);
					// The same pageSize rule is applied again, with the same values, after g has
					// taken the filters.
					flag = pageSize <= 0;
					if (!flag)
					{
						flag = maxResults > 0 && !(maxResults > pageSize);
						if (!flag)
						{
							query.q(pageSize);
						}
					}
					fT(context, query);
					query.wb();
					m(query);
					Y(context, "CreditMemoQuery", null);
					for (int i = 0; i < query.d(); i++)
					{
						// A positive maxResults caps rowCount and 0 means no cap. The check runs
						// before each record.
						flag = maxResults <= 0 || rowCount < maxResults;
						if (!flag)
						{
							break;
						}
						CreditMemoRequest creditMemo = new CreditMemoRequest();
						creditMemo.lu("EnforceMaxLength=False");
						creditMemo.le(query.i(i));
						context.bo(null);
						// A record is written when outputItem is transaction, when it is lineitem
						// and O() is positive, or when it is linkedtxn and s() is positive. Any
						// other outputItem writes nothing.
						flag = !outputItem.Equals("transaction") && (!outputItem.Equals("lineitem") || creditMemo.O() <= 0) && (!outputItem.Equals("linkedtxn") || !(creditMemo.s() > 0));
						if (!flag)
						{
							rowCount++;
							// When rowCount equals maxResults or query.u() is 0, the label is
							// empty instead of the row number. With maxResults 3, the labels run
							// 1, 2 and then empty.
							flag = maxResults == rowCount || query.u() == 0;
							if (!flag)
							{
								ProcessOutput(context, creditMemo, string.Concat(rowCount), retElements);
							}
							else
							{
								ProcessOutput(context, creditMemo, "", retElements);
							}
						}
						else
						{
							// A record that is not written is not counted. While query.u() is
							// positive, rows@next is set to the current rowCount and FI is called.
							flag = query.u() <= 0;
							if (!flag)
							{
								context.yw("rows@next", string.Concat(rowCount));
								context.FI();
							}
						}
					}
					flag = (maxResults != rowCount || maxResults == 0) && query.u() != 0;
					if (!flag)
					{
						Hg(context, query, connectionGUID);
					}
				}
				else
				{
					// pageSize comes from this request, not the first one. A continuation must
					// therefore carry pagesize again, with a version of 5.0 or above, or it ends
					// in Hg.
					query = (QueryBatch)BaseRequestBuilder.gig.J(connectionGUID);
					flag = pageSize <= 0 || !(query.u() > 0);
					if (!flag)
					{
						flag = maxResults <= 0 || rowCount < maxResults;
						if (!flag)
						{
							Hg(context, query, connectionGUID);
						}
						else
						{
							string nextRow = context.DZ("rows@next");
							// rowCount resumes from rows@next, so maxResults counts rows across
							// all pages: rows@next 40 with maxResults 50 allows 10 more rows. A
							// non-numeric value makes int.Parse throw into the outer catch.
							rowCount = int.Parse(nextRow);
							query.ww();
							for (int i = 0; i < query.d(); i++)
							{
								flag = maxResults <= 0 || rowCount < maxResults;
								if (!flag)
								{
									break;
								}
								CreditMemoRequest creditMemo = new CreditMemoRequest();
								creditMemo.lu("EnforceMaxLength=False");
								creditMemo.le(query.i(i));
								context.bo(null);
								flag = !outputItem.Equals("transaction") && (!outputItem.Equals("lineitem") || creditMemo.O() <= 0) && (!outputItem.Equals("linkedtxn") || !(creditMemo.s() > 0));
								if (!flag)
								{
									rowCount++;
									flag = maxResults == rowCount || query.u() == 0;
									if (!flag)
									{
										ProcessOutput(context, creditMemo, string.Concat(rowCount), retElements);
									}
									else
									{
										ProcessOutput(context, creditMemo, "", retElements);
									}
								}
								else
								{
									flag = query.u() <= 0;
									if (!flag)
									{
										context.yw("rows@next", string.Concat(rowCount));
										context.FI();
									}
								}
							}
							flag = (maxResults != rowCount || maxResults == 0) && query.u() != 0;
							if (!flag)
							{
								Hg(context, query, connectionGUID);
							}
						}
					}
					else
					{
						Hg(context, query, connectionGUID);
					}
				}
			}
			catch (System.Exception ex)
			{
				error = ex;
			}
			finally
			{
				// Only a failure takes this path, where Hg runs before the ProcessingException
				// built from StringHelper2.gW(error). On success this block does nothing.
				flag = error == null;
				if (!flag)
				{
					Hg(context, query, connectionGUID);
					throw new ProcessingException(StringHelper2.gW(error));
				}
			}
		}

		public string GetRequestName()
		{
			string name = "";
			return name;
		}
		private static string SearchName = "searchcreditmemos";

		public CreditMemoSearchHandler()
		{
		
		}
	}
}
