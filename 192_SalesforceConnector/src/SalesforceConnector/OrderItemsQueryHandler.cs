/*
 * Plans how a query against an order-items object is split between the remote service and local
 * evaluation, overriding the planning hooks of the base ServiceCatalog. BuildQuery must run first:
 * it stores the statement, creates the QueryStatementAdapter and sets the per-table flags that
 * every other hook reads. The hooks then record their findings in shared fields (traversal cache,
 * aggregate and function flags, tree support), and NeedsSecondPass combines them. Whatever cannot
 * be sent to the server is marked unhandled with a clause type, which turns the result into a
 * partially handled one. Errors from the filter traversal are held back and rethrown by Execute.
 */
using System;

namespace SalesforceConnector
{
	internal class OrderItemsQueryHandler : ServiceCatalog
	{
		/// <summary>
		/// Command being planned; set by BuildQuery and read by the other hooks.
		/// </summary>
		private ICommand statement;

		/// <summary>
		/// Failure captured by TryTraverseEntities; Execute throws it after the base execution
		/// returns.
		/// </summary>
		private OperationFailedException pendingError;

		/// <summary>
		/// Builds the server-side clauses for the statement; created in BuildQuery, so hooks called
		/// before it would see null.
		/// </summary>
		private QueryStatementAdapter adapter;

		public override QueryResult Execute(StatementInfo request)
		{
			// Both flags are read before base.Execute so the hooks it reaches see the current
			// connection settings; picklist translation defaults to off.
			this.translatePicklists = DataUtils.ParseBool(this.Connection.GetProperty("TranslatePickListFields"), false);
			this.isBatchQuery = BatchQueryKeys.HasBatchInfo((ConnectionHandle)this.Connection, BatchQueryKeys.GetBatchKeyFor(request.GetQuery().GetText()));
			QueryResult result;
			// When the caller reports that the Id limit was exceeded, nothing is executed: the
			// ORDER BY is left to local processing and a partially handled result is returned.
			if (request.GetParameters().ContainsKey("exceededIdLimitError") && (bool)request.GetParameters().Get("exceededIdLimitError"))
			{
				this.MarkUnhandled(request.GetQuery().GetStatement().GetSelect().GetOrderBy(), ClauseType.Aggregate);
				result = this.CreateResult(QueryResultCode.PartiallyHandled);
			}
			else
			{
				QueryResult baseResult = base.Execute(request);
				if (this.pendingError != null)
				{
					// Raised here rather than inside TryTraverseEntities, whose own catch turns
					// the error into a false answer.
					throw this.pendingError;
				}
				result = baseResult;
			}
			return result;
		}

		/// <summary>
		/// Answers whether a selected column can be fetched from the server. REST order items and
		/// report tables are never handled column by column.
		/// </summary>
		protected internal override bool CanHandleField(ColumnEntry field)
		{
			if (this.isOrderItemsRest || this.reportEnabled)
			{
				return false;
			}
			try
			{
				if (field is FunctionExpression)
				{
					// In a batch query only the internal batch-id function column is accepted;
					// other functions are refused without reaching the base check.
					if (this.isBatchQuery)
					{
						return BatchQueryKeys.IsInternalBatchId(field.GetName());
					}
					// Registers the function with the adapter's paging info; if that throws a SOAP
					// fault the field is refused. The flag set next later blocks a second pass
					// unless an aggregate was pushed.
					this.adapter.GetPagingInfo().Add(this.statement, (FunctionExpression)field, new SqlBuilder());
					this.hasFunctionColumns = true;
				}
				else if (field is ComputedColumn)
				{
					return false;
				}
				return base.CanHandleField(field);
			}
			catch (SoapFaultException)
			{
				return false;
			}
		}

