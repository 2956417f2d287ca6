/*
 * Decides how much of a parsed command a data source can run, based on capability flags.
 * ApplyContext stores the source and has LoadFeatures set one flag per feature name (aggregates,
 * join kinds, subqueries, having, order by, group by, limit, offset) plus a formula mode.
 * ValidateRequest then has Validate reset the per-call fields request, result and violations, and
 * walks a select model through ValidateQuery. ValidateQuery asks the Is... predicates about each
 * clause and passes Partial to result.T whenever one fails. Because all calls share those per-call
 * fields, ValidateRequest holds a lock on the instance, and ApplyContext must run first or every
 * flag stays false.
 */
using System;
using DataProviderSettings;
namespace DataProviderSettings
{
	/// <summary>
	/// Determines support of sql objects from a Driver Connection.
	/// </summary>
	internal partial class QueryFeatureValidator : IScopeFactory
	{
		/// <summary>
		/// Capability flags set only by LoadFeatures; being bool fields they are false until
		/// ApplyContext has run.
		/// </summary>
		protected bool allowCount;
		protected bool allowAvg;
		protected bool allowMax;
		protected bool allowMin;
		protected bool allowSum;
		protected bool allowCountDistinct;
		protected bool allowStdev;
		protected bool allowStdevP;
		protected bool allowVar;
		protected bool allowVarP;
		protected bool allowLeftJoins;
		protected bool allowRightJoins;
		protected bool allowFullJoins;
		protected bool allowInnerJoins;
		protected bool allowCrossJoins;
		protected bool allowNaturalJoins;
		protected bool allowCommaJoins;
		protected bool allowSubqueries;
		protected bool allowHaving;
		/// <summary>
		/// Holds the "orderby" feature flag and is read only by IsOrderByAllowed.
		/// </summary>
		protected bool KeywordList;
		protected bool allowGroupBy;
		protected bool allowLimit;
		protected bool allowOffset;
		/// <summary>
		/// Taken from the FormulaSupport option, defaulting to PartialFormulaMode; in
		/// ValidateQuery, IsFormulaSupported and IsJoinConditionValid it is passed with a mode
		/// string to KeywordHelper.nF to choose how filters and binary expressions are checked.
		/// </summary>
		protected string formulaLevel;
		public static string FullFormulaMode = "Full";
		public static string PartialFormulaMode = "Partial";
		public static string NoFormulaMode = "NoFormula";
		/// <summary>
		/// Set by ApplyContext; when it is a SageConnection it supplies features and options, and
		/// for any source it supplies the metadata resolver used to look up functions.
		/// </summary>
		protected IDataSource CurrentContext;
		/// <summary>
		/// The command under validation, set by Validate; its statement is passed to
		/// GetMetadataRecorder when functions are looked up.
		/// </summary>
		protected CommandRequest request;
		/// <summary>
		/// Recreated with Full on each Validate call; the recursive ValidateQuery calls all work on
		/// and return this same object.
		/// </summary>
		private ValidationState result;
		/// <summary>
		/// Reset to null per validation and created lazily by AddViolation; attached to result only
		/// when its state ends up Partial.
		/// </summary>
		private RowList<object> violations;
		private ColumnMap<object, object> featureMap;
		/// <summary>
		/// Builds a map of supported sql objects and syntax,using the given query.
		/// </summary>
		public virtual IEntryScope ValidateRequest(CommandRequest commandRequest)
		{
			IEntryScope scope;
			SageConnection connection;
			// Validate overwrites the shared per-call fields, so overlapping calls on one instance
			// would mix their results without this lock.
			lock (this)
			{
				// For a SageConnection the request is first passed through ConnectionParser.X with
				// the connection's API call columns, and that value is validated instead.
				if (CurrentContext is SageConnection)
				{
					connection = (SageConnection)CurrentContext;
					scope = Validate(ConnectionParser.X(commandRequest, connection.GetApiCallColumns()));
				}
				else
				{
					scope = Validate(commandRequest);
				}
				return scope;
			}
		}
		public virtual IEntryScope GetDefaultResult(CommandRequest commandRequest)
		{
			// Ignores the request and always returns a new state of kind None.
			IEntryScope scope = new ValidationState(DataSourceKind.None);
			return scope;
		}
		/// <summary>
		/// Stores the given driver capabilities.
		/// </summary>
		/// <param name="source"> Driver capabilities </param>
		public virtual void ApplyContext(IDataSource source)
		{
			// The context must be set before LoadFeatures, because HasFeature and the formula mode
			// lookup read it; a source that is not a SageConnection leaves every flag false.
			CurrentContext = source;
			LoadFeatures();
		}
		/// <returns> Driver capabilities. </returns>
		public IDataSource GetContext()
		{
			IDataSource current = CurrentContext;
			return current;
		}
		protected internal virtual IEntryScope ValidateQuery(RestrictionBag query)
		{
			// For a select or update statement result.T is given None first; a select then has
			// both compound.S() and compound.q() validated recursively into the same result before
			// its own clauses are checked.
			if (query is ISelectStatement)
			{
				result.T(DataSourceKind.None);
				ISelectStatement compound = (ISelectStatement)query;
				ValidateQuery(compound.S());
				ValidateQuery(compound.q());
			}
			else
			{
				if (query is IUpdateStatement)
				{
					result.T(DataSourceKind.None);
				}
			}
			// Every column expression is checked and the loop does not stop at a failure; the
			// finally block disposes the enumerator as a foreach would.
			RowValueEnumerator<CommandNode> columns = query.se().M();
			try
			{
				while (columns.MoveNext())
				{
					CommandNode column = columns.Current;
					if (!IsExpressionSupported(column))
					{
						result.T(DataSourceKind.Partial);
					}
				}
			}
			finally
			{
				if (columns != null)
				{
					((IDisposable)columns).Dispose();
				}
			}
			// A QueryCommand has every table in its list checked; any other query has only the
			// single table from query.sK() checked.
			if (query is QueryCommand)
			{
				RowValueEnumerator<ClientInfo> tables = ((QueryCommand)query).L().M();
				try
				{
					while (tables.MoveNext())
					{
						ClientInfo table = tables.Current;
						if (!IsSortValid(table))
						{
							result.T(DataSourceKind.Partial);
						}
					}
				}
				finally
				{
					if (tables != null)
					{
						((IDisposable)tables).Dispose();
					}
				}
			}
			else
			{
				if (!IsSortValid(query.sK()))
				{
					result.T(DataSourceKind.Partial);
				}
			}
			// Unlike the other clause loops, this one stops at the first disallowed join, since
			// one failure is enough to mark Partial.
			ColumnList<ColumnSpec2> joins = query.Hl();
			if (joins != null)
			{
				RowValueEnumerator<ColumnSpec2> joinItems = joins.M();
				try
				{
					while (joinItems.MoveNext())
					{
						ColumnSpec2 join = joinItems.Current;
						if (!this.IsJoinAllowed(join))
						{
							result.T(DataSourceKind.Partial);
							break;
						}
					}
				}
				finally
				{
					if (joinItems != null)
					{
						((IDisposable)joinItems).Dispose();
					}
				}
			}
			if (query is QueryCommand)
			{
				ColumnList<ClientInfo> tableList = ((QueryCommand)query).L();
				// More than one table in the list marks Partial when comma joins are not allowed.
				if (tableList != null && tableList.W() > 1 && !this.allowCommaJoins)
				{
					result.T(DataSourceKind.Partial);
				}
			}
			// In Partial formula mode a filter always marks Partial; IsFormulaSupported is still
			// called and may record violations through IsJoinConditionValid, but its return value
			// is not used.
			if (query.sQ() != null)
			{
				if (KeywordHelper.nF(PartialFormulaMode, formulaLevel))
				{
					result.T(DataSourceKind.Partial);
					IsFormulaSupported(query.sQ());
				}
				else
				{
					if (!IsFormulaSupported(query.sQ()))
					{
						result.T(DataSourceKind.Partial);
					}
				}
			}
			// IsGroupByAllowed ignores the item, so either every group item passes or every one
			// marks Partial.
			if (query.HB() != null)
			{
				RowValueEnumerator<EntityLink> groupItems = query.HB().M();
				try
				{
					while (groupItems.MoveNext())
					{
						EntityLink groupItem = groupItems.Current;
						if (!IsGroupByAllowed(groupItem))
						{
							result.T(DataSourceKind.Partial);
						}
					}
				}
				finally
				{
					if (groupItems != null)
					{
						((IDisposable)groupItems).Dispose();
					}
				}
			}
			// Only a QueryCommand has its having clause checked; a null having passes.
			if (query is QueryCommand)
			{
				if (!this.IsHavingValid(((QueryCommand)query).y()))
				{
					result.T(DataSourceKind.Partial);
				}
			}
			if (query.HH() != null)
			{
				RowValueEnumerator<SortItem> sortItems = query.HH().M();
				try
				{
					while (sortItems.MoveNext())
					{
						SortItem sortItem = sortItems.Current;
						if (!IsOrderByAllowed(sortItem))
						{
							result.T(DataSourceKind.Partial);
						}
					}
				}
				finally
				{
					if (sortItems != null)
					{
						((IDisposable)sortItems).Dispose();
					}
				}
			}
			// Limit and offset are only checked when present, so a query without them never marks
			// Partial here.
			if (query.T() != null && !IsLimitAllowed(query.T()))
			{
				result.T(DataSourceKind.Partial);
			}
			if (query.v() != null && !IsOffsetValid(query.v()))
			{
				result.T(DataSourceKind.Partial);
			}
			// The violations list may still be null here when no check recorded one.
			if (result.GetState() == DataSourceKind.Partial)
			{
				result.y(violations);
			}
			result.f(featureMap);
			return result;
		}

