/*
 * Rewrites comparison predicates during a query-tree visit, in one of two modes chosen by the
 * constructor. Given a conditions map, it only records each column comparison as a FilterCondition
 * under the lower-cased column name and leaves the tree unchanged. Without a map, an IN predicate
 * whose column passes StringUtil.tA against the configured column is replaced by a freshly parsed
 * predicate. Every other predicate goes to the base rewriter.
 */
using System;

namespace DataProvider {
	internal sealed class FilterRewriter : QueryRewriterBase {
		private string column;
		private string value;
		private int    maxDepth;
		private ConnectionProperties<string, FilterCondition> conditions;

		public FilterRewriter(ConnectionProperties<string, FilterCondition> conditions) {
			this.conditions = conditions;
		}

		public FilterRewriter(string column, string value, int maxDepth) {
			this.column = column;
			this.value = value;
			this.maxDepth = maxDepth;
		}

		protected override Predicate RewriteCondition(Predicate predicate) {
			if(predicate is ComparePredicate) {
				ComparePredicate compare = (ComparePredicate)predicate;
				ComparisonKind kind = compare.d();
				string name = null;
				string text = null;
				// The column may sit on either side. A grouped right operand is handled by the
				// third branch, which keeps a value only when the group yields exactly one.
				if(compare.r() is ColumnExpression && !(compare.C() is ExpressionGroup)) {
					name = ((ColumnExpression)compare.r()).q();
					Expression operand = compare.C();
					if(operand.GJ()) {
						text = operand.GM().q((string)null);
					}
				}
				else if(compare.C() is ColumnExpression && !(compare.r() is ExpressionGroup)) {
					name = ((ColumnExpression)compare.C()).q();
					Expression operand = compare.r();
					if(operand.GJ()) {
						text = operand.GM().q((string)null);
					}
				}
				else if(compare.r() is ColumnExpression && compare.C() is ExpressionGroup) {
					name = ((ColumnExpression)compare.r()).q();
					RecordList2<string> values = new RecordList2<string>();
					ConnectionHelper.CollectColumnNamesChunked((Expression)compare, values, name, -1);
					if(values.Length() == 1) {
						text = values.GetAt(0);
					}
				}

				if(conditions != null) {
					if(name != null) {
						FilterCondition condition = new FilterCondition();
						condition.SetName(name);
						condition.SetDisplayValue(text);
						condition.SetOperator(kind);
						conditions.I(name.ToLower(), condition);
					}
				}
				else if(kind == ComparisonKind.In && StringUtil.tA(name, column)) {
					// With a positive maxDepth the value is placed inside IN (...); otherwise it
					// becomes one quoted equality.
					if(maxDepth > 0) {
						return ParsedStatement.ParseSingle("select * from t where [" + column + "] IN (" + value + ")").AsSelect().Gy();
					}
					// Doubling single quotes keeps the value inside the literal: a'b becomes
					// 'a''b'.
					string literal = value == null ? null : value.Replace("'", "''");
					return ParsedStatement.ParseSingle("select * from t where [" + column + "]='" + literal + "'").AsSelect().Gy();
				}
			}
			return base.RewriteCondition(predicate);
		}
	}
}
