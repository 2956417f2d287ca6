/*
 * Turns SQL-style requests into REST calls and maps the responses back to rows.
 * OperationRegistry's static constructor maps operation keys to SelectOperation,
 * OperationDispatcher and TestConnectionOperation and sets the provider options, and
 * CreatePipeline chains the request handlers. SelectOperation has RestQueryBuilder walk the
 * statement's condition into query parameters, filter parameters, a company id, date bounds and
 * mirrored values, then builds the URL, starts the HTTP request with itself as the row sink and
 * fills each row it is handed in ProcessRow. Follower-count requests from OperationDispatcher and
 * SelectOperation go to FollowerCountOperation. The builder's getters only return what BuildQuery
 * has filled, so BuildQuery must run first.
 */
using System;

namespace ProviderMetadata
{

	#region Class OperationDispatcher
	/// <summary>
	/// Class OperationDispatcher hands a stored operation to the class that executes it.
	/// </summary>
	class OperationDispatcher : SqlSelectCommand, IRecordOperation
	{
        /// <summary>
        /// Runs the requested operation.
        /// </summary>
        /// <param name="b">The execution context.</param>
        public void Execute5(ExecutionContext b)
        {
            // The base Execute runs before the operation name is read; RequestContextValue, which
            // every branch passes on, is a base member.
            Execute(b);

            // The operation name comes from the execution context, and the four branches below
            // test it in order. A name that passes none of them returns without running any
            // handler.
            string h = b.ao("operationName");

            if (StringHelper.hJ(h, "getOrganizationFollowerCount"))
            {
                // Same entry point that SelectOperation uses for the OrganizationFollowerCount
                // table, so both routes reach FollowerCountOperation with the current request
                // context.
                b.FH(new FollowerCountOperation(), RequestContextValue);
            }
            else if (StringHelper.hJ(h, "GetOAuthAccessToken"))
            {
                b.FH(new OAuthAccessTokenOperation(), RequestContextValue);
            }
            else if (StringHelper.hJ(h, "GetOAuthAuthorizationURL"))
            {
                b.FH(new OAuthAuthorizationUrlOperation(), RequestContextValue);
            }
            else if (StringHelper.hJ(h, "RefreshOAuthAccessToken"))
            {
                b.FH(new RefreshAccessTokenOperation(), RequestContextValue);
            }
        }


        public string GetDescription()
        {
            string result = null;
            return result;
        }
    }
	#endregion

        #region Class RestQueryBuilder
        /// <summary>
        /// Class RestQueryBuilder is responsible for parsing the user request and building the HTTP URL.
        /// </summary>
        class RestQueryBuilder : IRestQueryBuilder
    {
        #region Private Instance Field Members
        /// <summary>
        /// The parsed statement.
        /// </summary>
        private SqlStatement statement;
        /// <summary>
        /// The kind of the query.
        /// </summary>
        private QueryKind queryKind;
        /// <summary>
        /// The schema of the queried table.
        /// </summary>
        private ColumnSchema schema;
        /// <summary>
        /// The connection properties.
        /// </summary>
        private IConnectionProperties connectionProperties;
        /// <summary>
        /// The time granularity of the statistics.
        /// </summary>
        private string granularity = "Month";
        /// <summary>
        /// Once a column's LQ() returns true this stays true for the rest of ProcessCondition,
        /// because the check below only runs while it is false.
        /// </summary>
        private bool isVirtualTable = false;
        /// <summary>
        /// A collection of the query parameters that are part of the HTTP URL request.
        /// </summary>
        private ItemList<QueryParameter> queryParameters = new ItemList<QueryParameter>();
        /// <summary>
        /// A collection of the filter parameters.
        /// </summary>
        private ItemList<FieldMapping> filterParameters = new ItemList<FieldMapping>();
        /// <summary>
        /// A collection of the additional query parameters.
        /// </summary>
        private ItemList<FieldMapping> extraParameters = new ItemList<FieldMapping>();
        /// <summary>
        ///  companyId
        /// </summary>
        private string companyId = "";
        /// <summary>
        /// The HTTP URL request query table.
        /// </summary>
        private string tableName = "";

        /// <summary>
        /// Filled only by date-typed comparisons in ProcessCondition. ReplacePlaceholders uses it
        /// for {startdate} and falls back to a DateHelper-derived value when it fails the Tm check.
        /// </summary>
        private string startDate = "";

        /// <summary>
        /// Counterpart of startDate, used for {enddate}. An Equal comparison sets both to the same
        /// value.
        /// </summary>
        private string endDate = "";

        /// <summary>
        /// Starting value 50. SetPageSize keeps it between 1 and 100, and GetPagingSuffix writes it
        /// as the count parameter.
        /// </summary>
        private int pageSize = 50;

        // flags to indicate time intervals and a time range in the request
        private bool hasTimeIntervals = false;
        /// <summary>
        /// Set in BuildUrl when a start or end filter is written for the page or follower
        /// statistics tables. SelectOperation reads it to choose xpaths and to decide whether rows
        /// are deferred.
        /// </summary>
        private bool hasTimeRange = false;
        /// <summary>
        /// Column values whose schema sets other:mirrortooutput, keyed by lowercased column name.
        /// SelectOperation takes this map as its extraValues and copies every entry onto each row.
        /// </summary>
        private ElementMap mirroredValues = new ElementMap();

        #endregion

        #region Constructors And Finalizers
        /// <summary>
        /// Initializes a new instance of the <see cref="RestQueryBuilder"/> class.
        /// </summary>
        /// <param name="a">The parsed statement.</param>
        /// <param name="b">The schema of the table.</param>
		/// <param name="h">The kind of the query.</param>
        public RestQueryBuilder(SqlStatement a, ColumnSchema b, QueryKind h)
        {
            // connectionProperties is not set here. SetConnectionProperties must be called before
            // BuildQuery whenever the condition can reach a companyId column, because
            // ProcessCondition reads it there.
            statement = a;
			schema = b;
			queryKind = h;
        }
        #endregion

        #region Internal Methods
        /// <summary>
        /// Gets the values that are mirrored to the output.
        /// </summary>
        /// <returns></returns>
        internal ElementMap GetUrlBuilder()
        {
            // Holds data only after BuildQuery has walked the condition. SelectOperation adds its
            // own entries, such as category, to the map it gets here.
            ElementMap a = mirroredValues;
            return a;
        }

        /// <summary>
        /// Sets the granularity
        /// </summary>
        /// <param name="a"></param>
        internal void SetGranularity(string a)
        {
           granularity = a;
        }

