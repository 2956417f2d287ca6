/*
 * Turns qualifying selects into grouped queries after their child queries are rewritten, but only
 * when the select has a table and GetTableName holds. When the columns contain an unsupported
 * item, the select is wrapped as a derived table and the outer query groups on plain references.
 * Its ORDER BY items are first mapped through ColumnMapper, and if any item cannot be mapped the
 * select is left as it is. Otherwise a select with no grouping and no aggregate gets one GROUP BY
 * entry per column. DISTINCT is cleared in both cases.
 */
using System;

namespace QueryRewriting {
	internal sealed class ExpressionNormalizer : RewriterBase {
		/// <summary>
		/// Maps expressions onto select columns by the text ExpressionFactory produces for them. If
		/// the factory could not be obtained, nothing matches and Replace returns its input
		/// unchanged.
		/// </summary>
		internal sealed class ColumnMapper : BaseMapper {
			private ItemList<ColumnReference2> columns;

			private CacheList<string> columnTexts;

			private ExpressionFactory factory;

			public ColumnMapper() {
				try {
					factory = ExpressionFactory.GetInstance();
				} catch (Exception) {
				}
			}

			/// <summary>
			/// Builds columnTexts parallel to columns. Index i holds the text of column i only when
			/// that column is a Call and its text could be produced; otherwise it holds null, so
			/// that column never matches by text.
			/// </summary>
			public void Initialize(ItemList<ColumnReference2> items) {
				columns = items;
				columnTexts = new CacheList<string>();
				foreach (ColumnReference2 item in items) {
					bool flag = false;
					try {
						if (factory != null && item is Call) {
							columnTexts.Add(factory.ToText(item));
							flag = true;
						}
					} catch (Exception) {
					}
					if (!flag) {
						columnTexts.Add(null);
					}
				}
			}

			public bool Matches(Expression expression, Expression parent) {
				if (factory == null || !(expression is ColumnReference2)) {
					return false;
				}
				// A plain reference matches when its alias equals any column alias, ignoring case.
				// Replace has no such alias check, so it leaves that reference unchanged unless
				// its text also matches.
				if (expression is ColumnReference) {
					ColumnReference reference = (ColumnReference) expression;
					for (int i = 0; i < columns.Size(); i++) {
						if (Compare.EqualsIgnoreCase(reference.GetAlias(), columns.Get(i).GetAlias())) {
							return true;
						}
					}
				}
				string text;
				try {
					text = factory.ToText(expression);
				} catch (Exception) {
					return false;
				}
				for (int j = 0; j < columns.Size(); j++) {
					string value = columnTexts.Get(j);
					if (Compare.IsNullOrEmpty(value)) {
						continue;
					}
					// Text comparison is exact and case-sensitive, unlike the alias check above.
					if (text.Equals(value)) {
						return true;
					}
				}
				return false;
			}

			public Expression Replace(Expression expression, Expression parent) {
				if (factory == null || !(expression is ColumnReference2)) {
					return expression;
				}
				string text;
				try {
					text = factory.ToText(expression);
				} catch (Exception) {
					return expression;
				}
				for (int i = 0; i < columns.Size(); i++) {
					ColumnReference2 column = columns.Get(i);
					string value = columnTexts.Get(i);
					if (Compare.IsNullOrEmpty(value)) {
						continue;
					}
					if (text.Equals(value)) {
						// The first column whose text matches wins, and the result refers to that
						// column by its alias.
						return new ColumnReference(column.GetAlias());
					}
				}
				return expression;
			}
		}

		public ExpressionNormalizer(RewriterBase parent, CacheList<Exception> errors) : base(parent, errors) {
		}

		public override void Visit(TableStatement statement, VisitContext context) {
			if (statement is ColumnPair) {
				Visit(((ColumnPair) statement).GetLeft(), context);
				Visit(((ColumnPair) statement).GetRight(), context);
			} else {
				ChildRewriter rewriter = new ChildRewriter(this, errors, context);
				statement.Accept(rewriter);
				Builder select = (Builder) statement;
				if (select.GetTable() == null) {
					return;
				}
				// Moves the original select into a derived table under the same alias, and the
				// outer query groups by every alias, or by the column itself when it has none. A
				// DISTINCT over unsupported items thus becomes grouping on plain references.
				if (select.GetTableName() && QueryShapeChecks.ContainsUnsupportedItem(select.GetColumns())) {
					ItemList<AliasedExpression> orderBy = select.GetOrderBy();
					if (orderBy != null && orderBy.Size() > 0) {
						// Changes go into a clone, so returning on an unmapped item leaves the
						// original ordering untouched.
						ItemList<AliasedExpression> newOrderBy = (ItemList<AliasedExpression>) orderBy.Clone();
						ColumnMapper mapper = new ColumnMapper();
						mapper.Initialize(select.GetColumns());
						for (int num = 0; num < newOrderBy.Size(); num++) {
							AliasedExpression item = newOrderBy.Get(num);
							Expression expression = item.GetExpression();
							if (!mapper.Matches(expression, null)) {
								return;
							}
							Expression replaced = mapper.Replace(expression, null);
							if (replaced != expression) {
								newOrderBy.Set(num, new AliasedExpression(replaced, item.GetDirection(), item.GetNullOrdering(), item.GetCollation()));
							}
						}
						select.SetOrderBy(newOrderBy);
					}
					ItemList<ColumnReference2> references = new ItemList<ColumnReference2>();
					ItemList<ColumnReference2> innerColumns = new ItemList<ColumnReference2>();
					foreach (ColumnReference2 column in select.GetColumns()) {
						innerColumns.Add(column);
						string alias = column.GetAlias();
						references.Add(!string.IsNullOrEmpty(alias) ? new ColumnReference(alias) : column);
					}
					ItemList<Expression> groupBy = new ItemList<Expression>();
					foreach (ColumnReference2 reference in references) {
						groupBy.Add(reference);
					}
					// The inner select keeps the filter, grouping, rollup, table, options and
					// hints but gets no ordering. The ordering stays on the outer query, where
					// mapped items now refer to column aliases.
					Builder inner = new Builder(innerColumns, select.GetQualifier(), select.GetForeignKey(), new ItemList<AliasedExpression>(), select.GetGroupBy(), select.HasRollup(), select.GetTable(), select.GetOptions(), select.GetHints(), null, null, false, select.GetDialect());
					SqlTable table = SqlTable.FromQuery(inner).Alias(select.GetTable().GetAlias()).Build();
					select.SetColumns(references);
					select.SetGroupBy(groupBy, select.HasRollup());
					select.SetTable(table);
					select.SetDistinct(false);
					select.ApplyForeignKey(null);
					select.GetQualifiedName(null);
				} else if (select.GetTableName() && select.GetGroupBy().Size() == 0 && !QueryShapeChecks.ContainsAggregateItem(select.GetColumns())) {
					// This is the select's own grouping list, filled in place. Nullable columns
					// are grouped by a reference to their alias, and other columns by the column
					// itself.
					ItemList<Expression> groupBy = select.GetGroupBy();
					foreach (ColumnReference2 column in select.GetColumns()) {
						if (column.IsNullable()) {
							groupBy.Add(new ColumnReference(column.GetAlias()));
						} else {
							groupBy.Add(column);
						}
					}
					select.SetDistinct(false);
					select.SetGroupBy(groupBy, select.HasRollup());
				}
			}
		}
	}
}
