/*
 * Rewrites SELECT statements before they run by adding per-table restrictions to their WHERE
 * clauses. RewriteStatement decides whether a statement qualifies, then ProcessTargets walks every
 * query block: single-table blocks go through RewriteTable and CollectTargets, and joined blocks
 * go through RewriteQuery, which swaps each restricted table for a derived table. CollectTargets
 * records which columns the existing WHERE already constrains in registeredAliases, fetches
 * targets from overridable Fetch methods, filters and classifies them, and copies matching
 * predicates into each target. The nested visitors then build a restriction query for each target
 * kind and splice its WHERE clause, or a replacement subquery, into the tree. registeredAliases,
 * rowLimits and conditionSourceTable are instance state that the nested calls of one rewrite share
 * and overwrite.
 */
using System;
using System.Data;
using System.Reflection;

namespace QueryRewriting {
	internal partial class QueryRewriter : QueryExecutor {

		#region implementation

		/// <summary>
		/// Table whose predicates CollectTargets is currently moving into targets; it is set before
		/// AppendCondition runs and is read by MatchesConditionColumn, and while it is null column
		/// qualifiers are not checked.
		/// </summary>
		private ColumnSpec2 conditionSourceTable;

		public override EvdeFenReader RewriteStatement(IStatement statement, BatchOptions options, int index)
		{
			StatementRequest request = statement.GetRequest();
			ColumnSpec2 table = null;
			EvdeFenReader reader;

			// A command with no inner statement has no table, which counts as "table == null"
			// below and so still allows rewriting.
			bool noStatement = (request.GetCommand().GetStatement() == null);

			if (!noStatement)
			{
				table = request.GetCommand().GetStatement().GetTable();
			}

			// Because && binds tighter than ||, this reads: not native execution, and either no
			// table, or (not a pseudo table named NativeQuery, compared without case) and not a
			// system table. For example, a pseudo table called "nativequery" is left alone.
			bool rewrite = !DbTypeConverter.IsNativeExecution(connection, statement) && (table == null || (!table.IsPseudoTable() || !ImportHelpers.EqualsIgnoreCase(table.GetName(), "NativeQuery")) && !ParameterListBuilder.IsSystemTable(table.GetName()));

			if (rewrite)
			{
				// The targets are applied to the command tree in place before the base class runs
				// it; both branches then execute through the same base call.
				ProcessTargets(request);
				reader = base.RewriteStatement(statement, options, index);
			}
			else
			{
				reader = base.RewriteStatement(statement, options, index);
			}

			return reader;
		}

		/// <summary>
		/// Only SELECT commands are touched; other command kinds return without changes.
		/// </summary>
		public virtual void ProcessTargets(StatementRequest request)
		{
			ColumnSpec2 table = null;
			bool isSelect = (request.GetCommand().GetCommandKind() == ImportOption.Select);

			if (isSelect)
			{
				// The collector returns every query block in the command, nested ones included,
				// with each outer block listed before the blocks inside it.
				QueryNodeCollector collector = new QueryNodeCollector(request.GetCommand());
				ItemList<LiveTableTarget> queries = collector.GetCollectedNodes();
				ItemEnumerator<LiveTableTarget> enumerator = queries.Iterate();
				try
				{
					for (; enumerator.MoveNext();)
					{
						LiveTableTarget query = enumerator.Current;
						// Alias usage is reset for each block so that WHERE constraints recorded
						// for one block do not suppress targets in another.
						registeredAliases = new ContextVariableDictionary<string, RequestSettings>();

						// The assignment to table only happens when the query is not compound,
						// because of short-circuiting; compound blocks are skipped before table is
						// read.
						bool skip = (query is CompoundQueryTarget || (table = query.GetTable()) == null);

						if (!skip)
						{
							// A table is rewritten directly only if it is a real table, the block
							// has no joins, and it is neither a system table nor in
							// ExcludedTables.
							skip = table.IsSubquery() || query.HasJoins() || ParameterListBuilder.IsSystemTable(table.GetName()) || ExcludedTables.Contains(table);

							if (!skip)
							{
								RewriteTable(query, table.GetCatalog(), table.GetSchema(), table.GetName(), table.GetAlias());
							}

							// Joined blocks are handled separately, so every table of the join,
							// including the FROM table, gets its targets through RewriteQuery.
							if (query.HasJoins())
							{
								RewriteQuery(query);
							}
						}
					}
				}
				finally
				{
					if (enumerator != null) ((IDisposable)enumerator).Dispose();
				}
				// Both maps are cleared once all blocks are done, so the next statement starts
				// with no recorded aliases and default row limits.
				registeredAliases = new ContextVariableDictionary<string, RequestSettings>();
				rowLimits = new ContextVariableDictionary<string, int>();
			}
		}

		/// <summary>
		/// Copies the query's WHERE predicates that mention the target's columns into the target,
		/// so the restriction query built later already filters its source on them. A target with
		/// no columns is left unchanged.
		/// </summary>
		public void AppendCondition(LiveTableTarget query, QueryRewriter.RewriteTarget target)
		{
			ConditionNode condition;
			bool noColumns = (target.Columns == null || !(target.Columns.Length > 0));

			if (!noColumns)
			{
				// RewriteCondition returns null when nothing in the WHERE applies, and in that
				// case the target is not modified.
				condition = RewriteCondition((Condition)query.GetWhere(), target);

				if (condition != null)
				{
					// An existing tree condition is extended with AND; a text filter is extended
					// as text; otherwise the new condition becomes the target's condition. Calling
					// this twice on one target adds the predicates twice.
					if (target.Condition != null)
					{
						target.Condition = new CompoundCondition(target.Condition, LogicalOperator.And, condition);
					}
					else if (target.Filter != null)
					{
						try
						{
							// For example, a Filter of "WHERE active = 1" and a condition region =
							// 'EU' give "WHERE active = 1 AND (region = 'EU')", with the condition
							// formatted by QueryBuilder.
							target.Filter = string.Concat(target.Filter, " AND (", QueryBuilder.Instance().FormatCondition(condition), ")");
						}
						catch (Exception ex)
						{
							// Formatting errors are wrapped in ImportException, keeping the
							// original exception as the inner one.
							throw new ImportException("", ImportHelpers.GetMessage(ex), ex);
						}
					}
					else
					{
						target.Condition = condition;
					}
				}
			}
		}

		/// <summary>
		/// Applies each accepted target to one query block; every target gets its own
		/// AliasResolver, so a block can receive several injected conditions, one per target.
		/// </summary>
		public virtual void RewriteTable(LiveTableTarget query, string catalog, string schema, string tableName, string alias)
		{
			ItemEnumerator<QueryRewriter.RewriteTarget> enumerator = CollectTargets(query, catalog, schema, tableName, alias).Iterate();
			try
			{
				for (; enumerator.MoveNext();)
				{
					QueryRewriter.RewriteTarget target = enumerator.Current;
					new QueryRewriter.AliasResolver(connection, catalog, schema, tableName, alias, target).VisitSafely(query);
				}
			}
			finally
			{
				if (enumerator != null) ((IDisposable)enumerator).Dispose();
			}
		}