        /// <summary>
        /// Gets the companyId.
        /// </summary>
        /// <returns></returns>
        internal string GetCompanyId()
        {
          // Holds the value after the extractcompanyid or extractcompanyurn handling in
          // ProcessCondition, not necessarily the raw literal from the query.
          string a = companyId;
          return a;
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Indicates whether time intervals were given in the request.
        /// </summary>
        /// <returns></returns>
        public bool HasTimeIntervals()
        {
            // Only meaningful after BuildQuery, since BuildUrl sets the flag while writing the
            // timeIntervals block.
            bool a = hasTimeIntervals;
            return a;
        }

        /// <summary>
        /// Indicates whether a time range was given in the request.
        /// </summary>
        /// <returns></returns>
        public bool HasTimeRange()
        {
            bool a = hasTimeRange;
            return a;
        }

        /// <summary>
        /// Builds the URI.
        /// </summary>
        /// <returns></returns>
        public string BuildQuery()
        {
            string a;
            // Only Select queries produce a URL. Any other kind fails with code "500" before any
            // builder state changes.
            if (queryKind == QueryKind.Select)
            {
                // build the URL
                a = ReplacePlaceholders(BuildRestUri());

            }
            else
            {
				throw ConnectorErrors.X("500", "The SQL statement '{0}' is not supported.", new object[0]);
			}

			return a;
		}

        #endregion

        #region Private Methods

        /// <summary>
		/// Gets the HTTP Rest URI from the query.
		/// </summary>
		/// <returns></returns>
		private string BuildRestUri()
        {
            // The table name is lowercased once here. Later comparisons such as "companylist" and
            // "profile" rely on this.
            tableName = statement.n().ToLower();

            // With no condition, nothing is collected and BuildUrl runs with empty parameter lists
            // and no companyId.
            if (statement.pv() != null)
            {
                ProcessCondition((BaseNode)statement.pv());
            }
            string a = BuildUrl();
            return a;
        }

        /// <summary>
        /// Collects the parameters of the URL from the condition.
        /// </summary>
		/// <param name="condition">The condition used to build the URL.</param>
        private void ProcessCondition(BaseNode condition)
        {
            // Logical nodes only recurse, left child first, so a column repeated in the condition
            // is overwritten by its right-most occurrence in AddOrUpdateParameter. For And and Or
            // both sides are walked, and any other logical operator adds nothing.
            if (condition is ILogicalNode)
            {
                ILogicalNode logicalNode = (ILogicalNode)condition;
                if (logicalNode.W() == LogicalOperator.And)
                {
                    ProcessCondition(logicalNode.h());
                    ProcessCondition(logicalNode.A());
                }
                else if (logicalNode.W() == LogicalOperator.Or)
                {
                    ProcessCondition(logicalNode.h());
                    ProcessCondition(logicalNode.A());
                }
                return;
            }

            // Comparisons are the leaves. One is used only when ConnectorUtil.A returns true, and
            // that call fills columnInfo and valueInfo against the schema using the
            // "other:internalcolumnname" key.
            if (condition is ComparisonNode)
            {
                ComparisonNode comparisonNode = (ComparisonNode)condition;

                ColumnDataType op1 = comparisonNode.V();


                ColumnInfo valueInfo = new ColumnInfo();
                ColumnInfo columnInfo = new ColumnInfo();

                if (ConnectorUtil.A(comparisonNode, columnInfo, valueInfo, schema, op1, "other:internalcolumnname"))
                {
                    string columnName = columnInfo.YG();
                    string value = valueInfo.YG();
                    ResultColumn column = columnInfo.YN();

                    // Mirroring happens before any rewriting below, so the row gets the value as
                    // written in the query, not the converted or date-formatted form.
                    if (!StringHelper.Tm(column.uL("other:mirrortooutput")))
                    {
                        mirroredValues.V(columnName.ToLower(), value);
                    }
                    // The companyId value can be rewritten by GetLastSegment when the
                    // other:extractcompanyid property passes hV, otherwise by ToOrganizationUrn
                    // when other:extractcompanyurn does. extractcompanyid wins when both are set.
                    if (StringHelper.hJ(columnName, "companyId"))
                    {
                        if (StringHelper.hV(connectionProperties.uL("other:extractcompanyid"), false))
                        {
                            value = SqlSelectCommand.GetLastSegment(value);
                        }
                        else if (StringHelper.hV(connectionProperties.uL("other:extractcompanyurn"), false))
                        {
                            value = SqlSelectCommand.ToOrganizationUrn(value);
                        }
                        companyId = value;
                    }
                    // state (on companylist only) and role (on any table) become extra parameters
                    // that BuildUrl appends as name=value pairs. They still fall through to the
                    // filter or query parameter handling below.
                    if ((StringHelper.hJ(tableName, "companylist") && StringHelper.hJ(columnName, "state")) || StringHelper.hJ(columnName, "role"))
                    {
                        extraParameters.Add(new FieldMapping(columnName, value, op1, column));
                    }
					// For the profile table the id is cut with GetLastSegment before it is stored
					// as a filter or query parameter. The mirrored copy above keeps the original
					// value.
					if (StringHelper.hJ(tableName, "profile") && StringHelper.hJ(columnName, "id"))
					{
						value = SqlSelectCommand.GetLastSegment(value);
					}

                    if (!isVirtualTable)
                    {
                        isVirtualTable = column.LQ();
                    }

                    // Columns whose m() is 5 or 6 get date handling. The value is normalised
                    // through DateHelper and, unless other:totimestamp is set, gets three zeros
                    // appended. For example, a converted 1700000000 becomes 1700000000000.
                    if (column.m() == 6 || column.m() == 5)
                    {
                        bool boolean = StringHelper.hV(column.uL("other:totimestamp"), false);

                        value = string.Concat(DateHelper.d(value, false, true).Dh());

                        if (op1.Equals(ColumnDataType.Equal))
                        {
                            if (!boolean)
                            {
                                value += "000";
                            }
                            // Equal sets startDate and endDate to the same suffixed value. The
                            // other operators store their bounds without the "000" suffix, because
                            // they assign before the suffix is added.
                            startDate = value;
                            endDate = value;
                        }
                        else if (op1.Equals(ColumnDataType.Greater))
                        {
                            // Greater derives startDate through GetNextTime and Less derives
                            // endDate through GetPreviousTime at the current granularity.
                            // GreaterOrEqual and LessOrEqual use the DateHelper value directly. So
                            // SetGranularity must run before BuildQuery to affect these bounds.
                            startDate = string.Concat(this.GetNextTime(value, granularity).Dh());

                            if (!boolean)
                            {
                                value += "000";
                            }
                        }
                        else if (op1.Equals(ColumnDataType.Less))
                        {
                            endDate = string.Concat(this.GetPreviousTime(value, granularity).Dh());
                            if (!boolean)
                            {
                                value += "000";
                            }
                        }
                        else if (op1.Equals(ColumnDataType.GreaterOrEqual))
                        {
                            startDate = string.Concat(DateHelper.d(value, false, true).Dh());
                            if (!boolean)
                            {
                                value += "000";
                            }
                        }
                        else if (op1.Equals(ColumnDataType.LessOrEqual))
                        {
                            endDate = string.Concat(DateHelper.d(value, false, true).Dh());
                            if (!boolean)
                            {
                                value += "000";
                            }
                        }
                    }

                    // A column with other:filtername goes into filterParameters under that name.
                    // Any other column becomes a plain query parameter through
                    // AddOrUpdateParameter.
                    if (!StringHelper.Tm(column.uL("other:filtername")))
                    {
                        columnName = column.uL("other:filtername");

                        // ugcpostid and shareid filters are written as indexed names. An IN list
                        // with values a and b under filter name ids gives ids[0]=a and ids[1]=b.
                        // Any other operator gives a single ids[0]. Each value passes through
                        // StringHelper.TV.
                        if (StringHelper.hJ(column.R(), "ugcpostid") || StringHelper.hJ(column.R(), "shareid"))
                        {
                            if (op1 == ColumnDataType.In)
                            {
                                ItemList<string> values = valueInfo.YY();
                                int i = 0;
                                while (i < values.IE())
                                {
                                    filterParameters.Add(new FieldMapping(columnName + "[" + i + "]", StringHelper.TV(values.rL(i)), op1, column));
                                    i++;
                                }
                            }
                            else
                            {
                                columnName += "[0]";
                                value = StringHelper.TV(value);
                                filterParameters.Add(new FieldMapping(columnName, value, op1, column));
                            }
                        }
                        else
                        {
                            filterParameters.Add(new FieldMapping(columnName, value, op1, column));
                        }
                    }
                    else
                    {
                        AddOrUpdateParameter(columnName, value);
                    }
                }
            }
        }

        /// <summary>
        /// Adds a query parameter or updates the value of an existing one.
        /// </summary>
        /// <param name="a">The key.</param>
        /// <param name="b">The value.</param>
        private void AddOrUpdateParameter(string a, string b)
        {
            // Linear scan over the existing parameters. The first name that passes hJ gets the new
            // value, so no key is added twice and the last comparison in walk order wins.
            using (ItemCursor<QueryParameter> enumerator = this.queryParameters.X())
            {
                while (enumerator.MoveNext())
                {
                    QueryParameter parameter = enumerator.get_Current();
                    if (StringHelper.hJ(parameter.w, a))
                    {
                        parameter.V = b;
                        return;
                    }
                }
            }

            // Reached only when no existing parameter matched, so new keys keep their first-seen
            // order in the URL.
            this.queryParameters.Add(new QueryParameter(a, b));
        }

        /// <summary>
        /// Gets the next time.
        /// </summary>
        /// <param name="a">The start time.</param>
        /// <param name="b">The granuality (Month, Week, Day).</param>
        /// <returns></returns>
        private DateHelper GetNextTime(string a, string b)
        {
            // The value is parsed the same way as in ProcessCondition. "Month" selects f(1), and
            // any other granularity, including Week or Day, selects y(1).
            DateHelper dateUtils = DateHelper.d(a, false, true);

            if (StringHelper.hJ(b, "Month"))
            {
                dateUtils.f(1);
            }
            else
            {
                dateUtils.y(1);
            }
            DateHelper result = dateUtils;
            return result;
        }

        /// <summary>
        /// Gets the previous time.
        /// </summary>
        /// <param name="a">The start time.</param>
        /// <param name="b">The granuality (Month, Week, Day).</param>
        /// <returns></returns>
        private DateHelper GetPreviousTime(string a, string b)
        {
            // Mirror of GetNextTime: "Month" selects f(-1), and every other granularity selects
            // y(-1).
            DateHelper dateUtils = DateHelper.d(a, false, true);

            if (StringHelper.hJ(b, "Month"))
            {
                dateUtils.f(-1);
            }
            else
            {
                dateUtils.y(-1);
            }
            DateHelper result = dateUtils;
            return result;
        }

        /// <summary>
        /// Builds the URL of the request.
        /// </summary>
        /// <returns></returns>
        private string BuildUrl()
        {
            // The resource paths for the table and the query parameters are combined by
            // ConnectorUtil.f into the base of the URL. Everything below is appended to that base.
            string[] tableInfo = SqlSelectCommand.GetResourcePaths(tableName);
            QueryParameter item = new QueryParameter("companyId", StringHelper.TV(companyId));

            // companyId is added as a query parameter only when one was found in the condition and
            // no parameter of that name is already present.
            if (this.NeedsCompanyIdParameter())
            {
                this.queryParameters.Add(item);
            }

            TextBuilder stringBuilder = new TextBuilder(ConnectorUtil.f(this.queryParameters, tableInfo, false));

            // Extra parameters are appended with a leading "&", so they assume the base from
            // ConnectorUtil.f already carries a query string.
            if (extraParameters.IE() > 0)
            {
                using (ItemCursor<FieldMapping> enumerator2 = extraParameters.X())
                {
                    while (enumerator2.MoveNext())
                    {
                        FieldMapping current = enumerator2.get_Current();
                        stringBuilder.Lc("&").Lc(current.GetName()).Lc("=").Lc(current.GetValue());
                    }
                }
            }

            if (filterParameters.IE() > 0)
            {
                // For companyupdatestatistics each filter becomes its own name=value pair. The
                // timeIntervals.timeGranularityType value is upper-cased and must be MONTH or DAY,
                // otherwise the request fails with code "500" before any HTTP call.
                if (StringHelper.hJ(tableName, "companyupdatestatistics"))
                {
                    using (ItemCursor<FieldMapping> enumerator3 = filterParameters.X())
                    {
                        while (enumerator3.MoveNext())
                        {
                            FieldMapping current2 = enumerator3.get_Current();
                            if (StringHelper.hJ(current2.GetName(), "timeIntervals.timeGranularityType"))
                            {
                                if (StringHelper.hJ(current2.GetValue().ToUpper(), "MONTH") || StringHelper.hJ(current2.GetValue().ToUpper(), "DAY"))
                                {
                                    stringBuilder.Lc("&").Lc(current2.GetName()).Lc("=").Lc(current2.GetValue().ToUpper());
                                }
                                else
                                {
									throw ConnectorErrors.X("500", "Supported values for TimeGranularity are: MONTH and DAY", new object[0]);
								}
                            }
                            else
                            {
                                stringBuilder.Lc("&").Lc(current2.GetName()).Lc("=").Lc(current2.GetValue());
                            }
                        }
                    }
                }
                else if (StringHelper.hJ(tableName, "CompanyPageStatistics") || StringHelper.hJ(tableName, "CompanyFollowerStatistics"))
                {
                    // Page and follower statistics pack their filters into one nested value
                    // instead. With granularity day, start 1 and end 2 this gives
                    // &timeIntervals=(timegranularityType:DAY,timeRange:(start:1,end:2)).
                    stringBuilder.Lc("&timeIntervals=(");
                    string text = "";
                    using (ItemCursor<FieldMapping> enumerator4 = filterParameters.X())
                    {
                        while (enumerator4.MoveNext())
                        {
                            FieldMapping current3 = enumerator4.get_Current();

                            if (StringHelper.hJ(current3.GetName(), "timegranularityType"))
                            {
                                if (StringHelper.hJ(current3.GetValue().ToUpper(), "MONTH") || StringHelper.hJ(current3.GetValue().ToUpper(), "DAY"))
                                {
                                    stringBuilder.Lc(current3.GetName() + ":" + current3.GetValue().ToUpper());
                                    hasTimeIntervals = true;
                                }
                                else
                                {
									throw ConnectorErrors.X("500", "Supported values for TimeGranularity are: MONTH and DAY", new object[0]);
								}
                            }
                            else
							{
								// Only filters named start or end go into the timeRange group. The
								// first one opens "timeRange:(" and later ones are joined with a
								// comma.
								if (StringHelper.hJ(current3.GetName(), "start") || StringHelper.hJ(current3.GetName(), "end"))
								{
									text = text + (StringHelper.Tm(text) ? "timeRange:(" : ",") + current3.GetName() + ":" + current3.GetValue();
									hasTimeRange = true;
								}
							}
                        }
                    }


                    if (!StringHelper.Tm(text))
                    {
                        // The check on the builder decides whether a comma separates the range
                        // from an already written granularity. The closing parenthesis added here
                        // ends the timeRange group.
                        stringBuilder.Lc((stringBuilder.f("(") == stringBuilder.O() - 1 ? "" : ",") + text + ")");
                    }
                    // Closes the timeIntervals group, which is opened on this path even when no
                    // granularity or range filter was written.
                    stringBuilder.Lc(")");
                }
            }

            // Paging goes last, so it sees the whole URL when choosing between "?" and "&".
            string result = stringBuilder.Lc(this.GetPagingSuffix(stringBuilder.ToString())).ToString();
            return result;
        }

        private bool NeedsCompanyIdParameter()
        {
            bool result;
            // Returns false when companyId fails the Tm check, or when a parameter named companyId
            // is already in queryParameters, for example from a condition without the companyId
            // branch's rewrite.
            if (StringHelper.Tm(companyId))
            {
                result = false;
            }
            else
            {
                using (ItemCursor<QueryParameter> enumerator = this.queryParameters.X())
                {
                    while (enumerator.MoveNext())
                    {
                        QueryParameter parameter = enumerator.get_Current();
                        if (StringHelper.hJ(parameter.w, "companyId"))
                        {
                            return false;
                        }
                    }
                }

                result = true;
            }
            return result;
        }

        #endregion

        #region Implement IRestQueryBuilder
        /// <summary>
        /// Sets the pagesize.
        /// </summary>
        /// <param name="a">the pagesize value set in the connection string.</param>
        public void SetPageSize(string a)
        {
            try
            {
                // The input is read with StringHelper.hC using -1 as fallback. Results of zero or
                // below keep the current page size, results above 100 are capped, so 250 becomes
                // 100, and any exception sets 100.
                int num = StringHelper.hC(a, -1);
                if (num <= 0)
                {
                    num = pageSize;
                }
                else if (num > 100)
                {
                    num = 100;
                }
                pageSize = num;
            }
            catch (Exception)
            {
                pageSize = 100;
            }
        }
        #endregion
        #region Private Methods
        /// <summary>
        /// Gets the paging parameters of the HTTP URL.
        /// </summary>
        /// <param name="a">An String containing the HTTP URL.</param>
        /// <returns></returns>
        private string GetPagingSuffix(string a)
        {
            string result;
            // With pageSize 50, a URL such as x?a=1 gets &start=0&count=50, and a URL without "?"
            // gets ?start=0&count=50. The start offset is always 0 here; later pages come from
            // rows@next in SelectOperation.
            if (a.Contains("?"))
            {
                result = "&start=0&count=" + pageSize;
            }
            else
            {
                result = "?start=0&count=" + pageSize;
            }

            return result;
        }

        /// <summary>
        /// Replaces the parameters.
        /// </summary>
        /// <param name="a">The URL.</param>
        /// <returns></returns>
        private string ReplacePlaceholders(string a)
        {
            int num = a.IndexOf('{');
            int num2 = a.IndexOf('}');
            // Replacement runs only when the URL has both a '{' and a '}' somewhere. The Contains
            // checks use the bare words, and Replace then targets the braced forms.
            if (num != -1 && num2 != -1)
            {
                if (a.Contains("startdate"))
                {
                    // When no start bound came from the query, the default comes from
                    // DateHelper.y() after lj(-1), with "000" appended.
                    if (StringHelper.Tm(startDate))
                    {
                        DateHelper dateUtils = DateHelper.y();
                        dateUtils.lj(-1);
                        a = a.Replace("{startdate}", dateUtils.Dh() + "000");
                    }
                    else
                    {
                        a = a.Replace("{startdate}", startDate);
                    }
                }
                if (a.Contains("enddate"))
                {
                    if (StringHelper.Tm(endDate))
                    {
                        // The end default is DateHelper.y() with "000" appended, so with neither
                        // bound given the range runs from the lj(-1) point up to that value.
                        a = a.Replace("{enddate}", DateHelper.y().Dh() + "000");
                    }
                    else
                    {
                        a = a.Replace("{enddate}", endDate);
                    }
                }
                if (a.Contains("granularity"))
                {
                    // granularity is the value set by SetGranularity, or "Month" when it was never
                    // called.
                    a = a.Replace("{granularity}", granularity);
                }
                // ConnectorUtil.aB receives the URL after replacement. Its result is not used, and
                // the URL is returned unchanged by this call.
                ConnectorUtil.aB(new string[]
                {
                    a
                });
            }

            string result = a;
            return result;
        }

        #endregion

        #region Public Methods
        /// <summary>
        /// Sets the connection properties.
        /// </summary>
        /// <param name="a"></param>
        public void SetConnectionProperties(IConnectionProperties a)
        {
            // Must be set before BuildQuery for queries that filter on companyId, since
            // ProcessCondition reads other:extractcompanyid and other:extractcompanyurn from it.
            connectionProperties = a;
        }
        #endregion
    }
    #endregion

