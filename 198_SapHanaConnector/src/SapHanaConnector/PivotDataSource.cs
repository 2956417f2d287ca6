/*
 * Supports pivot queries. PivotCountNode builds one RowSet per count row, keyed by FilterSets made
 * from the pivot keys. PivotDataSource then reads that RowSet from each row's last value through a
 * single-row PivotCursor, with one output column per pivot name. PivotAggregateNode evaluates an
 * aggregate by passing its children's values to a provider from its DataSource. FilterGroup and
 * FilterPredicate combine SQL WHERE fragments and track each fragment's known result as true,
 * false or unknown (null).
 */
using System;
using System.Collections.Generic;
using System.Web;

namespace SapHanaConnector {
	/// <summary>
	/// Output columns come from the pivot names in the spec. Each row's values are looked up in the
	/// RowSet held by the row's last value.
	/// </summary>
	sealed internal class PivotDataSource : PivotBaseSource {
		/// <summary>
		/// Set when cell 0 of the spec compares equal to the count-aggregation marker. It decides
		/// which null value LoadRowValues puts in pivot cells that have no entry.
		/// </summary>
		private bool isCountAggregation;
		/// <summary>
		/// Names taken from spec cells 1 onward. Their order fixes both the output column order and
		/// the cursor's filter slots.
		/// </summary>
		private ItemList<string> pivotColumns;
		/// <summary>
		/// Created only in BindContext, so PositionCursor needs BindContext to have run first.
		/// </summary>
		private PivotCursor cursor;

		public PivotDataSource (PivotSpec spec, QueryNode source, ItemList<PivotRecord> records) : base (spec.N (), source) {
			this.InitializeColumns (spec);
		}

		/// <summary>
		/// Cell 0 holds the aggregated column and the remaining cells hold pivot names. For
		/// example, cells [x, 'A', 'B'] give pivotColumns ['A', 'B'], and only cell 0 is checked
		/// against the marker.
		/// </summary>
		private void InitializeColumns (PivotSpec spec) {
			if ((spec.b () == null || spec.b ().L () < 2))
				throw new Exception ("Wrong pivot data.");
			pivotColumns = new ItemList<string> ();
			for (int i = 1; i < spec.b ().L (); i++) {
				PivotCell cell = spec.b ().d (i);
				string name = ((ColumnRef) cell).c ();
				pivotColumns.Add (name);
			}
			string v = ((ColumnRef) spec.b ().d (0)).c ();
			isCountAggregation = SqlHelper.L (v, "_@@@PIVOT_COUNT_AGGREGATION@@@_");
		}

		/// <summary>
		/// A non-null replacement is dropped if its lF() satisfies SqlHelper.L against any pivot
		/// name; the method returns without calling base. Null replacements and non-matching ones
		/// go to the base class.
		/// </summary>
		public override void AddOrReplaceChild (ChildNode existing, ChildNode replacement) {
			if (!Equals (replacement, null)) {
				foreach (string i in pivotColumns) {
					if (SqlHelper.L (replacement.lF (), i))
						return;
				}
			}
			base.AddOrReplaceChild (existing, replacement);
		}

		public override void BindContext (QueryContext context) {
			base.BindContext (context);
			// The base binding runs first. The cursor then takes the column array from a() and
			// reads pivotColumns by the same index, so a() must not be longer than pivotColumns.
			cursor = new PivotCursor (a (), pivotColumns, isCountAggregation);
		}

