/*
 * Splits a SuiteQL query over a numeric key column into page requests so no single query covers
 * more than countLimit rows. WriteChunks first runs an aggregate query that gets min, max and
 * count of the key. If the count fits, one group is used. Otherwise SplitIntoRanges cuts the key
 * span into countLimit-wide windows, batched into UNION ALL queries whose per-window counts are
 * packed by GroupRangesByLimit. Each group becomes an OR of key ranges, and page keys from start
 * to the row count are handed to the PageProvider. ShouldUseAnalytics decides beforehand whether
 * this splitting is used.
 */
using System;
namespace NetSuiteConnector {
	internal class RangeQueryPlanner {
		public sealed class SuiteQlRunner : NetSuiteRequest {
			public SuiteQlRunner(ConfigSource context, SearchRow request, DataConnection connection) {
				this.requestContext = context;
				requestRow = request;
				dataConnection = connection;
				InitializeCore(context, true);
			}
			protected override void OnInitialize(ConfigSource context) {
			}
			/// <summary>
			/// Sends the SQL as the q field of a JSON body, with the given limit and offset 0 in
			/// the URL. It returns one IdRange per result row.
			/// </summary>
			public ItemList<RangeQueryPlanner.IdRange> RunQuery(string sql, int limit) {
				string postData = new JsonPathRequest("/json/q", sql, RequestFormat.Json, false).ToString();
				QueryHelpers.ConfigureRequest(requestRow, dataConnection, postData);
				requestRow.SetValue("url", QueryHelpers.BuildSuiteQlUrl(dataConnection.GetStringProperty(ProviderConstants2.AccountIdSetting), limit, 0));
				QueryResponseReader reader = new QueryResponseReader();
				RangeQueryPlanner.RangeResultCollector collector = new RangeQueryPlanner.RangeResultCollector();
				ExecuteSync(reader, requestContext, requestRow, collector);
				ItemList<RangeQueryPlanner.IdRange> ranges = collector.GetResults();
				return ranges;
			}
			private readonly ConfigSource requestContext;
			private readonly SearchRow requestRow;
			private readonly DataConnection dataConnection;
		}
		/// <summary>
		/// Turns each result row into an IdRange. It reads the min, max and count columns, which
		/// CreateAggregate names that way, and copies every column into extra fields.
		/// </summary>
		public sealed class RangeResultCollector : IResultSink {
			public ItemList<RangeQueryPlanner.IdRange> GetResults() {
				ItemList<RangeQueryPlanner.IdRange> ranges = results;
				return ranges;
			}
			public void AddRow(SearchRow row) {
				// A missing or unparsable count, min or max becomes 0.
				int count = StringUtil.ParseInt(row.GetValue("count"), 0);
				long min = StringUtil.ParseLong(row.GetValue("min"), 0L);
				long max = StringUtil.ParseLong(row.GetValue("max"), 0L);
				ConnectionStringDictionary fields = new ConnectionStringDictionary();
				string[] names = row.GetNames();
				for (int j = 0; j < names.Length; j++) {
					string name = names[j];
					// The extra fields are what IsAnalyticsConnectEnabled reads isactive from.
					// Null values are stored as "".
					fields.Set(name, StringUtil.ValueOrDefault(row.GetValue(name), ""));
				}
				results.Add(new RangeQueryPlanner.IdRange(min, max, count, fields));
			}
			private readonly ItemList<RangeQueryPlanner.IdRange> results = new ItemList<RangeQueryPlanner.IdRange>();
		}
		/// <summary>
		/// Describes an inclusive key span and its row count. SplitIntoRanges uses a count of -1
		/// while the count is still unknown.
		/// </summary>
		public sealed class IdRange {
			public long GetStartId() {
				long value = this.startId;
				return value;
			}
			public long GetEndId() {
				long value = this.endId;
				return value;
			}
			public int GetRowCount() {
				int value = this.rowCount;
				return value;
			}
			public ConnectionStringDictionary GetExtraFields() {
				ConnectionStringDictionary value = this.extraFields;
				return value;
			}
			public IdRange(long startId, long endId, int rowCount) : this(startId, endId, rowCount, new ConnectionStringDictionary()) {
			}
			public IdRange(long startId, long endId, int rowCount, ConnectionStringDictionary extraFields) {
				this.startId = startId;
				this.endId = endId;
				this.rowCount = rowCount;
				this.extraFields = extraFields;
			}
			private readonly long startId;
			private readonly long endId;
			private readonly int rowCount;
			private ConnectionStringDictionary extraFields;
		}
		private readonly DataConnection connection;
		private readonly PageProvider pageProvider;
		private readonly int countLimit;
		private readonly int maxUnionStatements;
		private bool keepGoing;
		/// <summary>
		/// Set by ShouldUseAnalytics and read back through IsEnabled.
		/// </summary>
		private bool analyticsEnabled = false;
		/// <summary>
		/// Holds the rendered, unsplit SQL when ShouldUseAnalytics picks a single query.
		/// </summary>
		private string lastFilter = "";
		public void SetKeepGoing(bool value) {
			this.keepGoing = value;
		}
		public RangeQueryPlanner(DataConnection connection, PageProvider pageProvider) {
			this.connection = connection;
			this.pageProvider = pageProvider;
			this.countLimit = QueryHelpers.GetCountLimit(connection);
			this.maxUnionStatements = QueryHelpers.GetMaxUnionStatements(connection);
		}
		public void WriteChunks(SqlParser query, RangeQueryPlanner.SuiteQlRunner runner, Expression keyColumn, int maxRows, int start, int step) {
			// This aggregate query yields one row of min, max and count for the key. When maxRows
			// is positive, only ROWNUM start..maxRows is counted.
			string sql = RenderSql(ApplyRangeFilter(query.Clone(), null, keyColumn, true, maxRows, start));
			// The renderer double-quotes identifiers. Here the quotes are removed around the
			// lower-cased key column name.
			if (sql.Contains(keyColumn.GetName().ToLower())) {
				sql = StringUtil.ReplaceText(sql, "\"" + keyColumn.GetName().ToLower() + "\"", keyColumn.GetName().ToLower());
			}
			// The first row is taken as the totals for the whole key span.
			RangeQueryPlanner.IdRange total = runner.RunQuery(sql, 1).Get(0);
			ItemList<ItemList<RangeQueryPlanner.IdRange>> groups;
			if (total.GetRowCount() <= this.countLimit) {
				groups = new ItemList<ItemList<RangeQueryPlanner.IdRange>>();
				ItemList<RangeQueryPlanner.IdRange> single = new ItemList<RangeQueryPlanner.IdRange>();
				single.Add(total);
				groups.Add(single);
			} else {
				ItemList<SelectQuery> rangeQueries = this.SplitIntoRanges(total, query, keyColumn);
				ItemList<RangeQueryPlanner.IdRange> ranges = new ItemList<RangeQueryPlanner.IdRange>();
				using (StringEnumerator<SelectQuery> queryEnumerator = rangeQueries.Enumerate()) {
					while (queryEnumerator.MoveNext()) {
						SelectQuery rangeQuery = queryEnumerator.Current;
						ItemList<RangeQueryPlanner.IdRange> found = runner.RunQuery(RenderSql(rangeQuery), this.maxUnionStatements);
						using (StringEnumerator<RangeQueryPlanner.IdRange> rangeEnumerator = found.Enumerate()) {
							while (rangeEnumerator.MoveNext()) {
								RangeQueryPlanner.IdRange range = rangeEnumerator.Current;
								ranges.Add(range);
							}
						}
					}
				}
				// Windows are merged into groups whose summed counts stay within countLimit.
				groups = this.GroupRangesByLimit(ranges);
			}
			using (StringEnumerator<ItemList<RangeQueryPlanner.IdRange>> groupEnumerator = groups.Enumerate()) {
				while (groupEnumerator.MoveNext()) {
					ItemList<RangeQueryPlanner.IdRange> group = groupEnumerator.Current;
					string groupSql = RenderSql(BuildRangeCondition(query.Clone(), group, keyColumn, false));
					int num = 0;
					using (StringEnumerator<RangeQueryPlanner.IdRange> rangeEnumerator = group.Enumerate()) {
						while (rangeEnumerator.MoveNext()) {
							RangeQueryPlanner.IdRange range = rangeEnumerator.Current;
							num += range.GetRowCount();
						}
					}
					// A positive maxRows caps how many rows the pages of each group cover.
					if (maxRows > 0 && maxRows < num) {
						num = maxRows;
					}
					// One page key is added per step, inclusive of num. For example, start 1, step
					// 1000 and num 2500 give pages at 1, 1001 and 2001, all sharing the group's
					// SQL.
					for (int i = start ;  i <= num ; i += step) {
						this.pageProvider.AddPage(QueryHelpers.BuildEvdefenRow(groupSql, i, false));
					}
				}
			}
		}
		/// <summary>
		/// Returns true when the query should be split by key ranges. It returns false when
		/// SuiteAnalytics Connect is on, there is no key column, or the query has GROUP BY; in that
		/// case the whole query is rendered unsplit into lastFilter.
		/// </summary>
		public bool ShouldUseAnalytics(RangeQueryPlanner.SuiteQlRunner runner, Expression keyColumn, SqlParser query) {
			bool singleQuery = this.IsAnalyticsConnectEnabled(runner);
			this.analyticsEnabled = singleQuery;
			if (!singleQuery) {
				singleQuery = keyColumn == null || query.GetSelect().GetGroupBy().GetCount() > 0;
			}
			if (singleQuery) {
				this.lastFilter = RenderSql(this.BuildRangeCondition(query.Clone(), null, keyColumn, false));
			}
			return !singleQuery;
		}
		public string GetLastFilter() {
			return this.lastFilter;
		}
		private bool IsAnalyticsConnectEnabled(RangeQueryPlanner.SuiteQlRunner runner) {
			bool enabled = this.connection.GetBoolSetting("AccountSupportsSuiteAnalyticsConnect", false);
			bool autoDetect = this.connection.GetBoolSetting("__autoDetectSuiteAnalyticsConnectEnabled", true);
			// Auto-detection runs only when the setting is not already true. It is on unless
			// __autoDetectSuiteAnalyticsConnectEnabled is false.
			if (!enabled && autoDetect) {
				try {
					string sql = "SELECT CompanyFeatureSetup.isactive FROM CompanyFeatureSetup where id = 'SUITEANALYTICSCONNECT'";

					ItemList<RangeQueryPlanner.IdRange> rows = runner.RunQuery(sql, 1);
					if (rows.GetCount() > 0) {
						enabled = StringUtil.ParseBool((string)rows.Get(0).GetExtraFields().Get("isactive"), false);
					}
				} catch (SuiteQlException ex) {
					if (this.connection.GetRequestContext() != null) {
						this.connection.GetRequestContext().Log(5, LogCategory.Query, ex);
					}
				}
			}
			return enabled;
		}
		/// <summary>
		/// Picks the first key column of the statement's own table whose data type is 11 or 12. It
		/// returns it qualified with the query's table alias, or null when none matches.
		/// </summary>
		public static Expression FindPrimaryKeyColumn(SqlParser query, ColumnList columns) {
			string tableName = query.GetStatement().GetTableName();
			string alias = query.GetStatement().GetTable().GetAlias();
			ColumnDescriptor keyColumn = null;
			for (int i = 0; i < columns.GetCount(); i++) {
				ColumnDescriptor column = columns.Get(i);
				if (column.IsKey() && StringUtil.EqualsIgnoreCase(column.GetTableName(), tableName) && (column.GetDataType() == 11 || column.GetDataType() == 12)) {
					keyColumn = column;
					break;
				}
			}
			if (keyColumn == null) {
				return null;
			}
			return new ColumnReference(TableSource.Create((string)null, (string)null, keyColumn.GetTableName()).As(alias).GetName(), keyColumn.GetColumnName());
		}
		/// <summary>
		/// Cuts [start, end] into windows countLimit ids wide. Each window becomes an aggregate
		/// query, and they are chained into left-nested UNION ALL queries of at most
		/// maxUnionStatements parts. Example: ids 1..250000 with a limit of 100000 give 1..100000,
		/// 100001..200000 and 200001..250000 in one batch.
		/// </summary>
		public ItemList<SelectQuery> SplitIntoRanges(RangeQueryPlanner.IdRange total, SqlParser query, Expression keyColumn) {
			ItemList<SelectQuery> queries = new ItemList<SelectQuery>();
			long rangeStart = total.GetStartId();
			int i = 0;
			ItemList<RangeQueryPlanner.IdRange> ranges = null;
			QueryWrapper union = null;
			while (rangeStart <= total.GetEndId()) {
				long rangeEnd = System.Math.Min(rangeStart + (long)this.countLimit - 1L, total.GetEndId());
				ranges = new ItemList<RangeQueryPlanner.IdRange>();
				ranges.Add(new RangeQueryPlanner.IdRange(rangeStart, rangeEnd, -1));
				SelectQuery rangeQuery = BuildRangeCondition(query.Clone(), ranges, keyColumn, true);
				// A new wrapper first holds one query. The second query fills its empty slot, and
				// each later query wraps the existing union as the left side.
				if (union == null) {
					union = new QueryWrapper(rangeQuery, new SqlWriter());
					union.SetKind(OrderDirection.UnionAll);
				} else {
					if (union.GetSecond() == null) {
						union.SetSecond(rangeQuery);
					} else {
						union = new QueryWrapper(union, new SqlWriter());
						union.SetKind(OrderDirection.UnionAll);
						union.SetSecond(rangeQuery);
					}
				}
				rangeStart = rangeEnd + 1L;
				i++;
				// The batch is emitted when it reaches maxUnionStatements or the last window. A
				// wrapper with only one query is emitted as that plain query.
				if (i == this.maxUnionStatements || rangeStart > total.GetEndId()) {
					if (union.GetSecond() == null) {
						queries.Add(union.GetFirst());
					} else {
						queries.Add(union);
					}
					i = 0;
					union = null;
				}
			}
			return queries;
		}
		/// <summary>
		/// Packs ranges greedily, in order, while the running count stays within countLimit, and
		/// skips ranges with zero rows. Example: with a limit of 100000, counts 60000, 30000 and
		/// 50000 give [60000, 30000] and [50000].
		/// </summary>
		public ItemList<ItemList<RangeQueryPlanner.IdRange>> GroupRangesByLimit(ItemList<RangeQueryPlanner.IdRange> ranges) {
			ItemList<ItemList<RangeQueryPlanner.IdRange>> groups = new ItemList<ItemList<RangeQueryPlanner.IdRange>>();
			ItemList<RangeQueryPlanner.IdRange> group = new ItemList<RangeQueryPlanner.IdRange>();
			int j = 0;
			using (StringEnumerator<RangeQueryPlanner.IdRange> enumerator = ranges.Enumerate()) {
				while (enumerator.MoveNext()) {
					RangeQueryPlanner.IdRange range = enumerator.Current;
					bool flag = range.GetRowCount() == 0;
					if (flag) {
						continue;
					}
					flag = (j + range.GetRowCount() <= this.countLimit);
					if (flag) {
						j += range.GetRowCount();
						group.Add(range);
					} else {
						groups.Add(group);
						group = new ItemList<RangeQueryPlanner.IdRange>();
						group.Add(range);
						j = range.GetRowCount();
					}
				}
			}
			bool hasRemaining = group.GetCount() > 0;
			if (hasRemaining) {
				groups.Add(group);
			}
			return groups;
		}
		public SelectQuery BuildRangeCondition(SqlParser query, ItemList<RangeQueryPlanner.IdRange> ranges, Expression keyColumn, bool aggregate) {
			SelectQuery select = this.ApplyRangeFilter(query, ranges, keyColumn, aggregate, -1, -1);
			return select;
		}
		/// <summary>
		/// Works on a clone of the statement. With aggregate set, the columns become min, max and
		/// count of the key, and ORDER BY is dropped. A non-null ranges list adds key &gt;= start
		/// AND key &lt;= end per range, joined by OR.
		/// </summary>
		public SelectQuery ApplyRangeFilter(SqlParser query, ItemList<RangeQueryPlanner.IdRange> ranges, Expression keyColumn, bool aggregate, int maxRows, int start) {
			SelectQuery select = (SelectQuery)query.GetStatement().Clone();
			if (aggregate) {
				string alias = (StringUtil.IsNullOrEmptyText(select.GetTable().GetAlias()) ? select.GetTable().GetName() : select.GetTable().GetAlias());
				// For a positive maxRows the select is wrapped twice. The inner select adds ROWNUM
				// as RN and the key, and the middle select keeps RN between start and maxRows. The
				// outer select gets the original alias or table name, so the key column's
				// qualifier still resolves.
				if (maxRows > 0) {
					select.GetColumns().Clear();
					select.GetColumns().Add(new SelectItem("RN", new ReferenceValue(ValueKind.None, "ROWNUM")));
					select.GetColumns().Add(keyColumn);
					SqlParser rowNumberQuery = SqlParser.Parse("select * from dummy");
					rowNumberQuery.GetStatement().SetFrom(TableSource.FromSubquery(select).Build());
					ColumnReference rowNumber = new ColumnReference("RN");
					BinaryOperation lowerBound = new BinaryOperation(rowNumber, OperatorKind.GreaterOrEqual, new NumericLiteral(string.Concat(start)));
					BinaryOperation upperBound = new BinaryOperation(rowNumber, OperatorKind.LessOrEqual, new NumericLiteral(string.Concat(maxRows)));
					rowNumberQuery.GetSelect().SetWhere(new LogicalCondition(lowerBound, ConditionOperator.And, upperBound));
					select = rowNumberQuery.GetSelect();
					SqlParser outerQuery = SqlParser.Parse("select * from dummy");
					outerQuery.GetStatement().SetFrom(TableSource.FromSubquery(select).WithAlias(alias).Build());
					select = outerQuery.GetSelect();
				}
				select.GetColumns().Clear();
				select.GetColumns().Add(this.CreateAggregate("min", keyColumn));
				select.GetColumns().Add(this.CreateAggregate("max", keyColumn));
				select.GetColumns().Add(this.CreateAggregate("count", keyColumn));
				select.GetOrderBy().Clear();
			}
			if (ranges != null) {
				LogicalCondition condition = null;
				using (StringEnumerator<RangeQueryPlanner.IdRange> enumerator = ranges.Enumerate()) {
					while (enumerator.MoveNext()) {
						RangeQueryPlanner.IdRange range = enumerator.Current;
						if (range != null) {
							BinaryOperation lower = new BinaryOperation(keyColumn, OperatorKind.GreaterOrEqual, new ReferenceValue(ValueKind.Number, string.Concat(range.GetStartId())));
							BinaryOperation upper = new BinaryOperation(keyColumn, OperatorKind.LessOrEqual, new ReferenceValue(ValueKind.Number, string.Concat(range.GetEndId())));
							LogicalCondition bounds = new LogicalCondition(lower, ConditionOperator.And, upper);
							if (condition == null) {
								condition = bounds;
							} else {
								condition = new LogicalCondition(condition, ConditionOperator.Or, bounds);
							}
						}
					}
				}
				select.AddCondition(condition);
			}
			return select;
		}
		public static string RenderSql(StatementMetadata statement) {
			string result;
			try {
				SqlWriter writer = new SqlWriter();
				// Identifiers are written in double quotes and parameters as @name.
				QuoteFormat format = new QuoteFormat("\"{0}\"", "@{0}", false, false, false, false, false);
				format.SetEnabled(true);
				writer.SetQuoteFormat(format);
				SqlRenderer renderer = SqlRenderer.Create(writer);
				result = renderer.Render(statement);
			} catch (Exception ex) {
				// Any rendering error is rethrown as a SuiteQlException with code "500".
				throw new SuiteQlException("500", StringUtil.GetMessage(ex));
			}
			return result;
		}
		private FunctionCall CreateAggregate(string name, Expression argument) {
			// The alias equals the function name, giving result columns min, max and count.
			FunctionCall call = this.CreateAggregate(name, name, argument);
			return call;
		}
		private FunctionCall CreateAggregate(string name, string alias, Expression argument) {
			ExpressionList<SearchFilter> arguments = new ExpressionList<SearchFilter>();
			arguments.Add(argument);
			FunctionCall call = new FunctionCall(name, alias, arguments);
			return call;
		}
		public bool IsEnabled() {
			return this.analyticsEnabled;
		}
	}
}