    #region Class TableColumnRegistrar
    /// <summary>
    /// Class TableColumnRegistrar registers the columns that are repeated for every row of a table.
    /// </summary>
    class TableColumnRegistrar : QueryPlanner
    {
        public override void RegisterColumns()
        {
            // Each call lists, for one lowercase table key, the columns the registrar records for
            // that table. companystatusupdates is the only entry with two columns.
            ColumnMap.A("comments", new string[] {
                "UpdateId"
            });
            ColumnMap.A("companystatusupdates", new string[] {
                "CompanyId",
                "UGCPostId"
            });
            ColumnMap.A("companylocations", new string[] {
                "CompanyId"
            });
            ColumnMap.A("companydetails", new string[] {
                "CompanyId"
            });
            ColumnMap.A("companyupdatestatistics", new string[] {
                "CompanyId"
            });
            ColumnMap.A("companyfollowerstatistics", new string[] {
                "CompanyId"
            });
            ColumnMap.A("companyfollowercount", new string[] {
                "CompanyId"
            });
            ColumnMap.A("companypagestatistics", new string[] {
                "CompanyId"
            });
        }
    }
    #endregion Class TableColumnRegistrar

    #region Class SelectOperation
    /// <summary>
    /// Class SelectOperation is responsible for executing the queries on the API.
    /// </summary>
    class SelectOperation : SqlSelectCommand, IRecordOperation, IOperationSink
    {
        #region Public Methods