		/// <summary>
		/// Validates the join tree once per handler; only a pass that reaches the end sets
		/// treeChecked, so an early return lets the check run again on the next call.
		/// </summary>
		protected internal override bool ValidateTree(JoinEntry join)
		{
			if (this.isOrderItemsRest || this.reportEnabled)
			{
				return false;
			}
			try
			{
				if (!this.treeChecked)
				{
					this.adapter.EnsureLoaded();
					this.hasAggregates = this.adapter.HasAggregates();
					if (this.hasAggregates && this.isBatchQuery)
					{
						// Aggregates cannot be combined with a batch query, so the whole join goes
						// to local evaluation.
						this.MarkUnhandled(join, ClauseType.Join);
						return false;
					}
					foreach (object value in this.adapter.GetBindValues())
					{
						if (value is JoinEntry)
						{
							// Joins that the adapter placed among its bind values cannot be sent,
							// so each one is marked unhandled and the result becomes partial.
							this.CreateResult(QueryResultCode.PartiallyHandled);
							this.MarkUnhandled(value, ClauseType.Join);
						}
					}
					if (this.hasAggregates)
					{
						// The table map is only built when picklists are translated; the picklist
						// test below also requires that flag, so it never sees a null map.
						LookupMap<string, FieldTable> tables = null;
						if (this.translatePicklists)
						{
							tables = new LookupMap<string, FieldTable>();
							tables.Add(((ObjectReference)this.statement).GetName(), QueryMetadata.GetFieldTableFor(this.Connection, this.statement.GetTableReference()));
						}
						foreach (ColumnEntry column in this.statement.GetColumns())
						{
							if (column is FunctionExpression)
							{
								// With aggregates, any function column, translated picklist column
								// or ORDER BY makes the tree unsupported; the assignment also
								// records this for NeedsSecondPass.
								return this.treeSupported = false;
							}
							if (column is AllDayEventField && this.translatePicklists)
							{
								// Each further table is loaded once and cached under its resolved
								// name.
								string key = DataUtils.ResolveTableName(column.GetTableName(), ((ObjectReference)this.statement).GetName());
								if (tables != null)
								{
									if (!tables.ContainsKey(key))
									{
										tables.Add(key, QueryMetadata.GetFieldTable(this.Connection, key));
									}
									if (SalesforceDataLoader.IsPicklistField(tables.Get(key), key, column.GetName()))
									{
										return this.treeSupported = false;
									}
								}
							}
						}
						if (this.statement.GetOrderBy() != null && this.statement.GetOrderBy().GetCount() > 0)
						{
							return this.treeSupported = false;
						}
					}
					this.treeChecked = true;
				}
				return this.treeSupported = true;
			}
			catch (SoapFaultException)
			{
				return this.treeSupported = false;
			}
		}

		/// <summary>
		/// A filter is accepted only if the adapter's sort info writes some text for it; any
		/// exception or empty output means it is evaluated locally.
		/// </summary>
		protected internal override bool CanEvaluateFilter(Literal filter)
		{
			if (this.isOrderItemsRest || this.reportEnabled)
			{
				return false;
			}
			SqlBuilder builder = new SqlBuilder();
			try
			{
				this.adapter.GetSortInfo().Write(filter, builder);
			}
			catch (Exception)
			{
				return false;
			}
			return builder.GetLength() > 0;
		}

		protected internal override bool TryServerAggregate(Expression expression)
		{
			if (this.isOrderItemsRest || this.reportEnabled || this.isBatchQuery)
			{
				return false;
			}
			try
			{
				// Server aggregation is on unless the connection turns it off, but Tooling API
				// objects never use it.
				if (DataUtils.ParseBool(this.Connection.GetProperty("ServerSideAggregation"), true))
				{
					if (this.IsToolingApiObject())
					{
						return false;
					}
					string groupClause = this.adapter.GetGroupClause();
					// A non-empty GROUP BY means the aggregate goes to the server; the expression
					// tree is marked as an aggregate clause and aggregatePushed lets
					// NeedsSecondPass allow the pass even with function columns.
					if (groupClause.Length > 0)
					{
						this.MarkUnhandledTree(expression, ClauseType.Aggregate);
						this.aggregatePushed = true;
						return true;
					}
				}
			}
			catch (SoapFaultException)
			{
			}
			return false;
		}

		protected internal override bool TryApplyLimit(CriteriaNode node)
		{
			if (this.isOrderItemsRest || this.reportEnabled || this.isBatchQuery)
			{
				return false;
			}
			try
			{
				// A limit is only pushed when the statement has an ORDER BY; otherwise the limit
				// node is left for local handling.
				if (this.statement.GetOrderBy() == null || this.statement.GetOrderBy().GetCount() == 0)
				{
					this.MarkUnhandled(node, ClauseType.Limit);
					return false;
				}
				// The order clause is built only so that a SOAP fault surfaces here and sends
				// control to the catch; its text is not used.
				this.adapter.GetOrderClause();
				this.MarkUnhandledTree(((QueryEntry)this.statement).GetWhere(), ClauseType.Limit);
				return true;
			}
			catch (SoapFaultException)
			{
				this.MarkUnhandled(node, ClauseType.Limit);
				return false;
			}
		}

