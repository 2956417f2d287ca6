/*
 * Runs a paged transaction query whose results can be read across several calls. The first call
 * builds a QueryBatch from the filter inputs, stores it in BaseRequestBuilder.OpenQueries under
 * the connectionguid input, sends it and emits the returned rows. Later calls that pass rows@next
 * and the same guid fetch the next page of the stored batch and continue the count. Rows are
 * filtered by outputitem and capped by maxResults. The batch is closed once the cap is met or
 * nothing remains, and any failure closes it and rethrows.
 */
using QuickBooksAdapter;
using System;
using System.Management;
using System.Runtime.CompilerServices;
using System.Web;
using System.Security.Principal;
namespace QuickBooksAdapter
{
	internal class PagedTransactionQuery : VendorCreditRequestBuilder, IRequestHandler
	{
		public void Handle(RequestContext context)
		{
			// rowCount counts the rows written. On a continuation call it is replaced by the
			// rows@next value, so numbering and the cap run across pages.
			int rowCount = 0;
			string nextRow = context.GetInput("rows@next");
			string connectionGuid = context.GetInput("connectionguid");
			// outputitem falls back to "transaction" through Coalesce and is compared
			// case-sensitively in the row filter.
			string outputItem = StringHelper2.Coalesce(context.GetInput("outputitem"), "transaction");
			// The outer catch sets failure, and the finally checks it to close the query before
			// rethrowing.
			System.Exception failure = null;
			QueryBatch query = new QueryBatch();
			query.SetConfig("WarningCodes=500");
			string includeElements = context.GetInput("includeretelements");
			StringSet<string> returnElements = new StringSet<string>();
			// returnElements comes from the same includeretelements text and is passed to every
			// WriteOutputByType call.
			BaseRequestBuilder.ParseElementList(includeElements, returnElements);
			try
			{
				int maxResults;
				int pageSize;
				maxResults = 0;
				pageSize = 0;
				string versionText;
				string maxResultsText;
				string pageSizeText;
				versionText = context.GetInput("");
				maxResultsText = context.GetInput("maxresults");
				pageSizeText = context.GetInput("pagesize");
				bool condition;
				condition = StringHelper2.IsNullOrEmpty(pageSizeText);
				if (!condition)
				{
					// A pagesize that BoolFormatter.ToNumber cannot convert becomes a bad-request
					// error naming PageSize, which the outer catch then handles.
					try
					{
						pageSize = (int)BoolFormatter.ToNumber(pageSizeText);
					}
					catch (System.Exception)
					{
						string code = "500";
						string message = "A non-integral value was specified for {0}, which must be an integer.";
						object[] args = new object[1];
						args[0] = "PageSize";
						throw QueryErrorFactory.CreateBadRequest(code, message, args);
					}
				}
				double version;
				version = this.ParseVersion(versionText);
				// A parsed version below 5.0 turns paging off by forcing pageSize to 0, whatever
				// pagesize said.
				condition = !(version < 5.0);
				if (!condition)
				{
					pageSize = 0;
				}
				condition = pageSize <= 0;
				if (!condition)
				{
					// maxresults is parsed only while paging is on. Otherwise maxResults stays 0
					// and the row loops apply no cap of their own, though the text still reaches
					// ApplyFilters.
					condition = StringHelper2.IsNullOrEmpty(maxResultsText);
					if (!condition)
					{
						maxResults = (int)BoolFormatter.ToNumber(maxResultsText);
					}
					// The page size is set only when maxResults is 0 or larger than the page. For
					// example, with pagesize 100, a maxResults of 50 is not paged while 500 is.
					condition = maxResults > 0 && !(maxResults > pageSize);
					if (!condition)
					{
						query.SetPageSize(pageSize);
					}
				}
				bool isNewQuery;
				isNewQuery = true;
				// A continuation needs all three of rows@next, a connectionguid and an open query
				// stored under that guid. Only then is the stored batch reused.
				condition = StringHelper2.IsNullOrEmpty(nextRow) || StringHelper2.IsNullOrEmpty(connectionGuid) || !BaseRequestBuilder.OpenQueries.ContainsKey(connectionGuid);
				if (!condition)
				{
					isNewQuery = false;
				}
				else
				{
					// A rows@next without an open query is rejected. A missing rows@next together
					// with the guid of a still-open query is also rejected. Only a call with no
					// rows@next and no open query for its guid starts a new query.
					condition = StringHelper2.IsNullOrEmpty(nextRow);
					if (!condition)
					{
						throw QueryErrorFactory.CreateBadRequest("500", "Unable to retrieve next page of results from a closed connection.", new object[0]);
					}
					condition = StringHelper2.IsNullOrEmpty(connectionGuid) || !BaseRequestBuilder.OpenQueries.ContainsKey(connectionGuid);
					if (!condition)
					{
						throw QueryErrorFactory.CreateBadRequest("500", "Attempted to retrieve next page of results without a starting point.", new object[0]);
					}
				}
				condition = !isNewQuery;
				if (!condition)
				{
					// The new batch is stored under the guid before it is configured or sent, and
					// continuation calls later retrieve it from there.
					BaseRequestBuilder.OpenQueries.Put(connectionGuid, query);
					this.ConfigureQueryBatch(context, query, connectionGuid);
					query.SetMode(6);
					string referenceNumber;
					string vendorName;
					string vendorId;
					referenceNumber = context.GetInput("referencenumber");
					vendorName = context.GetInput("vendorname");
					vendorId = context.GetInput("vendorid");
					string accountsPayable;
					string accountsPayableId;
					accountsPayable = context.GetInput("accountspayable");
					accountsPayableId = context.GetInput("accountspayableid");
					string startDate;
					string endDate;
					startDate = BaseRequestBuilder.FormatDate(context.GetInput("startdate"));
					endDate = BaseRequestBuilder.FormatDate(context.GetInput("enddate"));
					condition = StringHelper2.IsNullOrEmpty(context.GetInput(""));
					if (!condition)
					{
						startDate = BaseRequestBuilder.FormatDate(context.GetInput(""));
					}
					condition = StringHelper2.IsNullOrEmpty(context.GetInput(""));
					if (!condition)
					{
						endDate = BaseRequestBuilder.FormatDate(context.GetInput(""));
					}
					// The single date input fills both ends only when neither a start nor an end
					// date was produced above.
					condition = StringHelper2.IsNullOrEmpty(context.GetInput("date")) || !StringHelper2.IsNullOrEmpty(startDate) || !StringHelper2.IsNullOrEmpty(endDate);
					if (!condition)
					{
						startDate = BaseRequestBuilder.FormatDate(context.GetInput("date"));
						endDate = BaseRequestBuilder.FormatDate(context.GetInput("date"));
					}
					string startModifiedDate;
					string endModifiedDate;
					startModifiedDate = this.FormatDateTime(context, context.GetInput("startmodifieddate"));
					endModifiedDate = this.FormatDateTime(context, context.GetInput("endmodifieddate"));
					condition = StringHelper2.IsNullOrEmpty(includeElements);
					if (!condition)
					{
						query.SetConfig("IncludeRetElements=" + includeElements);
					}
					this.ApplyFilters(context, query, referenceNumber, vendorName, vendorId, accountsPayable, accountsPayableId, startDate, endDate, startModifiedDate, endModifiedDate, maxResultsText);
					string paidStatus;
					// paidstatus is lower-cased, then "all" maps to 1, "paid" to 2, "unpaid" to 3
					// and any other value to 0.
					paidStatus = context.GetInput("paidstatus").ToLower();
					condition = !paidStatus.Equals("all");
					if (!condition)
					{
						query.SetPaidStatus(1);
					}
					else
					{
						condition = !paidStatus.Equals("paid");
						if (!condition)
						{
							query.SetPaidStatus(2);
						}
						else
						{
							condition = !paidStatus.Equals("unpaid");
							if (!condition)
							{
								query.SetPaidStatus(3);
							}
							else
							{
								query.SetPaidStatus(0);
							}
						}
					}
					condition = pageSize <= 0;
					if (!condition)
					{
						condition = maxResults > 0 && !(maxResults > pageSize);
						if (!condition)
						{
							query.SetPageSize(pageSize);
						}
					}
					this.ApplyExtraOptions(context, query);
					query.Prepare();
					this.SendQuery(query);
					this.LogResponse(context, context.GetInput("entityname") + "Query", (string)null);
					// The loop breaks once maxResults rows have been written. With maxResults 0
					// every row in the batch is examined.
					for (int index = 0; index < query.RowCount(); index++)
					{
						condition = maxResults <= 0 || rowCount < maxResults;
						if (!condition)
						{
							break;
						}
						QbTxnWriter row;
						row = new QbTxnWriter();
						row.SetConfig("EnforceMaxLength=False");
						row.LoadXml(query.GetRow(index));
						context.ResetRow(null);
						bool skip;
						// With "transaction" every row is kept. With "lineitem", "expenseitem" and
						// "linkedtxn" only rows with at least one line item, expense item or
						// linked transaction are kept. Any other outputitem skips every row.
						if (outputItem.Equals("transaction") || (outputItem.Equals("lineitem") && row.LineItemCount() > 0) || (outputItem.Equals("expenseitem") && row.ExpenseItemCount() > 0))
						{
							skip = false;
						}
						else
						{
							skip = !outputItem.Equals("linkedtxn") || !(row.LinkedTxnCount() > 0);
						}
						condition = skip;
						if (!condition)
						{
							rowCount++;
							// The row that reaches the cap, or that comes when nothing remains, is
							// written with an empty third argument. Earlier rows get the running
							// count, for example "3" for the third row written.
							condition = (maxResults == rowCount || query.RemainingCount() == 0);
							if (!condition)
							{
								this.WriteOutputByType(context, row, rowCount.ToString((System.IFormatProvider)null), returnElements);
							}
							else
							{
								this.WriteOutputByType(context, row, "", returnElements);
							}
						}
						else
						{
							// A skipped row still emits an output row carrying rows@next with the
							// current count while more results remain.
							condition = query.RemainingCount() <= 0;
							if (!condition)
							{
								context.SetOutput("rows@next", rowCount.ToString((System.IFormatProvider)null));
								context.EmitRow();
							}
						}
					}
					// The batch is closed when a non-zero maxResults is reached or nothing
					// remains; otherwise it stays in OpenQueries for the next call. For example,
					// maxResults 0 with results remaining keeps it open.
					condition = (maxResults != rowCount || maxResults == 0) && query.RemainingCount() != 0;
					if (!condition)
					{
						this.CloseQuery(context, query, connectionGuid);
					}
				}
				else
				{
					// The stored batch replaces the one created at the top, so later steps and the
					// failure path work on the stored batch.
					query = (QueryBatch)BaseRequestBuilder.OpenQueries.Get(connectionGuid);
					// The stored batch is closed without fetching when paging is off for this call
					// or nothing remains.
					condition = (pageSize <= 0) || !(query.RemainingCount() > 0);
					if (!condition)
					{
						condition = maxResults <= 0 || rowCount < maxResults;
						if (!condition)
						{
							this.CloseQuery(context, query, connectionGuid);
						}
						else
						{
							string nextRowText;
							nextRowText = context.GetInput("rows@next");
							// rowCount resumes from rows@next, so the cap and the numbering
							// continue from the previous page. int.Parse throws on non-numeric
							// text, which ends in the failure path below.
							rowCount = int.Parse(nextRowText);
							// After FetchNext the loop below reads rows from the same batch and
							// applies the same filter, numbering and rows@next rules as on the
							// first page.
							query.FetchNext();
							for (int index = 0; index < query.RowCount(); index++)
							{
								condition = maxResults <= 0 || rowCount < maxResults;
								if (!condition)
								{
									break;
								}
								QbTxnWriter row;
								row = new QbTxnWriter();
								row.SetConfig("EnforceMaxLength=False");
								row.LoadXml(query.GetRow(index));
								context.ResetRow(null);
								bool skip;
								if (outputItem.Equals("transaction") || (outputItem.Equals("lineitem") && row.LineItemCount() > 0) || (outputItem.Equals("expenseitem") && row.ExpenseItemCount() > 0))
								{
									skip = false;
								}
								else
								{
									skip = !outputItem.Equals("linkedtxn") || !(row.LinkedTxnCount() > 0);
								}
								condition = skip;
								if (!condition)
								{
									rowCount++;
									condition = (maxResults == rowCount || query.RemainingCount() == 0);
									if (!condition)
									{
										this.WriteOutputByType(context, row, rowCount.ToString((System.IFormatProvider)null), returnElements);
									}
									else
									{
										this.WriteOutputByType(context, row, "", returnElements);
									}
								}
								else
								{
									condition = query.RemainingCount() <= 0;
									if (!condition)
									{
										context.SetOutput("rows@next", rowCount.ToString((System.IFormatProvider)null));
										context.EmitRow();
									}
								}
							}
							// The same closing rule as the first page applies, now counted against
							// the resumed rowCount.
							condition = (maxResults != rowCount || maxResults == 0) && query.RemainingCount() != 0;
							if (!condition)
							{
								this.CloseQuery(context, query, connectionGuid);
							}
						}
					}
					else
					{
						this.CloseQuery(context, query, connectionGuid);
					}
				}
			}
			catch (System.Exception error)
			{
				failure = error;
			}
			finally
			{
				bool condition;
				// On any failure, including the bad-request errors raised above, the current query
				// is closed. The exception is then passed through StringHelper2.Unwrap and
				// rethrown inside ProcessingException.
				condition = failure == null;
				if (!condition)
				{
					this.CloseQuery(context, query, connectionGuid);
					throw new ProcessingException(StringHelper2.Unwrap(failure));
				}
			}
		}
		public string GetQueryName()
		{
			string name = "";
			return name;
		}
	}
}
