/*
 * Runs nested sub-queries as column values, and supplies helpers for ordering and grouping, keyed
 * row buffers, median computation and NOT evaluation. SubQueryNodeBase runs its inner expression
 * on the execution model found by walking the executor chain. It closes the result afterwards and
 * caches the computed value, clearing that value for each row unless caching is on. Subclasses
 * decide how a result becomes a value: ChildrenSubQuery yields True or False for whether a row
 * came back, and FlaggedSubQuery yields the first column of the first row or Null. SortGroupNode
 * turns ORDER BY items into direction and null-order weights on a row value that BindArguments
 * creates lazily. RowDictionary orders row keys through a comparer from a ComparerSource,
 * MedianAggregate finds medians by median-of-medians selection, and NotExpression negates with
 * three-valued logic.
 */
using System;
using System.Collections.Generic;

namespace QueryEngine {
	/// <summary>
	/// Base for a sub-query used as a column value. The result is held in cachedValue after the
	/// first Evaluate. When cacheResult is false, GetRowValue clears it first, so the query reruns
	/// for every row; otherwise it runs once. Subclasses supply CreateNode for cloning, IsPresent
	/// to accept a result and ResolveValue to turn it into a value.
	/// </summary>
	abstract class SubQueryNodeBase : PageQuery {
		private SubqueryClause clause;
		/// <summary>
		/// The nearest ExecModelBase found under the passed model's executor, or that model itself.
		/// </summary>
		private ExecModelBase execModel;
		private ComparerSource comparers;
		/// <summary>
		/// Null means not yet evaluated; GetKind reports -99 in that state.
		/// </summary>
		private IValue cachedValue;
		private string name;
		private bool cacheResult;
		private bool containsNulls;
		protected abstract ColumnNodeBase CreateNode(SubqueryClause clause, string name, IRelation parent, bool containsNulls, ExecModelBase model, ComparerSource comparers);
		protected abstract bool IsPresent(DbConnection2 result);
		protected abstract IValue ResolveValue(DbConnection2 result);
		internal SubQueryNodeBase(SubqueryClause clause, string name, IRelation parent, bool containsNulls, bool cacheResult, ExecModelBase model, ComparerSource comparers) : base(clause, parent, name, name) {
			this.clause = clause;
			BaseProvider provider = model.GetExecutor();
			try {
				// Walks down the chain of inner sources until it reaches an ExecModelBase. An
				// exception during the walk, like a chain that ends in null, falls back to the
				// model that was passed in.
				while(provider != null && !(provider is ExecModelBase)) {
					provider = provider.GetInnerSource();
				}
			} catch {
				provider = null;
			}
			execModel = provider == null ? model : (ExecModelBase)provider;
			this.comparers = comparers;
			this.name = name;
			this.cacheResult = cacheResult;
			this.containsNulls = containsNulls;
		}

		/// <summary>
		/// Builds the descriptor with this node's alias in both alias slots and its name in both
		/// name slots, after two empty strings; the data type code comes from the caller.
		/// </summary>
		protected ColumnMetadata CreateResultTable(int ordinal, int dataType)
		{
			ColumnMetadata column = new ExtendedDescriptor(ordinal, "", "", GetAliasName(), GetAliasName(), name, name, dataType, 0, 2000, 0, 0, false, false, false, true, true, false, false, null, null, null);
			return column;
		}

		/// <summary>
		/// Default descriptor, built with type code 16 for any requested dataType; CreateColumnInfo
		/// falls back to the same call.
		/// </summary>
		protected virtual ColumnMetadata BuildResultTable(int ordinal, int dataType)
		{
			ColumnMetadata column = CreateResultTable(ordinal, 16);
			return column;
		}

		/// <summary>
		/// Copies each column of the inner expression into values as a name, value and data type,
		/// and disposes the iterator even on failure. This version returns no walker, so Evaluate
		/// passes null to the request; ChildrenSubQuery returns its own walker after calling this.
		/// </summary>
		protected virtual FilterWalker CollectRows(ColumnSource source, DataValueCollection values)
		{
			ColumnRef column;
			DataValue value;
			FilterWalker walker;
			ItemSequence<ColumnRef> columns = ((IQueryNode)source).GetColumns().Iterate();
			try {
				while (columns.MoveNext()) {
					column = columns.Current;
					value = new DataValue(column.GetName(), column.GetValue(), column.GetDataType());
					values.Add(value);
				}
			} finally {
				if (columns != null) {
					((IDisposable)columns).Dispose();
				}
			}
			walker = null;
			return walker;
		}
		
		protected ComparerSource GetSettings() {
			ComparerSource settings = comparers;
			return settings;
		}
		