		/// <summary>
		/// Builds the targets for one table, in order: set conditionSourceTable, record the columns
		/// the WHERE already constrains, fetch candidates, keep those SelectTargets allows, then
		/// classify each one and accept it by kind. Only accepted targets are returned, and the
		/// list is empty when the Fetch methods return null or nothing.
		/// </summary>
		private ItemList<QueryRewriter.RewriteTarget> CollectTargets(LiveTableTarget query, string catalog, string schema, string tableName, string alias)
		{
			ItemList<QueryRewriter.RewriteTarget> targets;
			ItemList<QueryRewriter.RewriteTarget> accepted;
			int singleCount;
			QueryRewriter.RewriteTarget target;
			QueryRewriter.RewriteKind kind;
			int matched;
			QueryRewriter.ViewReferenceRewriter rewriter;

			conditionSourceTable = ColumnSpec2.Create(catalog, schema, tableName).WithAlias(alias).Build();

			if (query.GetWhere() != null)
			{
				// This fills registeredAliases, which SelectTargets and the join check below read
				// to see which columns the query already restricts.
				this.CollectAliasUsage((Condition)query.GetWhere(), tableName, alias);
			}

			targets = this.FetchRewriteTargets(query, catalog, schema, tableName, alias);
			accepted = new ItemList<QueryRewriter.RewriteTarget>();

			if (targets != null && targets.Count() > 0)
			{
				targets = this.SelectTargets(tableName, alias, targets);
				singleCount = 0;
				ItemEnumerator<QueryRewriter.RewriteTarget> enumerator = targets.Iterate();
				try
				{
					for (; enumerator.MoveNext();)
					{
						target = enumerator.Current;
						kind = ClassifyTarget(target, connection);
						target.Kind = kind;

						// Among Values and Subquery targets only the first one is used; any later
						// ones are only counted and get neither conditions nor acceptance.
						if (kind == QueryRewriter.RewriteKind.Values || kind == QueryRewriter.RewriteKind.Subquery)
						{
							if (singleCount == 0)
							{
								this.AppendCondition(query, target);
								accepted.Add(target);
							}
							singleCount++;
						}
						else if (kind == QueryRewriter.RewriteKind.Join)
						{
							// Counts how many join columns the WHERE already constrains, looked up
							// by the bare lowercase name or by the alias-qualified key.
							matched = 0;
							foreach (string column in target.JoinColumns)
							{
								if (registeredAliases.ContainsKey(column.ToLower()))
								{
									matched++;
								}
								else if (registeredAliases.ContainsKey(JoinQualifiedName(alias, column)))
								{
									matched++;
								}
							}

							// When every join column is already constrained the target is dropped.
							// For example, join columns [a, b] with only "o.a" registered give
							// matched 1 < 2, so the target is processed.
							if (matched < target.JoinColumns.Length)
							{
								// The predicates are copied before the check because
								// BuildJoinQuery, which the check may call, builds its subquery
								// from target.Condition or target.Filter.
								this.AppendCondition(query, target);
								rewriter = new QueryRewriter.ViewReferenceRewriter(connection, target, target.Columns, catalog, schema, tableName, alias);

								// CheckRewrite returns false after it has already replaced the
								// table with the join subquery; the target is accepted only when
								// no replacement was made, so AliasResolver injects the
								// restriction instead.
								if (rewriter.CheckRewrite(query))
								{
									accepted.Add(target);
								}
							}
						}
						else if (kind != QueryRewriter.RewriteKind.None)
						{
							// Filter and Property targets are accepted without further checks;
							// None targets are dropped.
							this.AppendCondition(query, target);
							accepted.Add(target);
						}
					}
				}
				finally
				{
					if (enumerator != null) ((IDisposable)enumerator).Dispose();
				}
			}

			return accepted;
		}

		/// <summary>
		/// Gathers targets for the FROM table and every joined table, keyed by table alias, and
		/// then lets NestedQueryVisitor replace each of those tables with a restricted derived
		/// table.
		/// </summary>
		public virtual void RewriteQuery(LiveTableTarget query)
		{
			ContextVariableDictionary<string, ItemList<QueryRewriter.RewriteTarget>> targetsByAlias = new ContextVariableDictionary<string, ItemList<QueryRewriter.RewriteTarget>>();
			this.CollectJoinTargets(query, query.GetTable(), targetsByAlias);

			global::ItemEnumerator<JoinClause> enumerator = query.GetJoins().Iterate();
			try
			{
				for (; enumerator.MoveNext();)
				{
					JoinClause join = enumerator.Current;
					this.CollectJoinTargets(query, join.GetTable(), targetsByAlias);
				}
			}
			finally
			{
				if (enumerator != null) ((IDisposable)enumerator).Dispose();
			}

			new QueryRewriter.NestedQueryVisitor(connection, targetsByAlias).VisitSafely(query);
		}

		/// <summary>
		/// Subquery tables are skipped. A table's targets are stored under its alias only when at
		/// least one was accepted, so the visitor leaves tables with no targets unchanged.
		/// </summary>
		private void CollectJoinTargets(LiveTableTarget query, ColumnSpec2 table, ContextVariableDictionary<string, ItemList<QueryRewriter.RewriteTarget>> targetsByAlias)
		{
			ItemList<QueryRewriter.RewriteTarget> targets;
			string alias;

			if (!table.IsSubquery())
			{
				alias = table.GetAlias();
				targets = CollectTargets(query, table.GetCatalog(), table.GetSchema(), table.GetName(), alias);

				if (table != null && targets.Count() > 0)
				{
					targetsByAlias.Set(alias, targets);
				}
			}
		}

