/*
 * Decides, for each command request, whether a parsed query uses only the features a connection
 * enables, and returns a ValidationResult carrying a mode and the offending parts. Until
 * SetConnection runs, every Allow flag is false, because LoadFeatures sets all of them and the
 * support-level label from the connection. CreateTransaction locks the instance, may rewrite the
 * request, and calls Evaluate. Evaluate resets the per-request fields that ValidateQuery and the
 * Is...Supported checks then fill through AddIssue and AddIssueItem. Unsupported tables, joins and
 * compound parts move the result to INCLUDED; unsupported clauses move it to EXCLUDED.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;

namespace QueryEngine
{
	internal class QueryValidator2 : ITransactionFactory
	{
		protected bool AllowCount;
		protected bool AllowAvg;
		protected bool AllowMax;
		protected bool AllowMin;
		protected bool AllowSum;
		protected bool AllowCountDistinct;
		protected bool AllowStdev;
		protected bool AllowStdevp;
		protected bool AllowVar;
		protected bool AllowVarp;
		protected bool AllowLeftJoins;
		protected bool AllowRightJoins;
		protected bool AllowFullJoins;
		protected bool AllowInnerJoins;
		protected bool AllowCrossJoins;
		protected bool AllowNaturalJoins;
		protected bool AllowCommaJoins;
		protected bool AllowSubqueries;
		protected bool AllowHaving;
		protected bool AllowOrderBy;
		protected bool AllowGroupBy;
		protected bool AllowLimit;
		protected bool AllowOffset;
		protected bool AllowNestedTables;
		/// <summary>
		/// Support level read by LoadFeatures. When it equals PartialLabel, every WHERE clause is
		/// flagged. When it equals NoFormulaLabel, range bounds get the aggregate checks.
		/// </summary>
		protected string LocalizedPartialLabel;
		protected IConnectionContext Provider;
		/// <summary>
		/// The request being evaluated. Evaluate sets it, and the aggregate checks read its
		/// statement type.
		/// </summary>
		protected DbCommandRequest Query;
		/// <summary>
		/// Result under construction for the current request. Evaluate replaces it, and recursive
		/// ValidateQuery calls share it.
		/// </summary>
		private ValidationResult textRequest;
		/// <summary>
		/// Flat list of every recorded offending item. It stays null until the first item is added.
		/// </summary>
		private ValueList<object> parseProblems;
		private AliasMap<object, object> componentTreeMap;

		/// <summary>
		/// Holds the instance lock for the whole evaluation, because Evaluate and the checks it
		/// drives overwrite shared per-request fields; without the lock, concurrent requests would
		/// overwrite each other's state. When the provider is a ConnectionBase, the request is
		/// first rewritten with its API call columns.
		/// </summary>
		public virtual IRecordInfo CreateTransaction(DbCommandRequest request)
		{
			IRecordInfo result;
			bool gotLock = false;
			IRecordInfo object_;
			QueryValidator2 this_ = default(QueryValidator2);
			bool noException;
			try
			{
				System.Threading.Monitor.Enter(this_ = this, ref gotLock);
				noException = !(this.Provider is ConnectionBase);
				if (!noException)
				{
					ConnectionBase parameterConverter = (ConnectionBase)this.Provider;
					result = this.Evaluate(ConnectionHelper.RewriteRequest(request, parameterConverter.GetApiCallColumns()));
				}
				else
				{
					result = this.Evaluate(request);
				}
				object_ = result;
			}
			finally
			{
				noException = !gotLock;
				if (!noException)
				{
					System.Threading.Monitor.Exit(this_);
				}
			}
			return object_;
		}

		/// <summary>
		/// Returns a fresh INCLUDED result without looking at the request.
		/// </summary>
		public virtual IRecordInfo CreateTransactionFor(DbCommandRequest request)
		{
			IRecordInfo result = new ValidationResult(Mode.INCLUDED);
			return result;
		}

		/// <summary>
		/// The cast throws for a connection that is not a ConnectionBase. Null passes the cast, and
		/// LoadFeatures then leaves every feature flag false.
		/// </summary>
		public void SetConnection(IConnectionContext connection)
		{
			this.Provider = (ConnectionBase)connection;
			this.LoadFeatures();
		}

		public IConnectionContext GetConnection()
		{
			IConnectionContext result = this.Provider;
			return result;
		}

		/// <summary>
		/// Walks one query's parts in a fixed order: compound or row-reader shape, select items,
		/// tables, joins, comma joins, WHERE, GROUP BY, HAVING, ORDER BY, LIMIT and OFFSET. Each
		/// unsupported part is recorded under its Level, and textRequest's mode is moved. Every
		/// call returns the same textRequest, so recursion into the two sides of a compound adds to
		/// one shared result.
		/// </summary>
		protected internal virtual IRecordInfo ValidateQuery(ColumnDef query)
		{
			IReferenceJoin compound;
			INode selectItem;
			IQueryClause table;
			IReferenceList<IReferenceCondition> joins;
			IReferenceCondition join;
			IReferenceList<IQueryClause> tables;
			ITerm groupItem;
			IOrderItem orderItem;
			IRecordInfo result;
			bool noException = !(query is IReferenceJoin);
			if (!noException)
			{
				this.textRequest.TransitionTo(Mode.INCLUDED);
				compound = (IReferenceJoin)query;
				this.ValidateQuery(compound.GetLeft());
				this.ValidateQuery(compound.GetRight());
				// A null item only registers the UNION level with an empty list; nothing goes into
				// the flat issue list.
				this.AddIssue(null, Level.UNION);
			}
			else
			{
				noException = !(query is IRowReader);
				if (!noException)
				{
					this.textRequest.TransitionTo(Mode.INCLUDED);
					this.AddIssue(null, Level.STATEMENT);
				}
			}
			IReferenceEnumerator<INode> selectItems = query.GetSelectItems().GetEnumerator();
			try
			{
				while (selectItems.MoveNext())
				{
					selectItem = selectItems.Current;
					noException = this.IsSelectItemSupported(selectItem);
					if (!noException)
					{
						// Select, WHERE, GROUP BY, HAVING, ORDER BY, LIMIT and OFFSET problems
						// request EXCLUDED, which TransitionTo ignores once the result is
						// INCLUDED.
						this.textRequest.TransitionTo(Mode.EXCLUDED);
						this.AddIssue(selectItem, Level.SELECT_COLUMN);
					}
				}
			}
			finally
			{
				noException = selectItems == null;
				if (!noException)
				{
					((System.IDisposable)selectItems).Dispose();
				}
			}
			noException = !(query is IReferenceGroup);
			if (!noException)
			{
				IReferenceEnumerator<IQueryClause> tableItems = ((IReferenceGroup)query).GetTables().GetEnumerator();
				try
				{
					while (tableItems.MoveNext())
					{
						table = tableItems.Current;
						noException = this.IsTableSourceSupported(table);
						if (!noException)
						{
							// Table, join and compound problems request INCLUDED, which
							// TransitionTo always applies.
							this.textRequest.TransitionTo(Mode.INCLUDED);
							this.AddIssue(table, Level.TABLE_NAME);
						}
					}
				}
				finally
				{
					noException = tableItems == null;
					if (!noException)
					{
						((System.IDisposable)tableItems).Dispose();
					}
				}
			}
			else
			{
				noException = this.IsTableSourceSupported(query.GetTable());
				if (!noException)
				{
					this.textRequest.TransitionTo(Mode.INCLUDED);
					this.AddIssue(query.GetTable(), Level.TABLE_NAME);
				}
			}
			joins = query.GetJoins();
			noException = joins == null;
			if (!noException)
			{
				IReferenceEnumerator<IReferenceCondition> joinItems = joins.GetEnumerator();
				try
				{
					while (joinItems.MoveNext())
					{
						join = joinItems.Current;
						noException = this.IsClauseAllowed(join);
						if (!noException)
						{
							this.textRequest.TransitionTo(Mode.INCLUDED);
							this.AddIssue(join, Level.JOIN);
						}
					}
				}
				finally
				{
					noException = joinItems == null;
					if (!noException)
					{
						((System.IDisposable)joinItems).Dispose();
					}
				}
			}
			noException = !(query is IReferenceGroup);
			if (!noException)
			{
				tables = ((IReferenceGroup)query).GetTables();
				// More than one table in the list counts as a comma join. For example, two tables
				// with AllowCommaJoins false record the whole table list under JOIN.
				noException = (tables == null || tables.Size() <= 1 || this.AllowCommaJoins);
				if (!noException)
				{
					this.textRequest.TransitionTo(Mode.INCLUDED);
					this.AddIssue(tables, Level.JOIN);
				}
			}
			noException = query.GetWhere() == null;
			if (!noException)
			{
				// When the support label equals PartialLabel, any WHERE clause is marked EXCLUDED
				// with Sentinel as its item. IsFormulaSupported still runs so that it can record
				// issue items, and its return value is discarded.
				noException = !StringHelper.EqualsIgnoreCase(QueryValidator2.PartialLabel, this.LocalizedPartialLabel);
				if (!noException)
				{
					this.textRequest.TransitionTo(Mode.EXCLUDED);
					this.AddIssue(QueryValidator2.Sentinel, Level.WHERE);
					this.IsFormulaSupported(query.GetWhere());
				}
				else
				{
					noException = this.IsFormulaSupported(query.GetWhere());
					if (!noException)
					{
						this.textRequest.TransitionTo(Mode.EXCLUDED);
						this.AddIssue(null, Level.WHERE);
					}
				}
			}
			noException = query.GetGroupBy() == null;
			if (!noException)
			{
				IReferenceEnumerator<ITerm> groupItems = query.GetGroupBy().GetEnumerator();
				try
				{
					while (groupItems.MoveNext())
					{
						groupItem = groupItems.Current;
						noException = this.IsGroupBySupported(groupItem);
						if (!noException)
						{
							this.textRequest.TransitionTo(Mode.EXCLUDED);
							this.AddIssue(groupItem, Level.GROUP_BY);
						}
					}
				}
				finally
				{
					noException = groupItems == null;
					if (!noException)
					{
						((System.IDisposable)groupItems).Dispose();
					}
				}
			}
			// HAVING exists only on IReferenceGroup queries, so other query kinds skip this check.
			noException = !(query is IReferenceGroup) || ((IReferenceGroup)query).GetHaving() == null;
			if (!noException)
			{
				noException = this.IsHavingSupported(((IReferenceGroup)query).GetHaving());
				if (!noException)
				{
					this.textRequest.TransitionTo(Mode.EXCLUDED);
					this.AddIssue(null, Level.HAVING);
				}
			}
			noException = query.GetOrderBy() == null;
			if (!noException)
			{
				IReferenceEnumerator<IOrderItem> orderItems = query.GetOrderBy().GetEnumerator();
				try
				{
					while (orderItems.MoveNext())
					{
						orderItem = orderItems.Current;
						noException = this.IsOrderBySupported(orderItem);
						if (!noException)
						{
							this.textRequest.TransitionTo(Mode.EXCLUDED);
							this.AddIssue(orderItem, Level.ORDER_BY);
						}
					}
				}
				finally
				{
					noException = orderItems == null;
					if (!noException)
					{
						((System.IDisposable)orderItems).Dispose();
					}
				}
			}
			noException = query.GetLimit() == null;
			if (!noException)
			{
				noException = this.IsLimitSupported(query.GetLimit());
				if (!noException)
				{
					this.textRequest.TransitionTo(Mode.EXCLUDED);
					this.AddIssue(query.GetLimit(), Level.LIMIT);
				}
			}
			noException = query.GetOffset() == null;
			if (!noException)
			{
				noException = this.IsOffsetSupported(query.GetOffset());
				if (!noException)
				{
					this.textRequest.TransitionTo(Mode.EXCLUDED);
					this.AddIssue(query.GetOffset(), Level.OFFSET);
				}
			}
			// Issues are attached only when the mode is EXCLUDED or INCLUDED; annotations are set
			// either way.
			noException = (this.textRequest.GetRecordKind() != Mode.EXCLUDED && !(this.textRequest.GetRecordKind() == Mode.INCLUDED));
			if (!noException)
			{
				this.textRequest.SetIssues(this.parseProblems);
				this.textRequest.SetIssuesByKind(this.textProblems);
			}
			this.textRequest.SetAnnotations(this.componentTreeMap);
			result = this.textRequest;
			return result;
		}

		/// <summary>
		/// Each join type maps to its own flag, and any type not listed is refused.
		/// </summary>
		protected internal virtual bool IsClauseAllowed(IReferenceCondition condition)
		{
			bool flag;
			switch (condition.GetJoinType())
			{
			case FeatureKind2.LEFT_OUTER:
				flag = this.AllowLeftJoins;
				break;
			case FeatureKind2.RIGHT_OUTER:
				flag = this.AllowRightJoins;
				break;
			case FeatureKind2.FULL_OUTER:
				flag = this.AllowFullJoins;
				break;
			case FeatureKind2.INNER:
				flag = this.AllowInnerJoins;
				break;
			case FeatureKind2.CROSS:
				flag = this.AllowCrossJoins;
				break;
			case FeatureKind2.NATURAL:
				flag = this.AllowNaturalJoins;
				break;
			case FeatureKind2.COMMA:
				flag = this.AllowCommaJoins;
				break;
			default:
				flag = false;
				break;
			}
			return flag;
		}

		/// <summary>
		/// An aggregate must pass the flag for its name (compared without case, with COUNT_BIG
		/// sharing AllowCount), then the provider check, then a check of each nested aggregate
		/// argument. For example, SUM with AllowSum false returns false before the provider is
		/// asked. For non-aggregates, a WrappedExpr follows AllowSubqueries, a ColumnExpr passes,
		/// and every other kind fails.
		/// </summary>
		protected internal virtual bool IsSelectItemSupported(INode item)
		{
			string methodName;
			string value;
			IQueryProvider queryProvider;
			IValueConverter converter;
			ITerm argument;
			bool result;
			bool noException = !(item is IGroupTerm);
			if (!noException)
			{
				methodName = item.GetName();
				value = item.GetAlias();
				noException = (this.AllowCount || (!StringHelper.EqualsIgnoreCase("COUNT", methodName) && !StringHelper.EqualsIgnoreCase("COUNT_BIG", methodName)));
				if (!noException)
				{
					result = false;
				}
				else
				{
					noException = (this.AllowAvg || !StringHelper.EqualsIgnoreCase("AVG", methodName));
					if (!noException)
					{
						result = false;
					}
					else
					{
						noException = (this.AllowMax || !StringHelper.EqualsIgnoreCase("MAX", methodName));
						if (!noException)
						{
							result = false;
						}
						else
						{
							noException = (this.AllowMin || !StringHelper.EqualsIgnoreCase("MIN", methodName));
							if (!noException)
							{
								result = false;
							}
							else
							{
								noException = (this.AllowSum || !StringHelper.EqualsIgnoreCase("SUM", methodName));
								if (!noException)
								{
									result = false;
								}
								else
								{
									noException = (this.AllowCountDistinct || !StringHelper.EqualsIgnoreCase("COUNT_DISTINCT", methodName));
									if (!noException)
									{
										result = false;
									}
									else
									{
										noException = (this.AllowStdev || !StringHelper.EqualsIgnoreCase("STDEV", methodName));
										if (!noException)
										{
											result = false;
										}
										else
										{
											noException = (this.AllowStdevp || !StringHelper.EqualsIgnoreCase("STDEVP", methodName));
											if (!noException)
											{
												result = false;
											}
											else
											{
												noException = (this.AllowVar || !StringHelper.EqualsIgnoreCase("VAR", methodName));
												if (!noException)
												{
													result = false;
												}
												else
												{
													noException = (this.AllowVarp || !StringHelper.EqualsIgnoreCase("VARP", methodName));
													if (!noException)
													{
														result = false;
													}
													else
													{
														noException = (this.Provider == null);
														if (!noException)
														{
															// The provider check runs only when a provider
															// exists and yields a query provider for the
															// statement type. A null converter, a thrown
															// exception or an AggregateNames converter rejects
															// the aggregate.
															queryProvider = this.Provider.CreateProvider(this.Query.GetCommand().GetStatementType());
															noException = (queryProvider == null);
															if (!noException)
															{
																try
																{
																	converter = queryProvider.CreateQueryFor(item.GetName(), 2);
																}
																catch (System.Exception)
																{
																	converter = null;
																}
																noException = (converter != null && !(converter is AggregateNames));
																if (!noException)
																{
																	return false;
																}
															}
														}
														IReferenceEnumerator<ITerm> arguments = ((IGroupTerm)item).GetArguments().GetEnumerator();
														try
														{
															while (arguments.MoveNext())
															{
																argument = arguments.Current;
																// Only arguments that are themselves aggregates are
																// checked, recursively; plain arguments are
																// accepted.
																noException = (!(argument is IGroupTerm) || this.IsSelectItemSupported((INode)argument));
																if (!noException)
																{
																	return false;
																}
															}
														}
														finally
														{
															noException = (arguments == null);
															if (!noException)
															{
																((System.IDisposable)arguments).Dispose();
															}
														}
														result = true;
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
				noException = !(item is WrappedExpr);
				if (!noException)
				{
					result = this.AllowSubqueries;
				}
				else
				{
					noException = !(item is ColumnExpr);
					if (!noException)
					{
						result = true;
					}
					else
					{
						noException = !(item is IFunctionColumn);
						if (!noException)
						{
							result = false;
						}
						else
						{
							noException = !(item is IExpressionColumn);
							if (!noException)
							{
								result = false;
							}
							else
							{
								result = false;
							}
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Nested sources need AllowNestedTables, and procedures are refused whatever the flags.
		/// </summary>
		protected internal virtual bool IsTableSourceSupported(IQueryClause table)
		{
			bool result;
			bool noException = (this.AllowNestedTables || !table.IsNested());
			if (!noException)
			{
				result = false;
			}
			else
			{
				noException = !table.IsProcedure();
				if (!noException)
				{
					result = false;
				}
				else
				{
					result = true;
				}
			}
			return result;
		}

		/// <summary>
		/// Both sides of a pair must pass, and both are always evaluated, so both can record
		/// issues. A wrapper defers to its inner term, and field expressions and EXISTS follow
		/// AllowSubqueries. EXISTS over a nested table also needs AllowNestedTables. Term kinds not
		/// listed pass.
		/// </summary>
		protected internal virtual bool IsFormulaSupported(ITerm term)
		{
			IPairTerm pair;
			bool flag;
			bool flag2;
			ISpanTerm span;
			bool flag3;
			bool noException = !(term is IPairTerm);
			if (!noException)
			{
				pair = (IPairTerm)term;
				flag = this.IsFormulaSupported(pair.GetLeft());
				flag2 = this.IsFormulaSupported(pair.GetRight());
				noException = (!flag || !flag2);
				if (!noException)
				{
					flag3 = true;
				}
				else
				{
					flag3 = false;
				}
			}
			else
			{
				noException = !(term is IWrapTerm);
				if (!noException)
				{
					flag3 = this.IsFormulaSupported(((IWrapTerm)term).GetInner());
				}
				else
				{
					noException = !(term is IFieldExpression);
					if (!noException)
					{
						flag3 = this.AllowSubqueries;
					}
					else
					{
						noException = !(term is ExistsCondition);
						if (!noException)
						{
							noException = (this.AllowNestedTables || !((ExistsCondition)term).GetSubquery().GetTable().IsNested());
							if (!noException)
							{
								flag3 = false;
							}
							else
							{
								flag3 = this.AllowSubqueries;
							}
						}
						else
						{
							noException = !(term is ISpanTerm);
							if (!noException)
							{
								// Range bounds are examined only when the label is NoFormulaLabel
								// or subqueries are off; otherwise the range passes at once.
								noException = (!StringHelper.EqualsIgnoreCase(QueryValidator2.NoFormulaLabel, this.LocalizedPartialLabel) && this.AllowSubqueries);
								if (!noException)
								{
									span = (ISpanTerm)term;
									flag = this.IsNoFormulaSupported(span.GetLower());
									flag2 = this.IsNoFormulaSupported(span.GetUpper());
									noException = (!flag || !flag2);
									if (!noException)
									{
										flag3 = true;
									}
									else
									{
										flag3 = false;
									}
								}
								else
								{
									flag3 = true;
								}
							}
							else
							{
								flag3 = true;
							}
						}
					}
				}
			}
			return flag3;
		}

		/// <summary>
		/// With the NoFormula label, an aggregate bound must pass the same provider check as select
		/// aggregates, and each of its arguments must pass IsFormulaSupported. A wrapped-expression
		/// bound is recorded as an issue item when subqueries are off, and it follows
		/// AllowSubqueries. Anything else passes.
		/// </summary>
		protected internal virtual bool IsNoFormulaSupported(ITerm term)
		{
			IGroupTerm groupTerm;
			IQueryProvider queryProvider;
			IValueConverter converter;
			ITerm argument;
			bool result;
			bool noException = (!(term is IGroupTerm) || !StringHelper.EqualsIgnoreCase(QueryValidator2.NoFormulaLabel, this.LocalizedPartialLabel));
			if (!noException)
			{
				groupTerm = (IGroupTerm)term;
				noException = (this.Provider == null);
				if (!noException)
				{
					queryProvider = this.Provider.CreateProvider(this.Query.GetCommand().GetStatementType());
					noException = (queryProvider == null);
					if (!noException)
					{
						converter = null;
						try
						{
							converter = queryProvider.CreateQueryFor(groupTerm.GetName(), 2);
						}
						catch (System.Exception)
						{
							converter = null;
						}
						noException = (converter != null && !(converter is AggregateNames));
						if (!noException)
						{
							return false;
						}
					}
				}
				IReferenceEnumerator<ITerm> arguments = groupTerm.GetArguments().GetEnumerator();
				try
				{
					while (arguments.MoveNext())
					{
						argument = arguments.Current;
						noException = (!(term is IGroupTerm) || this.IsFormulaSupported(argument));
						if (!noException)
						{
							return false;
						}
					}
				}
				finally
				{
					noException = (arguments == null);
					if (!noException)
					{
						((System.IDisposable)arguments).Dispose();
					}
				}
				result = true;
			}
			else
			{
				noException = !(term is ExprWrapper);
				if (!noException)
				{
					noException = this.AllowSubqueries;
					if (!noException)
					{
						this.AddIssueItem(term);
					}
					result = this.AllowSubqueries;
				}
				else
				{
					result = true;
				}
			}
			return result;
		}

		/// <summary>
		/// A null HAVING passes. Otherwise it needs AllowHaving and a supported formula.
		/// </summary>
		protected internal virtual bool IsHavingSupported(OrderSpec having)
		{
			bool result;
			bool noException = having != null;
			if (!noException)
			{
				result = true;
			}
			else
			{
				noException = this.AllowHaving;
				if (!noException)
				{
					result = false;
				}
				else
				{
					result = this.IsFormulaSupported(having);
				}
			}
			return result;
		}

		/// <summary>
		/// Only the flag decides; the item itself is not inspected.
		/// </summary>
		protected internal virtual bool IsOrderBySupported(IOrderItem orderItem)
		{
			bool result = this.AllowOrderBy;
			return result;
		}

		protected internal virtual bool IsGroupBySupported(ITerm term)
		{
			bool result = this.AllowGroupBy;
			return result;
		}

		protected internal virtual bool IsLimitSupported(ITerm term)
		{
			bool result = this.AllowLimit;
			return result;
		}

		/// <summary>
		/// A literal offset whose ToInt(-1) value is negative passes whatever AllowOffset says. For
		/// example, a literal -1 returns true, while a literal 5 or a non-literal falls through to
		/// AllowOffset. A conversion that throws also falls through to the flag.
		/// </summary>
		protected internal virtual bool IsOffsetSupported(ITerm term)
		{
			ColumnSchema value;
			int num;
			bool noException = (term == null || !term.IsLiteral());
			if (!noException)
			{
				value = term.GetLiteralValue();
				try
				{
					num = value.ToInt(-1);
					noException = (num >= 0);
					if (!noException)
					{
						return true;
					}
				}
				catch (System.Exception)
				{
				}
			}
			bool result = this.AllowOffset;
			return result;
		}

		/// <summary>
		/// Only a ConnectionBase provider can enable a feature; any other provider, or none, yields
		/// false.
		/// </summary>
		protected internal virtual bool HasFeature(string text)
		{
			bool result;
			bool noException = !(this.Provider is ConnectionBase);
			if (!noException)
			{
				result = ((ConnectionBase)this.Provider).IsBulkOperationEnabled(text);
			}
			else
			{
				result = false;
			}
			return result;
		}

		protected internal virtual string[] GetFeatureNames()
		{
			string[] result = ProviderDefaults.GetOperators();
			return result;
		}

		/// <summary>
		/// Creates the list for the level on first use, so the level appears in the map even when
		/// item is null. A non-null item is added both to that list and to the flat list.
		/// </summary>
		protected internal void AddIssue(object item, Level level)
		{
			ValueList<object> problems;
			bool hasKey = this.textProblems.ContainsKey(level);
			if (!hasKey)
			{
				problems = new ValueList<object>();
				this.textProblems.Put(level, problems);
			}
			else
			{
				problems = this.textProblems.Get(level);
			}
			hasKey = (item == null);
			if (!hasKey)
			{
				problems.Add(item);
				this.AddIssueItem(item);
			}
		}

		/// <summary>
		/// Creates the flat list on first use, so it stays null for a request that records no
		/// items.
		/// </summary>
		protected internal void AddIssueItem(object item)
		{
			bool noException = !(this.parseProblems == null);
			if (!noException)
			{
				this.parseProblems = new ValueList<object>();
			}
			this.parseProblems.Add(item);
		}

		/// <summary>
		/// Resets the request, the result and both issue collections before any check. Only
		/// requests of kind 1 are examined: a null statement type returns INCLUDED at once, a
		/// present query is validated, and everything else yields UNAFFECTED.
		/// </summary>
		private IRecordInfo Evaluate(DbCommandRequest request)
		{
			this.Query = request;
			this.textRequest = new ValidationResult(Mode.UNAFFECTED);
			this.parseProblems = null;
			this.textProblems = new AliasMap<Level, ValueList<object>>();
			IRecordInfo result;
			bool noException = !(request.GetKind() == 1);
			if (!noException)
			{
				ColumnCheck command = this.Query.GetCommand();
				noException = !(command.GetStatementType() == null);
				if (!noException)
				{
					result = new ValidationResult(Mode.INCLUDED);
					return result;
				}
				noException = command.GetQuery() == null;
				if (!noException)
				{
					result = this.ValidateQuery(command.GetQuery());
					return result;
				}
			}
			result = new ValidationResult(Mode.UNAFFECTED);
			return result;
		}

		/// <summary>
		/// The aggs feature turns on every aggregate flag except COUNT_DISTINCT. The joins feature
		/// turns on every join flag, and outerjoins turns on only the left and right flags. The
		/// support label comes from the connection's SUPPORT_LEVEL setting, or from the default
		/// configuration when the provider is not a ConnectionBase, with PartialLabel as the
		/// fallback.
		/// </summary>
		private void LoadFeatures()
		{
			bool flag = this.HasFeature("aggs");
			this.AllowCount = (flag || this.HasFeature("count"));
			this.AllowAvg = (flag || this.HasFeature("avg"));
			this.AllowMax = (flag || this.HasFeature("max"));
			this.AllowMin = (flag || this.HasFeature("min"));
			this.AllowSum = (flag || this.HasFeature("sum"));
			this.AllowCountDistinct = this.HasFeature("countdistinct");
			this.AllowStdev = (flag || this.HasFeature("stdev"));
			this.AllowStdevp = (flag || this.HasFeature("stdevp"));
			this.AllowVar = (flag || this.HasFeature("var"));
			this.AllowVarp = (flag || this.HasFeature("varp"));
			bool flag2 = this.HasFeature("joins");
			bool flag3 = this.HasFeature("outerjoins");
			this.AllowLeftJoins = (flag2 || flag3 || this.HasFeature("leftjoins"));
			this.AllowRightJoins = (flag2 || flag3 || this.HasFeature("rightjoins"));
			this.AllowFullJoins = (flag2 || this.HasFeature("fulljoins"));
			this.AllowInnerJoins = (flag2 || this.HasFeature("innerjoins"));
			this.AllowCrossJoins = (flag2 || this.HasFeature("crossjoins"));
			this.AllowNaturalJoins = (flag2 || this.HasFeature("natualjoins"));
			this.AllowCommaJoins = (flag2 || this.HasFeature("commajoins"));
			this.AllowSubqueries = this.HasFeature("subqueries");
			this.AllowHaving = this.HasFeature("having");
			this.AllowOrderBy = this.HasFeature("orderby");
			this.AllowGroupBy = this.HasFeature("groupby");
			this.AllowLimit = this.HasFeature("limit");
			this.AllowOffset = this.HasFeature("offset");
			this.AllowNestedTables = this.HasFeature("nestedtables");
			bool noException = !(this.Provider is ConnectionBase);
			if (!noException)
			{
				this.LocalizedPartialLabel = ((ConnectionBase)this.Provider).GetStringSetting(SettingKey.SUPPORT_LEVEL, QueryValidator2.PartialLabel);
			}
			else
			{
				this.LocalizedPartialLabel = ConfigurationLookup.Default.GetString(SettingKey.SUPPORT_LEVEL, QueryValidator2.PartialLabel);
			}
		}

		/// <summary>
		/// Issues grouped by Level for the current request. Evaluate replaces it with a fresh map
		/// each time.
		/// </summary>
		private AliasMap<Level, ValueList<object>> textProblems = new AliasMap<Level, ValueList<object>>();

		public static string FullLabel = "Full";

		public static string PartialLabel = "Partial";

		public static string NoFormulaLabel = "NoFormula";

		/// <summary>
		/// Object recorded under WHERE in place of a term when the support label is PartialLabel.
		/// </summary>
		public static object Sentinel = new object();
	}
}