		/// <summary>
		/// Left empty because every PositionCursor call overwrites the cursor's values and resets
		/// its position.
		/// </summary>
		protected override void ResetContext (QueryContext context) {
		}
		/// <summary>
		/// The first child node's column, fetched with that node's limit, is the template for every
		/// pivot column. For example, pivotColumns ['A', 'B'] give two ColumnRecords named A and B
		/// that share the template's attributes. It throws when J() yields no nodes.
		/// </summary>
		protected override ColumnDef[] BuildColumns () {
			QueryNode[] nodes = J ();
			if ((nodes == null || nodes.Length < 1))
				throw new Exception ("Pivot column should be specified.");
			ColumnDef template = nodes [0].Am (nodes [0].GetLimit (), 0);
			var result = new ColumnDef[pivotColumns.PA ()];
			int i = 0;
			foreach (string name in pivotColumns) {
				ColumnDef column = new ColumnRecord (gT (), template.h (), template.V (), lF (), lF (), name, name, template.W (), template.G (), template.Q (), template.L (), template.x (), template.s (), template.I (), template.z (), template.Tp (), template.Th (), template.TV (), template.TK (), null, null, null);
				result [i++] = column;
			}
			return result;
		}

		/// <summary>
		/// Always returns the same cursor instance, so a cursor returned earlier now shows the new
		/// row's values.
		/// </summary>
		protected override IResultSet PositionCursor (RowContext row) {
			this.cursor.LoadRowValues (row.qP (row.Count - 1));
			IResultSet o = this.cursor;
			return o;
		}

		/// <summary>
		/// Index -1 or any index past the column count gets null back from PivotCursor.GetValueAt.
		/// </summary>
		protected override ValueNode GetCell (IResultSet resultSet, int index) {
			ValueNode tG = ((ValueNode) resultSet.GetValueAt (index));
			return tG;
		}
	}

	/// <summary>
	/// Builds a PivotCountNode for each child, using the child's column from Am(-1, 1).
	/// </summary>
	sealed internal class PivotNodeFactory : NodeFactoryBase {
		public PivotNodeFactory (PivotSpec spec, QueryNode source) : base (spec, source) {
		}
		protected override CountNodeBase CreateNode (ChildNode child, QueryContext context) {
			CountNodeBase n = new PivotNodeFactory.PivotCountNode (this, child.Am (-1, 1), context);
			return n;
		}
		sealed private class PivotCountNode : CountNodeBase {
			public PivotCountNode (PivotNodeFactory factory, ColumnDef column, QueryContext context) : base (factory, column, context) {
			}

			/// <summary>
			/// When index is at or past the row's count, a fresh RowSet is passed to countRow.ww.
			/// ApplyCountFilter later casts countRow.li() to RowSet, so the count row has to carry
			/// one.
			/// </summary>
			protected override CountRow AddCountMarker (RowContext row, int index, bool flag) {
				CountRow countRow = base.AddCountMarker (row, index, flag);
				if (row.Count <= index) {
					RowSet rows = new RowSet (this.p ());
					countRow.ww (rows);
				}
				return countRow;
			}

			/// <summary>
			/// The pair is a list holding the pivot key at 0 and the value at 1. The key goes
			/// through PivotCursor.CreateFilterFor, the same builder the cursor uses for lookups.
			/// Example: pairs ('A', 10), ('A', 5), ('B', 3) create entries for A and B only, and
			/// the second A value is passed to the existing entry's TH.
			/// </summary>
			protected override ValueNode ApplyCountFilter (CountRow countRow, ValueNode pair) {
				NodeList what = (NodeList) (object) pair;
				ValueNode key_value = what.qP (0);
				ValueNode value = what.qP (1);
				FilterSet key = PivotCursor.CreateFilterFor (key_value);
				RowSet curr = (RowSet) countRow.li ();
				RowEntry entry = curr.gl (key);
				// The first occurrence of a key creates and stores its entry; later occurrences
				// reuse it.
				if (Equals (entry, null)) {
					entry = new NewRowEntry (0, true, key);
					curr.mw (key, entry);
				}
				entry.TH (value);
				return countRow;
			}
		}
	}