		/// <summary>
		/// Returns the cached value when there is one. Otherwise it gathers parameters and the
		/// walker and builds a request on the inner expression with the session from the comparers.
		/// It runs the request, throws with the printed query when IsPresent refuses the result,
		/// and caches what ResolveValue returns. The result is closed in finally whether or not
		/// evaluation succeeds.
		/// </summary>
		protected IValue Evaluate() {
			if (cachedValue != null) {
				return cachedValue;
			} else {
				DataValueCollection parameters = new DataValueCollection();
				FilterWalker walker = PrepareParameters(parameters);
				DbConnection2 result = null;
				try {
					ColumnSource query = this.clause.GetInnerExpression();
					if (ExecModel.TraceEnabled) {
						ExecModel.TraceMessage("*** Executing correlated or scalar sub-query *** ->\n\t" + query);
					}
					ExecRequest request = execModel.CreateExecRequest(comparers.GetSession(), new SqlText((IQueryNode)query), walker);
					result = execModel.ExecuteRequest(request, parameters, 0, false);
					if (!this.CheckPresent(result)) {
						FormulaPrinter printer = FormulaPrinter.GetInstance();
						string text = printer.Print(query);
						throw new Exception("Sub-query is wrong or not supported: " + text);
					}

					cachedValue = ComputeValue(result);
					return cachedValue;
				}
				finally {
					if (result != null) {
						result.Close();
					}

				}
			}

		}
		
		/// <summary>
		/// Reports the kind of the cached value, or -99 before any value is computed or after
		/// GetRowValue cleared it.
		/// </summary>
		public override int GetKind() {
			int kind = cachedValue != null ? cachedValue.GetKind() : -99;
			return kind;
		}
		
		/// <summary>
		/// True when the parent, if any, contains nulls or this node was built with containsNulls.
		/// </summary>
		public override bool ContainsNulls() {
			bool result = GetParent() != null && GetParent().ContainsNulls() || containsNulls;
			return result;
		}
		
		/// <summary>
		/// Here ReplaceChild does nothing and GetChildren returns null; ChildrenSubQuery overrides
		/// both.
		/// </summary>
		public override void ReplaceChild(ColumnRef2 oldChild, ColumnRef2 newChild) {
		}
		
		public override TypedList<ColumnRef2> GetChildren() {
			TypedList<ColumnRef2> children = null;
			return children;
		}
		
		public override bool HasSource() {
			bool result = true;
			return result;
		}
		
		/// <summary>
		/// Returns 0 only when the other value is also a sub-query node with the same source
		/// reference by ==. Every other case, including a thrown exception, gives -1, so this never
		/// reports greater.
		/// </summary>
		public override int CompareTo(IValue other, ComparerSource comparers) {
			try {
				return other is SubQueryNodeBase && GetSourceRef() == ((SubQueryNodeBase)other).GetSourceRef() ? 0 : -1;
			} catch {
				return -1;
			}
		}
		
		public override void BindTo(ExecutionContext context) {
		}
		
		/// <summary>
		/// With caching off, the cached value is dropped first, which forces Evaluate to rerun the
		/// query for this row. With caching on, the first computed value serves every row.
		/// </summary>
		public override IValue GetRowValue(IRowVisitor row) {
			if (!cacheResult) {
				cachedValue = null;
			}
			IValue value = Evaluate();
			return value;
		}
		
		public override IValue GetIndexedValue(IRowVisitor row) {
			IValue value = GetRowValue(row);
			return value;
		}
		
		/// <summary>
		/// Cloning delegates to the subclass's CreateNode with this node's clause, name, parent,
		/// null flag, resolved model and comparers. The caching flag is not passed on; the subclass
		/// constructor derives it.
		/// </summary>
		protected override ColumnNodeBase CloneEmpty() {
			ColumnNodeBase node = CreateNode(clause, name, GetParent(), containsNulls, execModel, comparers);
			return node;
		}
		
		/// <summary>
		/// Any exception from BuildResultTable is swallowed, and a null or failed result falls back
		/// to the default descriptor with type code 16.
		/// </summary>
		public override ColumnMetadata CreateColumnInfo(int ordinal, int dataType) {
			ColumnMetadata column = null;
			try {
				column = BuildResultTable(ordinal, dataType);
			} catch {
			}
			ColumnMetadata result = column == null ? CreateResultTable(ordinal, 16) : column;
			return result;
		}
		
		/// <summary>
		/// This and the two wrappers below call a hook and rethrow any exception unchanged.
		/// </summary>
		private FilterWalker PrepareParameters(DataValueCollection values) {
			try {
				return CollectRows(this.clause.GetInnerExpression(), values);
			} catch {
				throw;
			}

		}
		
		private bool CheckPresent(DbConnection2 result) {
			try {
				return this.IsPresent(result);
			} catch {
				throw;
			}

		}

		private IValue ComputeValue(DbConnection2 result) {
			try {
				return this.ResolveValue(result);
			} catch {
				throw;
			}

		}
	}
}

