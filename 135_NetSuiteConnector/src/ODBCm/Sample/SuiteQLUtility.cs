/*
 * Serves SuiteQL reads over REST, one page per call. The first call, with no "rows@next" input,
 * builds a SuiteQL query from the parsed SELECT and runs it through SuiteQLPager. Later calls take
 * the URL and position packed into "rows@next", fetch that page with JsonParser, and set the next
 * row id while more full pages remain. Rows go out one by one through PushOneRowCallback. That
 * method counts them in rowsPushed against maxRows, which is the query's LIMIT, or 0 for no limit.
 */
using System;

namespace ODBCm.Sample
{
    internal class SuiteQLUtility : ODBCmRestUtilities, IRequestHandler, IRowReceiver
    {
        /// <summary>
        /// JSON paths in an error reply that hold the message text: the detail of the first error
        /// entry, or the top-level title.
        /// </summary>
        public static string[] pullErrorMessagePath = new string[] {"/json/o:errorDetails/[1]/detail", "/json/title"};

        /// <summary>
        /// JSON paths in an error reply that hold the error code: in the first error entry, or at
        /// the top level.
        /// </summary>
        public static string[] pushErrorMessagePath = new string[] {"/json/o:errorDetails/[1]/o:errorCode", "/json/o:errorCode"};

        public string GetSampleBody()
        {
            string body = "";
            return body;
        }

        public virtual void BuildRequest(Request request)
        {
            Initialize(request);
            // An empty OAuth access token stops the request before any query or paging work
            // begins.
            if (Utils.IsNullOrEmpty(Connection.GetProperty("oauthaccesstoken"))) {
                throw new ProviderException("OAuth", "SuiteQL requires OAuth authentication.");
            }
            // A non-empty value holds three parts joined by the separator string: index 0 is the
            // URL, index 1 is the row position to resume from, and index 2 is a flag that decides
            // whether to look for another page.
            string inputNextRowId = request.GetInput("rows@next");
            StateStore store = (StateStore)request.GetObject("statestore");

            int rowLimit = Connection.GetIntProperty(PropertyNames.RowsCountLimit, 1000);
            // Zero, negative or larger-than-1000 settings all fall back to 1000 rows per page.
            if (!(rowLimit > 0 && rowLimit <= 1000)) {
							rowLimit = 1000;
						}

						int nextStop = 0;
            if (!(Utils.IsNullOrEmpty(inputNextRowId))) {
            	nextStop = Utils.ToInt(Utils.Split(inputNextRowId, "_evdefen_separator_")[1]);
            }

						int offset = 0;
            if (Query.GetSelect() != null) {
	            if (Query.GetSelect().GetOffset() > 0) {
	            	// With no resume position yet, paging starts at the query's OFFSET. offset
	            	// itself always keeps the OFFSET value.
	            	if (nextStop == 0) {
	            		nextStop = Query.GetSelect().GetOffset();
	            	}
	            	offset = Query.GetSelect().GetOffset();
	            }
	            if (Query.GetSelect().GetLimit() > 0) {
	            	this.maxRows = Query.GetSelect().GetLimit();
	            }
	          }

	          // Both adjustments try to make offset a whole multiple of the page size. For
	          // example, offset 300 with limit 1000 gives pages of 300.
	          if (offset != 0 && offset < rowLimit) {
	          	rowLimit = offset;
	          }

	          if (offset != 0 && offset > rowLimit) {
	          	// For example, offset 2500 with limit 1000 gives 625, the largest divisor of 2500
	          	// that is at most 1000.
	          	rowLimit = RowsPerRequest(offset, rowLimit);
	          }

	          // Rows before the resume point count as already sent, so the LIMIT check in
	          // PushOneRowCallback includes them. For example, offset 100 and nextStop 300 give
	          // 200.
	          if (nextStop > offset) {
	          	this.rowsPushed = nextStop-offset;
	          }

						if (Utils.IsNullOrEmpty(inputNextRowId)) {
								FieldLabels labels = new FieldLabels();
								// True only when the LabelServer property is false and LabelBypass
								// is true. Only then are labels loaded and label mode turned on
								// for both the command and the pager.
								bool isIntuitiveLabelsServer = (!(Connection.GetBoolProperty(PropertyNames.LabelServer, true)) && Connection.GetBoolProperty("LabelBypass", false));
								if (isIntuitiveLabelsServer) {
									labels = Connection.LoadLabels(Connection.GetCatalog(), Connection.GetSchema(), null);
								}

							TableList labelQuery = new TableList();

							FromItem table = Query.GetSelect().GetFromItem();
							// Follows the join chain from the FROM item and collects each resolved
							// table name, ending when a table has no join.
							while (table != null) {
								labelQuery.Add(ConnectionHelper.ResolveTableName(Connection, table.GetName()));
								table = (table.HasJoin() ? (table.GetJoin().GetTable()) : (null));
							}

							PropertyMap<string, string> inputs = new PropertyMap<string, string>();
							inputs.Set(PropertyNames.AccountId, Connection.GetProperty(PropertyNames.AccountId));
							inputs.Set(PropertyNames.RoleId, Connection.GetProperty(PropertyNames.RoleId));
							inputs.Set(PropertyNames.ApplicationId, Connection.GetProperty(PropertyNames.ApplicationId));

							SuiteQLQuery query = SuiteQLPager.BuildQuery(Query, labelQuery, maxRows, nextStop);
							ColumnProjection columns = SuiteQLUtilities.GetColumns(Query);
							// For transactionLine queries a uniquekey column is added to the
							// projection before the command and pager receive it.
							AddUniqueKeyColumn(columns);

							SuiteQLCommand command = new SuiteQLCommand(labels, labelQuery, isIntuitiveLabelsServer, inputs, this.writer);
							command.SetQuery(query);
							command.SetParameters((QueryParameters)request.GetObject("parameters"));
							command.SetColumns(columns);

							SuiteQLPager pager = new SuiteQLPager(Connection, (PageProvider)request.GetObject("pageprovider"));
							pager.SetUseLabels(isIntuitiveLabelsServer);
							// The pager runs the query and hands rows to a RowSink that writes to
							// the same writer as this object.
							pager.Execute(columns, new SuiteQLPager.RowSink(this.writer, subRequest, Connection), query, maxRows, nextStop, rowLimit);
            } else {
	            	string[] splitRowId = Utils.Split(inputNextRowId, "_evdefen_separator_");
								String url = splitRowId[0];

								String key = new JSON("/json/q", url, EnumSet<JSONPart>.all, false).ToString();
            		SuiteQLUtilities.SetEntitlementFilterApplied(subRequest, Connection, key);

								// The next page URL is built from the base URL, the page size, and
								// the resume position from index 1.
								subRequest.SetInput("url", SuiteQLUtilities.GetNextURL(Connection.GetProperty(PropertyNames.Url), rowLimit, Utils.ToInt(splitRowId[1])));

                JsonParser jp = new JsonParser();
                // After one out-of-bounds offset error is stored in the state store, later pages
                // skip the request entirely. With no request sent, jp has no data, so no further
                // next row id is set.
                if (store.Fetch("offsetExceptionItem") == null) {
                	try {
	                  this.addResponseData(jp, request, subRequest, this);
	                } catch (ProviderException exe) {
	                	if (Utils.GetMessage(exe).Contains("The specified query parameter 'offset' is out of bounds.")) {
		                	thrown = new OffsetException();
		                	store.Store("offsetExceptionItem", thrown);
		                } else {
		                	// Replies containing an HTTP 500 message are rethrown as
		                	// DataStoreException, unless they already are one.
		                	if (!(exe is DataStoreException) && Utils.GetMessage(exe).Contains("500 Internal Server Error.")) {
			                	throw new DataStoreException(exe);
		                	}
		                	throw;
		                }
		              }
		            }

					  if (Utils.ToBoolean(splitRowId[2], true)) {
						  PageProvider pagingProperties = (PageProvider)request.GetObject("pageprovider");
						  // A next page is offered only when this page was full and the LIMIT is
						  // not reached. For example, LIMIT 2500, offset 0, page 1000: at nextStop
						  // 1000, 2000 is below 2500, so paging goes on. At nextStop 2000, 3000 is
						  // not below 2500, so it stops.
						  if ((jp.HasMoreData() && jp.PageRowCount() == rowLimit && (maxRows == 0 || nextStop + rowLimit < maxRows + offset))) {
							  pagingProperties.SetNextRowId(SuiteQLUtilities.GetNextRowId(url, jp.PageOffset()+jp.PageRowCount(), true));
						  }
					  }
            }
        }

