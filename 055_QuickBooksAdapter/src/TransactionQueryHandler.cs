/*
 * Runs a general QuickBooks query whose entity comes from querytype and whose filters depend on
 * specialquerytype, and writes each returned response as one output row through WriteEntry. A new
 * search fills a QueryBatch with line-item, active-status, reference-number and date or balance
 * filters, or with raw search XML for the itemsites and transaction special types. It stores the
 * batch in BaseRequestBuilder.PendingQueries when a connection guid is given. A later call with
 * rows@next and that pending guid fetches the batch, calls FetchNext and continues counting.
 * MaxResultCount caps the output in both branches. The batch is released when the cap is met, when
 * nothing remains, or on any exception.
 */
using System;

namespace QuickBooksAdapter
{
	/// <summary>
	/// QuickBooks Transaction Search
	/// </summary>
	class TransactionQueryHandler : QueryBase, IRequestHandler
	{
		#region IRequestHandler Members
		/// <summary>
		/// Output cap shared by both loops; zero, the default, means no cap, since every check
		/// requires it to be positive.
		/// </summary>
		internal int MaxResultCount;
		/// <summary>
		/// Builds the query described by the input, or continues a paged query
		/// from a previous connection, and outputs each returned entry.
		/// </summary>
		public void Handle(RequestContext input)
		{
			//PROCESS_variables
			string next_page = input.GetValue("rows@next");
			string previous_connection_guid = input.GetValue("connectionguid");
			// Passed to each WriteEntry call and defaults to true when parseXML is absent.
			bool parseXML = StringHelper2.ToBool(input.GetValue("parseXML"), true);

			Exception exception = null;
			QueryBatch response = new QueryBatch();
			response.SetConfig("WarningCodes=500");
			try
			{
				// Counts entries written, not matches; each loop pass adds one.
				int resultsOutputted = 0;

				//check for errors in the pagesize and SQL/QB version
				int pageSize = 0;
				string pageSizeValue = input.GetValue("pagesize");
				if (!StringHelper2.IsEmpty(pageSizeValue))
				{
					try
					{
						// Any failure to convert pagesize is reported as a bad request naming
						// PageSize.
						pageSize = (int)BoolFormatter.ToNumber(pageSizeValue);
					}
					catch (Exception)
					{
						throw QueryErrorFactory.CreateBadRequest("500", "A non-integral value was specified for {0}, which must be an integer.", new object[] { "PageSize" });
					}
				}
				double version = ParseVersion(input.GetValue(""));
				//when not 5.0 compliant, make this 0
				if (version < 5.0)
					pageSize = 0;

				//If we're using paging for this request, set the page size
				if (pageSize > 0 && response.SupportsPaging())
				{
					// Page size is applied only if the batch supports paging and it is tighter
					// than MaxResultCount: page 25 with cap 100 sets 25, while page 100 with cap
					// 25 does not.
					if (MaxResultCount <= 0 || pageSize < MaxResultCount)
					{
						response.SetMaxReturned(pageSize);
					}
				}
				if (input.GetValue("") != null)
					response.SetOption(input.GetValue(""));

				// A continuation needs rows@next, a guid and a pending batch under it; rows@next
				// alone, or a guid with no batch behind it, is rejected below.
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
					//only change our pending request if we aren't changing requests.
					if (!StringHelper2.IsEmpty(previous_connection_guid))
					{
						// Without a guid the batch is never stored, so no later call can continue
						// it.
						BaseRequestBuilder.PendingQueries.Store(previous_connection_guid, response);
					}
					//-Optional Variables-
					if (StringHelper2.IsEmpty(input.GetValue("includelineitems")) == false)
					{
						// Case-insensitive, and only "false" turns line items off; any other
						// non-empty value, for example "no", turns them on.
						if (input.GetValue("includelineitems").ToLower().Equals("false"))
							response.SetIncludeLineItems(false);
						else
							response.SetIncludeLineItems(true);
					}

					// Compared case-sensitively; a value other than the three listed leaves the
					// status unchanged.
					string activestatus = input.GetValue("activestatus");
					if (StringHelper2.IsEmpty(activestatus))
					{
						response.SetActiveStatus(0);
					}
					else if (activestatus.Equals("ALL"))
					{
						response.SetActiveStatus(3);
					}
					else if (activestatus.Equals("ACTIVE"))
					{
						response.SetActiveStatus(1);
					}
					else if (activestatus.Equals("INACTIVE"))
					{
						response.SetActiveStatus(2);
					}

					// Lower-cased and evaluated after activestatus, so it overrides it:
					// activestatus=ALL with isactive=0 ends with status 2.
					if (StringHelper2.IsEmpty(input.GetValue("isactive")) == false)
					{
						string isactive = input.GetValue("isactive").ToLower();
						if (isactive.Equals("true") || isactive.Equals("t") || isactive.Equals("1"))
						{
							response.SetActiveStatus(1);
						}
						else if (isactive.Equals("false") || isactive.Equals("f") || isactive.Equals("0"))
						{
							response.SetActiveStatus(2);
						}
					}

					string refNumberFilter = input.GetValue("referencenumber");
					// The reference number is applied only together with a match type; without
					// referencenumbermatchtype it adds no condition here.
					if (StringHelper2.IsEmpty(refNumberFilter) == false)
					{
						string refNumberMatchType = input.GetValue("referencenumbermatchtype");
						if (StringHelper2.IsEmpty(refNumberMatchType) == false)
						{
							// Upper-casing makes the match type case-insensitive.
							refNumberMatchType = refNumberMatchType.ToUpper();
							if (refNumberMatchType.Equals("EXACT"))
							{
								response.SetRefNumber(refNumberFilter);
							}
							else if (refNumberMatchType.Equals("STARTSWITH"))
							{
								response.SetRefNumberStartsWith(refNumberFilter);
							}
							else if (refNumberMatchType.Equals("ENDSWITH"))
							{
								response.SetRefNumberEndsWith(refNumberFilter);
							}
							else if (refNumberMatchType.Equals("CONTAINS"))
							{
								response.SetRefNumberContains(refNumberFilter);
							}
							else if (refNumberMatchType.Equals("RANGE"))
							{
								try
								{
									// "100:200" sets the range from 100 to 200; input without
									// exactly one colon, such as "100" or "1:2:3", sets neither
									// bound and raises no error.
									string[] refNumberPair = refNumberFilter.Split(new char[] { ':' });
									if (refNumberPair.Length == 2)
									{
										response.SetRefNumberFrom(refNumberPair[0]);
										response.SetRefNumberTo(refNumberPair[1]);
									}
								}
								catch (Exception)
								{
									throw QueryErrorFactory.CreateBadRequest("500",
										"A matchtype of RANGE was specified, but an invalid range was specified in referencenumber: {0}",
										new object[] { refNumberFilter });
								}
							}
							else
							{
								// Unknown match types fail the request instead of being ignored.
								throw QueryErrorFactory.CreateBadRequest("500", "An unknown matchtype was specified: {0}.",
									new object[] { refNumberMatchType });
							}
						}
					}

					String queryTypeInput = input.GetValue("querytype");
					if (StringHelper2.IsEmpty(queryTypeInput) == false)
					{
						// The parsed type is set before the special-query handling, which may
						// replace it.
						int qt = QueryBase.ParseEntityType(queryTypeInput);
						response.SetQueryType(qt);
					}

					string specialQueryType = input.GetValue("specialquerytype");
					if (StringHelper2.IsEmpty(specialQueryType) == false)
					{
						// The batch gets the value as typed; only the local copy is lower-cased
						// for the comparisons below.
						response.SetSpecialQueryType(specialQueryType);
						specialQueryType = specialQueryType.ToLower();
						if (specialQueryType.Equals("itemsites"))
						{
							// itemsites replaces any querytype choice with its own type and
							// subtype.
							response.SetQueryType(18);
							response.SetSubType("Sites");
							string rawQuery = QueryBase.BuildItemFilterXml(input);
							if (StringHelper2.IsEmpty(rawQuery) == false)
							{
								rawQuery += QueryBase.BuildIncludeRetElements(input);
								// When raw criteria are used, SetMaxReturned(0) replaces any page
								// size set earlier.
								response.SetMaxReturned(0);
								response.SetConfig("RawSearchCriteriaXML=" + rawQuery);
							}
						}
						else if (specialQueryType.Equals("transaction"))
						{
							// Built from whatever query type the batch holds at this point, which
							// comes from querytype.
							string rawQuery = BuildTransactionFilterXml(input, response.GetQueryType());
							if (StringHelper2.IsEmpty(rawQuery) == false)
							{
								rawQuery += QueryBase.BuildIncludeRetElements(input);
								response.SetConfig("RawSearchCriteriaXML=" + rawQuery);
							}
						}
						else
						{
							//Apply specialQuery filters
							string endDate = BaseRequestBuilder.FormatDate(input.GetValue("endmodifieddate"));
							string startDate = BaseRequestBuilder.FormatDate(input.GetValue("startmodifieddate"));
							string notAfterDate = BaseRequestBuilder.FormatDate(input.GetValue(""));
							string notAfterDateModified = BaseRequestBuilder.FormatDate(input.GetValue(""));
							string maxtotalbalance = input.GetValue("maxtotalbalance");
							string mintotalbalance = input.GetValue("mintotalbalance");
							string date = BaseRequestBuilder.FormatDate(input.GetValue("date"));
							string accountid = input.GetValue("accountid");
							string accountname = input.GetValue("accountname");
							if (!StringHelper2.IsEmpty(date) && StringHelper2.IsEmpty(notAfterDate) && StringHelper2.IsEmpty(notAfterDateModified))
							{
								response.SetNotAfterDate(date);
								response.SetNotAfterModifiedDate(date);
							}

							if (StringHelper2.IsEmpty(startDate) == false)
							{
								response.SetStartModifiedDate(startDate);
							}

							if (StringHelper2.IsEmpty(endDate) == false)
							{
								response.SetEndModifiedDate(endDate);
							}

							if (StringHelper2.IsEmpty(notAfterDate) == false)
							{
								response.SetNotAfterDate(notAfterDate);
							}

							if (StringHelper2.IsEmpty(notAfterDateModified) == false)
							{
								response.SetNotAfterModifiedDate(notAfterDateModified);
							}

							if (StringHelper2.IsEmpty(maxtotalbalance) == false)
							{
								response.SetMaxTotalBalance(maxtotalbalance);
							}

							if (StringHelper2.IsEmpty(mintotalbalance) == false)
							{
								response.SetMinTotalBalance(mintotalbalance);
							}

							if (StringHelper2.IsEmpty(accountid) == false)
							{
								response.SetAccountId(accountid);
							}

							if (StringHelper2.IsEmpty(accountname) == false)
							{
								response.SetAccountName(accountname);
							}

							// Name filtering comes from the input and applies to every special
							// type that reaches this branch.
							QueryBase.ApplyNameFilter(input, response);

							// Handle Query Types that cannot use IncludeDeleted.
							if (specialQueryType.Equals("account")
							    || specialQueryType.Equals("accounttaxlineinfo")
							    || specialQueryType.Equals("arrefundcreditcard")
							    || specialQueryType.Equals("billtopay")
							    || specialQueryType.Equals("billingrate")
							    || specialQueryType.Equals("class")
							    || specialQueryType.Equals("companyactivity")
							    || specialQueryType.Equals("company")
							    || specialQueryType.Equals("currency")
							    || specialQueryType.Equals("customermsg")
							    || specialQueryType.Equals("customertype")
							    || specialQueryType.Equals("dataeventrecoveryinfo")
							    || specialQueryType.Equals("dataextdef")
							    || specialQueryType.Equals("datedriventerms")
							    || specialQueryType.Equals("employee")
							    || specialQueryType.Equals("form1099categoryaccountmapping")
							    || specialQueryType.Equals("host")
							    || specialQueryType.Equals("inventorysite")
							    || specialQueryType.Equals("itemassembliescanbuild")
							    || specialQueryType.Equals("listdeleted")
							    || specialQueryType.Equals("jobtype")
							    || specialQueryType.Equals("othername")
							    || specialQueryType.Equals("paymentmethod")
							    || specialQueryType.Equals("payrollitemnonwage")
							    || specialQueryType.Equals("payrollitemwage")
							    || specialQueryType.Equals("preferences")
							    || specialQueryType.Equals("pricelevel")
							    || specialQueryType.Equals("receivepaymenttodeposit")
							    || specialQueryType.Equals("salesrep")
							    || specialQueryType.Equals("salestaxcode")
							    || specialQueryType.Equals("salestaxpayable")
							    || specialQueryType.Equals("shipmethod")
							    || specialQueryType.Equals("standardterms")
							    || specialQueryType.Equals("template")
							    || specialQueryType.Equals("terms")
							    || specialQueryType.Equals("todo")
							    || specialQueryType.Equals("txndeleted")
							    || specialQueryType.Equals("unitofmeasureset")
							    || specialQueryType.Equals("vehicle")
							    || specialQueryType.Equals("vendortype")
							    || specialQueryType.Equals("workerscompcode"))
							{
								// For the listed types, deleted records are excluded and
								// SetMaxReturned(0) replaces the page size set earlier.
								response.SetIncludeDeleted(false);
								response.SetMaxReturned(0);
							}

							//Handle IncludeRetElements
							string includeretelements = input.GetValue("includeretelements");
							if (StringHelper2.IsEmpty(includeretelements) == false)
							{
								// Applied only in this branch; the itemsites and transaction
								// branches append their include list to the raw XML instead.
								response.SetConfig("IncludeRetElements=" + includeretelements);
							}

							if (specialQueryType.Equals("buildassembly"))
							{
								// Query-level line items are always off for buildassembly,
								// replacing the earlier includelineitems choice. That input sets
								// component line items instead, and values other than true or
								// false leave them unset.
								response.SetIncludeLineItems(false);

								//Handle components
								if (StringHelper2.IsEmpty(input.GetValue("includelineitems")) == false)
								{
									if (input.GetValue("includelineitems").ToLower().Equals("false"))
										response.SetConfig("IncludeComponentLineItems=False");
									else if (input.GetValue("includelineitems").ToLower().Equals("true"))
										response.SetConfig("IncludeComponentLineItems=True");
								}
							}
							else if (specialQueryType.Equals("transfer"))
							{
								response.SetIncludeLineItems(false);
							}
							//These don't respond to Active
							else if (specialQueryType.Equals("template")
							         || specialQueryType.Equals("preferences")
							         || specialQueryType.Equals("host"))
							{
								// Resets active status set by activestatus or isactive. These
								// three types are also in the list above, so they get both
								// changes.
								response.SetActiveStatus(0);
							}
							else if (specialQueryType.Equals("listdeleted"))
							{
								// The deletion kind comes straight from the ListDelType input; if
								// it is empty, the config value ends in an empty string.
								response.SetConfig("DeletionType=" + input.GetValue("ListDelType"));
							}
							else if (specialQueryType.Equals("txndeleted"))
							{
								response.SetConfig("DeletionType=" + input.GetValue("TxnDelType"));
							}
						}
					}

					//Filter methods
					this.ApplyTransactionFilters(input, response);
					// Transaction filters, then general filters, then ApplyPendingFilters, so the
					// pending step includes everything added before it.
					ApplyFilters(input, response);
					response.ApplyPendingFilters();

					//AddSortingInformation
					AddSorting(response);

					// general request output
					DescribeRequest(input, input.GetValue("entityname") + "Query", null);

					//Send the requests to QB and process each response
					var startAt = "";
					// startAt keeps its previous value when nothing remains. With responses
					// remaining, three entries get "0", "1" and "2", because the count is read
					// before it is incremented.
					for (var i = 0; i < response.ResponseCount(); i++)
					{
						if (MaxResultCount > 0 && resultsOutputted >= MaxResultCount)
							break;

						if (response.RemainingCount() > 0)
							startAt = "" + resultsOutputted;
						input.StartRow(null);
						WriteEntry(input, response.GetResponse(i), startAt, parseXML);
						resultsOutputted++;
					}

					// The cap is met exactly, as with cap 10 and 10 entries written, or nothing
					// remains; otherwise the batch stays pending for the next call.
					if ((MaxResultCount == resultsOutputted && MaxResultCount != 0) || response.RemainingCount() == 0)
					{
						ReleaseConnection(input, response, previous_connection_guid);
					}
				}
				else
				{
					// The stored batch keeps the filters and position from the call that created
					// it, so no request inputs are reapplied here.
					response = (QueryBatch) BaseRequestBuilder.PendingQueries.Fetch(previous_connection_guid);
					if (pageSize > 0 && response.RemainingCount() > 0)
					{
						//Handle either cutoff result styles
						if (MaxResultCount > 0 && resultsOutputted >= MaxResultCount)
						{
							ReleaseConnection(input, response, previous_connection_guid);
						}

						var startAt = "";
						// Counting resumes from the client's rows@next, so startAt values and the
						// cap test carry on from the earlier page.
						resultsOutputted = int.Parse(next_page);
						// Loads the next page into the same batch before its responses are read.
						response.FetchNext();
						for (var i = 0; i < response.ResponseCount(); i++)
						{
							if (MaxResultCount > 0 && resultsOutputted >= MaxResultCount)
								break;

							if (response.RemainingCount() > 0)
								startAt = "" + resultsOutputted;
							input.StartRow(null);
							WriteEntry(input, response.GetResponse(i), startAt, parseXML);
							resultsOutputted++;
						}

						if ((MaxResultCount == resultsOutputted && MaxResultCount != 0) || response.RemainingCount() == 0)
						{
							ReleaseConnection(input, response, previous_connection_guid);
						}
					}
					else
					{
						// Without paging, or once nothing remains, continuing only releases the
						// batch.
						ReleaseConnection(input, response, previous_connection_guid);
					}
				}
			}
			catch (Exception unused)
			{
				// Every exception type is captured here, including the bad-request errors thrown
				// during validation.
				exception = unused;
			}
			finally
			{
				if (exception != null)
				{
					// Releases the batch first, then rethrows the message wrapped in a
					// ProcessingException.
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
			// Always the empty string.
			string grouping = "";
			return grouping;
		}

		#endregion
	}
}
