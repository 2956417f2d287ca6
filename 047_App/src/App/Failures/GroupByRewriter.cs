/*
 * Rewrites a grouped query whose select list has aggregate calls with OVER clauses into joins.
 * Each such call becomes a derived source that selects the aggregate and its partition columns,
 * and the call's select slot is replaced by a reference to that source's alias column. The derived
 * sources are left-outer-joined and then folded in behind the query's existing sources.
 * Unsupported shapes make Rewrite return null, and a GROUP BY next to OVER throws.
 */
namespace App.Failures {
internal sealed class GroupByRewriter : QueryRewriterBase {
	public GroupByRewriter(ISessionContext context, ISessionFactory factory) : base(context, factory) {
	}

	protected override ChildrenNode Rewrite(ISessionContext context) {
		ChildrenNode query = context.GetSettings().F().O();
		if (!(query is NodeGroup)) {
			return null;
		}
		ExpressionList<ColumnExpression> selectList = query.Cv();
		// Stays null until the first call with an OVER clause is found, so the null check after
		// the loop means there are no window functions.
		CellList<FunctionCall> windowFunctions = null;
		using (ExpressionCursor<ColumnExpression> items = selectList.q()) {
			while (items.MoveNext()) {
				ColumnExpression item = items.Current;
				if (!(item is FunctionCall)) {
					continue;
				}
				FunctionCall function = (FunctionCall)item;
				SourceInfo over = function.b();
				if (over == null) {
					continue;
				}
				if (windowFunctions == null) {
					windowFunctions = new CellList<FunctionCall>();
				}
				// One non-aggregate window function stops the whole rewrite, even if others were
				// already collected.
				if (!QueryTranslator.IsAggregateFunctionName(function.s())) {
					return null;
				}
				windowFunctions.Add(function);
			}
		}
		if (windowFunctions == null) {
			return null;
		}
		ExpressionList<SqlExpression> groupBy = query.Cl();
		if (groupBy != null && groupBy.K() > 0) {
			throw new System.Exception("Cannot use GROUP BY in a query containing OVER clause.");
		}
		NodeGroup result = (NodeGroup)query.Cr();
		ExpressionList<ColumnExpression> columns = result.Cv();
		CellList<Expr> partitions = new CellList<Expr>();
		CellList<SortCondition> conditions = new CellList<SortCondition>();
		int index;
		using (SequenceCursor<FunctionCall> functions = windowFunctions.c()) {
			while (functions.MoveNext()) {
				FunctionCall function = functions.Current;
				SourceInfo over = function.b();
				ExpressionList<SqlExpression> partitionBy = over.K();
				ExpressionList<WindowSpec> orderBy = over.R();
				// Only OVER clauses with nothing but PARTITION BY are handled, so an ORDER BY or a
				// frame returns null.
				if (orderBy != null && orderBy.K() > 0) {
					return null;
				}
				PartitionSpec frame = over.F();
				if (frame != null) {
					return null;
				}
				string alias = ((ColumnExpression)function).V();
				string partitionName = NameHelper.g(function.s()) + "_partition";
				FunctionCall aggregate = new FunctionCall(function.s(), alias, function.N());
				ExpressionList<ColumnExpression> subquerySelect = new ExpressionList<ColumnExpression>();
				subquerySelect.Add(aggregate);
				NodeGroup subquery = (NodeGroup)query.Cr();
				subquery.Gn(subquerySelect);
				subquery.I(partitionBy, false);
				subquery.Gf(new ExpressionList<WindowSpec>());
				Expr partition = new Expr(subquery, partitionName, partitionName);
				// The match is by reference against the original select list, and the same
				// position is reused in columns, so both lists must keep the same order.
				for (index = 0; index < selectList.K(); index++) {
					if ((object)selectList.T(index) == (object)function) {
						ColumnExpression reference = new ColumnReference(partition, alias);
						columns.RemoveAt(index);
						columns.N(index, reference);
						break;
					}
				}
				CellList<BinaryExpr> joins = new CellList<BinaryExpr>();
				using (ExpressionCursor<SqlExpression> keys = partitionBy.q()) {
					while (keys.MoveNext()) {
						SqlExpression key = keys.Current;
						if (!(key is ColumnExpression)) {
							return null;
						}
						// Two separate results of Cr are taken: one is added to the derived
						// select, and the other is compared with the derived column.
						ColumnExpression outerKey = (ColumnExpression)key.Cr();
						ColumnExpression innerKey = (ColumnExpression)key.Cr();
						subquerySelect.Add(innerKey);
						joins.Add(new BinaryExpr((SqlExpression)outerKey, BinaryOperator.Equal, (SqlExpression)new ColumnReference(partition, outerKey.V())));
					}
				}
				SortCondition condition = null;
				// For keys a and b this gives (a = p.a) AND (b = p.b). With no keys, the condition
				// stays null.
				if (joins.GB() > 0) {
					condition = joins.Gr(0);
					for (index = 1; index < joins.GB(); index++) {
						condition = new BinaryExpr((SqlExpression)condition, BinaryOperator.And, (SqlExpression)joins.Gr(index));
					}
				}
				partitions.Add(partition);
				conditions.Add(condition);
			}
		}
		UnaryExpr join = null;
		// Walking backwards lets each partition wrap the join built from the ones after it. For P0
		// and P1, P0 becomes the outer node holding P1's left join.
		for (index = partitions.GB() - 1; index >= 0; index--) {
			Expr source = OverBuilder.O(partitions.Gr(index), join);
			SortCondition on = conditions.Gr(index);
			join = new UnaryExpr(UnaryOp.LeftOuter, source, on);
		}
		ExpressionList<Expr> sources = result.w();
		bool singleSource = sources.K() == 1;
		// Each existing source from the last down to the second takes its join kind and condition
		// from the source before it. A source with no join returns null.
		for (index = sources.K() - 1; index >= 1; index--) {
			Expr source = OverBuilder.O(sources.T(index), join);
			UnaryExpr previous = sources.T(index - 1).b();
			if (previous == null) {
				return null;
			}
			join = new UnaryExpr(previous.x(), source, previous.N());
		}
		Expr joined = OverBuilder.O(sources.T(0), join);
		result.Gn(columns);
		result.Gi(joined);
		if (singleSource) {
			O(joined);
		}
		return result;
	}
}

}