namespace QueryEngine {
	/// <summary>
	/// Sub-query whose value is whether the query returns a row. Its child nodes are taken over
	/// from their previous parents and held in a FilterWalker, which feeds the current row into the
	/// query parameters.
	/// </summary>
	class ChildrenSubQuery : SubQueryNodeBase {
		private TypedList<ColumnRef2> placeholderChildren;
		private FilterWalker walker;
		/// <summary>
		/// cacheResult is true only for an empty child list. A sub-query with children therefore
		/// reruns for every row, while one without children runs once.
		/// </summary>
		public ChildrenSubQuery(TypedList<ColumnProxy> children, SubqueryClause clause, string name, IRelation parent, bool containsNulls, ExecModelBase model, ComparerSource comparers) : base(clause, name, parent, containsNulls, children == null || children.CountItems() == 0, model, comparers) {
			walker = new FilterWalker(children);
			Cursor2<ColumnProxy> cursor = children.CreateEnumerator();
			try {
				while (cursor.MoveNext()) {
					Record child = cursor.Current;
					// The old parent's slot for this child is handed to this node before the child
					// is re-parented, so each child ends up belonging to this node alone.
					IRelation owner = child.GetParent();
					if (owner != null) {
						owner.ReplaceChild(child, this);
					}

					child.SetParent(this);
				}
			} finally {
				if (cursor != null) {
					((IDisposable)cursor).Dispose();
				}
			}

			// With no children, one placeholder link is stored so that GetChildren still returns a
			// one-item list; ReplaceChild can later swap that link out.
			if (children.CountItems() == 0) {
				placeholderChildren = new TypedList<ColumnRef2>();
				placeholderChildren.Add(new NodeLink(new RoutineReference("dummy", new ColumnList<ExpressionBase>()), this, new QueryField("dummy")));
			}

		}
	
		/// <summary>
		/// Returns a new list holding the same node objects as the walker, not copies of them; a
		/// clone built from it takes those nodes over in its constructor.
		/// </summary>
		protected TypedList<ColumnProxy> CopyChildren() {
			TypedList<ColumnProxy> copy = new TypedList<ColumnProxy>();
			ColumnProxy node;
			Cursor2<ColumnProxy> cursor = walker.GetNodes().CreateEnumerator();
			try {
				while (cursor.MoveNext()) {
					node = cursor.Current;
					copy.Add(node);
				}
			} finally {
				if (cursor != null) {
					((IDisposable)cursor).Dispose();
				}
			}

			TypedList<ColumnProxy> result = copy;
			return result;
		}

		/// <summary>
		/// Only replacements that are Records are applied. Every walker node is asked to replace
		/// the child, and the first placeholder equal to oldChild is overwritten.
		/// </summary>
		public override void ReplaceChild(ColumnRef2 oldChild, ColumnRef2 newChild) {
			if (!(newChild is Record)) {
			} else {
				TypedList<ColumnProxy> nodes = walker.GetNodes();
				int index = 0;
				while(index < nodes.CountItems()) {
					ColumnProxy node = nodes.GetAt(index);
					node.ReplaceChild(oldChild, newChild);
					index++;
				}

				if (placeholderChildren != null) {
					index = 0;
					while(index < placeholderChildren.CountItems()) {
						if (oldChild == placeholderChildren.GetAt(index)) {
							placeholderChildren.SetAt(index, newChild);
							break;
						}

						index++;
					}

				}
			}
		}

		/// <summary>
		/// Returns the walker's nodes as a fresh list of Records when there are any, otherwise the
		/// placeholder list set up for an empty child list.
		/// </summary>
		public override TypedList<ColumnRef2> GetChildren() {
			if (walker.GetNodes().CountItems() > 0) {
				TypedList<ColumnRef2> children = new TypedList<ColumnRef2>();
				Cursor2<ColumnProxy> cursor = walker.GetNodes().CreateEnumerator();
				try {
					while (cursor.MoveNext()) {
						IRelation node = cursor.Current;
						children.Add((Record)node);
					}
				} finally {
					if (cursor != null) {
						((IDisposable)cursor).Dispose();
					}
				}

				TypedList<ColumnRef2> result = children;
				return result;
			} else {
				TypedList<ColumnRef2> placeholders = placeholderChildren;
				return placeholders;
			}
		}

		protected override ColumnNodeBase CreateNode(SubqueryClause clause, string name, IRelation parent, bool containsNulls, ExecModelBase model, ComparerSource comparers) {
			ColumnNodeBase node = new ChildrenSubQuery(CopyChildren(), clause, name, parent, containsNulls, model, comparers);
			return node;
		}
		
		/// <summary>
		/// Always reports a constant value; FlaggedSubQuery makes this depend on a flag.
		/// </summary>
		public override bool IsConstantValue() {
			bool result = true;
			return result;
		}
		
		public override void BindTo(ExecutionContext context) {
			base.BindTo(context);
			walker.Bind(context);
		}
		
		/// <summary>
		/// The current row goes into the walker before evaluation, so the query parameters reflect
		/// this row.
		/// </summary>
		public override IValue GetRowValue(IRowVisitor row) {
			walker.ApplyRows(row);
			IValue value = base.GetRowValue(row);
			return value;
		}

		/// <summary>
		/// Still fills values through the base, but hands back this node's walker so that Evaluate
		/// passes it to the request.
		/// </summary>
		protected override FilterWalker CollectRows(ColumnSource source, DataValueCollection values) {
			base.CollectRows(source, values);
			FilterWalker result = walker;
			return result;
		}

		/// <summary>
		/// Any non-null result is accepted, and an empty result becomes False in ResolveValue
		/// rather than an error.
		/// </summary>
		protected override bool IsPresent(DbConnection2 result) {
			bool present = result != null;
			return present;
		}

		protected override IValue ResolveValue(DbConnection2 result) {
			IValue value = result.Read() ? BooleanValue.True : BooleanValue.False;
			return value;
		}
	}
}

