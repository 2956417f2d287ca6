using System;

namespace QueryRewriting {
	internal sealed class ExpressionSplitter : RewriterBase {
		private int subqueryCounter = 0;

		public ExpressionSplitter(RewriterBase parent, CacheList<Exception> errors) : base(parent, errors) {
		}

		public override void Visit(TableStatement statement, VisitContext context) {
			if (statement is ColumnPair) {
				Visit(((ColumnPair) statement).GetLeft(), context);
				Visit(((ColumnPair) statement).GetRight(), context);
				return;
			}
			Builder select = statement as Builder;
			if (select == null || select.GetTable() == null) {
				return;
			}
			ChildRewriter rewriter = new ChildRewriter(this, errors, context);
			select.Accept(rewriter);
			// Only a FULL join on the main table is rewritten; the query becomes (left-join copy
			// UNION right-join copy) wrapped as a derived table.
			if (!select.GetTable().HasJoin() || select.GetTable().GetJoin().GetKind() != JoinKind.Full) {
				return;
			}
			ItemList<SqlJoin> joins = select.GetJoins();
			SqlTable leftTable = BuildJoinChain(select.GetTable(), joins, JoinKind.Left);
			SqlTable rightTable = BuildJoinChain(select.GetTable(), joins, JoinKind.Right);
			ColumnPair union = new ColumnPair(CopySelect(leftTable, select), statement.GetDialect());
			union.SetOperation(SetOperator.Union);
			union.SetRight(CopySelect(rightTable, select));
			// The counter keeps derived-table aliases distinct within one visitor: q0, q1, and so
			// on.
			string alias = "q" + subqueryCounter++;
			SqlTable table = SqlTable.FromQuery(union).Alias(alias).Build();
			string tableAlias = table.GetAlias();
			AllColumnsRef allColumns = new AllColumnsRef(SqlTable.Named(tableAlias).Build());
			ItemList<ColumnReference2> columns = new ItemList<ColumnReference2>();
			columns.Add(allColumns);
			select.SetColumns(columns);
			select.SetTable(table);
			// The outer query only selects all columns of the union; filter and grouping were
			// already copied into both branches, so they are cleared here to avoid applying them
			// twice. Ordering, limit and offset stay here so they apply once to the whole union.
			select.GetQualifiedName(null);
			select.SetGroupBy(new ItemList<Expression>(), false);
			select.ApplyForeignKey(null);
		}

		private SqlTable BuildJoinChain(SqlTable table, ItemList<SqlJoin> joins, JoinKind kind) {
			SqlTable result = SqlTable.Named(table.GetName()).Prefix(table.GetPrefix()).Alias(table.GetAlias()).Join(null).Nested(table.GetNested()).Hints(table.GetHints()).Position(table.GetPosition()).Attributes(table.GetAttributes()).Source(table.GetSource())
				.Build();
			foreach (SqlJoin join in joins) {
				// Full joins in the chain are given the requested kind; other joins keep their kind.
				result = ExpressionRewriter.AttachJoinPredicate(result, join.GetTable(), join.GetKind() == JoinKind.Full ? kind : join.GetKind(), join.IsNatural(), join.IsLateral(), join.GetCondition());
			}
			return result;
		}

		private Builder CopySelect(SqlTable table, Builder source) {
			// Both branches share the same column, grouping and filter lists from the source.
			Builder copy = new Builder(null);
			copy.SetColumns(source.GetColumns());
			copy.SetTable(table);
			copy.GetQualifiedName(source.GetQualifier());
			copy.SetGroupBy(source.GetGroupBy(), source.HasRollup());
			copy.ApplyForeignKey(source.GetForeignKey());
			copy.SetLimit((Literal) null);
			copy.SetOffset((Literal) null);
			copy.SetOrderBy(new ItemList<AliasedExpression>());
			return copy;
		}
	}
}