	/// <summary>
	/// A one-row result set holding one value per pivot column, refilled by LoadRowValues for each
	/// source row.
	/// </summary>
	sealed internal class PivotCursor : IResultSet {
		private ColumnDef [] columns;
		private ValueNode [] values;
		private FilterSet [] filters;
		private bool isCountAggregation;
		/// <summary>
		/// Filter i wraps names[i] as a ValueCell (type code 16), so names needs at least as many
		/// entries as columns.
		/// </summary>
		public PivotCursor (ColumnDef [] columns, ItemList<string> names, bool countAggregation) {
			this.columns = columns;
			values = new ValueNode [this.columns.Length];
			this.filters = new FilterSet [this.columns.Length];
			for (int i = 0; i < this.columns.Length; i++) {
				this.filters [i] = PivotCursor.CreateFilterFor (new ValueCell ((object) names.qP (i), 16, false));
			}
			this.isCountAggregation = countAggregation;
		}

		/// <summary>
		/// Used both by the count node that stores entries and by this cursor that looks them up,
		/// so keys are built identically on both sides.
		/// </summary>
		static public FilterSet CreateFilterFor (ValueNode value) {
			FilterSet filter = FilterFactory.t (true, "", null, new [] {
				1
			}, new [] {
				1
			});
			filter.TH (value);
			return filter;
		}

		/// <summary>
		/// For each column, a missing key yields NullValues.r when the aggregation counts and
		/// NullValues.T otherwise. A present key yields the entry's element 0. Resetting position
		/// to -1 lets MoveNextCell return true exactly once for this row.
		/// </summary>
		public void LoadRowValues (ValueNode row) {
			RowSet rowSet = (RowSet) row.li ();
			for (int i = 0; i < columns.Length; i++) {
				if (!rowSet.ContainsKey (this.filters [i])) {
					values [i] = this.isCountAggregation ? NullValues.r : NullValues.T;
					continue;
				}
				values [i] = rowSet.gl (this.filters [i]).qP (0);
			}
			position = -1;
		}

		private int position = -1;

		public bool HasPrevious () {
			return false;
		}
		/// <summary>
		/// Trace: position -1 gives -1 + 1 = 0, which is not above 0, so position becomes 0 and the
		/// call returns true. The next call gives 1 &gt; 0 and returns false.
		/// </summary>
		public bool MoveNextCell () {
			if (position + 1 > 0)
				return false;
			position++;
			return true;
		}
		/// <summary>
		/// Only -1, the position before the single row, is accepted; any other index is refused.
		/// </summary>
		public bool TryResetPosition (int index) {
			if (index == -1) {
				position = -1;
				return true;
			}
			return false;
		}
		public void ClearState () {
		}
		public ColumnDef [] GetColumns () {
			return columns;
		}
		public object GetValueAt (int index) {
			return (index < 0 || index >= columns.Length) ? null : values [index];
		}
		public object GetValueAtOrDefault (int index, int defaultIndex) {
			object result = GetValueAt (index);
			return result;
		}

		public int GetCount () {
			return columns.Length;
		}
		public int GetStartIndex () {
			return 0;
		}
		public void ApplySortOrder (SortSpec sort) {
		}
	}

	/// <summary>
	/// Holds the children and a root column that Bind builds through CreateRootNode. Value
	/// computation is delegated to the two abstract builders.
	/// </summary>
	internal abstract class PivotNodeBase : BaseNode {
		private ItemList<ChildNode> children;
		private ColumnDef rootColumn;
		private QueryContext context;

		protected abstract ColumnDef CreateRootNode (QueryContext context);
		protected abstract ValueNode BuildNodeValues (RowContext row);
		protected abstract ValueNode BuildNullableValues (RowContext row);

		internal PivotNodeBase (PivotSpec spec, string name, QueryNode source) : base (name, source) {
			wl (spec);
		}

		protected QueryContext GetContext () {
			return context;
		}

		/// <summary>
		/// Before Bind, rootColumn is null and the lookup falls back to p(index).
		/// </summary>
		protected override ColumnDef GetNodeAt (int index, int mode) {
			return rootColumn != null ? rootColumn : p (index);
		}