namespace QueryEngine {
	/// <summary>
	/// Scalar sub-query: the value is the first column of the first row, or Null when no row comes
	/// back. Whether it counts as constant is fixed by a constructor flag.
	/// </summary>
	sealed class FlaggedSubQuery : ChildrenSubQuery {
		private bool isConstant;
		public FlaggedSubQuery(bool isConstant, TypedList<ColumnProxy> children, SubqueryClause clause, string name, IRelation parent, bool containsNulls, ExecModelBase model, ComparerSource comparers) : base(children, clause, name, parent, containsNulls, model, comparers) {
			this.isConstant = isConstant;
		}
	
		/// <summary>
		/// Clones keep the constant flag and take over the same child nodes as this instance.
		/// </summary>
		protected override ColumnNodeBase CreateNode(SubqueryClause clause, string name, IRelation parent, bool containsNulls, ExecModelBase model, ComparerSource comparers) {
			ColumnNodeBase node = new FlaggedSubQuery(isConstant, this.CopyChildren(), clause, name, parent, containsNulls, model, comparers);
			return node;
		}

		protected override IValue ResolveValue(DbConnection2 result) {
			// Only the first row is read, and its value is wrapped with the first column's
			// precision and the culture from the comparer settings.
			IValue value = result.Read() ? new ValueNode(result.GetValue(0), result.GetColumnMetadata()[0].GetPrecision(), GetSettings().GetCulture()) : ConstantValue2.Null;
			return value;
		}
	
		public override bool IsConstantValue() {
			bool result = isConstant;
			return result;
		}
	}
}

namespace QueryEngine {
	/// <summary>
	/// Holds a query's ORDER BY items and GROUP BY expressions and evaluates through a RowValueBase
	/// created in BindArguments. GetArguments, CreateDescriptor, EvaluateDefault, Bind, Accumulate,
	/// IsAggregate and GetOperands use rowValue directly, so BindArguments must run before any of
	/// them.
	/// </summary>
	sealed class SortGroupNode : AliasedExpression, ColumnRef2, IRelation, IMatcher, IValue {
		private RowValueBase rowValue;
		private bool grouped;
		private ColumnList<OrderItem> orderItems;
		private SynchronizedTable<IRelation, OrderItem> orderMap;
		/// <summary>
		/// The name is ORDER BY when groupBy is null and GROUP otherwise, even for an empty list;
		/// grouped needs at least one expression.
		/// </summary>
		public SortGroupNode(ColumnList<ExpressionBase> groupBy, ColumnList<OrderItem> orderBy) : base((groupBy == null) ? "ORDER BY" : "GROUP",null) {
			grouped = groupBy != null && groupBy.GetCount() > 0;
			// orderItems stays null for a missing or empty ORDER BY list, which is how IsSorted
			// tells whether this node sorts.
			if (orderBy != null && orderBy.GetCount() > 0) {
				orderItems = new ColumnList<OrderItem>();
				ItemSequence<OrderItem> items = orderBy.Iterate();
				try {
					while(items.MoveNext()) {
						OrderItem item = items.Current;
						orderItems.Add(item);
					}
				} finally {
					if (items != null) {
						((IDisposable)items).Dispose();
					}

				}
			}

			// Order items are registered before group expressions, so registration follows the
			// ORDER BY list and then the GROUP BY list.
			if (IsSorted()) {
				ItemSequence<OrderItem> sortItems = orderItems.Iterate();
				try {
					while(sortItems.MoveNext()) {
						OrderItem item = sortItems.Current;
						Register(item);
					}
				} finally {
					if (sortItems != null) {
						((IDisposable)sortItems).Dispose();
					}

				}
			}

			if (grouped) {
				ItemSequence<ExpressionBase> groupItems = groupBy.Iterate();
				try {
					while(groupItems.MoveNext()) {
						ExpressionBase expression = groupItems.Current;
						Register(expression);
					}
				} finally {
					if (groupItems != null) {
						((IDisposable)groupItems).Dispose();
					}

				}
			}

		}
		
		public ColumnList<OrderItem> GetGroupKeys() {
			ColumnList<OrderItem> result = orderItems;
			return result;
		}
		
		public override TypedList<ColumnRef2> GetArguments() {
			TypedList<ColumnRef2> result = rowValue.GetChildren();
			return result;
		}
		
		protected override ColumnMetadata CreateDescriptor(int ordinal, int dataType) {
			ColumnMetadata result = rowValue.Describe(ordinal, dataType);
			return result;
		}
		
		protected override IValue EvaluateDefault(IRowVisitor row) {
			IValue value = rowValue.MapChildren(row);
			return value;
		}
		
		/// <summary>
		/// Creates the row value on first use, then forwards the replacement. If oldChild is a key
		/// in the order map, its OrderItem moves to newChild, so RemoveChild can still find the
		/// item under the new node.
		/// </summary>
		public override void BindArguments(ColumnRef2 oldChild, ColumnRef2 newChild) {
			OrderItem item;
			if (rowValue == null) {
				rowValue = RowValueBase.Create(grouped, GetName(), this, null, null);
			}

			rowValue.ReplaceChild(oldChild, newChild);
			if (oldChild != null && orderMap != null && orderMap.ContainsKey(oldChild)) {
				item = orderMap.GetItem(oldChild);
				orderMap.RemoveItem(oldChild);
				orderMap.Swap((IRelation)newChild, item);
			}

		}
		