        /// <summary>
        /// Builds and executes the request.
        /// </summary>
        /// <param name="b">The execution context.</param>
        public void Execute3(ExecutionContext b)
        {
            // The base Execute runs first, and FieldName, Executor and RequestContextValue, which
            // everything below uses, are base members.
            Execute(b);
            // The OrganizationFollowerCount table does not use the URL builder. The request is
            // handed to FollowerCountOperation with the connection's companyid as organizationid,
            // and this method returns.
            if (StringHelper.hJ(FieldName, "OrganizationFollowerCount"))
            {
                RequestContextValue.Gv("operationName", "getOrganizationFollowerCount");
                RequestContextValue.Gv("organizationid", ((IConnectionFacade)b.aT("connection")).Fb("companyid"));
                b.FH(new FollowerCountOperation(), RequestContextValue);
                return;
            }

            // Page size and granularity go to the builder before BuildQuery, because BuildQuery
            // reads both. Granularity falls back to "Month" when the request's value fails the Tm
            // check.
            this.Executor.SetPageSize(RequestContextValue.ar("Pagesize"));
            this.Executor.SetGranularity(StringHelper.Tm(RequestContextValue.ar("granularity")) ? "Month" : RequestContextValue.ar("granularity"));
            string value = "0";
            string url;
            // A continuation request is one where rows@next is present and the table is not
            // companydetails, companylocations or CompanyUpdateStatistics. All other requests,
            // including every first page, build a fresh URL from the API host.
            if (!(StringHelper.Tm(base.Context.ao("rows@next")) || (StringHelper.hJ(FieldName, "companydetails") || StringHelper.hJ(FieldName, "companylocations") || StringHelper.hJ(FieldName, "CompanyUpdateStatistics"))))
            {
                if (StringHelper.hJ(FieldName, "CompanyStatusUpdates") || StringHelper.hJ(FieldName, "Comments") || StringHelper.hJ(FieldName, "CompanyUpdateStatistics") || StringHelper.hJ(FieldName, "CompanyList"))
                {
                    // BuildQuery still runs on continuation pages even though its URL is
                    // discarded. It fills the company id, mirrored values and time flags that the
                    // rest of this method reads.
                    Executor.BuildQuery();
                    url = base.Context.ao("rows@next");
                }
                else
                {
                    Executor.BuildQuery();
                    // For the other tables rows@next holds the next URL and a results count
                    // separated by "|". The count after the "|" becomes resultsSoFar instead of
                    // "0".
                    string[] array = StringHelper.Wh(base.Context.ao("rows@next"), "|");
                    value = array[1];
                    url = array[0];
                }
            }
            else
            {
                url = "https://api.solrolin.com";
                url += "/rest/" + Executor.BuildQuery();
            }

            this.Label = this.Executor.GetCompanyId();
            if (!StringHelper.Tm(this.Label))
            {
                this.IsEnabled = true;
            }

            // From here on extraValues is the builder's mirrored-values map. The category entry
            // added below and the usage times set in SetUsageTimes go into it and reach every row
            // through ApplyExtraValues.
            this.extraValues = this.Executor.GetUrlBuilder();

            this.BuildAggregates();

            ResultColumn[] array5 = this.Columns.t();
            // Every result column goes through ConnectorUtil.AA with xpathOverrides and the
            // other:xpath key before the request starts.
            for (int i = 0; i < array5.Length; i++)
            {
                ResultColumn column = array5[i];
                ConnectorUtil.AA(column, this.xpathOverrides, "other:xpath");
            }
            RequestContextValue.Gv("resultsSoFar", value);
            RequestContextValue.Gv("requesttype", "GET");
            RequestContextValue.Gv("query:table", FieldName);
            // The assignments inside these conditions set the isPageStatistics, hasTimeIntervals
            // and isFollowerStatistics fields that ProcessRow reads. isFollowerStatistics is only
            // assigned when the table is not CompanyPageStatistics.
            if (isPageStatistics = StringHelper.hJ(FieldName, "CompanyPageStatistics"))
            {
                // With time intervals, page statistics come from the elements themselves, and
                // their columns use the totalpagestatistics_ prefix. Without intervals one level
                // deeper is used with the pagestatistics_ prefix.
                if (hasTimeIntervals = Executor.HasTimeIntervals())
                {
                    RequestContextValue.Gv("relativexPath", "/json/elements/");
                    xpathPrefix = "totalpagestatistics_";
                    extraValues.V("category", "totalpagestatistics");
                }
                else
                {
                    RequestContextValue.Gv("relativexPath", "/json/elements/*/");
                    xpathPrefix = "pagestatistics_";
                }
            }
            else if (isFollowerStatistics = StringHelper.hJ(FieldName, "CompanyFollowerStatistics"))
            {
                if (Executor.HasTimeRange())
                {
                    RequestContextValue.Gv("relativexpath", "/json/elements/");
                }
                else
                {
                    RequestContextValue.Gv("relativexPath", "/json/elements/*/");
                }
            }
            else
            {
                // All other tables take their repeat element xpath from the relativexPath value
                // already in the request context.
                RequestContextValue.Gv("repeatElementXpath", RequestContextValue.ar("relativexPath"));
            }

            RequestContextValue.Gv("companyId", this.Label);
            // text is what StringHelper2.O returns from the position just after the first "?" in
            // the URL.
            string text = StringHelper2.O(url, url.IndexOf("?") + 1);
            // Query tunneling starts when the whole URL is over 7500 characters or text is over
            // 3500. For example, a 5000-character URL carrying a 4000-character text is tunneled.
            // The URL is then cut by StringHelper2.U up to that "?", and text is sent as postdata.
            this.useQueryTunneling = (url.Length > 7500 || text.Length > 3500);
            if (this.useQueryTunneling)
            {
                url = StringHelper2.U(url, 0, url.IndexOf("?") + 1);
                RequestContextValue.Gv("queryTunneling", "true");
                RequestContextValue.Gv("postdata", text);
            }

            RequestContextValue.Gv("url", url);
            // The request runs with this instance as the sink, so ProcessRow is called back for
            // the response before the loop below runs.
            base.Context.Hc(new HttpRequestOperation(), this.RequestContextValue, this);
            // Rows deferred by ProcessRow when a time range was given are finished here.
            // ApplyExtraValues runs again first, so every deferred row gets the usage times that
            // SetUsageTimes stored, whatever order the response elements arrived in.
            using (ItemCursor<OperationContext> enumerator = this.pendingRows.X())
            {
                while (enumerator.MoveNext())
                {
                    OperationContext row = enumerator.get_Current();
                    this.ApplyExtraValues(row);

                    b.Lx().aD(row.Jk());
                    b.Lx().aa(row.JF());
                    b.Jo();
                }
            }
        }