		/// <summary>
		/// A null existing child means append. Otherwise the first child that is the same reference
		/// as existing is replaced; if none is, nothing changes.
		/// </summary>
		public override void AddOrReplaceChild (ChildNode existing, ChildNode replacement) {
			ItemList<ChildNode> list = GetChildren ();
			if (existing == null) {
				list.Add (replacement);
				return;
			}
			for (int i = 0; i < list.PA (); i++) {
				if ((object) list.qP (i) == (object) existing) {
					list.p (i, replacement);
					return;
				}
			}
		}

		public override ItemList<ChildNode> GetChildren () {
			if (children == null)
				children = new ItemList<ChildNode> ();
			return children;
		}

		/// <summary>
		/// An empty child list counts as valid.
		/// </summary>
		public override bool AreChildrenValid () {
			foreach (QueryNode child in GetChildren ()) {
				if (!child.AreChildrenValid ())
					return false;
			}
			return true;
		}

		/// <summary>
		/// The context is stored before CreateRootNode runs, because subclasses read it through
		/// GetContext when building values.
		/// </summary>
		public override void Bind (QueryContext context) {
			this.context = context;
			rootColumn = this.CreateRootNode (context);
		}

		protected override ValueNode ComputeValue (RowContext row) {
			return BuildNodeValues (row);
		}

		public override ValueNode ComputeNullableValue (RowContext row) {
			return BuildNullableValues (row);
		}
	}

	/// <summary>
	/// Evaluates an aggregate by handing the child values of a row to a provider obtained from
	/// dataSource.
	/// </summary>
	internal sealed class PivotAggregateNode : PivotNodeBase {
		private DataSource dataSource;
		private string columnName;
		private IPivotSession session;
		private ContextAdapterBase contextAdapter;
		/// <summary>
		/// Limit starts unbounded. columnType stays -99 until CreateRootNode copies W() of the root
		/// column.
		/// </summary>
		private int limit = int.MaxValue;
		private int columnType = -99;

		/// <summary>
		/// The column name falls back to the node name when SqlHelper.t holds for spec.N(). A spec
		/// with no cells gets an EmptyPivotNode placeholder child.
		/// </summary>
		public PivotAggregateNode (PivotSpec spec, DataSource dataSource, string name, QueryNode source, IPivotSession session) : base (spec, name, source) {
			columnName = spec.N ();
			if (SqlHelper.t (columnName))
				columnName = name;
			this.session = session;
			contextAdapter = new PivotAggregateNode.SessionContextAdapter (session);
			this.dataSource = dataSource;
			if (spec.b ().L () == 0)
				this.AddOrReplaceChild (null, new PivotAggregateNode.EmptyPivotNode (source));
		}

		/// <summary>
		/// Children are bound first, because the lookup context resolves column references against
		/// them before asking the session. The query result both feeds contextAdapter.t and
		/// supplies the root column's attributes.
		/// </summary>
		protected override ColumnDef CreateRootNode (QueryContext context) {
			foreach (ChildNode child in GetChildren ()) {
				child.Bind (context);
			}
			PivotAggregateNode.ColumnLookupContext lookup = new PivotAggregateNode.ColumnLookupContext (session, GetChildren ());
			QueryResult result = dataSource.Au (lookup);
			contextAdapter.t (result);
			ColumnDef column = new ColumnRecord (-1, "", "", "", "", lF (), columnName, ColumnUtil.d (result.r), 0, result.A, result.y, result.q, false, false, false, true, true, false, false, null, null, null);
			this.columnType = column.W ();
			return column;
		}

		/// <summary>
		/// The value is stored only while lZ() is null; otherwise the call is ignored.
		/// </summary>
		public override void SetLimit (int value) {
			if (lZ () == null)
				limit = value;
		}

		public override int GetLimit () {
			return limit;
		}