        private void AddUniqueKeyColumn(ColumnProjection columns)
        {
            // Only queries whose FROM item is transactionLine, matched ignoring case, get the
            // extra column, and only when it is not already selected.
            if (Utils.EqualsIgnoreCase(Query.GetSelect().GetFromItem().GetName(), "transactionLine")) {
                ColumnReference uniqueKey = new ColumnReference("uniquekey");
                SelectColumn uniqueKeyColumn = new SelectColumn(uniqueKey, ColumnKind.Default, true, false);
                SelectList selectList = columns.GetSelectList();
                bool found = false;
                for (int i = 0; i < selectList.GetColumns().Size(); i++) {
                    if (Utils.EqualsIgnoreCase(selectList.GetColumns().Get(i).GetName(), "uniquekey")) {
                        found = true;
                    }
                }
                if (!found) {
                    selectList.GetColumns().Add(uniqueKeyColumn);
                }
            }
        }

		    /// <summary>
		    /// Counts down from pushdown to 2 and returns the first value that divides rows
		    /// exactly. If none does, as with a prime rows value larger than pushdown, pushdown is
		    /// returned unchanged.
		    /// </summary>
		    private int RowsPerRequest(int rows, int pushdown) {
			    int newPushdown = pushdown;
			    while (newPushdown >= 2) {
			    	if (rows % newPushdown == 0) {
				        return newPushdown;
				    }
				    newPushdown -= 1;
		    	}
			    return pushdown;
			  }

        protected override void StoreLastRowForPush(
        	Request request)
        {
        }

        public virtual void PushOneRowCallback(JsonValueItem item)
        {
            // With maxRows 0 every row is written. Otherwise rows past the LIMIT are dropped
            // without being written.
            if (this.maxRows == 0 || this.rowsPushed < this.maxRows) {
                this.writer.CurrentItem().SetValid(true);
                this.writer.CurrentItem().SetName(item.GetName());
                this.writer.CurrentItem().SetValue(item.GetValue());
                this.writer.EndItem();
                this.rowsPushed += 1;
            }
        }

        private int rowsPushed = 0;
        private int maxRows = 0;
        private OffsetException thrown = null;
    }

    internal sealed class OffsetException : StoredException
    {
        public void LogStackTrace() {
        }
    }
}