		/// <summary>
		/// Builds one weight pair per ORDER BY item: direction -1 for descending and 1 otherwise,
		/// null order 1 when nulls come first and -1 otherwise. Items a DESC NULLS FIRST and b ASC
		/// give directions [-1, 1] and null order [1, -1]. Context options are applied whether or
		/// not the node sorts.
		/// </summary>
		public override void Bind(ExecutionContext context) {
			int[] directions, nullOrder;
			int index;
			if (IsSorted()) {
				directions = new int[orderItems.GetCount()];
				nullOrder = new int[orderItems.GetCount()];
				index = 0;
				ItemSequence<OrderItem> items = orderItems.Iterate();
				try {
					while(items.MoveNext()) {
						OrderItem item = items.Current;
						directions[index] = item.GetDirection().Equals(SortDirection.Descending) ? -1 : 1;
						nullOrder[index++] = item.GetNullsFirst() ? 1 : -1;
					}
				} finally {
					if (items != null) {
						((IDisposable)items).Dispose();
					}

				}
				rowValue.SetWeights(directions, nullOrder);
			}

			rowValue.ApplyOptions(context);
		}
		
		public override IValue Accumulate(IRowVisitor row) {
			IValue value = rowValue.VisitChildren(row);
			return value;
		}
		
		public override bool IsAggregate() {
			bool result = rowValue.AllSourcesValid();
			return result;
		}
		
		/// <summary>
		/// Grouping here, or a parent that filters, makes this node report a filter; IsSorted and
		/// IsCorrelated follow the same parent-or-own rule.
		/// </summary>
		public override bool HasFilter() {
			bool result = GetParent() != null && GetParent().HasFilter() || grouped;
			return result;
		}
		
		public override bool IsSorted() {
			bool result = GetParent() != null && GetParent().IsSorted() || orderItems != null;
			return result;
		}
		
		public override bool IsCorrelated() {
			bool result = GetParent() != null && GetParent().IsCorrelated() || rowValue != null && rowValue.HasNestedRows();
			return result;
		}
		
		public override void ApplyHint(IRowPlan plan) {
			if (rowValue != null) {
				rowValue.Bind(plan);
			}

		}
		
		public override string GetDisplayName() {
			string result = null;
			return result;
		}
		
		public override string GetArgumentName() {
			string result = null;
			return result;
		}
		
		/// <summary>
		/// Index and Depth both return int.MaxValue.
		/// </summary>
		public override int Index() {
			int result = 2147483647;
			return result;
		}
		
		public override int Depth() {
			int result = 2147483647;
			return result;
		}
		
		/// <summary>
		/// Moves to the front the first row-value entry that is child or one of its ancestors,
		/// compared by reference. The inner walk stops at a node with no parent, so that topmost
		/// node is never compared. With entries [x, y] and a child c whose chain is c, y, root,
		/// entry y matches and the list becomes [y, x].
		/// </summary>
		internal void MoveChildFirst(ColumnRef2 child) {
			int index;
			IValue current;
			IRelation node;
			IValue found;
			if (rowValue == null) {
			} else {
				index = 0;
				while(index < rowValue.CountItems()) {
					current = rowValue.GetAt(index);
					node = (IRelation)child;
					while(node.GetParent() != null) {
						if (current == node) {
							found = rowValue.GetAt(index);
							rowValue.RemoveAt(index);
							rowValue.InsertAt(0, found);
							return;
						}

						node = node.GetParent();
					}

					index++;
				}
			}
		}

		public override IRelation[] GetOperands() {
			IRelation[] result = rowValue.GetAllSources();
			return result;
		}

		/// <summary>
		/// Acts only when the node sorts, a key map is set and child is a key in that map. The
		/// child then leaves the row value, and its OrderItem leaves orderItems and is
		/// unregistered. Removing the last item sets orderItems to null, so IsSorted then depends
		/// only on the parent.
		/// </summary>
		public void RemoveChild(ColumnRef2 child) {
			OrderItem item;
			if (IsSorted() && orderMap != null) {
				if (orderMap.ContainsKey(child)) {
					item = orderMap.GetItem(child);
					rowValue.Remove(child);
					orderItems.Remove(item);
					if (orderItems.GetCount() == 0) {
						orderItems = null;
					}

					Unregister(item);
				}

			}
		}
	
		/// <summary>
		/// Supplies the map from row nodes to their ORDER BY items; until it is set, BindArguments
		/// and RemoveChild skip the map steps.
		/// </summary>
		public void SetKeyMap(SynchronizedTable<IRelation, OrderItem> map) {
			orderMap = map;
		}
	}
	 
}

namespace QueryEngine {
	/// <summary>
	/// Ordered map whose keys are row collections compared through KeyComparer, with its keys and
	/// values exposed through methods.
	/// </summary>
	class ComparableDictionary<TKey, TValue> : ComparableOrderedMap<TKey, TValue>, IHashBuffer<TKey, TValue> where TKey : IRowCollection {
		public ComparableDictionary(ComparerSource comparers) : base(new ComparableDictionary<TKey, TValue>.KeyComparer(comparers)) {
		}
	
		public System.Collections.Generic.ICollection<TKey> GetKeys() {
			System.Collections.Generic.ICollection<TKey> keys = Keys;
			return keys;
		}
		
