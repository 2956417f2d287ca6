/*
 * Rewrites query trees into nested derived-table forms and supports running them.
 * PredicateRewriter walks a query's join chain, takes out inner-join conjuncts that the analyzer's
 * predicate-level items point into, wraps the joins it can move in a derived table, and ANDs the
 * extracted conjuncts into WHERE. DistinctRewriter turns a single-table query into an inner query
 * plus an outer query whose WHERE replaces the HAVING by named columns, and NullRewriter switches
 * both rewrites off for the classes below it. ExecutionContext2 keeps process-wide formatters and
 * log settings, which Configure must set before CursorReader or InListFilter format values.
 * JoinCache buffers join rows, optionally hashed by key, CursorReader plans a query and steps
 * through its rows, and InListFilter turns a one-column result into IN lists.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace QueryEngine
{
	/// <summary>
	/// Replaces only CreateRoot; SubqueryRewriter and JoinRewriter add nothing, so they rewrite
	/// exactly as this class does.
	/// </summary>
	internal class PredicateRewriter : DefaultStrategy
	{
		public PredicateRewriter(ConditionAnalyzer analyzer) : base(analyzer)
		{
		}

		/// <summary>
		/// Returns null, meaning no rewrite, when the host is not an IReferenceGroup, has no FROM
		/// clause, or has no join that can move. Otherwise it returns a clone whose FROM is a
		/// generated derived table and whose WHERE carries the extracted conjuncts.
		/// </summary>
		protected override ColumnDef CreateRoot(ConditionAnalyzer analyzer)
		{
			ColumnSpec host = analyzer.GetHost();
			if (!(host is IReferenceGroup))
				return null;

			// May be null; then no predicate item can pin a join, and every join in the chain is
			// moved.
			NodeList<object> predicates = analyzer.GetLevelItems(Level.Predicate);
			IQueryClause table = host.GetFromClause();
			if (table == null)
				return null;

			// The rest of the method changes the FROM and WHERE of this clone, not those of host.
			IReferenceGroup query = (IReferenceGroup)host.Clone();
			IReferenceList<IReferenceCondition> joins = null;
			NodeList<OrderSpec> conditions = null;
			OrderSpec extracted = null;
			IQueryClause remainder = null;
			IReferenceCondition remainderJoin = null;

			// Each clause's join leads to the next table. The loop ends at the first join that
			// cannot move, or at a table with no join, and table has already moved on to that
			// join's target when the decision is made.
			while (table != null && table.GetJoin() != null)
			{
				IReferenceCondition join = table.GetJoin();
				IQueryClause nested = table.GetNested();
				table = join.GetTable();
				bool movable = true;
				OrderSpec condition = join.GetCondition();

				if (predicates != null)
				{
					using (ItemEnumerator<object> items = predicates.Enumerate())
					{
						while (items.MoveNext())
						{
							object item = items.Current;
							if (item == null)
								continue;
							// A predicate item that is this join or its whole condition pins the
							// join where it is.
							if (ReferenceEquals(item, join) || ReferenceEquals(item, condition))
							{
								movable = false;
								break;
							}
							// A reference to the current clause's nested clause, or to that
							// clause's join, also pins the join.
							if (nested != null && (ReferenceEquals(item, nested) || ReferenceEquals(item, nested.GetJoin())))
							{
								movable = false;
								break;
							}
							// Only items that lie inside the condition are taken out of it; every
							// other item is ignored.
							if (ConditionAnalyzer.CompareTerms(condition, item) != ConditionAnalyzer.MatchResult.Contains)
								continue;
							// Only inner joins have conjuncts taken out, because moving part of an
							// outer join's ON condition into WHERE does not give the same result
							// in SQL. Any other kind of join pins the join instead.
							if (join.GetJoinKind() != FeatureKind2.Inner)
							{
								movable = false;
								break;
							}
							// Split returns the matched conjunct first and the rest of the
							// condition second, or null if the item cannot be separated by AND
							// nodes alone.
							OrderSpec[] split = Split(condition, item);
							if (split == null)
							{
								movable = false;
								break;
							}
							// The extracted parts build up by AND, and the condition shrinks to
							// what is left. After items a and b, extracted is (a AND b), and later
							// CompareTerms calls see the reduced condition.
							extracted = extracted == null ? split[0] : new IPairTerm(extracted, FilterOperator2.And, split[0]);
							condition = split[1];
						}
					}
				}

				// The pinned join keeps its kind and its condition as reduced so far, and leads to
				// table, which is its own target.
				if (!movable)
				{
					remainder = table;
					remainderJoin = new IReferenceCondition(join.GetJoinKind(), remainder, condition);
					break;
				}
				if (joins == null)
					joins = new IReferenceList<IReferenceCondition>();
				if (conditions == null)
					conditions = new NodeList<OrderSpec>();
				// joins and conditions stay parallel: index i holds the i-th movable join and its
				// reduced condition.
				joins.Add(join);
				conditions.Add(condition);
			}

			if (joins == null)
				return null;

			IReferenceCondition chain = null;
			// Rebuilds the chain from the back. With J1 to T1 and J2 to T2, the first step copies
			// T2 with no join and makes J2(T2', c2). The second step copies T1 with that chain and
			// makes J1(T1', c1), which becomes the chain for root.
			for (int index = joins.GetCount() - 1; index >= 0; index--)
			{
				IQueryClause rebuilt = WithPredicate(joins.GetItem(index).GetTable(), chain);
				OrderSpec joinCondition = conditions.GetAt(index);
				chain = new IReferenceCondition(joins.GetItem(index).GetJoinKind(), rebuilt, joinCondition);
			}

			// The query's first table is copied with the rebuilt chain, so the joins it had before
			// are replaced.
			IQueryClause root = WithPredicate(query.GetFromClause(), chain);
			// The remainder is joined to the derived table with the kind and condition of the join
			// that ended the walk. Its further joins stay inside its clause.
			IReferenceCondition tail = remainder == null ? null : remainderJoin;
			// The generated name serves as both the name and the alias of the derived clause.
			string alias = StrategyBase.NextName("mj123456790");
			IQueryClause derived = new IQueryClause(null, null, alias, alias, tail, root, null, null);
			query.SetFromClause(derived);

			// An existing WHERE w stays on the left: it becomes (w AND extracted). With no WHERE,
			// extracted becomes the WHERE.
			OrderSpec where = query.GetWhere();
			if (extracted != null)
			{
				if (where != null)
					query.SetWhere(new IPairTerm(where, FilterOperator2.And, extracted));
				else
					query.SetWhere(extracted);
			}
			return query;
		}

		/// <summary>
		/// Copies every property of table except its join, which is replaced by join. A null join
		/// makes the copy end the chain, as the last rebuilt table does.
		/// </summary>
		public static IQueryClause WithPredicate(IQueryClause table, IReferenceCondition join)
		{
			return new IQueryClause(table.GetCatalog(), table.GetSchema(), table.GetName(), table.GetAlias(), join, table.GetNested(), table.GetSubquery(), table.GetGroupTerm(), table.GetHints());
		}

		/// <summary>
		/// Finds target in an AND tree by reference and returns { target, rest }. For (a AND b) AND
		/// c with target b, the left side contains b, the inner call returns { b, a }, and the
		/// result is { b, a AND c }. For a AND (b AND c) with target c, the result is { c, b AND a
		/// }. Returns null if a node is not an AND, an operand is not an OrderSpec, or no side
		/// contains target.
		/// </summary>
		private OrderSpec[] Split(OrderSpec condition, object target)
		{
			IPairTerm pair = condition as IPairTerm;
			if (pair == null || pair.GetOperator() != FilterOperator2.And)
				return null;

			OrderSpec left = pair.GetLeft() as OrderSpec;
			if (left == null)
				return null;
			OrderSpec right = pair.GetRight() as OrderSpec;
			if (right == null)
				return null;

			// A direct hit is decided by reference identity, not by structure.
			if (ReferenceEquals(left, target))
				return new OrderSpec[] { left, right };
			if (ReferenceEquals(right, target))
				return new OrderSpec[] { right, left };

			if (ConditionAnalyzer.CompareTerms(left, target) == ConditionAnalyzer.MatchResult.Contains)
			{
				OrderSpec[] inner = Split(left, target);
				if (inner == null)
					return null;
				return new OrderSpec[] { inner[0], new IPairTerm(inner[1], FilterOperator2.And, right) };
			}
			if (ConditionAnalyzer.CompareTerms(right, target) == ConditionAnalyzer.MatchResult.Contains)
			{
				OrderSpec[] inner = Split(right, target);
				if (inner == null)
					return null;
				return new OrderSpec[] { inner[0], new IPairTerm(inner[1], FilterOperator2.And, left) };
			}
			return null;
		}
	}

	internal class SubqueryRewriter : PredicateRewriter
	{
		public SubqueryRewriter(ConditionAnalyzer analyzer) : base(analyzer)
		{
		}
	}

	internal class JoinRewriter : SubqueryRewriter
	{
		public JoinRewriter(ConditionAnalyzer analyzer) : base(analyzer)
		{
		}
	}

	/// <summary>
	/// Overrides the inherited join rewrite with one that moves HAVING into the WHERE of an outer
	/// query.
	/// </summary>
	internal class DistinctRewriter : JoinRewriter
	{
		public DistinctRewriter(ConditionAnalyzer analyzer) : base(analyzer)
		{
		}

		private OrderSpec ReplaceColumns(OrderSpec condition, AliasMap<INode, INode> map)
		{
			return (OrderSpec)DefaultStrategy.Substitute(condition, map);
		}

		/// <summary>
		/// A column matches when its output name equals the candidate's source name, ignoring case,
		/// unless both are IGroupTerm. In that case, or when the names differ, only structural
		/// equality counts.
		/// </summary>
		private static bool Matches(INode column, INode candidate)
		{
			if (StringUtil2.EqualsIgnoreCase(column.GetOutputName(), candidate.GetSourceName()))
			{
				if (!(column is IGroupTerm && candidate is IGroupTerm))
					return true;
			}
			return DefaultStrategy.StructurallyEqual(column, candidate);
		}

		/// <summary>
		/// Works only on an IReferenceGroup with exactly one table. The inner query keeps WHERE,
		/// FROM and grouping but loses top, skip, order and having. The outer query selects inner's
		/// output columns by name, keeps top, skip and order, and filters with the HAVING rewritten
		/// against those names.
		/// </summary>
		protected override ColumnDef CreateRoot(ConditionAnalyzer analyzer)
		{
			ColumnSpec host = analyzer.GetHost();
			if (!(host is IReferenceGroup))
				return null;

			IReferenceList<IQueryClause> tables = ((IReferenceGroup)host).GetTables();
			if (tables == null || tables.GetCount() != 1)
				return null;

			IReferenceGroup inner = (IReferenceGroup)host.Clone();
			// outer is cloned before inner loses top, skip, order and having, so outer still has
			// them. Clearing inner first would drop them from the result.
			IReferenceGroup outer = (IReferenceGroup)inner.Clone();
			outer.SetWhere(null);
			outer.SetFromClause(null);
			// The outer query does no grouping of its own, but it keeps inner's group-by option.
			outer.SetGroupBy(new IReferenceList<ITerm>(), inner.GetGroupByOption());
			outer.SetTables(new IReferenceList<IQueryClause>());
			inner.SetTop(null);
			inner.SetSkip(null);
			inner.SetOrderBy(new IReferenceList<IOrderItem>());
			inner.SetHaving(null);

			IReferenceList<INode> columns = inner.GetColumns();
			IReferenceList<INode> outerColumns = new IReferenceList<INode>();
			using (IReferenceEnumerator<INode> items = columns.Iterate())
			{
				while (items.MoveNext())
				{
					INode column = items.Current;
					// Each outer column refers to the inner column by its output name.
					outerColumns.Add(new ColumnExpr(column.GetOutputName(), column.GetOutputName()));
				}
			}
			outer.SetColumns(outerColumns);

			// The HAVING is read from outer, which still has it, because only inner has been
			// cleared so far.
			OrderSpec having = outer.GetHaving();
			NodeList<object> selected = analyzer.GetLevelItems(Level.Selection);
			IReferenceList<INode> matches = new IReferenceList<INode>();
			CollectMatches(having, selected, matches, true);

			// duplicateOf[y] is one more than the index of an earlier, structurally equal match,
			// and 0 if there is none. For matches [A, B, A'] with A' equal to A, the array is [0,
			// 0, 1].
			int[] duplicateOf = new int[matches.GetCount()];
			for (int x = 0; x < matches.GetCount(); x++)
			{
				for (int y = x + 1; y < matches.GetCount(); y++)
				{
					if (DefaultStrategy.StructurallyEqual(matches.GetItem(x), matches.GetItem(y)))
						duplicateOf[y] = x + 1;
				}
			}

			IReferenceList<INode> added = new IReferenceList<INode>();
			string[] names = new string[matches.GetCount()];
			for (int x = 0; x < matches.GetCount(); x++)
			{
				INode match = matches.GetItem(x);
				// A duplicate reuses the name of its earlier twin, which has already been set
				// because x only increases.
				if (duplicateOf[x] > 0)
				{
					names[x] = names[duplicateOf[x] - 1];
					continue;
				}

				// Looks in inner's select list for a column that already gives this value, so that
				// no extra column is needed.
				INode existing = null;
				using (IReferenceEnumerator<INode> items = columns.Iterate())
				{
					while (items.MoveNext())
					{
						INode column = items.Current;
						if (Matches(column, match))
						{
							existing = column;
							break;
						}
					}
				}

				string name;
				// With no such column, a renamed copy with a fresh name is added. The map below is
				// keyed by the original node from matches, not by this copy.
				if (existing == null)
				{
					name = StrategyBase.NextName(match.GetOutputName());
					match = DefaultStrategy.Renamed(match, name);
					added.Add(match);
				}
				else
				{
					name = existing.GetOutputName();
				}
				names[x] = name;
			}

			// The added columns come after outerColumns was built, so they feed only the outer
			// WHERE and are not projected.
			columns.AddRange(added);
			inner.SetColumns(columns);

			// Every match, duplicates included, maps to a plain column reference by its name.
			AliasMap<INode, INode> map = new AliasMap<INode, INode>();
			for (int x = 0; x < matches.GetCount(); x++)
			{
				INode match = matches.GetItem(x);
				map.Put(match, new ColumnExpr(null, names[x], names[x], null, false));
			}

			OrderSpec rewritten = ReplaceColumns(having, map);
			outer.SetWhere(rewritten);
			outer.SetHaving(null);
			// The inner query is placed under the single table's name and alias, so the outer
			// query uses the same name and alias the table had.
			string alias = tables.GetItem(0).GetAlias();
			string tableName = tables.GetItem(0).GetName();
			outer.SetFromClause(new IQueryClause(inner, tableName, alias));
			return outer;
		}
	}

	internal class NullRewriter : DistinctRewriter
	{
		public NullRewriter(ConditionAnalyzer analyzer) : base(analyzer)
		{
		}

		/// <summary>
		/// No class below this one overrides CreateRoot, so CountRewriter through ExistsRewriter
		/// never rewrite a query.
		/// </summary>
		protected override ColumnDef CreateRoot(ConditionAnalyzer analyzer)
		{
			return null;
		}
	}

	internal class CountRewriter : NullRewriter
	{
		public CountRewriter(ConditionAnalyzer analyzer) : base(analyzer)
		{
		}
	}

	internal class SortRewriter : CountRewriter
	{
		public SortRewriter(ConditionAnalyzer analyzer) : base(analyzer)
		{
		}
	}

	internal class GroupRewriter : SortRewriter
	{
		public GroupRewriter(ConditionAnalyzer analyzer) : base(analyzer)
		{
		}
	}

	internal class UnionRewriter : GroupRewriter
	{
		public UnionRewriter(ConditionAnalyzer analyzer) : base(analyzer)
		{
		}
	}

	internal class ProjectionRewriter : UnionRewriter
	{
		public ProjectionRewriter(ConditionAnalyzer analyzer) : base(analyzer)
		{
		}
	}

	internal sealed class ExistsRewriter : ProjectionRewriter
	{
		public ExistsRewriter(ConditionAnalyzer analyzer) : base(analyzer)
		{
		}
	}

	/// <summary>
	/// The static fields are shared by every instance. Configure sets the formatters only on its
	/// first run, but it recomputes the log file on every run. The instance fields hold one
	/// execution's parameters, mode and row schema.
	/// </summary>
	internal class ExecutionContext2 : ExpressionContext
	{
		private static ValueFormatter primaryFormatter;
		private static ValueFormatter secondaryFormatter;
		private static string logFile;
		private ParameterList parameters;
		private ConditionAnalyzer analyzer;
		private int ordinal;
		private IQueryClause rowSchema;

		public static ValueFormatter GetFormatter(bool primary)
		{
			return primary ? primaryFormatter : secondaryFormatter;
		}

		public static void Configure(IConnectionContext connection)
		{
			InitFormatters(connection);
			InitLog(connection);
		}

		private static void InitFormatters(IConnectionContext connection)
		{
			// The first configuration wins, so later connections with other settings leave the
			// formatters as they are.
			if (primaryFormatter != null)
				return;

			// A ConnectionBase supplies its own formatters. Otherwise both formatters come from
			// ValueFormatter.Shared, are made writable, and get the current culture plus two flags
			// read from the connection, each false when missing or unreadable.
			if (connection is ConnectionBase)
			{
				primaryFormatter = ((ConnectionBase)connection).GetPrimaryCommand();
				secondaryFormatter = ((ConnectionBase)connection).GetSecondaryCommand();
			}
			else
			{
				CultureInfo culture = CultureInfo.CurrentCulture;
				primaryFormatter = ValueFormatter.Shared.Copy();
				primaryFormatter.SetReadOnly(false);
				secondaryFormatter = ValueFormatter.Shared.Copy();
				secondaryFormatter.SetReadOnly(false);
				primaryFormatter.SetCulture(culture);
				primaryFormatter.SetReplaceInvalidDatesWithNull(ReadBool(connection, "replaceinvaliddateswithnull"));
				primaryFormatter.SetConvertToGmt(ReadBool(connection, "convertdatetimetogmt"));
				secondaryFormatter.SetCulture(culture);
				secondaryFormatter.SetReplaceInvalidDatesWithNull(ReadBool(connection, "replaceinvaliddateswithnull"));
				secondaryFormatter.SetConvertToGmt(ReadBool(connection, "convertdatetimetogmt"));
			}
		}

		private static void InitLog(IConnectionContext connection)
		{
			// Verbosity comes from the ConnectionBase, or else from the "Verbosity" setting, which
			// gives 0 when missing.
			int verbosity = connection is ConnectionBase ? ((ConnectionBase)connection).GetVerbosity() : ReadInt(connection, "Verbosity");
			string file = connection.ResolveConnection("logfile");
			file = string.IsNullOrEmpty(file) ? null : file;
			// Logging is on only when verbosity is at least MinimumLogVerbosity and a log file is
			// given. With the minimum at 5, a verbosity of 4 turns logging off even when a file is
			// set.
			logFile = verbosity >= MinimumLogVerbosity ? file : null;
		}

		public static bool IsLogging()
		{
			return logFile != null;
		}

		public static void WriteLog(string message, int level)
		{
			// Does nothing unless logging is on, so callers need not check IsLogging first.
			if (IsLogging())
				LogFileWriter.Get(logFile).Write(level, message);
		}

		public static void LogInfo(string message)
		{
			WriteLog(message, 6);
		}

		/// <summary>
		/// Type code 17 sets part 2, type code 5 sets part 1, and every other code, including 6,
		/// leaves the value as it is.
		/// </summary>
		public static void ApplyFractionalDigits(DateTimeValue value, int dataType)
		{
			if (dataType == 6)
				return;
			if (dataType == 17)
				value.SetPart(2);
			else if (dataType == 5)
				value.SetPart(1);
		}

		/// <summary>
		/// Any exception from resolving or parsing the setting gives false, the same as a missing
		/// setting.
		/// </summary>
		private static bool ReadBool(IConnectionContext connection, string name)
		{
			try
			{
				return StringHelper.ToBoolean(connection.ResolveConnection(name), false);
			}
			catch (Exception)
			{
				return false;
			}
		}

		private static int ReadInt(IConnectionContext connection, string name)
		{
			try
			{
				return StringHelper.ToInt32(connection.ResolveConnection(name), 0);
			}
			catch (Exception)
			{
				return 0;
			}
		}

		/// <summary>
		/// ordinal is the mode that CursorReader.Execute passes in, and FindParameter checks it
		/// when no parameters are bound.
		/// </summary>
		public ExecutionContext2(ParameterList parameters, int ordinal, IQueryClause rowSchema, ConditionAnalyzer analyzer)
		{
			this.analyzer = analyzer;
			this.parameters = parameters;
			this.ordinal = ordinal;
			this.rowSchema = rowSchema;
		}

		public ConditionAnalyzer GetContext()
		{
			return analyzer;
		}

		public ParameterList GetParameters()
		{
			return parameters;
		}

		public int GetOrdinal()
		{
			return ordinal;
		}

		public IQueryClause GetRowSchema()
		{
			return rowSchema;
		}

		public Emitter GetMetadata()
		{
			return analyzer.GetEmitter();
		}

		public CacheSettings GetCatalog()
		{
			return analyzer.GetOptions();
		}

		public QueryParameter2 FindParameter(string name)
		{
			ParameterList list = GetParameters();
			if (list == null || list.Count == 0)
			{
				if (!StatementKinds.AllowsUnboundParameters(ordinal))
					throw new Exception("Parameters not assigned");
				return new QueryParameter2(name, 16, "0");
			}

			if (name[0] == '@' || (name[0] == '?' && name.Length > 1))
				name = TextUtil.Substring(name, 1);

			using (IReferenceEnumerator<QueryParameter2> items = list.Iterate())
			{
				while (items.MoveNext())
				{
					QueryParameter2 parameter = items.Current;
					string parameterName = parameter.GetName();
					if (parameterName[0] == '@' || (parameterName[0] == '?' && parameterName.Length > 1))
						parameterName = TextUtil.Substring(parameterName, 1);
					if (StringUtil2.EqualsIgnoreCase(name, parameterName))
						return parameter;
				}
			}
			throw new Exception(string.Concat("Parameter '", name, "' not found"));
		}

		private static int MinimumLogVerbosity = 5;
	}

	/// <summary>
	/// Buffers up to batchSize join rows and replays them. Without a keyed FilterEntry it is a
	/// plain list that is replayed from the start after each Rewind. With one, rows are hashed by
	/// key, and Rewind selects only the bucket that matches a probe row.
	/// </summary>
	internal class JoinCache : NodeList<ValueKey>
	{
		private int position = 0;
		private int batchSize = 1;
		private IKeyedIndex index = null;

		public JoinCache(FilterEntry entry, ColumnDefinition[] leftColumns, ColumnDefinition[] rightColumns)
		{
			// The index is built only when the entry has at least one item; otherwise the base
			// list is used.
			if (entry != null && entry.GetCount() > 0)
				this.index = new KeyedIndex(entry, leftColumns, rightColumns);
		}

		public void Rewind(ValueKey row)
		{
			if (this.index != null)
				this.index.Locate(row);
			position = 0;
		}

		public ValueKey NextItem()
		{
			if (this.index != null)
				return this.index.NextMatch();
			// Equivalent to position < size: with three rows this returns items 0, 1 and 2, then
			// null.
			if (position + 1 <= base.GetSize())
				return GetAt(position++);
			return null;
		}

		/// <summary>
		/// A null row is not stored and gives false. Otherwise the row is stored and the call
		/// returns true while the count is still below batchSize. With batchSize 2, the first add
		/// gives true and the second gives false, which tells the caller the batch is full.
		/// </summary>
		public bool TryAdd(ValueKey row)
		{
			if (row == null)
				return false;
			if (this.index != null)
			{
				this.index.Insert(row);
				return this.index.GetEntryCount() < batchSize;
			}
			Add(row);
			return base.GetSize() < batchSize;
		}

		/// <summary>
		/// Non-positive sizes are ignored, which keeps the previous size; the initial size of 1
		/// makes every add fill the batch.
		/// </summary>
		public void SetBatchSize(int size)
		{
			if (size > 0)
				batchSize = size;
		}

		public int GetCount()
		{
			return this.index != null ? this.index.GetEntryCount() : base.GetSize();
		}

		/// <summary>
		/// Clears both the index and the base list, since TryAdd fills only one of them.
		/// </summary>
		public override void Clear()
		{
			if (this.index != null)
				this.index.ClearAll();
			base.Clear();
		}

		/// <summary>
		/// Holds one distinct key, whose items AddKey appends, together with the rows that have
		/// that key. ResetCursor must run before reading so that the first MoveNextItem returns row
		/// 0; Locate does this.
		/// </summary>
		private sealed class CacheBucket : NodeRow, IRowBucket
		{
			private int cursor;
			private NodeList<ValueKey> rows = new NodeList<ValueKey>();

			public CacheBucket(int capacity) : base(capacity)
			{
			}

			public void ResetCursor()
			{
				cursor = -1;
			}

			public ValueKey MoveNextItem()
			{
				cursor++;
				if (cursor >= rows.GetSize())
					return null;
				return rows.GetAt(cursor);
			}

			public void AddItem(ValueKey row)
			{
				rows.Add(row);
			}

			public void AddKey(INodeItem key)
			{
				Append(key);
			}

			/// <summary>
			/// Insert and Locate use this hash as the first slot to try, and SameKeys then confirms
			/// that the keys are equal.
			/// </summary>
			public override int GetHashCode()
			{
				return base.GetHashCode();
			}
		}

		/// <summary>
		/// Open addressing on int slots: a bucket goes at its key's hash, or at the next free
		/// integer when that slot holds a different key. If keys K1 and K2 both hash to 40, K1 goes
		/// at 40 and K2 at 41, and a lookup for K2 checks 40, sees K1, and matches at 41.
		/// </summary>
		private sealed class KeyedIndex : AliasMap<int, IRowBucket>, IKeyedIndex
		{
			/// <summary>
			/// Copied in enumeration order, which fixes each component's position in both stored
			/// keys and probe keys.
			/// </summary>
			private NodeList<ColumnKey> keys;
			private FilterEntry entry;
			private IRowBucket current;
			private int[] keyRanks;
			private int[] keySentinels;
			private int[] probeRanks;
			private int[] probeSentinels;
			private int entryCount = 0;

			public KeyedIndex(FilterEntry entry, ColumnDefinition[] leftColumns, ColumnDefinition[] rightColumns)
			{
				NodeList<ColumnKey> list = new NodeList<ColumnKey>();
				foreach (ColumnKey key in entry.Keys)
					list.Add(key);
				keys = list;
				this.entry = entry;
				InitializeTypes(leftColumns, rightColumns);
			}

			/// <summary>
			/// Builds a probe key from a blank right row and a stored key from a blank left row
			/// while keyRanks is still null, so no conversion takes place yet. Only keyRanks and
			/// keySentinels are used later, to convert both sides to the stored key's types.
			/// </summary>
			private void InitializeTypes(ColumnDefinition[] leftColumns, ColumnDefinition[] rightColumns)
			{
				ValueKey rightRow = CreateEmptyRow(rightColumns);
				ValueKey leftRow = CreateEmptyRow(leftColumns);
				IRowBucket probe = BuildProbeKey(rightRow);
				IRowBucket key = BuildKey(leftRow);
				Check.Assert(probe.Count == key.Count);
				int count = probe.Count;
				keyRanks = new int[count];
				keySentinels = new int[count];
				probeRanks = new int[count];
				probeSentinels = new int[count];
				for (int i = 0; i < count; i++)
				{
					INodeItem probeItem = probe.GetAt(i);
					probeRanks[i] = probeItem.GetDefaultRank();
					probeSentinels[i] = probeItem.GetSentinel();
					INodeItem keyItem = key.GetAt(i);
					keyRanks[i] = keyItem.GetDefaultRank();
					keySentinels[i] = keyItem.GetSentinel();
				}
			}

			private ValueKey CreateEmptyRow(ColumnDefinition[] columns)
			{
				ValueKey row = new NodeRow(0);
				foreach (ColumnDefinition column in columns)
				{
					// Each item is created from its column's data type only, just to find out the
					// item's rank and sentinel.
					INodeItem item = RuntimeHost.CreateItem(column.GetDataType());
					row.Append(item);
				}
				return row;
			}

			/// <summary>
			/// For each key, takes the first item of the first filter group in its context and
			/// reads that item's attribute from the row. A key whose context has no group, or whose
			/// group has no item, adds nothing and does not advance position.
			/// </summary>
			private IRowBucket BuildProbeKey(ValueKey row)
			{
				CacheBucket bucket = new CacheBucket(0);
				int position = 0;
				using (ItemEnumerator<ColumnKey> keyItems = keys.Enumerate())
				{
					while (keyItems.MoveNext())
					{
						ColumnKey key = keyItems.Current;
						FilterContext context = entry.GetContext(key);
						using (ItemEnumerator<FilterGroup> groups = context.Enumerate())
						{
							if (!groups.MoveNext())
								continue;
							FilterGroup group = groups.Current;
							using (ItemEnumerator<FilterItem> items = group.Enumerate())
							{
								if (!items.MoveNext())
									continue;
								FilterItem item = items.Current;
								IAttributeNode attribute = item.GetColumnKey().GetAttribute();
								Check.Require(attribute != null && (attribute.HasExpression() || attribute.GetOrdinal() >= 0), "Incorrect boundaries");
								INodeItem value = attribute.GetValueFromRow(row);
								if (keyRanks != null)
								{
									// Probe values are converted to the key side's type, as key
									// values are, so both hash in matching forms.
									value = RuntimeHost.ConvertItem(value, keyRanks[position], keySentinels[position]);
									position++;
								}
								bucket.AddKey(value);
							}
						}
					}
				}
				return bucket;
			}

			/// <summary>
			/// Reads each key's own attribute, which must have a column ordinal of 0 or more.
			/// </summary>
			private IRowBucket BuildKey(ValueKey row)
			{
				CacheBucket bucket = new CacheBucket(0);
				int position = 0;
				using (ItemEnumerator<ColumnKey> keyItems = keys.Enumerate())
				{
					while (keyItems.MoveNext())
					{
						ColumnKey key = keyItems.Current;
						IAttributeNode attribute = key.GetAttribute();
						Check.Require(attribute != null && attribute.GetOrdinal() >= 0, "Incorrect keys");
						INodeItem value = key.GetAttribute().GetValueFromRow(row);
						if (keyRanks != null)
						{
							value = RuntimeHost.ConvertItem(value, keyRanks[position], keySentinels[position]);
							position++;
						}
						bucket.AddKey(value);
					}
				}
				return bucket;
			}

			/// <summary>
			/// entryCount counts rows, not distinct keys: three rows with the same key give one
			/// bucket and a count of 3.
			/// </summary>
			public void Insert(ValueKey row)
			{
				IRowBucket bucket = BuildKey(row);
				int hash = bucket.GetHashCode();
				while (ContainsKey(hash) && !SameKeys(Get(hash), bucket))
					hash++;
				// A new bucket is stored only for a new key. For an existing key the bucket built
				// above is dropped, and the row joins the stored one.
				if (!ContainsKey(hash))
					Put(hash, bucket);
				else
					bucket = Get(hash);
				bucket.AddItem(row);
				entryCount++;
			}

			public void Locate(ValueKey row)
			{
				// An empty index has no bucket to select, so the current bucket is cleared.
				if (GetEntryCount() == 0)
				{
					current = null;
					return;
				}
				// The probe is built from this row's side but converted to the stored key's types,
				// so it can match by hash and by SameKeys.
				IRowBucket probe = BuildProbeKey(row);
				int hash = probe.GetHashCode();
				while (ContainsKey(hash) && !SameKeys(Get(hash), probe))
					hash++;
				if (ContainsKey(hash))
				{
					current = Get(hash);
					current.ResetCursor();
				}
				else
				{
					// With no matching bucket, NextMatch returns null straight away.
					current = null;
				}
			}

			/// <summary>
			/// Compares payloads position by position with object.Equals, so two null payloads
			/// count as equal.
			/// </summary>
			private static bool SameKeys(IRowBucket a, IRowBucket b)
			{
				if (a.Count != b.Count)
					return false;
				for (int i = 0; i < a.Count; i++)
				{
					if (!object.Equals(a.GetAt(i).GetPayload(), b.GetAt(i).GetPayload()))
						return false;
				}
				return true;
			}

			public ValueKey NextMatch()
			{
				if (current == null)
					return null;
				return current.MoveNextItem();
			}

			public void ClearAll()
			{
				foreach (IRowBucket bucket in Values)
					bucket.Clear();
				Clear();
				entryCount = 0;
			}

			public int GetEntryCount()
			{
				return entryCount;
			}
		}
	}

	/// <summary>
	/// Runs a planned query and exposes its buffered rows through IResultSet. Open builds the
	/// statement, IsClosed moves ahead one row and fetches the next batch when the buffer runs out,
	/// and GetValueAt and GetValueRange read and convert values of the current row.
	/// </summary>
	internal class CursorReader : IResultSet
	{
		private IStatementContext statement;
		private IConnectionContext connection;
		private ExecModelBase model;
		private string shortDatePattern;
		private int position = 0;
		private bool firstFetch = true;

		internal CursorReader(IConnectionContext connection, ExecModelBase model)
		{
			this.connection = connection;
			this.model = model;
		}

		private SchemaBuilder CreateSchemaBuilder()
		{
			return new SchemaBuilder(connection);
		}

		private StatementBuilder CreateStatementBuilder(ISchemaTable table, bool isJoin)
		{
			return isJoin ? new JoinStatementBuilder(connection, model, table) : new StatementBuilder(connection, model, table);
		}

		private SelectPlanner CreateSelectPlanner(ColumnDef query, ExpressionContext context)
		{
			return new SelectPlanner(connection, model, (IReferenceGroup)query, null, context);
		}

		private JoinPlanner CreateJoinPlanner(ColumnDef query, ExpressionContext context)
		{
			return new JoinPlanner(connection, model, (IReferenceJoin)query, null, context);
		}

		private object GetRawValue(int column)
		{
			// position indexes the statement's buffered rows, so a value can be read only after
			// IsClosed has moved position to 0 or more.
			return statement == null ? null : statement.AsOperator().GetRows()[this.position].GetAt(column).GetPayload();
		}

		private string GetShortDatePattern()
		{
			// The pattern is read once and cached, so later changes to the formatter's culture do
			// not affect this reader.
			if (shortDatePattern == null)
				shortDatePattern = ExecutionContext2.GetFormatter(true).GetCulture().DateTimeFormat.ShortDatePattern;
			return shortDatePattern;
		}

		private void ReleaseStatement()
		{
			if (statement != null)
				statement.ReleaseCursor(true);
			statement = null;
		}

		internal void Open(ColumnDef query, ParameterList parameters, int mode, ConditionAnalyzer analyzer, IRecordLoader loader, IQueryClause clause)
		{
			statement = Execute(query, parameters, analyzer, loader, clause, mode);
			Reset();
		}

		/// <summary>
		/// The schema builder visits the planner first, and its result is bound to the context and
		/// loader. The statement builder is then built on that bound schema and visits the same
		/// planner, so the two visits cannot swap places.
		/// </summary>
		protected virtual IStatementContext Execute(ColumnDef query, ParameterList parameters, ConditionAnalyzer analyzer, IRecordLoader loader, IQueryClause clause, int mode)
		{
			SchemaBuilder schemaBuilder = CreateSchemaBuilder();
			ExpressionContext context = new ExecutionContext2(parameters, mode, clause, analyzer);
			CompositeNode<IConnectionContext> planner = CreatePlanner(query, context);
			planner.Visit<ISchemaTable>(schemaBuilder);
			schemaBuilder.GetResult().Bind(context, loader);
			StatementBuilder statementBuilder = CreateStatementBuilder(schemaBuilder.GetResult(), query is IReferenceJoin);
			planner.Visit<IStatementContext>(statementBuilder);
			return statementBuilder.GetResult();
		}

		private CompositeNode<IConnectionContext> CreatePlanner(ColumnDef query, ExpressionContext context)
		{
			if (query is IReferenceJoin)
				return CreateJoinPlanner(query, context);
			return CreateSelectPlanner(query, context);
		}

		/// <summary>
		/// Returns false when there is no statement; otherwise position goes back to before the
		/// first row.
		/// </summary>
		private bool Reset()
		{
			if (statement == null)
				return false;
			this.position = BeforeFirst;
			this.firstFetch = true;
			return true;
		}

		private int GetBufferedRowCount()
		{
			IRowSource rows = statement == null ? null : statement.AsOperator();
			return rows == null ? 0 : rows.GetRows().Count;
		}

		/// <summary>
		/// Moves position to 0 for the new batch. EnablePrefetch gets true only on the first fetch
		/// after a Reset.
		/// </summary>
		private bool FetchNext()
		{
			this.position = BeforeFirst + 1;
			bool first = this.firstFetch;
			this.firstFetch = false;
			return statement.EnablePrefetch(first);
		}

		/// <summary>
		/// Moves to the next row and reports whether one is available. With two buffered rows after
		/// Reset, position goes to 0 (true), then 1 (true); at 2 the buffer is used up, so
		/// FetchNext sets position to 0 and returns what EnablePrefetch reports. The log line shows
		/// the position before it moves.
		/// </summary>
		public bool IsClosed()
		{
			if (ExecutionContext2.IsLogging())
			{
				int count = GetBufferedRowCount();
				ExecutionContext2.LogInfo(string.Concat("ExecRS.Cursor: ", this.position + 1, " of ", count));
			}
			if (statement == null)
				return false;
			int buffered = statement.AsOperator().GetRows().Count;
			this.position++;
			return this.position < buffered || FetchNext();
		}

		public bool HasRows()
		{
			return false;
		}

		public ColumnDefinition[] GetColumns()
		{
			return statement.GetColumns();
		}

		public void Close()
		{
			ReleaseStatement();
		}

		public int GetFieldCount()
		{
			return statement.GetRowsCount();
		}

		/// <summary>
		/// Only BeforeFirst is supported, and it rewinds; any other row gives false.
		/// </summary>
		public bool HasRowAt(int row)
		{
			if (row == BeforeFirst)
				return Reset();
			return false;
		}

		public int GetRowCount()
		{
			return statement.GetColumnCount();
		}

		public object GetValueAt(int column)
		{
			return GetValueRange(column, this.GetColumns()[column].GetDataType());
		}

		/// <summary>
		/// Null payloads come back as null. A DateTime is wrapped as a DateTimeValue and adjusted
		/// for its source type. A target of -99 returns the value with no conversion, and a target
		/// equal to the source type returns it unchanged.
		/// </summary>
		public object GetValueRange(int column, int targetType)
		{
			object value = GetRawValue(column);
			if (value == null)
				return value;

			bool isDate = value is DateTime;
			if (isDate)
				value = new DateTimeValue((DateTime)value);

			if (targetType == -99)
			{
				if (isDate)
					ExecutionContext2.ApplyFractionalDigits((DateTimeValue)value, this.GetColumns()[column].GetDataType());
				return value;
			}

			ColumnDefinition[] columns = this.GetColumns();
			int sourceType = columns[column].GetDataType();
			if (isDate)
				ExecutionContext2.ApplyFractionalDigits((DateTimeValue)value, sourceType);
			if (targetType == sourceType)
				return value;

			// Type 17 is formatted as a time, with milliseconds only when they are nonzero, and
			// type 5 with the culture's short date pattern. A target of 16 gets this text; any
			// other target gets the text parsed with the column's precision.
			string text;
			if (sourceType == 17)
			{
				string pattern = ((DateTimeValue)value).GetMilliseconds() > 0 ? "HH:mm:ss.fff" : "HH:mm:ss";
				text = ExecutionContext2.GetFormatter(true).Format(value, pattern);
			}
			else if (sourceType == 5)
			{
				text = ExecutionContext2.GetFormatter(true).Format(value, GetShortDatePattern());
			}
			else
			{
				text = ExecutionContext2.GetFormatter(true).ToText(value);
			}

			if (targetType == 16)
				return text;
			int precision = columns[column].GetPrecision();
			return ExecutionContext2.GetFormatter(true).Parse(text, targetType, precision);
		}

		public void CloseInto(IValueSink sink)
		{
			statement.ApplyPolicy(sink);
		}

		public static int BeforeFirst = -1;
	}

	/// <summary>
	/// Collects the non-null values of a one-column result into a SortedNodeSet. It writes them out
	/// either as a quoted SQL IN list or as one string-parameter group per value.
	/// </summary>
	internal class InListFilter : GroupingMarker
	{
		internal InListFilter(ExprWrapper expression, string name, IElementNode element, bool negate, ExecModelBase model, IConnectionContext connection) : base(expression, name, element, negate, model, connection, true)
		{
		}

		protected override ColumnBase CreateRewriter(ExprWrapper expression, string name, IElementNode element, bool negate, ExecModelBase model, IConnectionContext connection)
		{
			return new InListFilter(expression, name, element, negate, model, connection);
		}

		protected override bool IsSingleColumn(IResultSet results)
		{
			// CursorReader implements GetRowCount as the statement's column count.
			return results.GetRowCount() == 1;
		}

		protected override INodeItem BuildKeyList(IResultSet results)
		{
			ColumnDefinition[] columns = results.GetColumns();
			int dataType = columns[0].GetDataType();
			SortedNodeSet set = new SortedNodeSet(dataType);
			// IsClosed works as the move-next step here, and the loop ends when no further row can
			// be fetched.
			while (results.IsClosed())
			{
				object value = results.GetValueAt(0);
				if (value != null)
					set.AddItem(new RecordValue(value, dataType));
			}
			return set;
		}

		public string GetInClause()
		{
			return BuildInClause();
		}

		public NodeList<NodeList<ITerm>> GetPredicateGroups()
		{
			return BuildPredicates();
		}

		/// <summary>
		/// Returns null for an empty set. Empty items are skipped, and each remaining value is
		/// formatted with the secondary formatter and put in its own group as a string literal
		/// marker.
		/// </summary>
		protected virtual NodeList<NodeList<ITerm>> BuildPredicates()
		{
			SortedNodeSet set = (SortedNodeSet)GetKeys();
			if (set.GetCount() == 0)
				return null;

			NodeList<NodeList<ITerm>> groups = new NodeList<NodeList<ITerm>>();
			foreach (INodeItem item in set.Keys)
			{
				if (item.IsEmpty())
					continue;
				string text = ExecutionContext2.GetFormatter(false).ToText(item.GetPayload());
				NodeList<ITerm> terms = new NodeList<ITerm>();
				terms.Add(new ParameterMarker(new ColumnSchema(LiteralKind.String, text)));
				groups.Add(terms);
			}
			return groups;
		}

		/// <summary>
		/// Returns null when the set is empty or every item is empty. Values are quoted with
		/// embedded quotes doubled, so O'Brien becomes 'O''Brien', and the values 1 and 2 give IN
		/// ('1', '2').
		/// </summary>
		protected virtual string BuildInClause()
		{
			SortedNodeSet set = (SortedNodeSet)GetKeys();
			if (set.GetCount() == 0)
				return null;

			TextBuilder sql = new TextBuilder();
			sql.Append("IN (");
			bool hasValues = false;
			foreach (INodeItem item in set.Keys)
			{
				if (item.IsEmpty())
					continue;
				if (hasValues)
					sql.Append(", ");
				string text = ExecutionContext2.GetFormatter(false).ToText(item.GetPayload());
				if (text != null)
					sql.Append("'").Append(text.Replace("'", "''")).Append("'");
				hasValues = true;
			}
			if (!hasValues)
				return null;
			sql.Append(")");
			return sql.ToString();
		}
	}
}