		/// <summary>
		/// Collects li() of each real child's value in child order, skipping placeholders. Example:
		/// children x and y pass [x value, y value] to Dn. A spec with no cells passes an empty
		/// array.
		/// </summary>
		protected override ValueNode BuildNodeValues (RowContext row) {
			ItemList<object> values = new ItemList<object> ();
			foreach (ChildNode child in GetChildren ()) {
				if (child is PivotAggregateNode.EmptyPivotNode)
					continue;
				ValueNode cell = child.GetRowValue (row);
				values.Add (cell.li ());
			}
			ValueProvider provider = dataSource.AD (session);
			object value = provider.Dn (contextAdapter, values.a (typeof (object)));
			return new ValueCell (value, this.columnType, GetContext ().EX ());
		}

		/// <summary>
		/// A null child cell keeps a null slot, so argument positions still line up with the
		/// children.
		/// </summary>
		protected override ValueNode BuildNullableValues (RowContext row) {
			ItemList<object> values = new ItemList<object> ();
			foreach (ChildNode child in GetChildren ()) {
				if (child is PivotAggregateNode.EmptyPivotNode)
					continue;
				ValueNode cell = child.GetNullableRowValue (row);
				if (cell != null)
					values.Add (cell.li ());
				else
					values.Add (null);
			}
			ValueProvider provider = dataSource.AD (session);
			return new ValueCell (provider.Dn (contextAdapter, values.a (typeof (object))), this.columnType, GetContext ().EX ());
		}

		/// <summary>
		/// Forwards each getter to the wrapped session.
		/// </summary>
		internal sealed class SessionContextAdapter : ContextAdapterBase {
			private IPivotSession session;
			public SessionContextAdapter (IPivotSession session) {
				this.session = session;
			}
			public override ConnectionInfo GetMetadata () {
				return session.GetSessionState ();
			}
			public override SchemaInfo2 GetSchema () {
				return session.GetSchemaInfo ();
			}
			public override IndexInfo GetStatistics () {
				return session.GetTableInfo ();
			}
			public override IndexInfo GetIndexes () {
				return session.GetIndexInfo ();
			}
			public override PagingInfo GetPaging () {
				return session.GetPagingInfo ();
			}
		}

		/// <summary>
		/// A null-literal placeholder child: binding does nothing, both value getters return
		/// NullValues.T, and cloning keeps lZ().
		/// </summary>
		private sealed class EmptyPivotNode : EmptyNodeBase {
			public EmptyPivotNode (QueryNode source) : base (new SqlLiteral (SqlLiteralKind.Null, (string) null), source, (string) null) {
			}
			public override void Bind (QueryContext context) {
			}
			public override ValueNode GetRowValue (RowContext row) {
				return NullValues.T;
			}
			public override ValueNode GetNullableRowValue (RowContext row) {
				return NullValues.T;
			}
			protected override NodeClone CloneNode () {
				return new PivotAggregateNode.EmptyPivotNode (lZ ());
			}
		}

