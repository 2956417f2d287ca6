using System;
using System.Collections.Generic;

namespace DataProvider {

	/// <summary>
	/// Recursively resolves the combination of where clauses and the clauses
	/// that specify the constraints on in parameters.
	/// </summary>
	internal class QueryCompiler {

		// the limit
		private int limit;

		// the offset
		private int offset;

		// the schema in parameters
		private ExpressionGroups groups;

		// comparator predicate dictionary
		private IPredicateCache predicates = new PredicateCache();

		// whether the predicates were collected already
		private bool resolved = false;

		// columns affected by filter criteria
		private TypedHashtable<TableRef, SqlCondition2> conditions = new TypedHashtable<TableRef, SqlCondition2>();

		// in parameters associated with schema
		private TypedHashtable<string, QueryParameters> parameters = new TypedHashtable<string, QueryParameters>();

		/// <summary>
		/// Constructor
		/// </summary>
		public QueryCompiler(int limit, int offset, ExpressionGroups groups)
		{
			this.limit = limit;
			this.offset = offset;
			this.groups = groups;
		}

		/// <summary>
		/// Determines whether the operator passed is an equality.
		/// </summary>
		private bool IsEqualOperator(OperatorKind kind)
		{
			bool result = kind.Equals(OperatorKind.Equal);
			return result;
		}

		/// <summary>
		/// Determines whether the logical operator passed is an AND.
		/// </summary>
		private bool IsAnd(LogicalKind kind)
		{
			bool result = kind.Equals(LogicalKind.And);
			return result;
		}

		/// <summary>
		/// Translates the where clauses into filter conditions per table and
		/// collects the order-by clauses. The limit and offset are dropped when
		/// not every clause can be passed on.
		/// </summary>
		private void ApplyConditions(ItemList<INode> nodes, ItemList<TableRef> tables, TypedHashtable<TableRef, SqlCondition2> tableConditions,
			TypedHashtable<TableRef, string> orderClauses)
		{
			SqlDialect2 dialect = SqlDialect2.CreateDefault();

			// determine whether we are to append order by columns
			bool sorted = this.groups != null && this.groups.GetMode().Equals(ExpressionMode.Sorted);
			bool singleTable = tables.GetCount() == 1;
			bool keepLimit = sorted && singleTable;
			for (int index = 0; index < nodes.GetCount(); index++) {
				INode node = nodes.GetAt(index);

				// do not append order by for certain functions
				if (node.IsDescending() || node.IsGrouped() || node.IsCorrelated() || node.IsOuterJoined()) {
					keepLimit = false;
					continue;
				}

				// append order by columns
				if (singleTable && sorted && node.HasOrderBy()) {
					foreach (TableRef table in tables) {
						string orderBy = BuildOrderBy(node, table, dialect);
						if (orderBy != null) {
							orderClauses.Replace(table, orderBy);
							// The consumed order-by node is removed and the index is stepped back
							// so the loop does not skip the next node. Because this sits inside
							// the table loop, it relies on there being exactly one table.
							nodes.RemoveAt(index--);
						} else
							keepLimit = false;
					}
					continue;
				}

				// substitute in parameters
				if (!node.IsDistinct())
					continue;
				foreach (TableRef table in tables) {
					SqlCondition2 condition = this.TranslateCondition(node, table, dialect);
					if (condition == null)
						continue;
					// Only a condition with text, or one known to be false, is stored. A condition
					// known to be true, or an unknown one without text, gives no server filter, so
					// the limit has to go.
					if (condition.Equals(SqlCondition2.Unknown) && (condition.GetText() != null))
						tableConditions.Replace(table, condition);
					else if (condition.Equals(SqlCondition2.False))
						tableConditions.Replace(table, condition);
					else
						keepLimit = false;
				}
			}
			// A value of -1 suppresses both LIMIT and OFFSET in BuildWhereClause, which tests for
			// values of zero or more.
			if (!keepLimit) {
				limit = -1;
				offset = -1;
			}
		}