		public System.Collections.Generic.ICollection<TValue> GetValues() {
			System.Collections.Generic.ICollection<TValue> values = Values;
			return values;
		}
		
		public sealed class KeyComparer : System.Collections.Generic.IComparer<TKey> {
			private ComparerSource comparers;
			public KeyComparer(ComparerSource comparers) {
				this.comparers = comparers;
			}
		
			/// <summary>
			/// A null x equals a null y and sorts before any non-null y with a large negative
			/// result. A non-null x delegates to CompareRows, including when y is null.
			/// </summary>
			public int Compare(TKey x, TKey y) {
				int result = x == null ? y == null ? 0 : -2147483647 : x.CompareRows(y, comparers);
				return result;
			}
		}
	}
}

namespace QueryEngine {
	/// <summary>
	/// Maps row-set keys to row keys. AddIfAbsent and GetValue replace a null key with one shared
	/// NullKey sentinel, so all null keys use a single entry.
	/// </summary>
	class RowDictionary : ComparableDictionary<IRowSetView, IRowKey>, IRowPlan, IHashBuffer<IRowSetView, IRowKey> {
		private static RowSet nullKey = new RowDictionary.NullKey();
		public RowDictionary(ComparerSource comparers) : base(comparers) {
		}
	
		/// <summary>
		/// Keeps the first value for a key; a later add with a key the comparer judges equal is
		/// ignored.
		/// </summary>
		public void AddIfAbsent(IRowSetView key, IRowKey value) {
			if (key == null) {
				key = nullKey;
			}

			if (!ContainsKey(key)) {
				Add(key, value);
			}

		}
		
		public IRowKey GetValue(IRowSetView key) {
			IRowKey value;
			if (key == null) {
				key = nullKey;
			}

			value = base.GetValue(key);
			return value;
		}
		
		/// <summary>
		/// A null list clears the whole map; otherwise each listed key is removed.
		/// </summary>
		public void RemoveAll(TypedList<IRowSetView> keys) {
			IRowSetView key;
			if (keys == null) {
				Clear();
			} else {
				Cursor2<IRowSetView> cursor = keys.CreateEnumerator();
				try {
					while (cursor.MoveNext()) {
						key = cursor.Current;
						Remove(key);
					}
				} finally {
					if (cursor != null) {
						((IDisposable)cursor).Dispose();
					}
				}

			}
		}

		public bool IsEmpty() {
			bool result = Count == 0;
			return result;
		}

		/// <summary>
		/// Sentinel standing for a null key, created once as a static; its hash code is always 0.
		/// </summary>
		private sealed class NullKey : RowSet {
			public NullKey() : base("pseudonull",null) {
			}
		
			public override int GetHashCode() {
				int hash = 0;
				return hash;
			}
		}
	}
}

namespace QueryEngine {
	/// <summary>
	/// Expression list that also carries a locked flag and an owning row set. Nested lists made by
	/// CreateNested inherit both and sit one depth level deeper.
	/// </summary>
	class ValueList2 : ExpressionList2, IRowKey, IRowVisitor, System.Collections.Generic.IList<IValue>, System.Collections.Generic.ICollection<IValue>, System.Collections.Generic.IEnumerable<IValue>, System.Collections.IEnumerable {
		private bool locked;
		private IRowSetView owner;
		public ValueList2(int capacity, bool locked, IRowSetView owner) : base(capacity) {
			this.locked = locked;
			this.owner = owner;
		}
		
		private ValueList2(ValueList2 source, int depth) : base(source, depth) {
			locked = source.locked;
			owner = source.owner;
		}
		
		public bool IsLocked() {
			bool result = locked;
			return result;
		}
		
		public void Unlock() {
			locked = false;
		}
		
		public IRowSetView GetOwner() {
			IRowSetView result = owner;
			return result;
		}
		
		protected override ExpressionList2 CreateNested() {
			ExpressionList2 nested = new ValueList2(this, GetDepth() + 1);
			return nested;
		}
	}
}

namespace QueryEngine {
	/// <summary>
	/// Orders strings ignoring case through string.Compare with ignoreCase set, which uses the
	/// current culture.
	/// </summary>
	class CaseInsensitiveComparer : System.Collections.Generic.IComparer<string> {
		public int Compare(string x, string y) {
			int result = string.Compare(x, y, true);
			return result;
		}
	}
}

namespace QueryEngine {
	/// <summary>
	/// Two-level registry in which an outer key maps to rows identified by an id built from each
	/// row's count and depth.
	/// </summary>
	class TermCollection : System.Collections.Generic.Dictionary<int, System.Collections.Generic.Dictionary<int, IRowVisitor>> {
		public void Register(int key, IRowVisitor row) {
			System.Collections.Generic.Dictionary<int, IRowVisitor> rows;
			// The id puts depth in the ten-millions and count below it: count 3 at depth 2 gives
			// 20000003. A second row with the same id under the same key is ignored, so the first
			// one registered is kept.
			int id = row.GetCount() + row.GetDepth() * 10000000;
			if (!ContainsKey(key)) {
				rows = new System.Collections.Generic.Dictionary<int, IRowVisitor>();
				Add(key, rows);
			} else {
				rows = base[key];
				if (rows.ContainsKey(id)) {
					return;
				}
			}

			rows.Add(id, row);
		}
		