		protected internal override bool TryTraverseEntities(Expression expression)
		{
			if (this.reportEnabled)
			{
				return false;
			}
			// REST order items only accept filters that are plain OrderId equality conditions
			// joined by AND.
			if (this.isOrderItemsRest)
			{
				try
				{
					return this.IsOrderIdFilter(expression, false);
				}
				catch (SoapFaultException)
				{
					return false;
				}
			}
			// The first call decides for all later ones, whatever expression they pass; the
			// finally block sets the flag even when the call returns early.
			if (this.traversalDone)
			{
				return this.traversalResult;
			}
			try
			{
				if (!(expression is RequestContext))
				{
					try
					{
						if (this.IsToolingApiObject())
						{
							// Returning here still runs the finally, so traversalResult keeps its
							// false default and later calls return false too.
							return false;
						}
					}
					catch (Exception)
					{
						return false;
					}
				}
				// Building the WHERE clause is what can fail; its text is discarded and only the
				// exception matters.
				this.adapter.GetWhereClause();
				this.MarkUnhandledTree(this.statement.GetFilter(), ClauseType.Filter);
				return this.traversalResult = true;
			}
			catch (Exception ex)
			{
				if (ex is OperationFailedException)
				{
					// Only OperationFailedException is kept for Execute to rethrow; any other
					// exception just makes the answer false.
					this.pendingError = (OperationFailedException)ex;
				}
				return this.traversalResult = false;
			}
			finally
			{
				this.traversalDone = true;
			}
		}

		/// <summary>
		/// Walks AND/OR nodes, wrappers and comparisons; the first node found among the adapter's
		/// bind values is marked unhandled with the given clause, and its children are not visited.
		/// Null and other node kinds stop the walk.
		/// </summary>
		private void MarkUnhandledTree(Expression expression, ClauseType clause)
		{
			if (expression == null)
			{
				return;
			}
			if (this.adapter.GetBindValues().Contains(expression))
			{
				this.CreateResult(QueryResultCode.PartiallyHandled);
				this.MarkUnhandled(expression, clause);
			}
			else if (expression is LogicalExpression)
			{
				this.MarkUnhandledTree(((LogicalExpression)expression).GetLeft(), clause);
				this.MarkUnhandledTree(((LogicalExpression)expression).GetRight(), clause);
			}
			else if (expression is CriteriaWrapper)
			{
				this.MarkUnhandledTree(((CriteriaWrapper)expression).GetInner(), clause);
			}
			else if (expression is RequestContext)
			{
				this.MarkUnhandledTree(((RequestContext)expression).GetLeft(), clause);
				this.MarkUnhandledTree(((RequestContext)expression).GetRight(), clause);
			}
		}

		private bool IsOrderIdFilter(Expression expression, bool nested)
		{
			bool result;
			if (expression is LogicalExpression)
			{
				LogicalExpression logical = (LogicalExpression)expression;
				LogicalOperator logicalOperator = logical.GetOperator();
				bool leftMatches = false;
				bool rightMatches = false;
				// Only AND is descended; for any other operator both sides stay false, so OR
				// yields false.
				if (logicalOperator == LogicalOperator.And)
				{
					leftMatches = this.IsOrderIdFilter(logical.GetLeft(), nested);
					rightMatches = this.IsOrderIdFilter(logical.GetRight(), nested);
				}
				result = rightMatches && leftMatches;
			}
			else if (expression is CriteriaWrapper)
			{
				// Anything inside a wrapper is checked with nested set, which makes every leaf
				// under it fail.
				result = this.IsOrderIdFilter(((CriteriaWrapper)expression).GetInner(), true);
			}
			else
			{
				RequestContext condition = (RequestContext)expression;
				ComparisonOperator comparison = condition.GetOperator();
				FieldValueCollector leftValues = new FieldValueCollector();
				FieldValueCollector rightValues = new FieldValueCollector();
				FieldTable fields = QueryMetadata.GetFieldTable(this.Connection, ((ObjectReference)this.statement).GetName());
				if (QueryMetadata.ParseComparison(condition, leftValues, rightValues, fields, comparison, null))
				{
					// For example OrderId = 'a' passes, while OrderId != 'a' or (OrderId = 'a')
					// does not.
					result = DataUtils.EqualsIgnoreCase(leftValues.GetFieldName(), "OrderId") && comparison == ComparisonOperator.Equal && !nested;
				}
				else
				{
					result = false;
				}
			}
			return result;
		}