		/// <summary>
		/// Processes a row of the response.
		/// </summary>
		/// <param name="b">An <see cref="OperationContext"/> containing the mapping information for the page
		/// currently being processed.</param>
		public void ProcessRow(OperationContext b)
		{
			bool b2 = false;
			string text = b.ar("repeatelementname");
			// boolean is true only for timeRange elements when the query itself gave a time range.
			bool boolean = StringHelper.hJ(text, "timeRange") && this.Executor.HasTimeRange();
			// Page statistics without time intervals get special handling: organization elements
			// are skipped, a timeRange element only records usage times, and totalPageStatistics
			// elements are mapped without the xpath prefix.
			if (this.isPageStatistics && !this.hasTimeIntervals)
			{
				if (StringHelper.hJ(text, "organization"))
				{
					return;
				}
				if (boolean)
				{
					this.SetUsageTimes(b);
					return;
				}
				b2 = StringHelper.hJ(text, "totalPageStatistics");
				this.SetCategoryAndType(b);
			}
            // IsCurrent is derived from whether endmonthyear_year passes the Tm check, through
            // StringHelper.Ak.
            base.Context.FM("IsCurrent", StringHelper.Ak(StringHelper.Tm(b.ar("endmonthyear_year"))));
			if (this.isFollowerStatistics)
			{
				// Follower statistics bypass the column mappings. Without a time range the counts
				// are handled by ProcessFollowerCounts. With a range, the follower gains are
				// copied, tagged followerGains, stamped with the timerange_start and timerange_end
				// values from the context, and passed to the context's Jo call at once.
				if (!this.Executor.HasTimeRange())
				{
					this.ProcessFollowerCounts(b);
				}
				else
				{
					b.Gv("organicfollowercount", b.ar("followergains_organicfollowergain"));
					b.Gv("paidfollowercount", b.ar("followergains_paidfollowergain"));
					b.Gv("category", "followerGains");
					base.Context.FM("UsageStartTime", base.Context.Lx().ar("timerange_start"));
					base.Context.FM("UsageEndTime", base.Context.Lx().ar("timerange_end"));
					base.Context.Jo();
				}
			}
			else
			{
				// Each column's source key is its Resource. A non-aggregate column without one
				// uses the prefixed xpath passed through StringHelper.Ax, and when that still
				// fails the Tm check the column name is used.
				foreach (ColumnMapping mapping in this.Rows)
				{
					string text2 = mapping.Resource;
					string text3 = mapping.Name;
					text = (b2 ? "" : this.xpathPrefix) + mapping.XPath;
					bool isAbsoluteXpath = mapping.IsAggregate;
					// The company_id value, when present, is copied to CommentCompanyId. This runs
					// once per mapping, with the same result each time.
					string text4 = b.ar("company_id");
					if (!StringHelper.Tm(text4))
					{
						b.Gv("CommentCompanyId", text4);
					}
					if (StringHelper.Tm(text2) && !isAbsoluteXpath)
					{
						text2 = StringHelper.Ax(text, "/", "_");
					}
					if (StringHelper.Tm(text2))
					{
						text2 = text3;
					}
					string text5 = b.ar(text2);
					b.Gv(text3, text5);
				}
				// hasTimeIntervals also turns true when the mirrored values contain a granularity
				// key. Only when it stays false is the context's granularity set to "Month".
				for (int i = 0; i < this.extraValues.i(); i++)
				{
					if (this.extraValues.ContainsKey("granularity"))
					{
						this.hasTimeIntervals = true;
						break;
					}
				}
				if (!this.hasTimeIntervals)
				{
					base.Context.FM("granularity", "Month");
				}
				// With a time range, rows are kept for the loop at the end of Execute3 and not
				// passed to Jo now. Otherwise the extra values are applied and Jo is called
				// immediately.
				if (this.Executor.HasTimeRange())
				{
					this.pendingRows.Add(b);
				}
				else
				{
					this.ApplyExtraValues(b);
					base.Context.Jo();
				}
			}
			// Extra values are applied to the row on every path that reaches here, including the
			// follower statistics paths.
			this.ApplyExtraValues(b);
		}
		#endregion