		/// <summary>
		/// Extracts the part of a WHERE clause that restricts the target's columns and re-targets
		/// it at the target's SourceTable. Only AND nodes are descended; OR, NOT and other shapes
		/// give null, so nothing under them is copied.
		/// </summary>
		private ConditionNode RewriteCondition(Condition condition, QueryRewriter.RewriteTarget target)
		{
			CompoundCondition compound;
			ConditionNode left, right;
			ComparisonCondition comparison;
			Condition leftOperand, rightOperand;
			string name;
			ColumnRef reference;
			ConditionNode result = null;

			if (condition is CompoundCondition && ((CompoundCondition)condition).GetOperator() == LogicalOperator.And)
			{
				compound = (CompoundCondition)condition;
				left = RewriteCondition(compound.GetLeft(), target);
				right = RewriteCondition(compound.GetRight(), target);

				// When only one side of the AND applies, that side is returned alone; when neither
				// does, right is null and so is the result.
				if (left != null && right != null)
				{
					result = new CompoundCondition(left, compound.GetOperator(), right);
				}
				else if (left != null)
				{
					result = left;
				}
				else
				{
					result = right;
				}
			}
			else if (condition is InCondition && target.Kind == QueryRewriter.RewriteKind.Join)
			{
				// IN with a subquery is handled only for Join targets; the check comes before the
				// comparison branch so such a condition is not also treated as a plain comparison.
				result = RewriteInExpression(condition, target);
			}
			else if (condition is ComparisonCondition)
			{
				comparison = (ComparisonCondition)condition;

				// The column may be on either side, but the other side must be a literal or a
				// value list. For example, with Columns ["region"], alias map region→area and
				// SourceTable "regions", o.region = 'EU' becomes regions.area = 'EU', while
				// o.region = o.zone is skipped.
				foreach (string column in target.Columns)
				{
					leftOperand = comparison.GetLeft();
					rightOperand = comparison.GetRight();

					// Columns are matched by name, ignoring case, and a qualifier must name the
					// table being rewritten. The first matching target column wins.
					if (MatchesConditionColumn(leftOperand, column))
					{
						if ((rightOperand is Literal) || (rightOperand is ValueList))
						{
							name = MapColumnName(((ColumnRef)leftOperand).GetColumnName(), target.GetAliasMap());
							reference = new ColumnRef(ColumnSpec2.FromName(target.SourceTable).Build(), name);
							result = new ComparisonCondition((Condition)reference, comparison.GetOperator(), comparison.GetQuantifier(), rightOperand, comparison.GetEscape());
							break;
						}
					}
					else if (MatchesConditionColumn(rightOperand, column))
					{
						if ((leftOperand is Literal) || (leftOperand is ValueList))
						{
							name = MapColumnName(((ColumnRef)rightOperand).GetColumnName(), target.GetAliasMap());
							reference = new ColumnRef(ColumnSpec2.FromName(target.SourceTable).Build(), name);
							result = new ComparisonCondition(leftOperand, comparison.GetOperator(), comparison.GetQuantifier(), (Condition)reference, comparison.GetEscape());
							break;
						}
					}
				}
			}
			else
			{
				result = null;
			}

			return result;
		}

		/// <summary>
		/// An operand matches when it is a column reference with the given name, ignoring case, and
		/// either has no table qualifier, or conditionSourceTable is unset, or the qualifier
		/// matches it under MatchesTable.
		/// </summary>
		private bool MatchesConditionColumn(Condition operand, string column)
		{
			ColumnSpec2 table;

			if (!(operand is ColumnRef) || !ImportHelpers.EqualsIgnoreCase(((ColumnRef)operand).GetColumnName(), column))
			{
				return false;
			}

			table = ((ColumnRef)operand).GetTable();
			return table == null || conditionSourceTable == null || MatchesTable(table, conditionSourceTable.GetCatalog(), conditionSourceTable.GetSchema(), conditionSourceTable.GetName(), conditionSourceTable.GetAlias());
		}