		/// <summary>
		/// Produces an order by clause by an expression, for those where specification
		/// that refer to result columns that allow the usage of order by criteria.
		/// </summary>
		private string BuildOrderBy(INode node, TableRef table, SqlDialect2 dialect)
		{
			if (groups.IsEmpty())
				return null;
			// Only ordering terms whose sources all belong to this table are turned into ORDER BY.
			// A null return makes the caller drop the limit.
			if (node is OrderingTerm) {
				if (IsApplicable(node, table, GetGroupItems(ExpressionGroups.ExpressionKind.SortItem))) {
					TextBuilder builder = new TextBuilder();
					Collection<FilterNode> terms = ((OrderingTerm)node).GetOrderTerms();
					if ((terms == null) || (terms.GetCount() == 0))
						return null;
					builder.Append(" ORDER BY ");
					bool separate = false;
					foreach (var term in terms) {
						if (separate)
							builder.Append(", ");
						builder.Append(dialect.BuildColumnReference(term.GetSource()));
						if (term.GetDirection().Equals(SortDirection.Descending))
							builder.Append(" DESC");
						separate = true;
					}
					return builder.ToString();
				}
			}
			return null;
		}

		/// <summary>
		/// Translates a condition, a logical combination or a negation into a
		/// filter criterion for the table passed.
		/// </summary>
		private SqlCondition2 TranslateCondition(INode node, TableRef table, SqlDialect2 dialect)
		{
			SqlCondition2 result;

			// if it is a single condition
			if ((node is SqlCondition)) {
				// A condition that is not applicable to this table becomes True, so it is neutral
				// under AND. Under OR it makes the whole combination True, meaning no filter.
				result = IsApplicable(node, table, this.GetGroupItems(ExpressionGroups.ExpressionKind.Condition)) ? ((SqlCondition)node).ToSql(this.groups) : SqlCondition2.True;
			}
			// if it is a compound
			else if (node is LogicalCondition) {
				LogicalCondition logical = (LogicalCondition)node;
				INode left = logical.GetLeft();
				SqlCondition2 leftCondition = this.TranslateCondition(left, table, dialect);
				// A null on either side means the node cannot be translated. The right side is not
				// translated in that case.
				if (leftCondition == null)
					result = null;
				else {
					INode right = logical.GetRight();
					SqlCondition2 rightCondition = this.TranslateCondition(right, table, dialect);
					if (rightCondition == null)
						result = null;
					else {
						result = leftCondition.Combine(rightCondition, logical.GetOperator());
					}
				}
			}
			// if it is a negation
			else if ((node is NotTerm)) {
				NotTerm negation = (NotTerm)node;
				// Only the first child of a negation is translated.
				SqlCondition2 inner = this.TranslateCondition(negation.GetChildren().GetAt(0), table, dialect);
				if (inner == null)
					result = null;
				else
					result = inner.Negate();
			}
			// all other cases filter criterion cannot be obtained
			else
				result = null;

			return result;
		}

		/// <summary>
		/// Returns the expressions of the kind passed.
		/// </summary>
		private ItemList<object> GetGroupItems(ExpressionGroups.ExpressionKind kind)
		{
			ItemList<object> items = this.groups.GetItems(kind);
			return items;
		}

		/// <summary>
		/// Determines whether the passed expression refers only to constants and to
		/// columns of the table passed, and records its parameters.
		/// </summary>
		private bool IsApplicable(INode node, TableRef table, ItemList<object> items)
		{
			// criterion not fulfilled if the node stems from one of the items
			if (((IObjectSink)node).ContainsSource(items))
				return false;

			// check the children in all cases
			ItemList<ChildNode> children = node.GetChildren();
			// A node with children is applicable only if every child is. Its own resolvability and
			// table name are not checked in that case.
			if (children != null) {
				Cursor<ChildNode> cursor;
				using (cursor = children.GetEnumerator()) {
					ChildNode child;
					bool applicable;
					while (cursor.MoveNext()) {
						child = cursor.Current;
						applicable = IsApplicable(child, table, items);
						if (!applicable)
							return false;
					}
				}
				return true;
			}
			// Parameters are recorded while the applicability check runs, under the upper-cased
			// table name. Only columns of the table passed are recorded.
			if ((node is IColumnPredicate) && ((IColumnPredicate)node).IsSimple()
				&& global::NameUtil.EqualsIgnoreCase(((IColumnPredicate)node).GetDefinition().GetName(),
					table.GetName())) {
				BindingExpression binding = (BindingExpression)(object)((IColumnPredicate)node).GetSource();
				QueryParameter parameter = new QueryParameter(binding.GetName(), binding.GetValue(), binding.GetDataType());
				string key = table.GetName().ToUpper();
				QueryParameters tableParameters;
				if (parameters.ContainsKey(key))
					tableParameters = (QueryParameters)parameters.Lookup(key);
				else {
					tableParameters = new QueryParameters();
					parameters.Replace(key, tableParameters);
				}
				tableParameters.Add(parameter);
			}
			// A leaf qualifies when it is a constant, or when it is a column whose table name
			// matches, ignoring case.
			return (node.IsResolvable() || ((node is IColumnPredicate) && (global::NameUtil.EqualsIgnoreCase(((IColumnPredicate)node).GetDefinition().GetName(), table.GetName()))));
		}