		#region Private Methods
		/// <summary>
		/// Sets the usage start and end time.
		/// </summary>
		/// <param name="b">An <see cref="OperationContext"/> containing the mapping information for the page
		/// currently being processed.</param>
		private void SetUsageTimes(OperationContext b)
		{
			// Values stored here in extraValues are applied to every later row, and to every
			// deferred row when Execute3 finishes.
			this.extraValues.V("UsageStartTime", b.ar("start"));
			this.extraValues.V("UsageEndTime", b.ar("end"));
		}

		private void ApplyExtraValues(OperationContext b)
		{
			// Each key in extraValues is written onto the row under the same name, replacing any
			// value the row already had for that key.
			EntryEnumerator enumerator = this.extraValues.n();
			while (enumerator.Ja())
			{
				string text = (string)enumerator.JD();
				string value = (string)this.extraValues.t(text);
				b.Gv(text, value);
			}
		}

		/// <summary>
		/// Processes the FollowerStatistics table rows.
		/// </summary>
		/// <param name="b">An <see cref="OperationContext"/> containing the mapping information for the page
		/// currently being processed.</param>
		private void ProcessFollowerCounts(OperationContext b)
		{
			// Counts are copied from the followercounts fields. The row is passed to Jo only when
			// followercounts_organicfollowercount is non-null.
			b.Gv("organicfollowercount", b.ar("followercounts_organicfollowercount"));
			b.Gv("paidfollowercount", b.ar("followercounts_paidfollowercount"));
			this.SetCategoryAndType(b);

			if (b.ar("followercounts_organicfollowercount") != null)
			{
                this.ApplyExtraValues(b);
                base.Context.Jo();
			}
		}