		/// <summary>
		/// Checks whether support for the given join type has
		/// been enabled.
		/// To be overriden by sub-class. </summary>
		/// <param name="join"> Join item </param>
		/// <returns> true if it is supported, otherwise false. </returns>
		protected internal virtual bool IsJoinAllowed(ColumnSpec2 join)
		{
			bool allowed;
			// Any join kind not listed falls to the default and is rejected; comma joins share
			// allowCommaJoins with the table list check in ValidateQuery.
			switch (join.q())
			{
				case JoinKind.Left:
					allowed = allowLeftJoins;
					break;
				case JoinKind.Right:
					allowed = this.allowRightJoins;
					break;
				case JoinKind.Full:
					allowed = allowFullJoins;
					break;
				case JoinKind.Inner:
					allowed = this.allowInnerJoins;
					break;
				case JoinKind.Cross:
					allowed = allowCrossJoins;
					break;
				case JoinKind.Natural:
					allowed = this.allowNaturalJoins;
					break;
				case JoinKind.Comma:
					allowed = this.allowCommaJoins;
					break;
				default:
					allowed = false;
					break;
			}
			return allowed;
		}

		/// <summary>
		/// Checks whether support for the given value expression has been enabled.
		/// To be overriden by sub-classes. </summary>
		/// <param name="node"> Sql value expression </param>
		/// <returns> true if it is supported, otherwise false </returns>
		protected internal virtual bool IsExpressionSupported(CommandNode node)
		{
			bool supported;
			// A function call is first tested against the aggregate flags in order, the count flag
			// also covering COUNT_BIG; the first disallowed match gives false. For example
			// COUNT(x) with allowCount false is rejected at once. Otherwise, when a resolver
			// exists for the request's statement, FindFunction with mode 2 must return a
			// non-aggregate function, so a call resolving to an AggregateFunction is rejected even
			// when its flag is set, and a lookup exception counts as not found.
			if (node is FunctionCall)
			{
				string name = node.L();
				if (!allowCount && (KeywordHelper.nF("COUNT", name) || KeywordHelper.nF("COUNT_BIG", name)))
				{
					supported = false;
				}
				else
				{
					if (!allowAvg && KeywordHelper.nF("AVG", name))
					{
						supported = false;
					}
					else
					{
						if (!allowMax && KeywordHelper.nF("MAX", name))
						{
							supported = false;
						}
						else
						{
							if (!allowMin && KeywordHelper.nF("MIN", name))
							{
								supported = false;
							}
							else
							{
								if (!allowSum && KeywordHelper.nF("SUM", name))
								{
									supported = false;
								}
								else
								{
									if (!this.allowCountDistinct && KeywordHelper.nF("COUNT_DISTINCT", name))
									{
										supported = false;
									}
									else
									{
										if (!this.allowStdev && KeywordHelper.nF("STDEV", name))
										{
											supported = false;
										}
										else
										{
											if (!allowStdevP && KeywordHelper.nF("STDEVP", name))
											{
												supported = false;
											}
											else
											{
												if (!allowVar && KeywordHelper.nF("VAR", name))
												{
													supported = false;
												}
												else
												{
													if (!allowVarP && KeywordHelper.nF("VARP", name))
													{
														supported = false;
													}
													else
													{
														if (CurrentContext != null)
														{
															ITypeResolver resolver = CurrentContext.GetMetadataRecorder(request.L().GetStatement());
															if (resolver != null)
															{
																IFormatProvider2 function;
																try
																{
																	function = resolver.FindFunction(node.L(), 2, null);
																}
																catch (Exception)
																{
																	function = null;
																}
																if (function == null || function is AggregateFunction)
																{
																	return false;
																}
															}
														}
														// Only arguments that are function calls are
														// checked, recursively; with no resolver, COUNT(x)
														// with allowCount true passes because x is not a
														// function call.
														RowValueEnumerator<EntityLink> arguments = ((FunctionCall)node).L().M();
														try
														{
															while (arguments.MoveNext())
															{
																EntityLink argument = arguments.Current;
																if (argument is FunctionCall && !IsExpressionSupported((CommandNode)argument))
																{
																	return false;
																}
															}
														}
														finally
														{
															if (arguments != null)
															{
																((IDisposable)arguments).Dispose();
															}
														}
														supported = true;
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
			else
			{
				// Non-function nodes: IColumnNode follows allowSubqueries, ColumnNode is always
				// accepted, and every other node type is rejected.
				if (node is IColumnNode)
				{
					supported = allowSubqueries;
				}
				else
				{
					if (node is ColumnNode)
					{
						supported = true;
					}
					else
					{
						if (node is FunctionNode)
						{
							supported = false;
						}
						else
						{
							if (node is ExpressionReference)
							{
								supported = false;
							}
							else
							{
								supported = false;
							}
						}
					}
				}
			}
			return supported;
		}

		/// <summary>
		/// Checks whether the given table reference is supported. </summary>
		/// <param name="table"> Table reference </param>
		/// <returns> true if type is supported, otherwise false </returns>
		protected internal virtual bool IsSortValid(ClientInfo table)
		{
			// A missing table is accepted; a table for which table.c() or table.y() returns true
			// is rejected.
			bool valid;
			if (table == null)
			{
				valid = true;
			}
			else
			{
				if (table.c())
				{
					valid = false;
				}
				else
				{
					if (table.y())
					{
						valid = false;
					}
					else
					{
						valid = true;
					}
				}
			}
			return valid;
		}

		/// <summary>
		/// Tells whether the given internal value expression is supported.
		/// To be overriden. </summary>
		/// <param name="expression"> Sql value expression </param>
		protected internal virtual bool IsFormulaSupported(EntityLink expression)
		{
			// Both sides are evaluated before they are combined, so violations from the right side
			// are recorded even when the left side already failed.
			if (expression is LogicalExpression)
			{
				LogicalExpression logical = (LogicalExpression)expression;
				bool leftSupported = IsFormulaSupported(logical.T());
				bool rightSupported = IsFormulaSupported(logical.y());
				if (leftSupported && rightSupported)
				{
					return true;
				}
				return false;
			}
			// Alias nodes are unwrapped, and the value from G() is checked in their place.
			if (expression is IAliasNode)
			{
				return IsFormulaSupported(((IAliasNode)expression).G());
			}
			if (expression is IWindowNode)
			{
				return allowSubqueries;
			}
			// Rejected outright when S().sK().c() is true; otherwise it follows allowSubqueries
			// like a window node.
			if (expression is ExpressionAlias)
			{
				if (((ExpressionAlias)expression).S().sK().c())
				{
					return false;
				}
				return allowSubqueries;
			}
			// Operands are checked only in NoFormula mode or when subqueries are disallowed; in
			// any other case a binary expression is accepted as it stands. Both operands are
			// evaluated before they are combined.
			if (expression is BinaryExpression)
			{
				if (KeywordHelper.nF(NoFormulaMode, formulaLevel) || !allowSubqueries)
				{
					BinaryExpression binary = (BinaryExpression)expression;
					bool leftValid = IsJoinConditionValid(binary.L());
					bool rightValid = IsJoinConditionValid(binary.y());
					if (leftValid && rightValid)
					{
						return true;
					}
					return false;
				}
			}
			// Any expression type not matched above is accepted.
			return true;
		}

		protected internal virtual bool IsJoinConditionValid(EntityLink expression)
		{
			FunctionCall call;
			// Function checks apply only in NoFormula mode: the function must resolve to a
			// non-aggregate when a resolver is available, and then every argument must pass
			// IsFormulaSupported.
			if (expression is FunctionCall && KeywordHelper.nF(NoFormulaMode, formulaLevel))
			{
				call = (FunctionCall)expression;
				if (CurrentContext != null)
				{
					ITypeResolver resolver = CurrentContext.GetMetadataRecorder(request.L().GetStatement());
					if (resolver != null)
					{
						IFormatProvider2 function = null;
						try
						{
							function = resolver.FindFunction(((CommandNode)call).L(), 2, null);
						}
						catch (Exception)
						{
							function = null;
						}
						if (function == null || function is AggregateFunction)
						{
							return false;
						}
					}
				}
				RowValueEnumerator<EntityLink> arguments = call.L().M();
				try
				{
					while (arguments.MoveNext())
					{
						EntityLink argument = arguments.Current;
						if (expression is FunctionCall && !IsFormulaSupported(argument))
						{
							return false;
						}
					}
				}
				finally
				{
					if (arguments != null)
					{
						((IDisposable)arguments).Dispose();
					}
				}
				return true;
			}
			// A filter node is the one case in the shown checks that records a violation, and only
			// when subqueries are disallowed; it then returns false.
			if (expression is IFilterNode)
			{
				if (!allowSubqueries)
				{
					AddViolation(expression);
				}
				return allowSubqueries;
			}
			// Anything else, including functions outside NoFormula mode, is accepted.
			return true;
		}

		/// <summary>
		/// Checks whether the having clause is supported. </summary>
		/// <param name="having"> Having expression </param>
		/// <returns> true if type is supported, otherwise false </returns>
		protected internal virtual bool IsHavingValid(Expression having)
		{
			// A null having passes; with having disallowed it fails without being inspected;
			// otherwise its expression goes through IsFormulaSupported.
			bool valid;
			if (having != null)
			{
				if (!this.allowHaving)
				{
					valid = false;
				}
				else
				{
					valid = IsFormulaSupported(having);
				}
			}
			else
			{
				valid = true;
			}
			return valid;
		}

		/// <returns> Whether order by is supported. </returns>
		protected internal virtual bool IsOrderByAllowed(SortItem sortItem)
		{
			// The sort item is ignored; the answer depends only on the "orderby" flag.
			bool allowed = this.KeywordList;
			return allowed;
		}

		/// <returns> Whether group by is supported. </returns>
		protected internal virtual bool IsGroupByAllowed(EntityLink groupItem)
		{
			bool allowed = allowGroupBy;
			return allowed;
		}

		/// <returns> Whether limit is supported. </returns>
		protected internal virtual bool IsLimitAllowed(EntityLink limit)
		{
			bool allowed = allowLimit;
			return allowed;
		}

		/// <returns> Whether the offset is supported. </returns>
		protected internal virtual bool IsOffsetValid(EntityLink offset)
		{
			bool valid;
			// When offset.Hj() is true and offset.HV().i(-1) returns a negative number, the offset
			// is accepted even if allowOffset is false; an exception from that read is swallowed
			// and the flag decides.
			if (offset != null && offset.Hj())
			{
				ColumnMapping value = offset.HV();
				try
				{
					int count = value.i(-1);
					if (count < 0)
					{
						return true;
					}
				}
				catch (Exception)
				{
				}
			}
			valid = allowOffset;
			return valid;
		}

		/// <param name="name"> Feature name </param>
		/// <returns> true if the connection has the feature, otherwise false </returns>
		protected internal virtual bool HasFeature(string name)
		{
			// Only a SageConnection context can report features; any other context or null gives
			// false.
			bool enabled;
			if (CurrentContext is SageConnection)
			{
				enabled = ((SageConnection)CurrentContext).IsFeatureEnabled(name);
			}
			else
			{
				enabled = false;
			}
			return enabled;
		}

		protected internal virtual string[] GetKeywords()
		{
			// Returns the value of AppSettings.m() unchanged.
			string[] keywords = AppSettings.m();
			return keywords;
		}

		/// <summary>
		/// Records an unsupported object. </summary>
		/// <param name="item"> Sql object </param>
		protected internal void AddViolation(object item)
		{
			// Created on first use so a validation that records nothing leaves violations null.
			if (violations == null)
			{
				violations = new RowList<object>();
			}
			violations.Add(item);
		}
		private IEntryScope Validate(CommandRequest commandRequest)
		{
			// Per-call state is reset here, and result must be recreated before ValidateQuery
			// because every check writes into it.
			request = commandRequest;
			result = new ValidationState(DataSourceKind.Full);
			violations = null;
			// Only when commandRequest.y() is 1 is the statement examined; a null statement text
			// gives None, a select model goes to ValidateQuery, and every other case returns a new
			// Full state rather than the result field.
			if (commandRequest.y() == 1)
			{
				ParsedStatement statement = commandRequest.L();
				if (statement.GetStatement() == null)
				{
					return new ValidationState(DataSourceKind.None);
				}
				if (statement.AsSelectModel() != null)
				{
					return ValidateQuery(statement.AsSelectModel());
				}
			}
			return new ValidationState(DataSourceKind.Full);
		}
		private void LoadFeatures()
		{
			// "aggs" enables every aggregate flag except count distinct, which needs its own
			// "countdistinct" feature.
			bool allAggregates = HasFeature("aggs");
			allowCount = allAggregates || HasFeature("count");
			allowAvg = allAggregates || HasFeature("avg");
			allowMax = allAggregates || HasFeature("max");
			allowMin = allAggregates || HasFeature("min");
			allowSum = allAggregates || HasFeature("sum");
			this.allowCountDistinct = HasFeature("countdistinct");
			this.allowStdev = allAggregates || HasFeature("stdev");
			allowStdevP = allAggregates || HasFeature("stdevp");
			allowVar = allAggregates || HasFeature("var");
			allowVarP = allAggregates || HasFeature("varp");
			// "joins" enables every join kind; "outerjoins" enables left and right but not full
			// joins. For example, a connection with only "outerjoins" gets left and right true and
			// full, inner, cross, natural and comma false.
			bool allJoins = HasFeature("joins");
			bool outerJoins = HasFeature("outerjoins");
			allowLeftJoins = allJoins || outerJoins || HasFeature("leftjoins");
			allowRightJoins = allJoins || outerJoins || HasFeature("rightjoins");
			allowFullJoins = allJoins || HasFeature("fulljoins");
			this.allowInnerJoins = allJoins || HasFeature("innerjoins");
			allowCrossJoins = allJoins || HasFeature("crossjoins");
			// The feature key is used exactly as written here; a connection must report that same
			// string to enable natural joins.
			this.allowNaturalJoins = allJoins || HasFeature("natualjoins");
			this.allowCommaJoins = allJoins || HasFeature("commajoins");
			allowSubqueries = HasFeature("subqueries");
			this.allowHaving = HasFeature("having");
			this.KeywordList = HasFeature("orderby");
			allowGroupBy = HasFeature("groupby");
			allowLimit = HasFeature("limit");
			allowOffset = HasFeature("offset");
			// The formula mode comes from the connection option when the context is a
			// SageConnection, otherwise from the license catalog, with PartialFormulaMode as the
			// default in both cases.
			if (CurrentContext is SageConnection)
			{
				formulaLevel = ((SageConnection)CurrentContext).GetStringOptionOrDefault(CacheFeature.FormulaSupport, PartialFormulaMode);
			}
			else
			{
				formulaLevel = ProviderSetup.LicenseCatalog.y(CacheFeature.FormulaSupport, PartialFormulaMode);
			}
		}
	}
}