		/// <summary>
		/// Collects the predicates of a condition or of a logical combination of
		/// conditions. Anything but equalities joined by AND is marked inexact.
		/// </summary>
		private bool CollectPredicates(INode node, ItemList<TableRef> tables, bool inexact)
		{
			if ((node is SqlCondition)) {
				// Once inexact is set, it stays set for every predicate below this node. For
				// example, a condition under an OR is inexact even when it is an equality.
				inexact = inexact || !this.IsEqualOperator(((SqlCondition)node).GetOperator());
				ItemList<TableRef> previous = new ItemList<TableRef>();
				// Each table may compare only against constants and columns of the tables before
				// it in the list, so the first table accepts constants only.
				foreach (var table in tables) {
					this.AddPredicate((SqlCondition)node, table, previous, inexact);
					previous.Add(table);
				}
				return true;
			}
			if ((node is LogicalCondition)) {
				inexact = inexact || !this.IsAnd(((LogicalCondition)node).GetOperator());
				Cursor<ChildNode> cursor;
				using (cursor = node.GetChildren().GetEnumerator()) {
					while (cursor.MoveNext())
						this.CollectPredicates((INode)cursor.Current, tables, inexact);
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// Adds the predicate for the column of the table passed, with all right hand
		/// sides that are compared to it, to the predicate cache.
		/// </summary>
		private void AddPredicate(SqlCondition condition, TableRef table, ItemList<TableRef> previous, bool inexact)
		{
			RowBucket bucket = new RowBucket(!inexact);
			IColumnPredicate column = null;
			Cursor<ChildNode> cursor;
			using (cursor = condition.GetChildren().GetEnumerator()) {
				ChildNode child;
				while (cursor.MoveNext()) {
					child = cursor.Current;
					if (child is IColumnPredicate) {
						// The child that is a column of this table becomes the key. Every other
						// side must pass ReferencesOnly, or the whole predicate is skipped.
						if (global::NameUtil.EqualsIgnoreCase(((QueryTerm)child).GetDefinition().GetName(), table.GetName())) {
							column = (IColumnPredicate)child;
							continue;
						}
					}
					if (!this.ReferencesOnly((INode)child, previous))
						return;
					bucket.Add(child);
				}
			}
			// A condition with no column of this table adds nothing.
			if (column == null)
				return;
			predicates.AddEntry(table, column, bucket, condition.IsCorrelated());
		}

		/// <summary>
		/// Determines whether the expression refers to constants and to columns of the
		/// tables passed only.
		/// </summary>
		private bool ReferencesOnly(INode node, ItemList<TableRef> tables)
		{
			ItemList<ChildNode> children = node.GetChildren();
			if ((children == null) || (children.GetCount() == 0)) {
				if (node.IsResolvable())
					return true;
				if (!(node is QueryTerm))
					return false;
				TableRef definition = ((QueryTerm)node).GetDefinition();
				foreach (var table in tables) {
					if (global::NameUtil.EqualsIgnoreCase(definition.GetName(), table.GetName()))
						return true;
				}
				return false;
			}
			Cursor<ChildNode> cursor;
			using (cursor = children.GetEnumerator()) {
				ChildNode child;
				while (cursor.MoveNext()) {
					child = cursor.Current;
					if (!this.ReferencesOnly(child, tables))
						return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Collects the predicates of the filter criteria.
		/// </summary>
		public void ResolveConditions(ItemList<INode> nodes, ItemList<TableRef> tables)
		{
			// Predicates are collected once per instance. Later calls are ignored even if they
			// pass other nodes or tables.
			if (this.resolved)
				return;
			INode node;
			Cursor<INode> cursor;
			using (cursor = nodes.GetEnumerator()) {
				while (cursor.MoveNext()) {
					node = cursor.Current;
					if (node.IsGrouped() || node.HasOrderBy())
						continue;
					if (node.IsDistinct() && !node.IsOuterJoined()) {
						// An expression that is neither a condition nor a logical combination
						// discards everything collected so far, because the set would no longer
						// describe every filter.
						if (!this.CollectPredicates(node, tables, false)) {
							predicates = new PredicateCache();
							break;
						}
					}
				}
			}
			this.resolved = true;
		}

		/// <summary>
		/// Returns the predicates collected for the table passed to the method.
		/// </summary>
		public OrderedStore<IColumnPredicate, RowBucket> GetMatchingRows(ItemList<INode> nodes, TableRef table, int ordinalOffset)
		{
			OrderedStore<IColumnPredicate, RowBucket> rows = predicates.GetGroups(table, ordinalOffset);
			return rows;
		}

		/// <summary>
		/// Produces the where clause for the search criteria.
		/// </summary>
		public string BuildWhereClause(ItemList<INode> nodes, ItemList<TableRef> tables)
		{
			TypedHashtable<TableRef, string> orderClauses = new TypedHashtable<TableRef, string>();
			// Conditions are rebuilt on each call, and HasTrueCondition reads the result of the
			// latest call. ApplyConditions also removes order-by nodes from the list passed in and
			// may reset limit and offset.
			conditions.Clear();
			parameters.Clear();
			ApplyConditions(nodes, tables, conditions, orderClauses);

			TextBuilder builder = new TextBuilder();
			foreach (var table in tables) {
				SqlCondition2 condition = conditions.ContainsKey(table) ? conditions.Lookup(table) : null;

				// append the condition in a filter clause, if any
				String text = ((condition != null) && (condition.GetText() != null)) ? condition.GetText() : "";
				if (text.Length > 0) {
					// The first non-empty condition opens the clause and later ones join with AND.
					// For example, two tables with texts a and b give "WHERE a AND b".
					builder.Append(builder.GetLength() == 0 ? "WHERE " : " AND ");
				}
				builder.Append(text);
			}

			// append the order by clause, if any
			TableRef first = tables.GetAt(0);
			String orderBy = orderClauses.ContainsKey(first) ? orderClauses.Lookup(first) : "";
			if (orderBy.Length > 0)
				builder.Append(orderBy);

			// check for limit and offset
			if (this.limit >= 0)
				builder.Append(" LIMIT ").Append(limit.ToString());
			if (offset >= 0)
				builder.Append(" OFFSET ").Append(offset.ToString());
			string clause = builder.ToString();
			return clause;
		}

		/// <summary>
		/// Returns the in parameters for a given result column.
		/// </summary>
		public QueryParameters GetIndexes(TableRef table)
		{
			string key = table.GetName().ToUpper();
			QueryParameters result = parameters.ContainsKey(key) ? parameters.Lookup(key) : null;
			return result;
		}

		/// <summary>
		/// Determines whether the filter criterion of the table passed is known to be false.
		/// </summary>
		public bool HasTrueCondition(TableRef table)
		{
			SqlCondition2 condition = conditions.ContainsKey(table) ? conditions.Lookup(table) : null;
			// Despite its name, this returns true only when the stored condition is the
			// known-false constant.
			bool result = (condition != null) && condition.Equals(SqlCondition2.False);
			return result;
		}
	}

	/// <summary>
	/// Holds the predicates obtained from the conditions, per table.
	/// </summary>
	internal class PredicateCache : TypedHashtable<TableRef, OrderedStore<IColumnPredicate, RowBucket>>, IPredicateCache {

		// the entries of conditions that are not correlated
		private PredicateCache uncorrelated;

		// sort comparator for column predicates
		private sealed class RowOrderComparer : System.Collections.Generic.IComparer<IColumnPredicate> {
			/// <summary>
			/// Orders predicates by label and then by table name, both ignoring case. The same
			/// instance compares as equal before any name is read.
			/// </summary>
			public int Compare(IColumnPredicate first, IColumnPredicate second)
			{
				if (first == second)
					return 0;
				int byLabel = global::NameUtil.CompareIgnoreCase(first.GetLabel(), second.GetLabel());
				if (byLabel != 0)
					return byLabel;
				int byName = global::NameUtil.CompareIgnoreCase(first.GetDefinition().GetName(), second.GetDefinition().GetName());
				return byName;
			}
		}

		/// <summary>
		/// Determines the common predicates from the parameters passed to the method
		/// and returns them as a sorted map.
		/// </summary>
		private OrderedStore<IColumnPredicate, RowBucket> Merge(OrderedStore<IColumnPredicate, RowBucket> first, OrderedStore<IColumnPredicate, RowBucket> second, int ordinalOffset)
		{
			OrderedStore<IColumnPredicate, RowBucket> result;
			if ((first == null) && (second == null))
				return null;
			result = new OrderedStore<IColumnPredicate, RowBucket>(new RowOrderComparer());
			if (first != null) {
				foreach (IColumnPredicate column in first.Keys) {
					RowBucket bucket = first.GetValueOf(column);
					var merged = bucket;
					// A closed bucket (exact, equality-only) is kept only if the other map also
					// has the column, and then the other map's bucket is taken instead.
					if (!bucket.IsOpen()) {
						if (second == null || !second.ContainsKey(column))
							continue;
						merged = second.GetValueOf(column);
					}

					IColumnPredicate derived = column.Derive(column.GetDepth(), column.GetContext());
					// The derived copy is shifted by ordinalOffset, so the entries kept in the
					// cache keep their original ordinals.
					derived.SetOrdinal(derived.GetOrdinal() - ordinalOffset);
					result.Replace(derived, merged);
					// An open bucket absorbs the other side's open values. Because it is the same
					// object stored in the cache, the cache entry grows too.
					if (second != null && merged == bucket && second.ContainsKey(column)) {
						RowBucket other = second.GetValueOf(column);
						if (other.IsOpen()) {
							foreach (var node in other)
								merged.Add(node);
						}
					}
				}
			}
			if (second != null) {
				foreach (IColumnPredicate column in second.Keys) {
					if ((first != null) && first.ContainsKey(column))
						continue;
					RowBucket other = second.GetValueOf(column);
					if (other.IsOpen()) {
						IColumnPredicate derived = column.Derive(column.GetDepth(), column.GetContext());
						derived.SetOrdinal(derived.GetOrdinal() - ordinalOffset);
						result.Replace(derived, other);
					}
				}
			}
			// Null rather than an empty map signals that nothing is usable.
			return (result.CountKeys() > 0) ? result : null;
		}

		/// <summary>
		/// Adds the right hand sides of a predicate to the entry of its column.
		/// </summary>
		public void AddEntry(TableRef table, IColumnPredicate column, RowBucket bucket, bool correlated)
		{
			// Uncorrelated entries go to a nested cache, where they are stored as correlated so
			// they do not recurse again.
			if (!correlated) {
				if (this.uncorrelated == null)
					this.uncorrelated = new PredicateCache();
				uncorrelated.AddEntry(table, column, bucket, true);
				return;
			}
			if (ContainsKey(table)) {
				OrderedStore<IColumnPredicate, RowBucket> store = Lookup(table);
				if (!store.ContainsKey(column)) {
					store.Replace(column, bucket);
					return;
				}
				RowBucket existing = store.GetValueOf(column);
				Cursor<INode> cursor;
				using (cursor = bucket.GetEnumerator()) {
					while (cursor.MoveNext())
						existing.Add(cursor.Current);
				}
				// Merging a closed bucket closes the existing one, so a single exact predicate
				// makes the merged entry exact.
				if (bucket.IsOpen())
					return;
				existing.Close();
				return;
			}
			OrderedStore<IColumnPredicate, RowBucket> created = new OrderedStore<IColumnPredicate, RowBucket>(new RowOrderComparer());
			created.Replace(column, bucket);
			Replace(table, created);
		}

		/// <summary>
		/// Returns the predicates of the table passed as a sorted map.
		/// </summary>
		public OrderedStore<IColumnPredicate, RowBucket> GetGroups(TableRef table, int ordinalOffset)
		{
			OrderedStore<IColumnPredicate, RowBucket> correlatedEntries = ContainsKey(table) ? Lookup(table) : null;
			OrderedStore<IColumnPredicate, RowBucket> uncorrelatedEntries = (uncorrelated == null) ? null : (uncorrelated.ContainsKey(table) ? uncorrelated.Lookup(table) : null);
			OrderedStore<IColumnPredicate, RowBucket> result = Merge(correlatedEntries, uncorrelatedEntries, ordinalOffset);
			return result;
		}
	}
}