		/// <summary>
		/// Flattens every registered row into one list, in the dictionaries' enumeration order.
		/// </summary>
		public TypedList<IRowVisitor> GetAll() {
			TypedList<IRowVisitor> all = new TypedList<IRowVisitor>();
			foreach (System.Collections.Generic.Dictionary<int, IRowVisitor> rows in Values) {
				foreach (IRowVisitor row in rows.Values) {
					all.Add(row);
				}

			}

			TypedList<IRowVisitor> result = all;
			return result;
		}
	}
}

namespace QueryEngine {
	/// <summary>
	/// Computes medians by selection rather than a full sort. SelectNth partitions around a pivot
	/// from PivotEstimate, which takes a median of medians over groups of nine for larger inputs
	/// and sorts directly below that size. Values are compared through CompareTo with the stored
	/// comparer settings.
	/// </summary>
	class MedianAggregate {
		private MedianAggregate.ValueComparer comparer;
		private ComparerSource comparers;
		public MedianAggregate(ComparerSource comparers) {
			comparer = new MedianAggregate.ValueComparer(comparers);
			this.comparers = comparers;
		}
	
		/// <summary>
		/// Sorts a copy and takes the middle element, or for an even count the average of the two
		/// middle ones. For [7, 1, 5, 3] the sorted array is [1, 3, 5, 7], upper is index 2 (5),
		/// lower is index 1 (3), and the result is (3 + 5) / 2 = 4.
		/// </summary>
		private IValue SortedMedian(TypedList<IValue> values) {
			int count = values.CountItems();
			IValue[] sorted = values.ToTypedArray(typeof(IValue));
			Array.Sort(sorted, comparer);
			IValue upper = sorted[count / 2];
			IValue lower;
			IValue result;
			if (count % 2 == 1) {
				result = upper;
			} else {
				lower = sorted[count / 2 - 1];
				result = ValueBase.Divide(ValueBase.Add(lower, upper, comparers), 2L);
			}

			return result;
		}
		
		/// <summary>
		/// Lists shorter than groupSize get their exact median. Longer lists are cut into groups of
		/// nine, and each group's median is taken. SelectMedian then finds the median of those
		/// medians, recursing back through SelectNth.
		/// </summary>
		private IValue PivotEstimate(TypedList<IValue> values) {
			int count = values.CountItems();
			IValue result;
			if (count < groupSize) {
				result = SortedMedian(values);
			} else {
				TypedList<TypedList<IValue>> groups = SplitIntoGroups(values, groupSize);
				TypedList<IValue> medians = new TypedList<IValue>();
				Cursor2<TypedList<IValue>> cursor = groups.CreateEnumerator();
				try {
					while (cursor.MoveNext()) {
						TypedList<IValue> group = cursor.Current;
						medians.Add(SortedMedian(group));
					}
				} finally {
					if (cursor != null) {
						((IDisposable)cursor).Dispose();
					}
				}

				result = SelectMedian(medians);
			}

			return result;
		}
		
		/// <summary>
		/// Cuts values into consecutive groups of the given size, with a shorter last group when
		/// the count is not a multiple: 20 values with size 9 give groups of 9, 9 and 2.
		/// </summary>
		private TypedList<TypedList<IValue>> SplitIntoGroups(TypedList<IValue> values, int size) {
			TypedList<TypedList<IValue>> groups = new TypedList<TypedList<IValue>>();
			int start = 0;
			while(start < values.CountItems()) {
				TypedList<IValue> group = new TypedList<IValue>();
				int offset = 0;
				while(offset < size) {
					int index = start + offset;
					if (index < values.CountItems()) {
						group.Add(values.GetAt(index));
					}

					offset++;
				}

				groups.Add(group);
				start += size;
			}

			TypedList<TypedList<IValue>> result = groups;
			return result;
		}
		
		/// <summary>
		/// Returns the element of zero-based rank n after splitting values three ways around the
		/// pivot. Values [4, 8, 2, 8, 6] with pivot 6 and n = 3 give lower [4, 2], equal [6] and
		/// higher [8, 8]. Since 3 is not below 2 or below 3, the search recurses into higher with n
		/// = 3 - 2 - 1 = 0 and returns 8.
		/// </summary>
		private IValue SelectNth(TypedList<IValue> values, int n) {
			IValue pivot;
			TypedList<IValue> lower, higher, equal;
			IValue value;
			int comparison, lowerCount, equalCount;
			IValue result;
			if (values.CountItems() == 1) {
				result = values.GetAt(0);
			} else {
				pivot = PivotEstimate(values);
				lower = new TypedList<IValue>();
				higher = new TypedList<IValue>();
				equal = new TypedList<IValue>();
				Cursor2<IValue> cursor = values.CreateEnumerator();
				try {
					while (cursor.MoveNext()) {
						value = cursor.Current;
						comparison = value.CompareTo(pivot, comparers);
						if (comparison < 0) {
							lower.Add(value);
						} else {
							if (comparison > 0) {
								higher.Add(value);
							} else {
								equal.Add(value);
							}

						}
					}
				} finally {
					if (cursor != null) {
						((IDisposable)cursor).Dispose();
					}
				}

				lowerCount = lower.CountItems();
				if (n < lowerCount) {
					result = SelectNth(lower, n);
				} else {
					equalCount = equal.CountItems();
					if (n < lowerCount + equalCount) {
						// Any element of the equal block serves, since all of them compare equal
						// to the pivot.
						result = equal.GetAt(0);
					} else {
						result = SelectNth(higher, n - lowerCount - equalCount);
					}

				}

			}

			return result;
		}
		
