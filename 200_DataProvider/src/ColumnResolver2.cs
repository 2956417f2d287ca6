/*
 * Qualifies each unqualified column reference in a select statement with the alias of the single
 * source table that owns it, covering the select list, join conditions, where, group by, having
 * and order by. Rewrite recurses into both sides of a compound source, runs a SubtreeWalker over
 * the node and collects its source tables. It then expands bare wildcards into one qualified
 * wildcard per table and runs one ColumnResolverContext through each clause, switching its mode as
 * it goes. The context keeps the first ambiguous or unknown column, which is thrown only for
 * strict selects. The indexes field outlives a single call and makes later statements on matching
 * tables be skipped.
 */
using System;

namespace DataProvider
{
	internal sealed class ColumnResolver2 : RewriteStage
	{
		/// <summary>
		/// Shared with ColumnResolverContext.FindOwner, so source tables are collected by the same
		/// rule at both levels.
		/// </summary>
		private static readonly NamePolicy policy = new NamePolicy(true);
		/// <summary>
		/// Last non-empty index list seen by this instance; it is never cleared, so it also governs
		/// later statements that carry no indexes.
		/// </summary>
		private ItemList2<IndexDefinition> indexes;

		public ColumnResolver2(RewriteStage next, RecordList2<Exception> errors)
			: base(next, errors)
		{
		}

		/// <summary>
		/// Resolves a table's parent by making it the source of a throwaway DerivedTable with an
		/// empty select list and running that through Rewrite. If the wrapper's source comes back
		/// as the same object, the table is returned unchanged. Otherwise a new name is built that
		/// keeps the name, alias and join condition, points at the rewritten parent, and has
		/// source, options, hints and index cleared.
		/// </summary>
		private QualifiedName ResolveParent(QualifiedName table, ILookupProvider context)
		{
			if (!table.HasParent()) return table;
			var derived = new DerivedTable((SqlDialect)null);
			derived.SetColumns(new ItemList2<SqlNode>());
			derived.SetSourceTable(table.GetParent());
			Rewrite(derived, context);
			var source = derived.GetSourceTable();
			if (ReferenceEquals(source, table.GetParent())) return table;
			return QualifiedName.BeginWithParts(null, null, table.GetName())
				.WithAlias(table.GetAlias())
				.WithCondition(table.GetCondition())
				.WithParent(source)
				.WithSource(null)
				.WithOptions(null)
				.WithHints(null)
				.WithIndex(null)
				.Build();
		}

