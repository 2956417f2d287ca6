/*
 * Rebuilds a select whose joins are all inner or cross joins to tables that are not nested,
 * turning them into a left-deep chain of inner joins after its child queries are rewritten. Binary
 * conditions that SplitConditions separates from the filter are moved into the join that first
 * connects their two tables, and each is used at most once. Leftover pairs and the other
 * conditions are ANDed back into the filter. Any other join kind or a nested target leaves the
 * select unchanged.
 */
namespace QueryRewriting {
	internal class SubqueryMerger : RewriterBase {
		public SubqueryMerger(RewriterBase parent, CacheList<System.Exception> errors) : base(parent, errors) {
		}

		public override void Visit(TableStatement statement, VisitContext context) {
			if (statement is ColumnPair) {
				Visit(((ColumnPair) statement).GetLeft(), context);
				Visit(((ColumnPair) statement).GetRight(), context);
				return;
			}
			Builder select = (Builder) statement;
			if (select.GetTable() == null) {
				return;
			}
			ChildRewriter rewriter = new ChildRewriter(this, errors, context);
			select.Accept(rewriter);
			bool flag = true;
			ItemList<SqlJoin> joins = select.GetJoins();
			ItemList<SqlTable> tables = new ItemList<SqlTable>();
			SqlTable table = select.GetTable();
			tables.Add(SqlTable.Create(table.GetCatalog(), table.GetSchema(), table.GetName()).Alias(table.GetAlias()).Join(null).Nested(null).Hints(table.GetHints()).Position(table.GetPosition()).Attributes(table.GetAttributes()).Source(table.GetSource())
				.Build());
			ItemList<Condition> conditions = new ItemList<Condition>();
			foreach (SqlJoin join in joins) {
				if ((join.GetKind() != JoinKind.Inner && join.GetKind() != JoinKind.Cross) || join.GetTable().IsNested()) {
					flag = false;
					break;
				}
				SqlTable joined = join.GetTable();
				tables.Add(SqlTable.Create(joined.GetCatalog(), joined.GetSchema(), joined.GetName()).Alias(joined.GetAlias()).Join(null).Nested(null).Hints(joined.GetHints()).Position(joined.GetPosition()).Attributes(joined.GetAttributes()).Source(joined.GetSource())
					.Build());
				// conditions[i] belongs to the join between tables[i] and tables[i+1]. A cross
				// join keeps its condition here too and becomes an inner join below.
				conditions.Add(join.GetCondition());
			}
			if (!flag) {
				return;
			}
			ItemList<Binary> pairs = new ItemList<Binary>();
			ItemList<Condition> rest = new ItemList<Condition>();
			ExpressionRewriter.SplitConditions(statement.GetForeignKey(), pairs, rest);
			// Nothing changes for a select with no joins or no pairs.
			if (tables.Size() < 2 || pairs.Size() == 0) {
				return;
			}
			SqlTable result = tables.Get(0);
			for (int i = 0; i < tables.Size() - 1; i++) {
				Condition condition = conditions.Get(i);
				// Example: with tables A, B, C and pairs A.x = B.x and B.y = C.y, step 0 takes A.x
				// = B.x for B. Step 1 finds nothing between A and C but takes B.y = C.y for C.
				Condition joinCondition = FindJoinPair(pairs, 0, i, i + 1, tables);
				joinCondition = (Condition) ExpressionRewriter.CombineConditions(condition, joinCondition);
				SqlTable next = tables.Get(i + 1);
				result = ExpressionRewriter.AttachJoinPredicate(result, next, JoinKind.Inner, false, false, joinCondition);
			}
			Condition where = null;
			foreach (Binary pair in pairs) {
				rest.Add(pair);
			}
			// Conditions are chained left-deep with AND. If none remain, the filter becomes null.
			foreach (Condition item in rest) {
				if (where == null) {
					where = item;
				} else {
					where = new Pair(where, ConditionKind.And, item);
				}
			}
			statement.SetTable(result);
			statement.ApplyForeignKey(where);
		}

		private Binary FindJoinPair(ItemList<Binary> pairs, int first, int last, int target, ItemList<SqlTable> tables) {
			SqlTable targetTable = tables.Get(target);
			for (int i = first; i <= last; i++) {
				Binary pair = TakePair(pairs, tables.Get(i), targetTable);
				if (pair != null) {
					return pair;
				}
			}
			return null;
		}

		/// <summary>
		/// Finds the first pair whose two column tables carry the aliases of left and right, in
		/// either order and ignoring case. The pair is removed from the list so a later step cannot
		/// reuse it. Returns null if there is no such pair.
		/// </summary>
		private Binary TakePair(ItemList<Binary> pairs, SqlTable left, SqlTable right) {
			int num = -1;
			for (int i = 0; i < pairs.Size(); i++) {
				ColumnReference leftColumn = (ColumnReference) pairs.Get(i).GetLeft();
				SqlTable leftTable = leftColumn.GetTable();
				ColumnReference rightColumn = (ColumnReference) pairs.Get(i).GetRight();
				SqlTable rightTable = rightColumn.GetTable();
				if (Compare.EqualsIgnoreCase(leftTable.GetAlias(), left.GetAlias()) && Compare.EqualsIgnoreCase(rightTable.GetAlias(), right.GetAlias())) {
					num = i;
					break;
				}
				if (Compare.EqualsIgnoreCase(leftTable.GetAlias(), right.GetAlias()) && Compare.EqualsIgnoreCase(rightTable.GetAlias(), left.GetAlias())) {
					num = i;
					break;
				}
			}
			Binary pair = null;
			if (num != -1) {
				pair = pairs.Get(num);
				pairs.RemoveAt(num);
			}
			return pair;
		}
	}
}