		/// <summary>
		/// Delegates everything to the inner session except ResolveColumn and IsRootContext, which
		/// returns the bqu field.
		/// </summary>
		private sealed class ColumnLookupContext : IPivotSession {
			private IPivotSession inner;
			private ItemList<ChildNode> children;
			public ColumnLookupContext (IPivotSession inner, ItemList<ChildNode> children) {
				this.inner = inner;
				this.children = children;
			}
			public override ConnectionInfo GetSessionState () {
				return inner.GetSessionState ();
			}
			public override IndexInfo GetTableInfo () {
				return inner.GetTableInfo ();
			}
			public override IndexInfo GetIndexInfo () {
				return inner.GetIndexInfo ();
			}
			public override PagingInfo GetPagingInfo () {
				return inner.GetPagingInfo ();
			}
			public override SchemaInfo2 GetSchemaInfo () {
				return inner.GetSchemaInfo ();
			}
			/// <summary>
			/// Looks up the column's N() among the children, qualified by the table from Tg() when
			/// Tg() is present. The inner session is asked only when the children give no match.
			/// </summary>
			public override ColumnDef ResolveColumn (ColumnRef column) {
				ColumnDef found = FindColumn (children, column.N (), column.Tg () == null ? null : column.Tg ().c ());
				return found == null ? inner.ResolveColumn (column) : found;
			}
			public override ValueProvider GetSubQuery (PivotSpec spec) {
				return inner.GetSubQuery (spec);
			}
			public override bool IsRootContext () {
				return bqu;
			}
			public override MechanismRegistry<string, object> GetParameters () {
				return inner.GetParameters ();
			}
			/// <summary>
			/// Depth-first search that returns the first match. Nodes with a child list are
			/// searched recursively. A leaf matches when it is a CountMarker, AreChildrenValid() is
			/// false, gP() satisfies SqlHelper.L with the name, and the table either satisfies
			/// SqlHelper.t or matches gw().
			/// </summary>
			private ColumnDef FindColumn (ItemList<ChildNode> nodes, string name, string table) {
				foreach (ChildNode child in nodes) {
					QueryNode[] items = child.gg ();
					for (int i = 0; i < items.Length; i++) {
						QueryNode node = items [i];
						ItemList<ChildNode> nested = node.GetChildren ();
						if (nested != null) {
							ColumnDef found = FindColumn (nested, name, table);
							if (found != null)
								return found;
						}
						else if (node is CountMarker && !node.AreChildrenValid () && SqlHelper.L (node.gP (), name) && (SqlHelper.t (table) || SqlHelper.L (node.gw (), table))) {
							return node.Am (-1, 0);
						}
					}
				}
				return null;
			}
		}
	}

	internal partial class PivotSettings {
		private PivotOptions options;
		private PivotSettings (PivotOptions options) {
			this.options = options;
		}
		/// <summary>
		/// Shared instance built with PivotOptions.None.
		/// </summary>
		public static PivotSettings Default = new PivotSettings (PivotOptions.None);
	}

	/// <summary>
	/// A set of predicates with an OR flag. combined is filled only by BuildCombined, or by
	/// ToString when it is still missing.
	/// </summary>
	internal class FilterGroup {
		private ItemList<FilterPredicate> predicates;
		private FilterPredicate combined;
		private bool isOr;
		public FilterGroup (ItemList<FilterPredicate> predicates, bool isOr) {
			this.predicates = predicates;
			this.isOr = isOr;
		}

		public FilterGroup (bool composite, string sql, bool? result, FilterContext context) :
            this (composite, sql, result, context, false) {
		}