		public override void Rewrite(ColumnSchemaRow node, ILookupProvider context)
		{
			if (!(node is SelectStatement)) return;
			if (node is CompoundSource)
			{
				Rewrite(((CompoundSource)node).GetLeft(), context);
				Rewrite(((CompoundSource)node).GetRight(), context);
				return;
			}
			// An empty or missing list does not overwrite one stored by an earlier call.
			if (node.GetIndexes() != null && node.GetIndexes().GetCount() > 0)
				indexes = node.GetIndexes();
			// Statements touching a table named like a stored index are left entirely alone, with
			// no walker run over their nested parts.
			if (HasIndexedTable(node)) return;

			var walker = new SubtreeWalker(this, Errors, context);
			node.Accept(walker);
			var tables = SqlTypeMapper.CollectColumnsByRule(node, policy);
			// With no source tables no column can have an owner, so the statement is left as it is
			// and no error is recorded.
			if (tables.GetCount() == 0) return;

			var select = (DerivedTable)node;
			var columns = select.GetColumns();
			var aliased = new ItemList2<SqlNode>();
			var resolver = new ColumnResolverContext();
			resolver.SetMode(RewriteMode.Select);
			resolver.SetContext(context);
			resolver.SetColumns(tables);
			// The count is kept by hand because wildcard expansion inserts and removes items in
			// the very list being walked.
			int count = select.GetColumns().GetCount();
			int index = 0;
			while (index < count)
			{
				var column = columns.GetAt(index);
				// Aliased items are gathered from the original objects and given to the resolver
				// only after the loop; select mode never consults them.
				if (column.HasAlias())
					aliased.Add(column);
				if (column.GetQualifier() != null)
				{
					index++;
				}
				else if (column is WildcardSource)
				{
					// Example: with tables aliased x and y and a bare * at index 0, x.* is
					// inserted at 0 and y.* at 1, pushing * to 2, where it is removed. Count goes
					// from 1 to 2 and index to 2, so the new items are not revisited.
					for (int i = 0; i < tables.GetCount(); i++)
					{
						var table = tables.GetAt(i);
						var alias = table.GetAlias();
						var qualifier = QualifiedName.Begin(alias).Build();
						columns.InsertAt(index + i, new WildcardSource(qualifier));
					}
					int added = tables.GetCount();
					columns.RemoveAt(index + added);
					count--;
					index += added;
					count += added;
				}
				else
				{
					// Any other item goes through the resolver; the list slot is written only when
					// a new object comes back.
					var rewritten = (SqlNode)ExpressionTreeUtil.RewriteWithMatcher(column, null, resolver);
					if (!ReferenceEquals(column, rewritten))
						columns.SetAt(index, rewritten);
					index++;
				}
			}
			resolver.SetRows(aliased);
			select.SetColumns(columns);

			// Each table in the join chain has its parent resolved and its join condition
			// rewritten, and the link is replaced when either changed. ReplaceChainLink returns
			// the head of the chain, which may be a new object.
			var source = select.GetSourceTable();
			if (source.HasParent())
				source = ResolveParent(source, context);
			var link = source.GetCondition();
			while (link != null)
			{
				var joined = link.GetTable();
				if (joined.HasParent())
					joined = ResolveParent(joined, context);
				var condition = (Predicate)ExpressionTreeUtil.RewriteWithMatcher(link.GetJoinCondition(), null, resolver);
				if (!ReferenceEquals(condition, link.GetJoinCondition()) || !ReferenceEquals(joined, link.GetTable()))
				{
					var replacement = new Projection(link.GetJoinType(), joined, condition, link.GetUsing(), link.IsNatural());
					source = ExpressionTreeUtil.ReplaceChainLink(source, link, replacement);
				}
				// The next link is read from the possibly rebuilt table, which still carries the
				// original condition because ResolveParent copies it.
				link = joined.GetCondition();
			}
			if (!ReferenceEquals(source, select.GetSourceTable()))
				select.SetSourceTable(source);

			if (select.GetWhere() != null)
			{
				resolver.SetMode(RewriteMode.Where);
				select.SetWhere((Predicate)ExpressionTreeUtil.RewriteWithMatcher(select.GetWhere(), null, resolver));
			}

			var groupBy = select.GetGroupBy();
			if (groupBy != null && groupBy.GetCount() > 0)
			{
				// In group by and order by, columns named like a select-list alias are skipped so
				// they keep referring to the alias.
				resolver.SetMode(RewriteMode.GroupBy);
				for (int i = 0; i < groupBy.GetCount(); i++)
				{
					var item = groupBy.GetAt(i);
					var rewritten = ExpressionTreeUtil.RewriteWithMatcher(item, null, resolver);
					if (!ReferenceEquals(item, rewritten))
						groupBy.SetAt(i, rewritten);
				}
				select.SetGroupBy(groupBy, select.GetGroupByOption());
			}

			if (select.GetHaving() != null)
			{
				resolver.SetMode(RewriteMode.Having);
				select.SetHaving((Predicate)ExpressionTreeUtil.RewriteWithMatcher(select.GetHaving(), null, resolver));
			}

			var ordering = select.GetAnnotations();
			if (ordering != null && ordering.GetCount() > 0)
			{
				resolver.SetMode(RewriteMode.OrderBy);
				for (int i = 0; i < ordering.GetCount(); i++)
				{
					var item = ordering.GetAt(i);
					var expression = item.GetExpression();
					var rewritten = ExpressionTreeUtil.RewriteWithMatcher(expression, null, resolver);
					// The rebuilt item keeps the alias and hidden flag of the original.
					if (!ReferenceEquals(expression, rewritten))
						ordering.SetAt(i, new AliasedExpression(rewritten, item.GetAlias(), item.HasAlias(), item.IsHidden()));
				}
				select.SetAnnotations(ordering);
			}

			// Errors are gathered but raised only for strict selects; a non-strict select keeps
			// whatever was resolved and leaves the rest unqualified. In both cases the rewrites
			// above have already been applied.
			if (!select.IsStrict()) return;
			if (resolver.GetError() != null)
				throw resolver.GetError();
		}