		/// <summary>
		/// Common processing for FollowerStatistics and CompanyPageStatistics table rows.
		/// </summary>
		/// <param name="b">An <see cref="OperationContext"/> containing the mapping information for the page
		/// currently being processed.</param>
		private void SetCategoryAndType(OperationContext b)
		{
			// category is the repeat element's name. followerCountsByAssociationType rows without
			// an associationType get type TOTAL first.
			b.Gv("category", b.ar("repeatelementname"));
			if (StringHelper.hJ(b.ar("repeatelementname"), "followerCountsByAssociationType") && b.ar("associationType") == null)
			{
				b.Gv("type", "TOTAL");
			}
			// The first non-null of associationType, country, function, industry, region,
			// seniority and staffCountRange becomes the type, so a row with both country and
			// region gets country. Function, industry and seniority go through MapFacetValue and
			// are written under "Type".
			if (b.ar("associationType") != null)
			{
				b.Gv("type", b.ar("associationType"));
			}
			else if (b.ar("country") != null)
			{
				b.Gv("type", b.ar("country"));
			}
			else if (b.ar("function") != null)
			{
				b.Gv("Type", this.MapFacetValue(b.ar("function"), "jobFunction"));
			}
			else if (b.ar("industry") != null)
			{
				b.Gv("Type", this.MapFacetValue(b.ar("industry"), "industry"));
			}
			else if (b.ar("region") != null)
			{
				b.Gv("type", b.ar("region"));
			}
			else if (b.ar("seniority") != null)
			{
				b.Gv("Type", this.MapFacetValue(b.ar("seniority"), "seniority"));
			}
			else
			{
				if (b.ar("staffCountRange") != null)
				{
					b.Gv("type", b.ar("staffCountRange"));
				}
			}
		}

		#region Implement IRecordOperation
		/// <summary>
		/// Gets the description.
		/// </summary>
		/// <returns></returns>
		public string GetDescription()
		{
			string result = null;
			return result;
		}

        #endregion
        #endregion
        #region Private Instance Field Members
        /// <summary>
        /// A flag to indicate that time intervals or a granularity were given.
        /// </summary>
        private bool hasTimeIntervals = false;
        /// <summary>
        /// The xpaths of the columns.
        /// </summary>
        private KeyedList<string, string> xpathOverrides = new KeyedList<string, string>();
        /// <summary>
        /// The values that are added to every row.
        /// </summary>
        private ElementMap extraValues = new ElementMap();
		private string xpathPrefix = "";
        private bool isPageStatistics = false;
        /// <summary>
        /// A flag to indicate the xpaths should be changed for the 'CompanyFollowerStatistics' table.
        /// </summary>
        private bool isFollowerStatistics = false;
        /// <summary>
        /// The rows that are returned after the request has completed.
        /// </summary>
        private ItemList<OperationContext> pendingRows = new ItemList<OperationContext>();
        private bool useQueryTunneling = false;
        #endregion
    }
    #endregion Class SelectOperation

	#region Class FollowerCountOperation
	/// <summary>
	/// Calls the Organization Follower Count API.
	/// </summary>
	class FollowerCountOperation : SqlSelectCommand, IRecordOperation, IOperationSink
	{

		#region Public Methods
		/// <summary>
		/// Builds the HTTP_URL from the user request.
		/// </summary>
		/// <param name="b">The execution context.</param>
		public void Execute2(ExecutionContext b)
		{
			Execute(b);

			string text = "https://api.solrolin.com";
			string text2 = b.ao("operationName");

			// Only getOrganizationFollowerCount builds a networkSizes URL, and it fails before any
			// request when organizationid fails the Tm check, naming the operation in the message.
			// Any other name sends the bare host URL.
			if (StringHelper.hJ(text2, "getOrganizationFollowerCount"))
			{
				if (StringHelper.Tm(b.ao("organizationid")))
				{
					throw ConnectorErrors.X("", "Company Id is required for table [{0}]. Make sure you specified the Company Id in the query or in the connection string. You can query the CompanyList table for a valid Company Id.", new object[]
					{
						text2
					});
				}
				text = text + "/rest/networkSizes/" + StringHelper.TV(b.ao("organizationid")) + "?edgeType=CompanyFollowedByMember";
				RequestContextValue.Gv("requesttype", "GET");
				RequestContextValue.Gv("relativexPath", "/json");
			}
			// string.Concat(false) yields "False", so both push settings are stored as that text.
			RequestContextValue.Gv("setPushRepeatElementName", string.Concat(false));
			RequestContextValue.Gv("setPushRepeatElementOrder", string.Concat(false));
			RequestContextValue.Gv("url", text);

			b.Hc(new HttpRequestOperation(), RequestContextValue, this);
		}
		#endregion
		#region Implement IOperationSink
		/// <summary>
		/// Processes the row.
		/// </summary>
		/// <param name="b">The processed row.</param>
		public void ProcessRow(OperationContext b)
		{
			// Each row returned by the networkSizes request goes straight to the context's Jo call
			// without any column mapping.
			this.Context.Jo();
		}
		#endregion
		#region Implement IRecordOperation
		/// <summary>
		/// Gets the description.
		/// </summary>
		/// <returns></returns>
		public string GetDescription()
		{
			string result = null;
			return result;
		}
		#endregion
	}
	#endregion