		/// <summary>
		/// Re-targets "column IN (subquery)" at the target's SourceTable, keeping the subquery, the
		/// negation flag and the operator; any other shape, or a column not in target.Columns,
		/// gives null.
		/// </summary>
		public virtual ConditionNode RewriteInExpression(Condition condition, QueryRewriter.RewriteTarget target)
		{
			InCondition inCondition = (InCondition)condition;
			string name;
			ConditionNode result = null;

			if (inCondition.GetLeft() is ColumnRef && inCondition.GetRight() is SubqueryExpression)
			{
				foreach (string column in target.Columns)
				{
					if (ImportHelpers.EqualsIgnoreCase(column, inCondition.GetColumnName()))
					{
						name = MapColumnName(((ColumnRef)inCondition.GetLeft()).GetColumnName(), target.GetAliasMap());
						result = new InCondition(new ColumnRef(ColumnSpec2.FromName(target.SourceTable).Build(), name), inCondition.GetSubquery(), inCondition.IsNegated(), inCondition.GetOperator());
						break;
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Formats a single column, qualified by the table, as SQL text through QueryBuilder.
		/// </summary>
		public static string BuildColumnList(ColumnSpec2 table, string column)
		{
			string[] columns = new string[1];
			columns[0] = column;

			string result = BuildColumnListFromNames(table, columns);
			return result;
		}

		/// <summary>
		/// Formatting errors are wrapped in ImportException with the original as the inner
		/// exception.
		/// </summary>
		public static string BuildColumnListFromNames(ColumnSpec2 table, string[] columns)
		{
			try
			{
				global::ItemList<IItem> terms = CreateColumnTerms(table, columns);
				return QueryBuilder.Instance().FormatColumns(terms);
			}
			catch (Exception ex)
			{
				throw new ImportException("", ImportHelpers.GetMessage(ex), ex);
			}
		}

		/// <summary>
		/// Returns null for a null or empty array; otherwise a value list with one table-qualified
		/// column reference per name, in array order.
		/// </summary>
		public static ValueList BuildColumnRefs(ColumnSpec2 table, string[] columns)
		{
			ColumnRef[] references;
			ValueList result;
			bool empty = (columns == null || columns.Length == 0);

			if (empty)
			{
				result = null;
			}
			else
			{
				references = new ColumnRef[columns.Length];

				for (int index = 0; index < columns.Length; index++)
				{
					references[index] = new ColumnRef(table, columns[index]);
				}

				result = new ValueList(references);
			}

			return result;
		}

		/// <summary>
		/// One-column form of CreateColumnTerms.
		/// </summary>
		public static global::ItemList<IItem> CreateColumnTerm(ColumnSpec2 table, string column)
		{
			string[] columns = new string[1];
			columns[0] = column;

			global::ItemList<IItem> result = CreateColumnTerms(table, columns);
			return result;
		}

		public static global::ItemList<IItem> CreateColumnTerms(ColumnSpec2 table, string[] columns)
		{
			global::ItemList<IItem> terms = new global::ItemList<IItem>();

			foreach (string column in columns)
			{
				terms.Add(new ColumnRef(table, column));
			}

			return terms;
		}

		/// <summary>
		/// Formats the table as SQL text through QueryBuilder, wrapping any failure in
		/// ImportException.
		/// </summary>
		public static string QuoteTableName(ColumnSpec2 table)
		{
			try
			{
				return QueryBuilder.Instance().FormatTable(table);
			}
			catch (Exception ex)
			{
				throw new ImportException("", ImportHelpers.GetMessage(ex), ex);
			}
		}

		/// <summary>
		/// Builds a SELECT with no driver handle over a single table. With null columns the column
		/// list is one DataSourceOptions item built from the table.
		/// </summary>
		private static QueryRequest3 CreateSelect(ColumnSpec2 table, global::ItemList<IItem> columns)
		{
			QueryRequest3 select = new QueryRequest3((DriverHandle)null);

			if (columns == null)
			{
				columns = new global::ItemList<IItem>();
				columns.Add(new DataSourceOptions(table));
			}

			select.SetColumns(columns);
			select.SetFrom(table);
			return select;
		}

		/// <summary>
		/// Builds a SELECT over the table whose WHERE is (join columns) IN (SELECT SelectColumns
		/// FROM SourceTable ...), with the inner query taken from target.Condition when set or else
		/// parsed from text ending in target.Filter. JoinColumns must be non-empty, which the Join
		/// classification guarantees.
		/// </summary>
		private static QueryRequest3 BuildJoinQuery(QueryRewriter.RewriteTarget target, ColumnSpec2 table, string catalog, string schema)
		{
			ValueList joinColumns = BuildColumnRefs(table, target.JoinColumns);
			LiveTableTarget subquery;
			ColumnSpec2 source = ColumnSpec2.Create(catalog, schema, target.SourceTable).Build();
			SqlParser parser;
			Exception error;
			InCondition condition;
			QueryRequest3 select;

			if (target.Condition != null)
			{
				subquery = CreateSelect(source, CreateColumnTerms(source, target.SelectColumns));
				subquery.SetWhere(target.Condition);
			}
			else
			{
				string[] parts = new string[6];
				parts[0] = "SELECT ";
				parts[1] = BuildColumnListFromNames(source, target.SelectColumns);
				parts[2] = " FROM ";
				parts[3] = QuoteTableName(source);
				parts[4] = " ";
				parts[5] = ImportHelpers.Coalesce(target.Filter, "");
				// The text is "SELECT cols FROM source " followed by the filter, so the filter is
				// placed directly after the FROM clause; a parse error becomes an ImportException.
				parser = SqlParser.Parse(string.Concat(parts));

				if (parser.GetError() != null)
				{
					error = parser.GetError();
					throw new ImportException("", ImportHelpers.GetMessage(error), error);
				}

				subquery = parser.GetSelect();
			}

			condition = new InCondition(joinColumns, subquery, false, ExecutionMode.In);
			select = CreateSelect(table, null);
			select.SetWhere(condition);
			return select;
		}

		/// <summary>
		/// Keys in the alias map are looked up in lowercase. For example, "Region" with map
		/// {region: area} gives "area"; a name not in the map, or a null or empty map, returns the
		/// name unchanged.
		/// </summary>
		private string MapColumnName(string column, ContextVariableDictionary<string, string> aliasMap)
		{
			string result;
			bool noMap = (aliasMap == null || aliasMap.Count() == 0);

			if (noMap)
			{
				result = column;
			}
			else
			{
				result = aliasMap.ContainsKey(column.ToLower()) ? aliasMap.Get(column.ToLower()) : column;
			}

			return result;
		}

		/// <summary>
		/// Walks a WHERE tree and records each "column = value" or "column IN (...)" predicate that
		/// CanRewriteJoin allows in registeredAliases. The return value is false on every path.
		/// </summary>
		public virtual bool CollectAliasUsage(Condition condition, string tableName, string alias)
		{
			CompoundCondition compound;
			InCondition inCondition;
			ExecutionMode mode;
			ComparisonCondition comparison;
			ColumnRef column;
			Condition value;

			if (condition is CompoundCondition)
			{
				compound = (CompoundCondition)condition;

				// When conjunctionsOnly is set, OR branches are not descended, so columns
				// constrained only under an OR are not counted as constrained.
				if (!(conjunctionsOnly && compound.GetOperator() != LogicalOperator.And))
				{
					this.CollectAliasUsage(compound.GetLeft(), tableName, alias);
					this.CollectAliasUsage(compound.GetRight(), tableName, alias);
				}
			}
			else if (condition is NegatedCondition)
			{
				// Nothing under a NOT is recorded.
				return false;
			}
			else if (condition is InCondition)
			{
				inCondition = (InCondition)condition;
				mode = inCondition.GetOperator();

				if (CanRewriteJoin(tableName, alias, inCondition))
				{
					if (inCondition.GetLeft() is ColumnRef)
					{
						this.RegisterAlias(inCondition, mode, (ColumnRef)inCondition.GetLeft(), inCondition.GetRight(), alias);
					}
					else if (inCondition.GetLeft() is ValueList)
					{
						foreach (Condition item in ((ValueList)inCondition.GetLeft()).GetItems())
						{
							if (item is ColumnRef)
							{
								this.RegisterAlias(inCondition, mode, (ColumnRef)item, inCondition.GetRight(), alias);
							}
						}
					}
				}
			}
			else if (condition is ComparisonCondition)
			{
				comparison = (ComparisonCondition)condition;

				if (CanRewriteJoin(tableName, alias, comparison))
				{
					column = null;
					value = null;

					// The column may be on either side; if neither side is a column reference,
					// column stays null and RegisterAlias ignores the predicate.
					if (comparison.GetLeft() is ColumnRef)
					{
						column = (ColumnRef)comparison.GetLeft();
						value = comparison.GetRight();
					}
					else if (comparison.GetRight() is ColumnRef)
					{
						column = (ColumnRef)comparison.GetRight();
						value = comparison.GetLeft();
					}

					mode = comparison.GetOperator();
					this.RegisterAlias(comparison, mode, column, value, alias);
				}
			}

			return false;
		}

		/// <summary>
		/// Records one constrained column. Predicates with no column, no value, or a value whose
		/// GetValue is null are ignored.
		/// </summary>
		private void RegisterAlias(ComparisonCondition condition, ExecutionMode mode, ColumnRef column, Condition value, string alias)
		{
			ColumnSpec2 table;
			RequestSettings settings;
			ItemList<string> values;
			string text;
			bool skip = (column == null || value == null || value.GetValue() == null);

			if (!skip)
			{
				table = column.GetTable();
				settings = new RequestSettings();
				settings.SetName(column.GetColumnName());

				if (mode == ExecutionMode.In)
				{
					// For IN, the distinct formatted literals of a right-hand value list are
					// stored; other items in the list are ignored. For equality, the single
					// formatted value is stored as the alias instead.
					if (condition.GetRight() is ValueList)
					{
						values = new ItemList<string>();

						foreach (Condition item in ((ValueList)condition.GetRight()).GetItems())
						{
							if (item is Literal)
							{
								text = ((Literal)item).GetValue().Format((string)null);

								if (!values.Contains(text))
								{
									values.Add(text);
								}
							}
						}

						settings.SetColumns(values);
					}
				}
				else
				{
					settings.SetAlias(value.GetValue().Format((string)null));
				}

				settings.SetSchema(table);
				settings.SetMode(mode);

				if (table != null)
				{
					// The key uses the column's table alias, else its table name, else the block
					// alias. For example, o.cust_id gives "o.cust_id", and an unqualified cust_id
					// gives "cust_id".
					alias = ImportHelpers.Coalesce(ImportHelpers.Coalesce(table.GetAlias(), table.GetName()), alias);
					registeredAliases.Set(JoinQualifiedName(alias, settings.GetName()), settings);
				}
				else
				{
					registeredAliases.Set(settings.GetName().ToLower(), settings);
				}
			}
		}

		/// <summary>
		/// Hook for subclasses; here only the operator is checked, and tableName and alias are not
		/// used.
		/// </summary>
		protected internal virtual bool CanRewriteJoin(string tableName, string alias, ComparisonCondition condition)
		{
			bool result = this.IsSupportedJoin(condition.GetOperator());
			return result;
		}

		public virtual bool IsSupportedJoin(ExecutionMode mode)
		{
			// Only equality and IN predicates count as constraints.
			bool result = (mode == ExecutionMode.Equal || mode == ExecutionMode.In);
			return result;
		}

		/// <summary>
		/// Builds the lowercase lookup key for registeredAliases. For example, ("O", "Id") gives
		/// "o.id", (null, "Id") gives "id", and a null name becomes "".
		/// </summary>
		protected internal virtual string JoinQualifiedName(string alias, string name)
		{
			name = ImportHelpers.Coalesce(name, "");
			string key = ImportHelpers.ToLowerSafe(ImportHelpers.IsNullOrEmpty(alias) ? name : string.Concat(alias, ".", name));
			return key;
		}

		/// <summary>
		/// Reports whether a column is constrained in the WHERE: the alias-qualified key is tried
		/// first and then the bare name. A match stored with a schema must have that schema's alias
		/// equal to the given alias, and with no modes any stored mode is accepted.
		/// </summary>
		protected internal bool IsTypeMatch(string alias, string name, params ExecutionMode[] modes)
		{
			name = ImportHelpers.Coalesce(name, "").ToLower();
			RequestSettings settings = registeredAliases.Get(JoinQualifiedName(alias, name));
			ExecutionMode mode;
			bool result;

			if (settings == null)
			{
				settings = registeredAliases.Get(name);
			}

			if (settings == null)
			{
				result = false;
			}
			else if (!(settings.GetSchema() == null || ImportHelpers.EqualsIgnoreCase(settings.GetSchema().GetAlias(), alias)))
			{
				result = false;
			}
			else if (modes == null || modes.Length == 0)
			{
				result = true;
			}
			else
			{
				mode = settings.GetMode();
				result = false;

				foreach (ExecutionMode candidate in modes)
				{
					if (candidate == mode)
					{
						result = true;
						break;
					}
				}
			}

			return result;
		}

		/// <summary>
		/// These overridable methods form a chain that narrows the arguments down to the table
		/// name. Here the last one returns null, which makes CollectTargets accept nothing unless
		/// an override supplies targets.
		/// </summary>
		public virtual ItemList<QueryRewriter.RewriteTarget> FetchRewriteTargets(LiveTableTarget query, string catalog, string schema, string tableName, string alias)
		{
			ItemList<QueryRewriter.RewriteTarget> targets = this.FetchTargets(catalog, schema, tableName, alias);
			return targets;
		}

		public virtual ItemList<QueryRewriter.RewriteTarget> FetchTargets(string catalog, string schema, string tableName, string alias)
		{
			ItemList<QueryRewriter.RewriteTarget> targets = FetchTargetsByName(tableName, alias);
			return targets;
		}

		public virtual ItemList<QueryRewriter.RewriteTarget> FetchTargetsByName(string tableName, string alias)
		{
			ItemList<QueryRewriter.RewriteTarget> targets = FetchTargetsForTable(tableName);
			return targets;
		}

		public virtual ItemList<QueryRewriter.RewriteTarget> FetchTargetsForTable(string tableName)
		{
			ItemList<QueryRewriter.RewriteTarget> targets = null;
			return targets;
		}

		/// <summary>
		/// The order of checks sets the precedence: Join, then Filter (a filter or condition with
		/// no SourceTable), then Property (a non-empty connection property), then Values, then
		/// Subquery (a SourceColumn), and otherwise None.
		/// </summary>
		private static QueryRewriter.RewriteKind ClassifyTarget(QueryRewriter.RewriteTarget target, ConnectionCore connection)
		{
			QueryRewriter.RewriteKind kind;

			if (target.JoinColumns != null && target.JoinColumns.Length > 0)
			{
				kind = QueryRewriter.RewriteKind.Join;
			}
			else if (!(ImportHelpers.IsNullOrEmpty(target.Filter) && target.Condition == null || !ImportHelpers.IsNullOrEmpty(target.SourceTable)))
			{
				kind = QueryRewriter.RewriteKind.Filter;
			}
			else if (target.PropertyName != null && !ImportHelpers.IsNullOrEmpty(connection.GetProperty(target.PropertyName)))
			{
				kind = QueryRewriter.RewriteKind.Property;
			}
			else if (target.Values != null && target.Values.Length > 0)
			{
				kind = QueryRewriter.RewriteKind.Values;
			}
			else if (!ImportHelpers.IsNullOrEmpty(target.SourceColumn))
			{
				kind = QueryRewriter.RewriteKind.Subquery;
			}
			else
			{
				kind = QueryRewriter.RewriteKind.None;
			}

			return kind;
		}

		/// <summary>
		/// First counts targets whose column the WHERE already constrains, then adds only
		/// unconstrained targets whose usage rule evaluates to Default, as long as the count is
		/// below the table's limit from rowLimits, which is 1 by default.
		/// </summary>
		private ItemList<QueryRewriter.RewriteTarget> SelectTargets(string tableName, string alias, ItemList<QueryRewriter.RewriteTarget> targets)
		{
			ItemList<QueryRewriter.RewriteTarget> selected = new ItemList<QueryRewriter.RewriteTarget>();
			int count = 0;
			int limit = (rowLimits.ContainsKey(tableName.ToLower()) ? rowLimits.Get(tableName.ToLower()) : 1);
			QueryRewriter.RewriteTarget target;
			QueryRewriter.AliasUsage usage;

			ItemEnumerator<QueryRewriter.RewriteTarget> enumerator = targets.Iterate();
			try
			{
				for (; enumerator.MoveNext();)
				{
					target = enumerator.Current;

					if (IsTypeMatch(alias, target.Column, new ExecutionMode[0]))
					{
						count++;
					}
				}
			}
			finally
			{
				if (enumerator != null) ((IDisposable)enumerator).Dispose();
			}

			enumerator = targets.Iterate();
			try
			{
				for (; enumerator.MoveNext();)
				{
					target = enumerator.Current;
					usage = target.UsageRule.Evaluate(connection);

					// Each added target raises the count. For example, with the default limit 1
					// and nothing constrained, only the first Default target is kept; if one
					// target column is already constrained, the count starts at 1 and none are
					// added.
					if (!(IsTypeMatch(alias, target.Column, new ExecutionMode[0]) || count >= limit || usage != QueryRewriter.AliasUsage.Default))
					{
						selected.Add(target);
						count++;
					}
				}
			}
			finally
			{
				if (enumerator != null) ((IDisposable)enumerator).Dispose();
			}

			return selected;
		}

		/// <summary>
		/// Finds the first MetadataConnection in the chain of inner connections, loads column
		/// metadata for every table in the statement keyed by table name, and then always runs
		/// PseudoColumnMarker over the command with whatever metadata was gathered.
		/// </summary>
		public static void ApplyAliasResolution(ConnectionCore connection, SqlParser command)
		{
			IBaseConnection current = connection.GetConnection();
			ContextVariableDictionary<string, SettingValue> columnsByTable = new ContextVariableDictionary<string, SettingValue>();

			for (; current != null; current = current.GetInner())
			{
				if (current is MetadataConnection)
				{
					try
					{
						MetadataConnection metadata = new MetadataConnection(connection, (ColumnSpec2)null);
						global::ItemList<ColumnSpec2> tables = ParameterListBuilder.CollectTables(command.GetStatement());

						global::ItemEnumerator<ColumnSpec2> enumerator = tables.Iterate();
						try
						{
							for (; enumerator.MoveNext();)
							{
								ColumnSpec2 table = enumerator.Current;
								ProcedureInfo[] columns = metadata.GetColumns(table.GetCatalog(), table.GetSchema(), table.GetName(), (string)null);

								if (columns != null)
								{
									columnsByTable.Set(table.GetName(), new SettingValue(columns));
								}
							}
						}
						finally
						{
							if (enumerator != null) ((IDisposable)enumerator).Dispose();
						}
					}
					catch (Exception)
					{
					}
					break;
				}
			}

			new PseudoColumnMarker(connection, columnsByTable).VisitNode(command);
		}

		/// <summary>
		/// Empty catalog, schema or alias parts of the reference act as wildcards, and the table
		/// name must match, ignoring case. For example, "orders" matches ("c", "s", "ORDERS", "o"),
		/// but "x.orders" with alias x does not match alias o.
		/// </summary>
		private static bool MatchesTable(ColumnSpec2 table, string catalog, string schema, string tableName, string alias)
		{
			bool result;

			if (table == null)
			{
				result = false;
			}
			else if (!(ImportHelpers.IsNullOrEmpty(table.GetCatalog()) || ImportHelpers.EqualsIgnoreCase(table.GetCatalog(), catalog)))
			{
				result = false;
			}
			else if (!(ImportHelpers.IsNullOrEmpty(table.GetSchema()) || ImportHelpers.EqualsIgnoreCase(table.GetSchema(), schema)))
			{
				result = false;
			}
			else if (!(ImportHelpers.IsNullOrEmpty(table.GetAlias()) || ImportHelpers.EqualsIgnoreCase(table.GetAlias(), alias)))
			{
				result = false;
			}
			else
			{
				result = ImportHelpers.EqualsIgnoreCase(table.GetName(), tableName);
			}

			return result;
		}

		#endregion

		public sealed partial class RewriteTarget {

			/// <summary>
			/// Returns the map MapColumnName uses to rename target columns; it may be null, which
			/// leaves names unchanged.
			/// </summary>
			public ContextVariableDictionary<string, string> GetAliasMap()
			{
				ContextVariableDictionary<string, string> map = aliasMap;
				return map;
			}
		}

		private sealed partial class NestedQueryVisitor : QueryVisitor {

			/// <summary>
			/// Replaces each table of a joined query that has collected targets with a derived
			/// table holding the restriction, keyed by table alias.
			/// </summary>
			public NestedQueryVisitor(ConnectionCore connection, ContextVariableDictionary<string, ItemList<QueryRewriter.RewriteTarget>> targetsByAlias)
			{
				this.connection = connection;
				this.targetsByAlias = targetsByAlias;
			}

			public void VisitSafely(ConnectionProperty node)
			{
				try
				{
					base.VisitNode(node);
				}
				catch (Exception ex)
				{
					throw new ImportException("", ImportHelpers.GetMessage(ex));
				}
			}

			/// <summary>
			/// Plain tables are not descended; subqueries, procedures, value lists and function
			/// tables are visited first so that nested tables get their own replacement.
			/// </summary>
			protected override ColumnSpec2 VisitTable(ColumnSpec2 table)
			{
				ItemList<QueryRewriter.RewriteTarget> targets;
				QueryRequest3 select;
				SqlParser command;
				LiveTableTarget query;
				QueryRewriter.RewriteTarget target;
				ColumnSpec2 result;

				if (table == null)
				{
					result = table;
				}
				else
				{
					bool plainTable = !table.IsSubquery() && !table.IsProcedure() && !table.IsValueList() && table.GetFunction() == null;

					if (!plainTable)
					{
						table = base.VisitTable(table);
					}

					// The inner query starts as a SELECT over the same table and alias, passes
					// through the optional auxiliary command and alias resolution, and then gets
					// each target's condition injected by AliasResolver.
					if (targetsByAlias.ContainsKey(table.GetAlias()))
					{
						targets = targetsByAlias.Get(table.GetAlias());
						select = QueryRewriter.CreateSelect(ColumnSpec2.Create(table.GetCatalog(), table.GetSchema(), table.GetName()).WithAlias(table.GetAlias()).Build(), null);
						command = new SqlParser(select);

						if (connection.IsEnabled(ConnectionFeature.AuxiliaryCommand, false))
						{
							command = CommandRewriter.Apply(command, new AuxCommand().Build(connection, command));
						}

						QueryRewriter.ApplyAliasResolution(connection, command);
						query = command.GetSelect();

						ItemEnumerator<QueryRewriter.RewriteTarget> enumerator = targets.Iterate();
						try
						{
							for (; enumerator.MoveNext();)
							{
								target = enumerator.Current;
								new QueryRewriter.AliasResolver(connection, table.GetCatalog(), table.GetSchema(), table.GetName(), table.GetAlias(), target).VisitSafely(query);
							}
						}
						finally
						{
							if (enumerator != null) ((IDisposable)enumerator).Dispose();
						}

						// The derived table keeps the original alias, column aliases, sample,
						// function, lateral and only flags, so references elsewhere in the query
						// still resolve against it.
						result = ColumnSpec2.Create(table.GetCatalog(), table.GetSchema(), "NESTED_QUERY").WithAlias(table.GetAlias()).WithColumnAliases(table.GetColumnAliases()).WithSample(table.GetSample()).WithSubquery(query).WithFunction(table.GetFunction()).WithLateral(table.IsLateral()).WithOnly(table.IsOnly()).Build();
					}
					else
					{
						result = table;
					}
				}

				return result;
			}
		}

		private sealed partial class AliasResolver : QueryVisitor {

			/// <summary>
			/// Injects one target's restriction into the WHERE of every query block whose FROM list
			/// contains the target table under the given alias.
			/// </summary>
			public AliasResolver(ConnectionCore connection, string catalog, string schema, string tableName, string alias, QueryRewriter.RewriteTarget target)
			{
				this.skipNext = false;
				visitedTables = new ItemList<ColumnSpec2>();
				injectedQueries = new ItemList<ConnectionProperty>();
				this.connection = connection;
				this.tableName = tableName;
				this.schema = schema;
				this.catalog = catalog;
				this.alias = alias;
				this.target = target;
			}

			public void VisitSafely(ConnectionProperty node)
			{
				try
				{
					VisitNode(node);
				}
				catch (Exception ex)
				{
					throw new ImportException("", ImportHelpers.GetMessage(ex));
				}
			}

			/// <summary>
			/// skipNext, set when a subquery table was seen, makes the next node visit return false
			/// once. Each other node starts a new block: injected and visitedTables are reset so
			/// every block is checked and injected at most once.
			/// </summary>
			protected override bool VisitNode(ConnectionProperty node)
			{
				bool result;

				if (skipNext)
				{
					skipNext = false;
					result = false;
				}
				else
				{
					injected = false;
					visitedTables = new ItemList<ColumnSpec2>();

					// Subqueries this resolver injected itself are not visited, so their own
					// tables do not receive the restriction again.
					if (injectedQueries.Contains(node))
					{
						result = false;
					}
					else
					{
						result = base.VisitNode(node);
					}
				}

				return result;
			}

			protected override ColumnSpec2 VisitTable(ColumnSpec2 table)
			{
				// Subquery tables are not recorded as visited, so ReferencesTable only sees real
				// tables of the current block.
				skipNext = table.IsSubquery();

				if (!skipNext)
				{
					visitedTables.Add(table);
				}

				ColumnSpec2 result = base.VisitTable(table);
				return result;
			}

			protected override ConditionNode VisitCondition(ConditionNode condition)
			{
				ConditionNode resolution;

				// Only the first WHERE condition visited in a block is extended, and only if a
				// table matching name and alias has already been recorded for that block.
				if (currentClause == ClauseKind.Where && !injected)
				{
					if (ReferencesTable())
					{
						injected = true;
						resolution = BuildResolutionCondition();

						if (resolution is InCondition)
						{
							injectedQueries.Add(((InCondition)resolution).GetSubquery());
						}

						// When the block has no WHERE the restriction becomes the whole condition;
						// otherwise it is ANDed onto the existing one.
						condition = (condition == null) ? resolution : new CompoundCondition(condition, LogicalOperator.And, resolution);
					}
				}

				ConditionNode result = base.VisitCondition(condition);
				return result;
			}

			/// <summary>
			/// Name and alias are both compared without case; a table under a different alias does
			/// not count.
			/// </summary>
			private bool ReferencesTable()
			{
				bool found = false;
				ColumnSpec2 table;

				ItemEnumerator<ColumnSpec2> enumerator = visitedTables.Iterate();
				try
				{
					for (; enumerator.MoveNext();)
					{
						table = enumerator.Current;
						found |= ImportHelpers.EqualsIgnoreCase(table.GetName(), tableName) && ImportHelpers.EqualsIgnoreCase(table.GetAlias(), alias);
					}
				}
				finally
				{
					if (enumerator != null) ((IDisposable)enumerator).Dispose();
				}

				return found;
			}

			/// <summary>
			/// Builds the restriction query, resolves its table aliases, coerces its literals and
			/// runs alias resolution, then keeps only its WHERE clause for splicing; kinds with no
			/// query give null.
			/// </summary>
			private ConditionNode BuildResolutionCondition()
			{
				SqlParser command = BuildResolutionQuery();
				ConditionNode condition;

				if (command == null)
				{
					condition = null;
				}
				else
				{
					string[] options = new string[1];
					options[0] = "ResolveTableAlias";
					command.ApplyOptions(IConnectionOptions.Create(options), (IClusterContext)connection);

					new ColumnLiteralCoercer(connection).VisitNode(command);
					QueryRewriter.ApplyAliasResolution(connection, command);
					condition = command.GetSelect().GetWhere();
				}

				return condition;
			}

			/// <summary>
			/// Builds a SELECT over the target table whose WHERE holds the restriction for the
			/// target's kind.
			/// </summary>
			private SqlParser BuildResolutionQuery()
			{
				ColumnSpec2 table = ColumnSpec2.Create(catalog, schema, tableName).WithAlias(alias).Build();
				QueryRequest3 select;
				string quotedTable;
				SqlParser parsed;
				Exception error;
				ColumnRef column;
				Literal value;
				Condition[] values;
				ValueList valueList;
				ColumnRef joinColumn;
				LiveTableTarget subquery;
				ColumnSpec2 source;
				InCondition inCondition;
				SqlParser command;

				// Filter targets restrict the table itself, using the condition tree when present,
				// or else the filter text placed after "SELECT * FROM table".
				if (target.Kind == QueryRewriter.RewriteKind.Filter)
				{
					if (target.Condition != null)
					{
						select = QueryRewriter.CreateSelect(table, null);
						select.SetWhere(target.Condition);
						command = new SqlParser(select);
					}
					else
					{
						quotedTable = QueryRewriter.QuoteTableName(table);
						parsed = SqlParser.Parse(string.Concat("SELECT * FROM ", quotedTable, " ", ImportHelpers.Coalesce(target.Filter, "")));

						if (parsed.GetError() != null)
						{
							error = parsed.GetError();
							throw new ImportException("", ImportHelpers.GetMessage(error), error);
						}

						command = parsed;
					}
				}
				else if (target.Kind == QueryRewriter.RewriteKind.Property)
				{
					// Property targets compare the column with the connection property's value,
					// taken as a string literal.
					column = new ColumnRef(table, target.Column);
					value = new Literal(new LiteralValue(ParameterKind.String, connection.GetProperty(target.PropertyName)));

					select = QueryRewriter.CreateSelect(table, null);
					select.AddWhere(new ComparisonCondition((Condition)column, ExecutionMode.Equal, (Condition)value));
					command = new SqlParser(select);
				}
				else if (target.Kind == QueryRewriter.RewriteKind.Values)
				{
					// Values targets become column IN ('v1', 'v2', ...), with every value as a
					// string literal in array order.
					values = new Condition[target.Values.Length];

					for (int index = 0; index < target.Values.Length; index++)
					{
						values[index] = new Literal(ParameterKind.String, target.Values[index]);
					}

					column = new ColumnRef(table, target.Column);
					valueList = new ValueList(values);
					select = QueryRewriter.CreateSelect(table, null);

					select.AddWhere(new ComparisonCondition((Condition)column, ExecutionMode.In, (Condition)valueList));
					command = new SqlParser(select);
				}
				else if (target.Kind == QueryRewriter.RewriteKind.Subquery)
				{
					// Subquery targets become column IN (SELECT SourceColumn FROM SourceTable
					// ...), with the inner filter taken from Condition when set, else from the
					// filter text.
					joinColumn = new ColumnRef(table, target.Column);
					source = ColumnSpec2.Create(catalog, schema, target.SourceTable).Build();

					if (target.Condition != null)
					{
						subquery = QueryRewriter.CreateSelect(source, QueryRewriter.CreateColumnTerm(source, target.SourceColumn));
						subquery.SetWhere(target.Condition);
					}
					else
					{
						string[] parts = new string[6];
						parts[0] = "SELECT ";
						parts[1] = QueryRewriter.BuildColumnList(source, target.SourceColumn);
						parts[2] = " FROM ";
						parts[3] = QueryRewriter.QuoteTableName(source);
						parts[4] = " ";
						parts[5] = ImportHelpers.Coalesce(target.Filter, "");
						parsed = SqlParser.Parse(string.Concat(parts));

						if (parsed.GetError() != null)
						{
							error = parsed.GetError();
							throw new ImportException("", ImportHelpers.GetMessage(error), error);
						}

						subquery = parsed.GetSelect();
					}

					inCondition = new InCondition(joinColumn, subquery, false, ExecutionMode.In);
					select = QueryRewriter.CreateSelect(table, null);
					select.SetWhere(inCondition);
					command = new SqlParser(select);
				}
				else if (target.Kind == QueryRewriter.RewriteKind.Join)
				{
					command = new SqlParser(QueryRewriter.BuildJoinQuery(target, table, catalog, schema));
				}
				else
				{
					command = null;
				}

				return command;
			}
		}

		private sealed partial class QueryNodeCollector : QueryVisitor {

			/// <summary>
			/// Collects every query block in a command, in visiting order.
			/// </summary>
			public QueryNodeCollector(SqlParser command)
			{
				nodes = new ItemList<LiveTableTarget>();
				this.command = command;
			}

			protected override bool VisitNode(ConnectionProperty node)
			{
				// A node is added before its children are visited, so outer blocks come before the
				// blocks nested in them.
				if (node is LiveTableTarget)
				{
					nodes.Add((LiveTableTarget)node);
				}

				bool result = base.VisitNode(node);
				return result;
			}

			public ItemList<LiveTableTarget> GetCollectedNodes()
			{
				try
				{
					VisitNode(command);
				}
				catch (Exception ex)
				{
					throw new ImportException("", ImportHelpers.GetMessage(ex));
				}

				ItemList<LiveTableTarget> result = nodes;
				return result;
			}
		}

		public sealed partial class ViewReferenceRewriter : QueryVisitor {

			/// <summary>
			/// Decides whether a join target can be handled by removing its columns' predicates
			/// from the query's WHERE, or whether the table has to be replaced by the join
			/// subquery.
			/// </summary>
			public ViewReferenceRewriter(ConnectionCore connection, QueryRewriter.RewriteTarget target, string[] columns, string catalog, string schema, string tableName, string alias)
			{
				canRewrite = true;
				this.columns = columns;
				this.target = target;
				this.catalog = catalog;
				this.schema = schema;
				this.tableName = tableName;
				this.alias = alias;
				this.connection = connection;
			}

			/// <summary>
			/// Returns true when the WHERE holds only AND, non-negated, non-tuple predicates;
			/// comparisons on the target columns are then dropped, since AppendCondition has
			/// already copied them into the target. Otherwise the table is swapped for the join
			/// query, aliases are resolved again, and false is returned.
			/// </summary>
			public bool CheckRewrite(LiveTableTarget query)
			{
				ColumnSpec2 table;
				QueryRequest3 select;
				SqlParser command, rewritten;
				bool result = true;

				try
				{
					VisitNode(query);

					if (!canRewrite)
					{
						table = ColumnSpec2.Create(catalog, schema, tableName).WithAlias(alias).Build();
						select = QueryRewriter.BuildJoinQuery(target, table, catalog, schema);

						if (connection.IsEnabled(ConnectionFeature.AuxiliaryCommand, false))
						{
							command = new SqlParser(select);
							select = (QueryRequest3)CommandRewriter.Apply(command, new AuxCommand().Build(connection, command)).GetStatement();
						}

						// The join query replaces every table reference that matches under
						// MatchesTable, inside the caller's query tree.
						new QueryRewriter.SourceRewriter(select, catalog, schema, tableName, alias).Visit(query);

						rewritten = new SqlParser(query);
						string[] options = new string[1];
						options[0] = "ResolveTableAlias";
						rewritten.ApplyOptions(IConnectionOptions.Create(options), (IClusterContext)connection);
						QueryRewriter.ApplyAliasResolution(connection, rewritten);

						result = false;
					}
				}
				catch (Exception ex)
				{
					throw new ImportException("", ImportHelpers.GetMessage(ex));
				}

				return result;
			}

			protected override ConditionNode VisitCondition(ConditionNode condition)
			{
				ComparisonCondition comparison;
				ColumnRef column;

				if (currentClause == ClauseKind.Where)
				{
					if (condition is CompoundCondition)
					{
						// Any OR, NOT or tuple IN in the WHERE clears canRewrite, which forces the
						// replacement path in CheckRewrite.
						if (((CompoundCondition)condition).GetOperator() != LogicalOperator.And)
						{
							canRewrite = false;
						}
					}
					else if (condition is NegatedCondition || (condition is InCondition && ((InCondition)condition).GetLeft() is ValueList))
					{
						canRewrite = false;
					}
					else if (canRewrite && condition is ComparisonCondition)
					{
						comparison = (ComparisonCondition)condition;
						column = null;

						if (comparison.GetLeft() is ColumnRef)
						{
							column = (ColumnRef)comparison.GetLeft();
						}
						else if (comparison.GetRight() is ColumnRef)
						{
							column = (ColumnRef)comparison.GetRight();
						}

						if (column != null)
						{
							foreach (string name in columns)
							{
								if (MatchesColumn(column, catalog, schema, tableName, alias, name))
								{
									// Setting the condition to null before the base visit removes
									// this predicate from the query.
									condition = null;
									break;
								}
							}
						}
					}
				}

				ConditionNode result = base.VisitCondition(condition);
				return result;
			}

			/// <summary>
			/// A reference with no table matches by column name alone; a qualified reference must
			/// also match the table under MatchesTable.
			/// </summary>
			private bool MatchesColumn(IItem item, string catalog, string schema, string tableName, string alias, string name)
			{
				bool result;

				if (item == null)
				{
					result = false;
				}
				else if (!(item.GetTable() == null || QueryRewriter.MatchesTable(item.GetTable(), catalog, schema, tableName, alias)))
				{
					result = false;
				}
				else
				{
					result = ImportHelpers.EqualsIgnoreCase(item.GetColumnName(), name);
				}

				return result;
			}
		}

		public sealed partial class SourceRewriter : QueryVisitor {

			/// <summary>
			/// Replaces table references that match the given table with the same table spec
			/// carrying the replacement SELECT as its subquery.
			/// </summary>
			public SourceRewriter(QueryRequest3 replacement, string catalog, string schema, string tableName, string alias)
			{
				this.catalog = catalog;
				this.schema = schema;
				this.tableName = tableName;
				this.alias = alias;
				this.replacement = replacement;
			}

			public void Visit(ConnectionProperty node)
			{
				VisitNode(node);
			}

			protected override ColumnSpec2 VisitTable(ColumnSpec2 table)
			{
				ColumnSpec2 result;

				// Matching tables are not descended, so the replacement itself is never visited;
				// any other table is visited normally.
				if (QueryRewriter.MatchesTable(table, catalog, schema, tableName, alias))
				{
					result = ColumnSpec2.From(table).WithSubquery(replacement).Build();
				}
				else
				{
					result = base.VisitTable(table);
				}

				return result;
			}
		}
	}
}