		/// <summary>
		/// Passes the value through ValueBase.Add with a zero: a decimal zero when typeCode is 7
		/// and a double zero otherwise, so the result goes through that type's arithmetic.
		/// </summary>
		private IValue Normalize(IValue value, int typeCode) {
			IValue result = ValueBase.Add(new ValueNode(typeCode == 7 ? 0m : (ValueType)0.0), value, comparers);
			return result;
		}
		
		/// <summary>
		/// Uses the same odd and even rule as SortedMedian, but finds the middle ranks with
		/// SelectNth, selecting twice for an even count.
		/// </summary>
		private IValue SelectMedian(TypedList<IValue> values) {
			int count = values.CountItems();
			IValue upper = SelectNth(values, count / 2);
			IValue lower, average, result;
			if (count % 2 == 1) {
				result = upper;
			} else {
				lower = SelectNth(values, count / 2 - 1);
				average = ValueBase.Divide(ValueBase.Add(lower, upper, comparers), 2L);
				result = average;
			}

			return result;
		}
		
		/// <summary>
		/// Median with type normalization: each selected middle value is normalized, and for an
		/// even count the average is normalized again after dividing by 2. For [1, 2, 3, 4] the
		/// count 4 picks ranks 2 and 1, which are 3 and 2, and returns the normalized (2 + 3) / 2.
		/// </summary>
		public IValue Percentile(TypedList<IValue> values, int typeCode) {
			int count = values.CountItems();
			IValue upper = SelectNth(values, count / 2);
			upper = Normalize(upper, typeCode);
			IValue lower, average, result;
			if (count % 2 == 1) {
				result = upper;
			} else {
				lower = SelectNth(values, count / 2 - 1);
				lower = Normalize(lower, typeCode);
				average = ValueBase.Divide(ValueBase.Add(lower, upper, comparers), 2L);
				average = Normalize(average, typeCode);
				result = average;
			}

			return result;
		}
	
		/// <summary>
		/// Group size for the median-of-medians pivot, and the threshold below which PivotEstimate
		/// sorts directly.
		/// </summary>
		private static int groupSize = 9;
		public sealed class ValueComparer : System.Collections.Generic.IComparer<IValue> {
			private ComparerSource comparers;
			public ValueComparer(ComparerSource comparers) {
				this.comparers = comparers;
			}
		
			/// <summary>
			/// Delegates to IValue.CompareTo with the stored settings; Array.Sort in SortedMedian
			/// uses this comparer.
			/// </summary>
			public int Compare(IValue x, IValue y) {
				int result = x.CompareTo(y, comparers);
				return result;
			}
		}
	}

}

namespace QueryEngine {
	/// <summary>
	/// NOT over a wrapped condition. correlated adds to whatever the base reports, and binding,
	/// when set, supplies the subject and the label.
	/// </summary>
	class NotExpression : UnaryExpressionBase, IFilterNode, ColumnRef2, IRelation, IMatcher, IValue {
		private bool correlated;
		private ConditionWrapper condition;
		private Binding binding;
		private ComparerSource comparers;
		public NotExpression(ConditionWrapper condition, IRelation parent, Binding binding, bool correlated) : base("NOT", parent) {
			this.correlated = correlated;
			Register(condition);
			this.condition = condition;
			this.binding = binding;
		}
		
		public Binding GetSubject() {
			Binding result = binding;
			return result;
		}
		
		public Expression GetOperand() {
			Expression result = condition;
			return result;
		}
		
		/// <summary>
		/// Captures the comparers that NegateValue uses, so Prepare must run before any negation.
		/// It also copies the operand's override onto this node when there is an operand.
		/// </summary>
		public override void Prepare(ExecutionContext context) {
			base.Prepare(context);
			comparers = context.GetComparers();
			IRelation operand = GetChild();
			if (operand != null) {
				SetOverride(operand.GetOverride());
			}

		}
		
		/// <summary>
		/// A missing value gives Unknown, a value equal to True gives False, and any other value,
		/// including False, gives True.
		/// </summary>
		protected override IValue NegateValue(IValue value) {
			IValue result;
			if (value.HasNoValue()) {
				result = BooleanValue.Unknown;
			} else {
				result = value.CompareTo(BooleanValue.True, comparers) == 0 ? BooleanValue.False : BooleanValue.True;
			}

			return result;
		}
		
		public override bool IsReusable() {
			bool result = true;
			return result;
		}
		
		public override bool IsCorrelated() {
			bool result = base.IsCorrelated() || correlated;
			return result;
		}
		
		public override bool HasSubject() {
			bool result = binding != null || base.HasSubject();
			return result;
		}
		
		public override string GetLabel() {
			// The label is the alias of the binding's field, or null when there is no binding or
			// no field.
			string result = binding == null ? null : binding.GetField() != null ? binding.GetField().GetAlias() : null;
			return result;
		}

		protected override IValue ApplyNegation(IValue value) {
			IValue result = NegateValue(value);
			return result;
		}
	}

}