		public FilterGroup (bool composite, string sql, bool? result, FilterContext context, bool isOr) :
            this (new FilterPredicate (composite, sql, result, false, context), isOr) {
		}
		private FilterGroup (FilterPredicate predicate, bool isOr) {
			predicates = new ItemList<FilterPredicate> ();
			predicates.Add (predicate);
			this.isOr = isOr;
		}
		public bool IsOr () {
			return this.isOr;
		}
		/// <summary>
		/// Cross product under AND: 2 predicates combined with 3 give 6. The result is flagged OR
		/// if either group is.
		/// </summary>
		public FilterGroup Combine (FilterGroup other, QueryContext context) {
			ItemList<FilterPredicate> combinedList;
			combinedList = new ItemList<FilterPredicate> ();
			foreach (FilterPredicate i in predicates) {
				foreach (FilterPredicate j in other.predicates) {
					FilterPredicate k = i.AndWith (j, context);
					combinedList.Add (k);
				}
			}
			var result = new FilterGroup (combinedList, isOr || other.isOr);
			return result;
		}
		/// <summary>
		/// Pairs are ORed without forcing, so a pair where neither side is forced yields null and
		/// keeps both originals. The set removes repeated instances, and the list order follows
		/// HashSet enumeration rather than input order. Example: 2×2 unforced predicates give 4
		/// distinct entries.
		/// </summary>
		public FilterGroup Combine (FilterGroup other) {
			var unique = new System.Collections.Generic.HashSet<FilterPredicate> ();
			foreach (FilterPredicate i in predicates) {
				foreach (FilterPredicate j in other.predicates) {
					FilterPredicate k = i.OrWith (j, false);
					if (Equals (k, null)) {
						unique.Add (i);
						unique.Add (j);
					}
					else {
						unique.Add (k);
					}
				}
			}
			var combinedList = new ItemList<FilterPredicate> ();
			foreach (FilterPredicate k in unique) {
				combinedList.Add (k);
			}
			var result = new FilterGroup (combinedList, isOr || other.isOr);
			return result;
		}
		/// <summary>
		/// Applies NOT(a OR b) = NOT a AND NOT b. Negate changes each predicate in place, so this
		/// group's own predicates end up negated as well.
		/// </summary>
		public FilterGroup FlattenPredicates (QueryContext context) {
			FilterPredicate negated = predicates.qP (0).Negate ();
			for (int i = 1; i < predicates.PA (); i++) {
				negated = negated.AndWith (predicates.qP (i).Negate (), context);
			}
			var result = new FilterGroup (negated, isOr);
			return result;
		}
		/// <summary>
		/// always = true means OrWith never returns null here.
		/// </summary>
		public void BuildCombined () {
			FilterPredicate merged = predicates.qP (0);
			for (int i = 1; i < predicates.PA (); i++) {
				merged = merged.OrWith (predicates.qP (i), true);
			}
			combined = merged;
		}
		/// <summary>
		/// Reads combined, which is only set by BuildCombined or ToString.
		/// </summary>
		public bool IsUndefined () {
			return combined.IsUnknown ();
		}
		public bool IsFalse () {
			return combined.IsFalseValue ();
		}
		public bool HasMultiplePredicates () {
			return predicates.PA () > 1;
		}
		public ItemList<FilterPredicate> GetPredicates () {
			return predicates;
		}
		public override string ToString () {
			if (Equals (combined, null))
				BuildCombined ();
			return combined.GetSql ();
		}
	}

	/// <summary>
	/// A SQL fragment with a nullable known result (null means unknown). The composite flag decides
	/// whether the SQL survives joining, and the forced flag lets OrWith merge.
	/// </summary>
	internal class FilterPredicate {
		private string sql;
		private bool? result;
		private bool composite;
		private bool forced;
		private FilterContext filterContext;
		public FilterPredicate (bool composite, string sql, bool? result, bool forced, FilterContext filterContext) {
			this.composite = composite;
			this.sql = sql;
			// When SqlHelper.t holds for the text, it is replaced by "1=1".
			if (SqlHelper.t (this.sql))
				this.sql = "1=1";
			this.result = result;
			this.forced = forced;
			this.filterContext = filterContext;
		}

		/// <summary>
		/// A non-composite side contributes "1=1" in place of its SQL. Example: composite "a=1" AND
		/// non-composite gives "(a=1 AND 1=1)".
		/// </summary>
		private static string JoinSql (FilterPredicate left, FilterPredicate right, string op) {
			String result = "(" + (left.IsComposite () ? left.GetSql () : "1=1") + op + (right.IsComposite () ? right.GetSql () : "1=1") + ")";
			return result;
		}

