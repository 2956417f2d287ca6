/*
 * Flattens nested table sources and join chains in each select's table list, after its child
 * queries are rewritten. Set operations are visited on both sides, and statements that are not
 * JobHandle are skipped. Normalize rebuilds a table recursively: it unwraps nesting and reattaches
 * the joins to plain copies through AttachJoinPredicate. The table list is written back only if an
 * entry changed.
 */
using System;

namespace QueryRewriting {
	internal sealed class NormalizationVisitor : RewriterBase {
		public NormalizationVisitor(RewriterBase parent, CacheList<Exception> errors) : base(parent, errors) {
		}

		public override void Visit(TableStatement statement, VisitContext context) {
			if (!(statement is JobHandle)) {
				return;
			}
			if (statement is ColumnPair) {
				Visit(((ColumnPair) statement).GetLeft(), context);
				Visit(((ColumnPair) statement).GetRight(), context);
				return;
			}
			Builder select = (Builder) statement;
			ChildRewriter rewriter = new ChildRewriter(this, errors, context);
			select.Accept(rewriter);
			ItemList<SqlTable> tables = select.GetTables();
			bool flag = false;
			for (int i = 0; i < tables.Size(); i++) {
				SqlTable table = tables.Get(i);
				// A nested entry is normalized first, and the normalized table is then checked
				// below.
				if (table.IsNested()) {
					SqlTable normalized = Normalize(table);
					tables.Set(i, normalized);
					flag = true;
					table = normalized;
				}
				// A table that passes IsPlainTableChain must also pass IsMergeableJoinChain.
				// Otherwise the visit throws, with the select's text in the message.
				if (QueryShapeChecks.IsPlainTableChain(table)) {
					bool flag2 = QueryShapeChecks.IsMergeableJoinChain(table);
					if (flag2) {
						SqlTable normalized = Normalize(table);
						tables.Set(i, normalized);
						flag = true;
						continue;
					}
					string errorName = "Normalization No Support Exception";
					string message = "Normalization is not supported for the SQL statement '{0}'.";
					object[] arguments = new object[1] { select.ToString() };
					throw ErrorFactory.CreateException(errorName, message, arguments);
				}
			}
			if (flag) {
				select.SetTables(tables);
			}
		}

		/// <summary>
		/// Recursive. Nesting levels are peeled until a table that is not nested, which is rebuilt
		/// with no join and no nesting. On the way back out, an outer alias replaces the inner one.
		/// </summary>
		private static SqlTable Normalize(SqlTable table) {
			SqlTable result = table;
			if (table.IsNested()) {
				SqlTable inner = table.GetNested();
				result = Normalize(inner);
				if (table.HasAlias()) {
					result = SqlTable.Create(result.GetCatalog(), result.GetSchema(), result.GetName()).Alias(table.GetAlias()).Join(result.GetJoin()).Nested(result.GetNested()).Hints(result.GetHints()).Position(result.GetPosition()).Attributes(result.GetAttributes()).Source(result.GetSource())
						.Build();
				}
			} else {
				result = SqlTable.Create(table.GetCatalog(), table.GetSchema(), table.GetName()).Alias(table.GetAlias()).Join(null).Nested(null).Hints(table.GetHints()).Position(table.GetPosition()).Attributes(table.GetAttributes()).Source(table.GetSource())
					.Build();
			}
			// The check uses the input table, not the rebuilt result. For a mergeable chain, every
			// join is collected and its target is unwrapped to the innermost nested table and
			// copied flat. The joins are then attached to the result in list order, so each one
			// wraps everything built before it.
			if (QueryShapeChecks.IsMergeableJoinChain(table)) {
				ItemList<SqlJoin> joins = new ItemList<SqlJoin>();
				if (table.HasJoin()) {
					joins.Add(table.GetJoin());
					Types.CollectJoins(joins, table.GetJoin().GetTable());
				}
				for (int i = 0; i < joins.Size(); i++) {
					SqlJoin join = joins.Get(i);
					SqlTable joined = join.GetTable();
					while (joined.IsNested()) {
						joined = joined.GetNested();
					}
					SqlTable copy = SqlTable.Create(joined.GetCatalog(), joined.GetSchema(), joined.GetName()).Alias(joined.GetAlias()).Join(null).Nested(null).Hints(joined.GetHints()).Position(joined.GetPosition()).Attributes(joined.GetAttributes()).Source(joined.GetSource())
						.Build();
					result = ExpressionRewriter.AttachJoinPredicate(result, copy, join.GetKind(), join.IsNatural(), join.IsLateral(), join.GetCondition());
				}
			} else {
				// Otherwise only the first join is kept, with a nested target normalized on its
				// own. A table without a join is returned as rebuilt above.
				SqlJoin join = table.GetJoin();
				if (join == null) {
					return result;
				}
				SqlTable joined = join.GetTable();
				if (joined != null && joined.IsNested()) {
					joined = Normalize(joined);
				}
				result = ExpressionRewriter.AttachJoinPredicate(result, joined, join.GetKind(), join.IsNatural(), join.IsLateral(), join.GetCondition());
			}
			return result;
		}
	}
}
