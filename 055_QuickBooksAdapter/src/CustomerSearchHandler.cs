/*
 * Runs a customer query with the same two-request paging as the other search handlers here. A
 * first request builds a QueryBatch, stores it in BaseRequestBuilder.gig under connectionGUID and
 * writes rows through ReadCustomerResponse. A request carrying rows@next resumes that stored
 * QueryBatch from the count it gives. A namematchtype of EXACT instead builds one
 * CustomerQueryBuilder for a single full name, passes it to ReadCustomers and returns without
 * using gig. Records are filtered by includeJobs and outputItem before they are counted, and any
 * exception leads to Hg and a ProcessingException.
 */
using System;


namespace QuickBooksAdapter
{
	internal class CustomerSearchHandler: CustomerRequestBuilder, IRequestHandler
	{
		public void ProcessRequest(RequestContext context)
		{
			int rowCount = 0;
			string nextPageCommand = context.DZ("rows@next");
			string connectionGUID = context.DZ("connectionguid");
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
						// PageSize. The outer catch then wraps it in ProcessingException after Hg.
						throw QueryErrorFactory.CreateBadRequest("500", "A non-integral value was specified for {0}, which must be an integer.", new object[] { "PageSize" });
					}
				}
				double version = g(versionText);
				// Below version 5.0, pageSize is forced to 0. maxresults is then never parsed,
				// maxResults stays 0 (no cap), and a continuation request ends in Hg.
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
						maxResults = (int)BoolFormatter.Y(maxResultsText);
					}
					// q(pageSize) is skipped only when a positive maxResults fits within one page.
					// With pageSize 50, maxResults 20 skips it, while maxResults 0 or 80 calls
					// q(50).
					flag = maxResults > 0 && !(maxResults > pageSize);
					if (!flag)
					{
						query.q(pageSize);
					}
				}
				bool isNewQuery = true;
				// Continuation requires StringHelper2.No to be false for nextPageCommand and
				// connectionGUID, and connectionGUID to be a key of gig. Otherwise a
				// nextPageCommand is rejected as a closed connection, and a fresh request naming a
				// GUID already in gig is rejected as having no starting point.
				flag = StringHelper2.No(nextPageCommand) || StringHelper2.No(connectionGUID) || !BaseRequestBuilder.gig.ContainsKey(connectionGUID);
				if (!flag)
				{
					isNewQuery = false;
				}
				else
				{
					flag = StringHelper2.No(nextPageCommand);
					if (!flag)
					{
						throw QueryErrorFactory.CreateBadRequest("500", "Unable to retrieve next page of results from a closed connection.", new object[0]);
					}
					flag = StringHelper2.No(connectionGUID) || !BaseRequestBuilder.gig.ContainsKey(connectionGUID);
					if (!flag)
					{
						throw QueryErrorFactory.CreateBadRequest("500", "Attempted to retrieve next page of results without a starting point.", new object[0]);
					}
				}
				bool includeJobs = BoolFormatter.f(context.DZ("includeJobs"));
				flag = !isNewQuery;
				if (!flag)
				{
					string nameMatchType = StringHelper2.sl(context.DZ("namematchtype"), "");
					CustomerQueryBuilder newCustomerQueryRq = new CustomerQueryBuilder();
					newCustomerQueryRq.Ys("WarningCodes=500");
					newCustomerQueryRq.Ya(context.DZ(""));
					// The EXACT comparison is case-sensitive. This branch throws a bad-request
					// error when StringHelper2.No is true for the name value.
					flag = !nameMatchType.Equals("EXACT");
					if (!flag)
					{
						string fullName = context.DZ("name");
						flag = !StringHelper2.No(fullName);
						if (!flag)
						{
							throw QueryErrorFactory.CreateBadRequest("500", "Please enter the {0} fullname to search for in QuickBooks.", new object[] { "Customer" });
						}
						// The finally passes wt() to v even when En or Ym throws. ReadCustomers
						// runs only when both succeed.
						try
						{
							this.En(context, newCustomerQueryRq);
							newCustomerQueryRq.Ym(fullName);
						}
						finally
						{
							v(context, "Customer Get Request:", newCustomerQueryRq.wt());
						}
						ReadCustomers(context, newCustomerQueryRq);
						// Returning inside the try still runs the outer finally, but error is null
						// there. This path therefore never calls Hg and never stores the query in
						// gig.
						return;
					}
					// Storing under connectionGUID before the query is built lets a later
					// rows@next request fetch it with gig.J.
					BaseRequestBuilder.gig.l(connectionGUID, query);
					z(context, query, connectionGUID);
					query.t(12);
					flag = StringHelper2.No(includeRetElements);
					if (!flag)
					{
						query.pZ("IncludeRetElements=" + includeRetElements);
					}
					string startDate = this.t(context.DZ("startdate"));
					string endDate = this.t(context.DZ("enddate"));
					// A startmodifieddate or endmodifieddate replaces the startdate or enddate
					// bound. Both go through t and reach W as the date range.
					flag = StringHelper2.No(context.DZ("startmodifieddate"));
					if (!flag)
					{
						startDate = this.t(context.DZ("startmodifieddate"));
					}
					flag = StringHelper2.No(context.DZ("endmodifieddate"));
					if (!flag)
					{
						endDate = this.t(context.DZ("endmodifieddate"));
					}
					string minBalance = context.DZ("minbalance");
					string maxBalance = context.DZ("maxbalance");
					string totalBalance = context.DZ("totalbalance");
					// Each balance filter is added on its own, and only when StringHelper2.No is
					// false for its value.
					flag = StringHelper2.No(totalBalance);
					if (!flag)
					{
						query.pZ("TotalBalance=" + totalBalance);
					}
					flag = StringHelper2.No(maxBalance);
					if (!flag)
					{
						query.pi(maxBalance);
					}
					flag = StringHelper2.No(minBalance);
					if (!flag)
					{
						query.pC(minBalance);
					}
					this.W(context, query, startDate, endDate, maxResultsText);
					// The pageSize rule is applied again, with the same values, after W.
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
					Y(context, "CustomerQuery", null);
					string outputItem = StringHelper2.sl(context.DZ("outputitem"), "entity");
					for (int i = 0; i < query.d(); i++)
					{
						flag = maxResults <= 0 || rowCount < maxResults;
						if (!flag)
						{
							break;
						}
						newCustomerQueryRq = new CustomerQueryBuilder();
						newCustomerQueryRq.Ya(context.DZ(""));
						newCustomerQueryRq.Ys("EnforceMaxLength=False");
						newCustomerQueryRq.Yu(query.i(i));
						context.bo(null);
						// A record whose wO() is not the empty string is skipped with continue
						// unless includeJobs is true. Skipped records neither count toward
						// maxResults nor set rows@next.
						flag = newCustomerQueryRq.wO().Equals("") ? true : includeJobs;
						if (!flag)
						{
							continue;
						}
						// For entity, every record is written. For shipto, note or contact, only a
						// record whose ShipToAddressCount, AdditionalNotesCount or
						// ContactsRetCount, read through NR, is positive is written.
						flag = !outputItem.Equals("entity") && (!outputItem.Equals("shipto") || StringHelper2.NR(newCustomerQueryRq.Ys("ShipToAddressCount")) <= 0) && (!outputItem.Equals("note") || StringHelper2.NR(newCustomerQueryRq.Ys("AdditionalNotesCount")) <= 0) && (!outputItem.Equals("contact") || !(StringHelper2.NR(newCustomerQueryRq.Ys("ContactsRetCount")) > 0));
						if (!flag)
						{
							rowCount++;
							// When rowCount reaches maxResults or query.u() is 0, the row gets an
							// empty label instead of its number.
							flag = maxResults == rowCount || query.u() == 0;
							if (!flag)
							{
								ReadCustomerResponse(context, newCustomerQueryRq, string.Concat(rowCount), retElements);
							}
							else
							{
								ReadCustomerResponse(context, newCustomerQueryRq, "", retElements);
							}
						}
						else
						{
							// An unwritten record is not counted. While query.u() is positive,
							// rows@next takes the current rowCount and FI is called.
							flag = query.u() <= 0;
							if (!flag)
							{
								context.yw("rows@next", string.Concat(rowCount));
								context.FI();
							}
						}
					}
					// Hg runs when a nonzero maxResults was reached exactly or query.u() is 0;
					// otherwise it is not called here.
					flag = (maxResults != rowCount || maxResults == 0) && query.u() != 0;
					if (!flag)
					{
						Hg(context, query, connectionGUID);
					}
				}
				else
				{
					// The QueryBatch comes from gig. pageSize is this request's own, so a
					// continuation without pagesize, or below version 5.0, ends in Hg.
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
							// Counting resumes from rows@next, so the cap spans pages: rows@next
							// 30 with maxResults 40 allows 10 more rows. A non-numeric value makes
							// int.Parse throw into the outer catch.
							rowCount = int.Parse(nextRow);
							query.ww();
							for (int i = 0; i < query.d(); i++)
							{
								flag = maxResults <= 0 || rowCount < maxResults;
								if (!flag)
								{
									break;
								}
								CustomerQueryBuilder newCustomerQueryRq = new CustomerQueryBuilder();
								newCustomerQueryRq.Ya(context.DZ(""));
								newCustomerQueryRq.Ys("EnforceMaxLength=False");
								newCustomerQueryRq.Yu(query.i(i));
								context.bo(null);
								// outputItem is read again for each record, with the same
								// arguments as on the first-request path.
								string outputItem = StringHelper2.sl(context.DZ("outputitem"), "entity");
								flag = newCustomerQueryRq.wO().Equals("") ? true : includeJobs;
								if (!flag)
								{
									continue;
								}
								flag = !outputItem.Equals("entity") && (!outputItem.Equals("shipto") || StringHelper2.NR(newCustomerQueryRq.Ys("ShipToAddressCount")) <= 0) && (!outputItem.Equals("note") || StringHelper2.NR(newCustomerQueryRq.Ys("AdditionalNotesCount")) <= 0) && (!outputItem.Equals("contact") || !(StringHelper2.NR(newCustomerQueryRq.Ys("ContactsRetCount")) > 0));
								if (!flag)
								{
									rowCount++;
									flag = maxResults == rowCount || query.u() == 0;
									if (!flag)
									{
										ReadCustomerResponse(context, newCustomerQueryRq, string.Concat(rowCount), retElements);
									}
									else
									{
										ReadCustomerResponse(context, newCustomerQueryRq, "", retElements);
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
				// On failure, Hg runs and the error is rethrown as ProcessingException from
				// StringHelper2.gW(error). Success leaves this block idle.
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
		private static string SearchName = "searchcustomers";

		public CustomerSearchHandler()
		{
		
		}
	}
}