		/// <summary>
		/// True when any source table's name matches a stored index name, compared without case;
		/// false while nothing is stored.
		/// </summary>
		private bool HasIndexedTable(ColumnSchemaRow node)
		{
			if (indexes == null) return false;
			var tables = SqlTypeMapper.CollectColumnsByRule(node, policy);
			for (int t = 0; t < tables.GetCount(); t++)
			{
				var table = tables.GetAt(t);
				for (int i = 0; i < indexes.GetCount(); i++)
				{
					if (StringUtil.EqualsIgnoreCase(indexes.GetAt(i).GetName(), table.GetName()))
						return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Matcher given to RewriteWithMatcher: ShouldReplace picks unqualified columns and
		/// ReplaceNode qualifies them. Rewrite changes its mode and rows between clauses, so one
		/// instance serves a whole statement and keeps its first error across all clauses.
		/// </summary>
		internal sealed class ColumnResolverContext : IOrderer
		{
			private ItemList2<QualifiedName> tables;
			private ItemList2<SqlNode> rows;
			private ILookupProvider context;
			private RewriteMode mode = RewriteMode.Select;
			private Exception error = null;

			public ColumnResolverContext()
			{
			}

			public void SetMode(RewriteMode mode)
			{
				this.mode = mode;
			}

			public void SetContext(ILookupProvider context)
			{
				this.context = context;
			}

			public void SetColumns(ItemList2<QualifiedName> tables)
			{
				this.tables = tables;
			}

			public void SetRows(ItemList2<SqlNode> rows)
			{
				this.rows = rows;
			}

			/// <summary>
			/// Example: for SELECT a + b AS total ... ORDER BY total, in order by mode total
			/// matches an aliased row label and is left alone, while in where mode it would be
			/// resolved against the tables.
			/// </summary>
			public bool ShouldReplace(Expression node, Expression parent)
			{
				if (node is WildcardSource && parent != null) return false;
				if (!(node is ColumnExpression)) return false;
				var column = (ColumnExpression)node;
				if (column.GetQualifier() != null) return false;
				// Outside group by and order by, every unqualified column is resolved, even when it
				// matches a select alias.
				if (mode != RewriteMode.GroupBy && mode != RewriteMode.OrderBy) return true;
				// Rows are unset until the select list has been processed; with none, every column
				// is resolved.
				if (rows == null || rows.GetCount() == 0) return true;
				foreach (var row in rows)
				{
					if (StringUtil.EqualsIgnoreCase(row.GetLabel(), column.GetName()))
						return false;
				}
				return true;
			}

			/// <summary>
			/// Every source table is checked, so a column owned by two tables, such as id in both a
			/// and b, yields two matches.
			/// </summary>
			public Expression ReplaceNode(Expression node, Expression parent)
			{
				var column = (ColumnExpression)node;
				var matches = new ItemList2<QualifiedName>();
				for (int i = 0; tables != null && i < tables.GetCount(); i++)
				{
					var owner = FindOwner(tables.GetAt(i), column, context);
					if (owner != null)
						matches.Add(owner);
				}
				// Only the first error is kept. A column without exactly one match is returned
				// unchanged.
				if (matches.GetCount() > 1)
				{
					if (error == null)
						error = ErrorFormatter.Create("Column Ambiguous Exception", "Column '{0}' is ambiguous.", new object[] { column.GetName() });
				}
				else if (matches.GetCount() == 0)
				{
					if (error == null)
						error = ErrorFormatter.Create("Column Ambiguous Exception", "Unknown column '{0}'.", new object[] { column.GetName() });
				}
				if (matches.GetCount() != 1) return node;
				return Qualify(column, matches.GetAt(0));
			}

			/// <summary>
			/// Returns the given table when it can supply the column, comparing names without case.
			/// A table with a source matches on any wildcard item or on a label equal to the name.
			/// A table with a parent has the parent's tables collected and searched recursively,
			/// but the outer table is returned so its alias is used. A plain table is looked up
			/// through the context by catalog, schema and name.
			/// </summary>
			private QualifiedName FindOwner(QualifiedName table, ColumnExpression column, ILookupProvider context)
			{
				if (table.HasSource())
				{
					var columns = table.GetSource().GetColumns();
					foreach (var item in columns)
					{
						// A wildcard claims every name, so two such sources make any column
						// ambiguous.
						if (item is WildcardSource) return table;
						if (StringUtil.EqualsIgnoreCase(item.GetLabel(), column.GetName())) return table;
					}
				}
				else if (table.HasParent())
				{
					var derived = new DerivedTable((SqlDialect)null);
					derived.SetColumns(new ItemList2<SqlNode>());
					derived.SetSourceTable(table.GetParent());
					var nested = SqlTypeMapper.CollectColumnsByRule(derived, ColumnResolver2.policy);
					foreach (var inner in nested)
					{
						if (FindOwner(inner, column, context) != null) return table;
					}
				}
				else if (table.IsPlain() && context != null)
				{
					// Without a context, plain tables match nothing and the column counts as
					// unknown.
					var rows = context.GetPrimaryRows(table.GetCatalog(), table.GetSchema(), table.GetName());
					foreach (var row in rows)
					{
						if (StringUtil.EqualsIgnoreCase(row.GetPassword(), column.GetName())) return table;
					}
				}
				return null;
			}

			/// <summary>
			/// The qualifier holds only the table's alias; the column's label is carried over only
			/// when it had one.
			/// </summary>
			private ColumnExpression Qualify(ColumnExpression column, QualifiedName table)
			{
				var alias = table.GetAlias();
				var qualifier = QualifiedName.Begin(alias).Build();
				if (column.HasAlias())
					return new ColumnExpression(qualifier, column.GetName(), column.GetLabel());
				return new ColumnExpression(qualifier, column.GetName());
			}

			public Exception GetError()
			{
				return error;
			}
		}
	}
}