		public bool? GetResult () {
			return result;
		}
		public string GetSql () {
			return sql;
		}
		public bool IsComposite () {
			return composite;
		}
		public bool IsUnknown () {
			return !result.HasValue;
		}
		public bool IsFalseValue () {
			return result.HasValue && result.Equals (false);
		}
		public bool IsTrueValue () {
			return result.HasValue && result.Equals (true);
		}
		/// <summary>
		/// Three-valued AND. TRUE with x yields x, and returns the other instance itself when x is
		/// unknown. FALSE on either side yields false; anything else stays unknown. Example: true
		/// AND false gives a new predicate with result false.
		/// </summary>
		public FilterPredicate AndWith (FilterPredicate other, QueryContext context) {
			bool? combined;
			combined = null;
			if (IsTrueValue ()) {
				if (other.IsUnknown ())
					return other;
				combined = other.result;
			}
			else if (other.IsTrueValue ()) {
				if (IsUnknown ())
					return this;
				combined = this.result;
			}
			else {
				if (IsFalseValue () || other.IsFalseValue ())
					combined = false;
			}
			// The result is composite only if both sides are, and it is forced if either side is.
			bool existscommon = IsComposite () && other.IsComposite ();
			bool force = forced || other.forced;
			FilterContext exists_value = null;
			// The filter contexts are merged only when the result is still unknown, both sides are
			// composite, and filterContext.d accepts the other context.
			if (!combined.HasValue && existscommon) {
				if (!Equals (filterContext, null) && !Equals (other.filterContext, null) && filterContext.d (other.filterContext))
					exists_value = filterContext.V (other.filterContext, JoinKind.Inner, context.Ek (), context);
			}
			string filter_text = null;
			// The merged SQL text, and the switch to false for an empty merged filter, happen only
			// when the logger is not a NoOpLogger. Otherwise the JoinSql text is used while
			// exists_value is still stored.
			if (!Equals (exists_value, null)) {
				QueryLogger win = LoggerFactory.I (context.Eg ());
				if (!(win is NoOpLogger)) {
					if (exists_value.G ()) {
						combined = false;
						win.nH ("WHERE optimization got empty filter", LogLevel.Debug);
					}
					else {
						filter_text = "(" + exists_value.d () + ")";
						string oldText = "((" + GetSql () + ") AND (" + other.GetSql () + "))";
						if (!SqlHelper.L (filter_text, oldText))
							win.nH ("WHERE optimization created new filter '" + filter_text + "' (the old was: " + oldText + ")", LogLevel.Debug);
					}
				}
			}
			if (Equals (filter_text, null))
				filter_text = JoinSql (this, other, " AND ");
			var result = new FilterPredicate (existscommon, filter_text, combined, force, exists_value);
			return result;
		}
		/// <summary>
		/// Returns null unless always is set or either side is forced. Three-valued OR: FALSE with
		/// x yields x, and TRUE on either side yields true. The result is never forced and carries
		/// no filter context.
		/// </summary>
		public FilterPredicate OrWith (FilterPredicate other, bool always) {
			if (!always && !forced && !other.forced)
				return null;
			bool? combined;
			combined = null;
			if (IsFalseValue ()) {
				if (other.IsUnknown ())
					return other;
				combined = other.GetResult ();
			}
			else
				if (other.IsFalseValue ()) {
					if (IsUnknown ())
						return this;
					combined = GetResult ();
				}
				else {
					if (IsTrueValue () || other.IsTrueValue ())
						combined = true;
				}
			bool existscommon = IsComposite () && other.IsComposite ();
			string fn = JoinSql (this, other, " OR ");
			var result = new FilterPredicate (existscommon, fn, combined, false, null);
			return result;
		}
		/// <summary>
		/// Changes this instance and returns it. A non-composite predicate becomes true. For a
		/// composite one, true and false swap and unknown stays unknown. Example: composite "a=1"
		/// with a null result becomes "NOT (a=1)", still unknown.
		/// </summary>
		public FilterPredicate Negate () {
			sql = Equals (sql, null) ? null : "NOT (" + sql + ")";
			if (!IsComposite ()) {
				result = true;
				return this;
			}
			if (IsTrueValue ())
				result = false;
			else {
				if (IsFalseValue ())
					result = true;
			}
			return this;
		}
	}
}
