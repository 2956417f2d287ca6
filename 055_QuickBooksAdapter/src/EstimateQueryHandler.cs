using System;

namespace QuickBooksAdapter
{
	/// <summary>
	/// QuickBooks Estimate Search
	/// </summary>
	class EstimateQueryHandler : EstimateAdapter, IRequestHandler
	{
		private static string QueryName = "searchestimates";

		#region IRequestHandler Members

		/// <summary>
		/// Builds the estimate query described by the input, or continues a paged
		/// query from a previous connection, and outputs each matching estimate.
		/// </summary>
		public void Handle(RequestContext input)
		{
			int resultsOutputted = 0; //Number of end results that we've sent back to the client (not resulting rows)

			//PROCESS_variables
			string next_page = input.GetValue("rows@next");
			string previous_connection_guid = input.GetValue("connectionguid");
			string outputitem = StringHelper2.DefaultIfEmpty(input.GetValue("outputitem"), "transaction");

			Exception exception = null;
			QueryBatch response = new QueryBatch();
			response.SetConfig("WarningCodes=500");
			try
			{
				//Document Search Properties
				int cutoffPoint = 0;

				//check for errors in the pagesize and SQL/QB version
				int pageSize = 0;
				string pageSizeValue = input.GetValue("pagesize");
				double version = ParseVersion(input.GetValue(""));
				string maxResults = input.GetValue("maxresults");
				if (StringHelper2.IsEmpty(pageSizeValue) == false)
				{
					try
					{
						pageSize = (int)BoolFormatter.ToNumber(pageSizeValue);
					}
					catch (Exception)
					{
						throw QueryErrorFactory.CreateBadRequest("500", "A non-integral value was specified for {0}, which must be an integer.",
							new object[] { "PageSize" });
					}
				}
				if (version < 5.0)
					pageSize = 0;

				//If we're using paging for this request, we need to set cutoffPoint appropriately
				if (pageSize > 0)
				{
					if (StringHelper2.IsEmpty(maxResults) == false)
					{
						cutoffPoint = (int)BoolFormatter.ToNumber(maxResults);
					}

					if (cutoffPoint <= 0 || pageSize < cutoffPoint)
					{
						response.SetMaxReturned(pageSize);
					}
				}

				bool buildRequest = true;
				// If next_page is not blank, we want to use the starting point from the previous connection and update the response
				if (!StringHelper2.IsEmpty(next_page) && StringHelper2.IsEmpty(previous_connection_guid) == false &&
				    BaseRequestBuilder.PendingQueries.ContainsKey(previous_connection_guid))
				{
					buildRequest = false;
				}
				else
				{
					//Validate that if they specify an unmatchable pair
					if (!StringHelper2.IsEmpty(next_page))
						throw QueryErrorFactory.CreateBadRequest("500",
							"Unable to retrieve next page of results from a closed connection.", new object[0]);
					if (!StringHelper2.IsEmpty(previous_connection_guid) &&
					    !BaseRequestBuilder.PendingQueries.ContainsKey(previous_connection_guid))
						throw QueryErrorFactory.CreateBadRequest("500",
							"Attempted to retrieve next page of results without a starting point.", new object[0]);
				}

				if (buildRequest)
				{
					BaseRequestBuilder.PendingQueries.Store(previous_connection_guid, response);

					//Handle Unified Control Data
					ApplyControlData(input, response, previous_connection_guid);
					response.SetQueryType(13); //QueryType to Estimate

					//Handle Unified Control Conditions
					string referencenumber = input.GetValue("referencenumber");
					string customername = input.GetValue("customername");
					string customerid = input.GetValue("customerid");
					string startdate = BaseRequestBuilder.FormatDate(input.GetValue("startdate"));
					string enddate = BaseRequestBuilder.FormatDate(input.GetValue("enddate"));
					if (StringHelper2.IsEmpty(input.GetValue("")) == false)
					{
						startdate = BaseRequestBuilder.FormatDate(input.GetValue(""));
					}

					if (StringHelper2.IsEmpty(input.GetValue("")) == false)
					{
						enddate = BaseRequestBuilder.FormatDate(input.GetValue(""));
					}

					//Handle both date fields being specified, legacy behavior
					if (StringHelper2.IsEmpty(input.GetValue("date")) == false && StringHelper2.IsEmpty(startdate) && StringHelper2.IsEmpty(enddate))
					{
						startdate = BaseRequestBuilder.FormatDate(input.GetValue("date"));
						enddate = BaseRequestBuilder.FormatDate(input.GetValue("date"));
					}

					string startmodifieddate = ToQueryDate(input, input.GetValue("startmodifieddate"));
					string endmodifieddate = ToQueryDate(input, input.GetValue("endmodifieddate"));

					string includeRetElement = input.GetValue("includeretelements");
					if (StringHelper2.IsEmpty(includeRetElement) == false)
					{
						response.SetConfig("IncludeRetElements=" + includeRetElement);
					}

					ApplyCommonConditions(input, response, referencenumber, customername, customerid, "", "", startdate, enddate,
						startmodifieddate, endmodifieddate, maxResults);

					if (pageSize > 0)
					{
						if (cutoffPoint <= 0 || pageSize < cutoffPoint)
						{
							response.SetMaxReturned(pageSize);
						}
					}

					// Finalize the request
					//Filter methods
					ApplyFilters(input, response);
					response.ApplyPendingFilters();

					//AddSortingInformation
					AddSorting(response);

					// general request XML.
					DescribeRequest(input, input.GetValue("entityname") + "Query", null);

					//Send the requests to QB and process each response
					for (int i = 0; i < response.ResponseCount(); i++)
					{
						if (cutoffPoint > 0 && resultsOutputted >= cutoffPoint)
							break;

						RequestEnvelopeItem request = new RequestEnvelopeItem();
						request.SetConfig("EnforceMaxLength=False");
						request.LoadResponse(response.GetResponse(i));
						input.StartRow(null);
						if ((outputitem.Equals("transaction") || (outputitem.Equals("lineitem") && request.LineItemCount() > 0) ||
						     (outputitem.Equals("linkedtxn") && request.LinkedTxnCount() > 0)))
						{
							resultsOutputted++;

							if (cutoffPoint != resultsOutputted && response.RemainingCount() != 0)
							{
								this.ReadEstimateWithPrefix(input, request, resultsOutputted + "", new StringSet<string>());
							}
							else
							{
								this.ReadEstimateWithPrefix(input, request, "", new StringSet<string>());
							}
						}
						else
						{
							if (response.RemainingCount() > 0)
							{
								input.SetValue("rows@next", "" + resultsOutputted);
								input.WriteRow();
							}
						}
					}

					if ((cutoffPoint == resultsOutputted && cutoffPoint != 0) || response.RemainingCount() == 0)
					{
						ReleaseConnection(input, response, previous_connection_guid);
					}
				}
				else
				{
					// Continue with the connection
					response = (QueryBatch) BaseRequestBuilder.PendingQueries.Fetch(previous_connection_guid);
					if (pageSize > 0 && response.RemainingCount() > 0)
					{
						//Handle either cutoff result styles
						if (cutoffPoint > 0 && resultsOutputted >= cutoffPoint)
						{
							ReleaseConnection(input, response, previous_connection_guid);
						}
						else
						{
							resultsOutputted = int.Parse(next_page);
							response.FetchNext();
							for (int i = 0; i < response.ResponseCount(); i++)
							{
								if (cutoffPoint > 0 && resultsOutputted >= cutoffPoint)
									break;
								RequestEnvelopeItem request = new RequestEnvelopeItem();
								request.SetConfig("EnforceMaxLength=False");
								request.LoadResponse(response.GetResponse(i));
								input.StartRow(null);
								if ((outputitem.Equals("transaction") ||
								     (outputitem.Equals("lineitem") && request.LineItemCount() > 0) ||
								     (outputitem.Equals("linkedtxn") && request.LinkedTxnCount() > 0)))
								{
									resultsOutputted++;

									if (cutoffPoint != resultsOutputted && response.RemainingCount() != 0)
									{
										this.ReadEstimateWithPrefix(input, request, resultsOutputted + "", new StringSet<string>());
									}
									else
									{
										this.ReadEstimateResponse(input, request);
									}
								}
								else
								{
									if (response.RemainingCount() > 0)
									{
										input.SetValue("rows@next", "" + resultsOutputted);
										input.WriteRow();
									}
								}
							}

							if ((cutoffPoint == resultsOutputted && cutoffPoint != 0) || response.RemainingCount() == 0)
							{
								ReleaseConnection(input, response, previous_connection_guid);
							}
						}
					}
					else
					{
						ReleaseConnection(input, response, previous_connection_guid);
					}
				}
			}
			catch (Exception unused)
			{
				exception = unused;
			}
			finally
			{
				if (exception != null)
				{
					ReleaseConnection(input, response, previous_connection_guid);
					throw new ProcessingException(StringHelper2.GetMessage(exception));
				}
			}
		}

		/// <summary>
		/// Identifies the query grouping.
		/// </summary>
		/// <returns>A short string indicating the grouping of this
		/// transformation; this one always returns the empty string.
		/// </returns>
		public string GetKind()
		{
			string grouping = "";
			return grouping;
		}

		#endregion
	}
}