	#region Class TestConnectionOperation
	/// <summary>
	/// Class TestConnectionOperation requests the current member to test the connection.
	/// </summary>
	class TestConnectionOperation : SqlSelectCommand, IRecordOperation
	{
		/// <summary>
		/// Builds the query.
		/// </summary>
		/// <param name="b">The execution context.</param>
		public void Execute4(ExecutionContext b)
		{
			Execute(b);

			// A fixed request to the /rest/me path. It is started with FT and no sink, so this
			// class has no ProcessRow.
			string text = "https://api.solrolin.com/rest/me";
			RequestContextValue.Gv("elementMap", "/json/");
			RequestContextValue.Gv("relativexPath", "items");
			RequestContextValue.Gv("requesttype", "GET");
			RequestContextValue.Gv("url", text);

			b.FT(new HttpRequestOperation(), RequestContextValue);
		}
		#region Implement IRecordOperation
		/// <summary>
		/// Gets the description.
		/// </summary>
		/// <returns></returns>
		public string GetDescription()
		{
			string result = null;
			return result;
		}
		#endregion
	}
	#endregion

	#region Class OperationRegistry
	/// <summary>
	/// Class OperationRegistry contains the mapping between each operation and its class, and the provider options.
	/// </summary>
	class OperationRegistry
	{
		#region Public Static Fields
		/// <summary>
		/// operationname to class mapping
		/// </summary>
		public static KeyedList<string, Type> OperationTypes = new KeyedList<string, Type>();


		/// <summary>
		/// Starts as null and is not filled by the static constructor, unlike OperationTypes.
		/// </summary>
		public static KeyedList<string, Type> FallbackTypes = null;

		/// <summary>
		/// The options of the provider.
		/// </summary>
		public static OptionMap ConfigOptions = new OptionMap();


		#endregion Public Static Fields

		#region Constructors And Finalizers
		/// <summary>
		/// Initializes the <see cref="OperationRegistry"/> class.
		/// </summary>
		static OperationRegistry()
		{
			// The static constructor fills ConfigOptions and OperationTypes once, before first
			// use. The options only allow reads, enable paging and pushdown, require CompanyId as
			// an input column, and name TableColumnRegistrar as the column registrar type.
			ConfigOptions.i(ConfigKey.TimestampFormats, new string[]
			{
				"UNIX",
				"UNIXMILIS"
			});
			ConfigOptions.i(ConfigKey.TableExpression, ColumnCollection.C("-TableExprWithQuery"));
			ConfigOptions.i(ConfigKey.DefaultSelectClause, "*");
			ConfigOptions.i(ConfigKey.AllowWrites, false);
			ConfigOptions.i(ConfigKey.SupportsPaging, true);
			ConfigOptions.i(ConfigKey.CaseInsensitiveColumns, true);
			// Comment and UpdateId are the configured key column names.
			ConfigOptions.i(ConfigKey.KeyColumnNames, new string[]
			{
				"Comment",
				"UpdateId"
			});
			ConfigOptions.i(ConfigKey.SupportsPushdown, true);
			ConfigOptions.i(ConfigKey.ColumnRegistrarType, typeof(TableColumnRegistrar));
			ConfigOptions.i(ConfigKey.TypeInfo, SqlTypeInfo.drr);
			ConfigOptions.i(ConfigKey.RequiredInputColumns, new string[]
			{
				"CompanyId"
			});
			// Three operation keys are registered: SELECT goes to SelectOperation,
			// EXECUTEOPERATION to OperationDispatcher, and TESTCONNECTION to
			// TestConnectionOperation.
			OperationRegistry.OperationTypes.A("MELMETRO.SOLROLINADOOPS.SELECT", typeof(SelectOperation));
			OperationRegistry.OperationTypes.A("MELMETRO.SOLROLINADOOPS.EXECUTEOPERATION", typeof(OperationDispatcher));
			OperationRegistry.OperationTypes.A("MELMETRO.SOLROLINADOOPS.TESTCONNECTION", typeof(TestConnectionOperation));
		}
		#endregion Constructors And Finalizers

		#region Public Methods

		/// <summary>
		/// Creates the chain of request handlers.
		/// </summary>
		/// <param name="settings">The connection settings.</param>
		/// <param name="mode">The connector mode.</param>
		/// <returns></returns>
		public static CommandExecutor CreatePipeline(ConnectionSettings settings, ConnectorMode mode)
		{
			CommandExecutor requestPipe;
			CommandExecutor authPipe;
			CommandExecutor throttlePipe;
			CommandExecutor responsePipe;
			CommandExecutor outputPipe;
			// The chain is built from the inside out, each pipe wrapping the one created before
			// it, and the outermost OutputPipe is returned. ConnectorMode.L puts a RetryPipe
			// between AuthPipe and ThrottlePipe, and every other mode omits it.
			if (mode == ConnectorMode.L)
			{
				requestPipe = new BaseRequestPipe(settings, null);
				authPipe = new AuthPipe(settings, requestPipe);
				CommandExecutor retryPipe = new RetryPipe(settings, authPipe);
				throttlePipe = new ThrottlePipe(settings, retryPipe);
				responsePipe = new ResponsePipe(settings, throttlePipe);
				outputPipe = new OutputPipe(settings, responsePipe);
			}
			else
			{
				requestPipe = new BaseRequestPipe(settings, null);
				authPipe = new AuthPipe(settings, requestPipe);
				throttlePipe = new ThrottlePipe(settings, authPipe);
				responsePipe = new ResponsePipe(settings, throttlePipe);
				outputPipe = new OutputPipe(settings, responsePipe);
			}
			return outputPipe;
		}

		#endregion
	}
	#endregion
}