		private bool IsToolingApiObject()
		{
			// Only with the usetoolingapi connection property set; the table name is resolved the
			// same way as in display-name mode before the case-insensitive match.
			if (DataUtils.ParseBool(this.Connection.GetProperty("usetoolingapi"), false))
			{
				foreach (string value in this.toolingApiObjects)
				{
					if (DataUtils.EqualsIgnoreCase(value, SalesforceDataLoader.ResolveObjectName(this.useDisplayNames, this.Connection, ((ObjectReference)this.statement).GetName())))
					{
						return true;
					}
				}
			}
			return false;
		}

		protected internal override QueryResult BuildQuery(ICommand command)
		{
			this.statement = command;
			// The adapter and flags are set before base.BuildQuery so that any override it invokes
			// sees this statement's state.
			this.adapter = new QueryStatementAdapter(this.Connection, command, true);
			this.useDisplayNames = ((ConnectionHandle)this.Connection).GetBoolProperty("StripCustomSuffix", false) || ((ConnectionHandle)this.Connection).GetBoolProperty("UseDisplayNames", false);
			string tableName = ((ObjectReference)this.statement).GetName().ToLower();
			this.isOrderItemsRest = DataUtils.EqualsIgnoreCase(tableName, "OrderItemsRest");
			try
			{
				// A SOAP fault here leaves reporting off for the table.
				this.reportEnabled = ReportHelper.IsReportEnabled((ConnectionHandle)this.Connection, tableName);
			}
			catch (SoapFaultException)
			{
			}
			PagedQueryResult result = (PagedQueryResult)base.BuildQuery(command);
			LookupMap<object, object> nextRecordInfo = this.GetNextRecordInfo();
			// When paging state exists, the batcher reduces the filters and the ones it selects
			// are left to local evaluation.
			if (nextRecordInfo != null && nextRecordInfo.GetCount() > 0)
			{
				try
				{
					ExpressionBatcher batcher = new ExpressionBatcher((ConnectionHandle)this.Connection, nextRecordInfo, this.adapter);
					batcher.ReduceFilters();
					foreach (Expression filter in batcher.GetSelectedFilters())
					{
						this.MarkUnhandledTree(filter, ClauseType.Filter);
					}
					if (nextRecordInfo.GetCount() > 0)
					{
						result.SetCode(QueryResultCode.PartiallyHandled);
					}
					QueryResultCode code = result.GetCode();
					// Offset and limit are copied only for handled or partially handled results.
					if (code == QueryResultCode.PartiallyHandled || code == QueryResultCode.Handled)
					{
						result.SetOffset(this.Offset);
						result.SetLimit(this.Limit);
					}
					result.SetNextRecordInfo(nextRecordInfo);
				}
				catch (SoapFaultException)
				{
				}
			}
			return result;
		}

		protected internal override bool NeedsSecondPass(Expression expression)
		{
			if (this.isOrderItemsRest || this.reportEnabled)
			{
				return false;
			}
			try
			{
				if (this.IsToolingApiObject() || (this.hasFunctionColumns && !this.aggregatePushed))
				{
					return false;
				}
			}
			catch (Exception)
			{
				return false;
			}
			// Example: with a supported tree and aggregates present this is false; if either is
			// missing a second pass is requested.
			return !this.treeSupported || !this.hasAggregates;
		}

		protected internal override void ProcessField(Expression expression)
		{
			// Conditions that belong to a bound criteria node are skipped here and not passed to
			// the base processing.
			bool handled = expression is RequestContext && this.IsFilterCondition((RequestContext)expression);
			if (!handled)
			{
				base.ProcessField(expression);
			}
		}

