/*
 * Turns subquery results into IN-list filter keys and SQL predicate terms, and provides ordered,
 * duplicate-free node sets plus a tree of composite nodes that registers its query sources with a
 * schema table. ArrayRecordSet and SingleValueMatcher read an IResultSet into keys. The
 * multi-column keys go into a NodeSetSnapshot, which is a SortedNodeSet ordered by its
 * KeyComparer, and BuildPredicates turns that snapshot back into parameter markers.
 * CompositeNode.Finish first registers sources at the node's depth, then visits children before
 * parents, then marks the table complete.
 */
using System;
using System.Collections.Generic;

namespace QueryEngine
{

/// <summary>
/// Handles a multi-column IN filter whose keys are whole rows of columnCount values.
/// </summary>
internal class ArrayRecordSet : InListFilter
	{
		private int columnCount;
		/// <summary>
		/// Holds one flag per column, each set to 1 by the constructor, and is passed as both flag
		/// arrays of every RecordRow built here.
		/// </summary>
		private int[] columnFlags;
		internal ArrayRecordSet(ExprWrapper expression, string alias, IElementNode element, bool flag, ExecModelBase model, IConnectionContext context, int columnCount) : base(expression, alias, element, flag, model, context)
			{
				this.columnCount = columnCount;
				columnFlags = new int[columnCount];
				for (int index = 0; index < columnCount; index++)
					{
						columnFlags[index] = 1;
					}
			}
		protected override ColumnBase CreateRewriter(ExprWrapper expression, string alias, IElementNode element, bool flag, ExecModelBase model, IConnectionContext context)
			{
				ColumnBase rewriter = new ArrayRecordSet(expression, alias, element, flag, model, context, columnCount);
				return rewriter;
			}
		/// <summary>
		/// Accepts the result set only when its row count equals columnCount, so a count of 3 needs
		/// exactly 3 rows.
		/// </summary>
		protected override bool IsSingleColumn(IResultSet resultSet)
			{
				bool matches = resultSet.GetRowCount() == columnCount;
				return matches;
			}
		/// <summary>
		/// Builds one RecordRow per loop pass, with a typed value for each result column, then
		/// copies the collected rows into a NodeSetSnapshot, where rows that compare equal collapse
		/// to one key.
		/// </summary>
		protected override INodeItem BuildKeyList(IResultSet resultSet)
			{
				ColumnDefinition[] columns = resultSet.GetColumns();
				RowCollector collector = new RowCollector();
				while (resultSet.IsClosed())
					{
						RecordRow row = new RecordRow(true, "", (IElementNode)null, columnFlags, columnFlags);
						for (int index = 0; index < columns.Length; index++)
							{
								object value = resultSet.GetValueAt(index);
								row.AddValue(new RecordValue(value, columns[index].GetDataType()));
							}
						collector.AddRow(row, null);
					}
				NodeSetSnapshot snapshot = new NodeSetSnapshot();
				foreach (INodeList collected in collector.GetRows())
					{
						snapshot.AddItem(collected);
					}
				return snapshot;
			}
		protected override string BuildInClause()
			{
				// Multi-column keys have no IN-clause text form, so callers must use
				// BuildPredicates instead.
				throw new ProviderException("Method not supported");
			}
		/// <summary>
		/// Returns null when there are no keys; otherwise returns one term list per row, in the
		/// snapshot's key order.
		/// </summary>
		protected override ItemList<ItemList<ITerm>> BuildPredicates()
			{
				NodeSetSnapshot snapshot = (NodeSetSnapshot)GetInClause();
				if (snapshot.GetCount() == 0)
					{
						return null;
					}
				ItemList<ItemList<ITerm>> predicates = new ItemList<ItemList<ITerm>>();
				foreach (INodeItem key in snapshot.Keys)
					{
						RecordRow row = (RecordRow)key;
						ItemList<ITerm> terms = new ItemList<ITerm>();
						using (ItemEnumerator<INodeItem> values = row.Enumerate())
							{
								while (values.MoveNext())
									{
										INodeItem value = values.Current;
										// Empty values become NULL literals; every other value is
										// rendered as text by the formatter and sent as a string
										// literal.
										if (value.IsEmpty())
											{
												terms.Add(new ParameterMarker(new ColumnSchema(LiteralKind.Null, "NULL")));
											}
										else
											{
												string text = ExecutionContext2.GetFormatter(false).Format(value.GetPayload());
												terms.Add(new ParameterMarker(new ColumnSchema(LiteralKind.String, text)));
											}
									}
							}
						predicates.Add(terms);
					}
				return predicates;
			}
	}

internal sealed class InTargetsFilter : FilterBase2
	{
		public InTargetsFilter(IElementNode element) : base("IN(targets)", element)
			{
			}
		/// <summary>
		/// Returns the expressions of all items only when every item is an attribute node whose
		/// ordering name matches the clause name, ignoring case. The first item that fails returns
		/// null, and an empty filter returns an empty array.
		/// </summary>
		public ITerm[] Evaluate(IQueryClause clause)
			{
				ITerm[] terms = new ITerm[GetCount()];
				int index = 0;
				using (ItemEnumerator<INodeItem> items = Enumerate())
					{
						while (items.MoveNext())
							{
								IAttributeNode attribute = items.Current as IAttributeNode;
								if (attribute == null || !StringUtil2.EqualsIgnoreCase(attribute.GetOrdering().GetName(), clause.GetName()))
									{
										return null;
									}
								terms[index++] = attribute.GetExpression();
							}
					}
				return terms;
			}
	}

/// <summary>
/// Stores unique keys in comparer order; each key maps to the shared Placeholder object.
/// </summary>
internal class SortedNodeSet : GroupedColumnMap<INodeItem, object>, INodeItem
	{
		private int dataType;
		public SortedNodeSet(int dataType) : base(new SortedNodeSet.KeyComparer())
			{
				this.dataType = dataType;
			}
		/// <summary>
		/// For dataType 16 with a non-empty item, the lookup uses a RecordValue of the formatted
		/// payload text, so stored keys and probes compare in the same text form.
		/// </summary>
		public virtual bool ContainsNormalized(INodeItem item)
			{
				bool contains;
				bool keepAsIs = this.dataType != 16 || item.IsEmpty();
				if (!keepAsIs)
					{
						item = new RecordValue((object)ExecutionContext2.GetFormatter(false).Format(item.GetPayload()));
					}
				contains = ContainsKey(item);
				return contains;
			}
		/// <summary>
		/// Adds an item only if an equal normalized key is absent, so adding a duplicate does
		/// nothing.
		/// </summary>
		public void AddItem(INodeItem item)
			{
				bool contains = ContainsNormalized(item);
				if (!contains)
					{
						if (this.dataType == 16 && !item.IsEmpty())
							{
								// Stores the same normalized form that ContainsNormalized probes
								// with, which keeps later lookups consistent.
								item = new RecordValue((object)ExecutionContext2.GetFormatter(false).Format(item.GetPayload()));
							}
						AddEntry(item, SortedNodeSet.Placeholder);
					}
			}
		public object GetPayload()
			{
				object payload = null;
				return payload;
			}
		public void SetPayload(object payload)
			{
			}
		public void ClearPayload(object payload)
			{
			}
		/// <summary>
		/// Empty means the set has no entries, which lets KeyComparer treat an empty set like an
		/// empty value.
		/// </summary>
		public bool IsEmpty()
			{
				bool empty = this.GetCount() == 0;
				return empty;
			}
		public int CompareWith(INodeItem other)
			{
				int result = 0;
				return result;
			}
		public int GetDefaultRank()
			{
				int rank = RuntimeHost.Current.Settings.GetDefaultRank();
				return rank;
			}
		public int GetSentinel()
			{
				int sentinel = -99;
				return sentinel;
			}
		private static object Placeholder = new object();
		public sealed class KeyComparer : System.Collections.Generic.IComparer<INodeItem>
			{
				public int Compare(INodeItem left, INodeItem right)
					{
						// Orders empty items before non-empty ones. For example, (empty, x) gives
						// -2147483647, (x, empty) gives int.MaxValue, and two empties give 0; only
						// two non-empty items reach CompareWith.
						int result = !left.IsEmpty() ? (!right.IsEmpty() ? left.CompareWith(right) : int.MaxValue) : (!right.IsEmpty() ? -2147483647 : 0);
						return result;
					}
			}
	}

internal sealed class NodeSetSnapshot : SortedNodeSet
	{
		public NodeSetSnapshot() : base(-99)
			{
			}
		/// <summary>
		/// Skips the text normalization, so rows are matched by the comparer alone.
		/// </summary>
		public override bool ContainsNormalized(INodeItem item)
			{
				bool contains = ContainsKey(item);
				return contains;
			}
	}

internal class SingleValueMatcher : GroupingMarker
	{
		internal SingleValueMatcher(ExprWrapper expression, string alias, IElementNode element, bool flag, ExecModelBase model, IConnectionContext context) : base(expression, alias, element, flag, model, context, true)
			{
			}
		protected override ColumnBase CreateRewriter(ExprWrapper expression, string alias, IElementNode element, bool flag, ExecModelBase model, IConnectionContext context)
			{
				ColumnBase rewriter = new SingleValueMatcher(expression, alias, element, flag, model, context);
				return rewriter;
			}
		protected override bool IsSingleColumn(IResultSet resultSet)
			{
				// Requires exactly one row and no more than one field.
				bool matches = resultSet.GetRowCount() == 1 && !(resultSet.GetFieldCount() > 1);
				return matches;
			}
		protected override INodeItem BuildKeyList(IResultSet resultSet)
			{
				int dataType;
				INodeItem item;
				// When IsClosed is true, wraps the first column's value, read with that column's
				// data type; otherwise returns EmptyFilter.Instance.
				if (resultSet.IsClosed())
					{
						dataType = resultSet.GetColumns()[0].GetDataType();
						item = new RecordValue(resultSet.GetValueRange(0, dataType), dataType);
					}
				else
					{
						item = EmptyFilter.Instance;
					}
				return item;
			}
	}

internal abstract class CompositeNode<TOwner> : ChildCollectionBase<TOwner>
	{
		private ItemList<ChildItem<TOwner>> children;
		private ColumnSpec source;
		private TOwner owner;
		protected abstract void VisitChild(int depth, ISchemaTable table);
		protected CompositeNode(TOwner owner, ColumnSpec source, ChildItem<TOwner> parent) : base(parent)
			{
				children = new ItemList<ChildItem<TOwner>>();
				this.source = source;
				this.owner = owner;
			}
		private IQueryClause ResolveSource()
			{
				IQueryClause clause = ResolveNode(GetSource());
				return clause;
			}
		protected TOwner GetOwner()
			{
				TOwner result = owner;
				return result;
			}
		public ItemList<ChildItem<TOwner>> GetChildren()
			{
				ItemList<ChildItem<TOwner>> result = children;
				return result;
			}
		public ColumnSpec GetSource()
			{
				ColumnSpec result = this.source;
				return result;
			}
		/// <summary>
		/// Counts ancestors, so a node with no parent is at depth 0 and a child of that node is at
		/// depth 1.
		/// </summary>
		protected int GetDepth()
			{
				int depth = 0;
				ChildItem<TOwner> parent = this.GetParent();
				while (parent != null)
					{
						parent = parent.GetParent();
						depth++;
					}
				return depth;
			}
		/// <summary>
		/// Any exception thrown by ClearItems, including one from an override, is discarded, so
		/// callers never see a failure here.
		/// </summary>
		protected void ClearChildren()
			{
				try
					{
						this.ClearItems(children);
					}
				catch (System.Exception)
					{
					}
			}
		protected virtual void ClearItems(ItemList<ChildItem<TOwner>> items)
			{
				items.Clear();
			}
		/// <summary>
		/// Sends the visitor through all children before visiting this node with its owner.
		/// </summary>
		protected override void Accept<TResult>(NodeVisitor<TResult, TOwner> visitor)
			{
				using (ItemEnumerator<ChildItem<TOwner>> items = GetChildren().Enumerate())
					{
						while (items.MoveNext())
							{
								ChildItem<TOwner> child = items.Current;
								child.AcceptVisitor<TResult>(visitor);
							}
					}
				visitor.Visit(this, GetOwner());
			}
		/// <summary>
		/// Sources must be registered before the tree walk, and the table is marked complete only
		/// after every VisitChild call has run. The walk starts at depth 0 whatever this node's own
		/// depth is.
		/// </summary>
		public void Finish(ISchemaTable table)
			{
				WriteTo(table);
				VisitTree(0, table);
				table.SetComplete(true);
			}
		public void WriteTo(ISchemaTable table)
			{
				ItemList<IQueryClause> sources = CollectSources(table, GetSource());
				table.RegisterSources(GetDepth(), sources);
			}
		/// <summary>
		/// Recurses only into children that are themselves CompositeNode, adding one to the depth
		/// each time, and then handles this node last.
		/// </summary>
		private void VisitTree(int depth, ISchemaTable table)
			{
				using (ItemEnumerator<ChildItem<TOwner>> items = GetChildren().Enumerate())
					{
						while (items.MoveNext())
							{
								CompositeNode<TOwner> composite = items.Current as CompositeNode<TOwner>;
								if (composite != null)
									{
										composite.VisitTree(depth + 1, table);
									}
							}
					}
				this.VisitChild(depth, table);
			}
		/// <summary>
		/// Resolves this node's own source and returns a list with that clause, or an empty list
		/// when it resolves to null.
		/// </summary>
		protected virtual ItemList<IQueryClause> CollectSources(ISchemaTable table, ColumnSpec spec)
			{
				ItemList<IQueryClause> sources = new ItemList<IQueryClause>();
				IQueryClause clause = ResolveSource();
				if (clause != null)
					{
						sources.Add(clause);
					}
				return sources;
			}
		protected virtual IQueryClause ResolveNode(ColumnSpec spec)
			{
				IQueryClause clause = spec.GetClause();
				return clause;
			}
	}
}