		protected internal override object GetColumnLimits(RequestContext condition, EventEntity table, string columnName)
		{
			string tableName = table.GetTableName();
			if (this.useDisplayNames)
			{
				try
				{
					// In display-name mode both names are mapped back to API names; if that fails,
					// the given names are used unchanged.
					string resolvedTable = SalesforceDataLoader.ResolveObjectName(true, this.Connection, tableName);
					string resolvedColumn = SalesforceDataLoader.ResolveFieldName(true, this.Connection, tableName, columnName);
					tableName = resolvedTable;
					columnName = resolvedColumn;
				}
				catch (SoapFaultException)
				{
				}
			}
			object result;
			if ((StringHelper.Matches(tableName, "EntityDefinition") || StringHelper.Matches(tableName, "CustomField") || StringHelper.Matches(tableName, "GlobalValueSet")) && StringHelper.Matches(columnName, "id"))
			{
				// These table and column pairs get an unbounded limit with -1 as the count.
				result = new ColumnLimit(ColumnLimit.LimitKind.Unbounded, -1);
			}
			else if (StringHelper.Matches(tableName, "polymorphiccolumnsrelationships") && StringHelper.Matches(columnName, "tablename"))
			{
				result = new ColumnLimit(ColumnLimit.LimitKind.Unbounded, -1);
			}
			else if (DataUtils.EqualsIgnoreCase(tableName, "UserRecordAccess") && DataUtils.EqualsIgnoreCase(columnName, "UserId"))
			{
				result = new ColumnLimit(ColumnLimit.LimitKind.Unbounded, -1);
			}
			else if (DataUtils.EqualsIgnoreCase(tableName, "JobRecordResultsV2") && DataUtils.EqualsIgnoreCase(columnName, "JobId"))
			{
				result = new ColumnLimit(ColumnLimit.LimitKind.Unbounded, -1);
			}
			else
			{
				ColumnLimit.LimitKind kind = (condition is NestedQueryCriteria) ? ColumnLimit.LimitKind.Nested : ColumnLimit.LimitKind.Standard;
				// Otherwise id columns get a limit of 750 values and other columns 100000, with
				// the kind chosen by whether the condition is a nested query.
				int limit = StringHelper.Matches(columnName, "id") ? 750 : 100000;
				result = new ColumnLimit(kind, limit);
			}
			return result;
		}

		private bool IsFilterCondition(RequestContext condition)
		{
			try
			{
				ObjectList<object> values = this.adapter.GetBindValues();
				// With no bind values, only nested query conditions count as filter conditions.
				if (values.GetCount() == 0)
				{
					if (condition is NestedQueryCriteria)
					{
						return true;
					}
				}
				else
				{
					bool found = false;
					foreach (object value in values)
					{
						if (value is CriteriaNode)
						{
							// Only criteria-node bind values are searched; the loop stops at the
							// first one containing the condition.
							found = this.ContainsNode(condition, (Expression)value);
							if (found)
							{
								break;
							}
						}
					}
					if (found)
					{
						return true;
					}
				}
			}
			catch (SoapFaultException)
			{
			}
			return false;
		}

		/// <summary>
		/// Searches AND/OR nodes and wrappers for the exact target instance; any other node is
		/// compared by reference and not descended into.
		/// </summary>
		private bool ContainsNode(Expression target, Expression node)
		{
			bool result;
			if (node is LogicalExpression)
			{
				LogicalExpression logical = (LogicalExpression)node;
				result = this.ContainsNode(target, logical.GetLeft()) || this.ContainsNode(target, logical.GetRight());
			}
			else if (node is CriteriaWrapper)
			{
				result = this.ContainsNode(target, ((CriteriaWrapper)node).GetInner());
			}
			else
			{
				result = ReferenceEquals(target, node);
			}
			return result;
		}

		/// <summary>
		/// Cache for TryTraverseEntities: whether it has run and what it returned.
		/// </summary>
		private bool traversalDone = false;

		private bool traversalResult = false;

		/// <summary>
		/// Outcome of ValidateTree, read by NeedsSecondPass.
		/// </summary>
		private bool treeSupported = false;

		/// <summary>
		/// Set by CanHandleField when a function column is registered with the paging info.
		/// </summary>
		private bool hasFunctionColumns = false;

		/// <summary>
		/// Set by TryServerAggregate when a GROUP BY goes to the server.
		/// </summary>
		private bool aggregatePushed = false;

		private bool hasAggregates = false;

		private bool isOrderItemsRest = false;

		private bool reportEnabled = false;

		private bool useDisplayNames = false;

		private bool isBatchQuery = false;

		private bool treeChecked = false;

		private bool translatePicklists = false;

		/// <summary>
		/// Object names that IsToolingApiObject matches, ignoring case, when the Tooling API is
		/// enabled.
		/// </summary>
		private readonly string[] toolingApiObjects = new string[]
		{
			"CompactLayoutInfo",
			"CompactLayoutItemInfo",
			"DataType",
			"EntityDefinition",
			"EntityLimit",
			"EntityParticle",
			"FieldDefinition",
			"Publisher",
			"RelationshipDomain",
			"RelationshipInfo",
			"SearchLayout",
			"ServiceFieldDataType",
			"StandardAction",
			"TimeSheetTemplate",
			"UserEntityAccess",
			"UserFieldAccess"
		};
	}
}
