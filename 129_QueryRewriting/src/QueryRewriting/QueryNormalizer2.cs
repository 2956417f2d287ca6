/*
 * Turns IN and EXISTS subqueries in a statement's WHERE condition into joins on the outer table.
 * Normalize rewrites child statements first. It then hands the select list, the first source table
 * and the condition to UnnestSubqueries through one-element arrays, which it reads back as
 * outputs, plus a two-slot array for the subquery's top and order-by clauses. UnnestSubqueries
 * recurses through pairs and NOT, and ResolveJoinKind decides whether a left outer join can become
 * inner. It throws when a subquery shape is not supported. The shared ColumnSubstituter
 * requalifies columns to whichever table was last set on it.
 */
using System;

namespace QueryRewriting
{
	/// <summary>
	/// Flattens IN and EXISTS subqueries in the WHERE clause into joins.
	/// </summary>
	internal sealed class QueryNormalizer2 : RewriterBase
	{
		/// <summary>
		/// Left outer for InSubquery and ExistsSubquery, and inner for any other kind, including
		/// AllSubqueries; only a left outer default enables the NOT branch in UnnestSubqueries and
		/// the key-based upgrade to inner.
		/// </summary>
		private readonly JoinKind defaultJoinKind;
		private readonly QueryKind queryKind;
		private readonly ColumnSubstituter substituter = new ColumnSubstituter();

		public QueryNormalizer2(QueryKind kind, RewriterBase parent, CacheList<Exception> errors) : base(parent, errors)
		{
			if (kind == QueryKind.InSubquery || kind == QueryKind.ExistsSubquery)
			{
				defaultJoinKind = JoinKind.LeftOuter;
			}
			else
			{
				defaultJoinKind = JoinKind.Inner;
			}
			queryKind = kind;
		}

		public override void Normalize(TableStatement statement, VisitContext context)
		{
			if (!(statement is JobHandle))
			{
				return;
			}

			// Each side of a ColumnPair is normalized on its own, and the pair itself is left as
			// is.
			if (statement is ColumnPair)
			{
				Normalize(((ColumnPair)statement).GetFirst(), context);
				Normalize(((ColumnPair)statement).GetSecond(), context);
				return;
			}

			ChildRewriter childRewriter = new ChildRewriter(this, Errors, context);
			statement.Accept(childRewriter);

			Builder builder = (Builder)statement;
			ItemList<ColumnReference2> columns = builder.GetColumns();
			Condition condition = builder.GetForeignKey();
			SqlTable table = builder.GetTable();
			// A statement without a table has nothing to join onto.
			if (table == null)
			{
				return;
			}

			ItemList<SqlTable> sources = builder.GetSources();
			SqlTable[] tables = new SqlTable[] { table };
			Condition[] conditions = new Condition[] { condition };
			Expression[] clauses = new Expression[2];
			UnnestSubqueries(columns, tables, conditions, defaultJoinKind, clauses, context);
			table = tables[0];
			condition = conditions[0];

			// The condition is requalified only when unnesting changed it: columns with no table
			// are pointed at the rebuilt outer table's alias.
			if (!ReferenceEquals(condition, builder.GetForeignKey()))
			{
				string alias = table.GetAlias();
				condition = (Condition)ExpressionRewriter.RewriteExpression(condition, null, substituter.WithSourceTable(SqlTable.Named(alias).Build()));
			}

			sources.SetAt(0, table);
			builder.SetSources(sources);
			builder.ApplyForeignKey(condition);
			// The subquery's top and order-by clauses fill in only where the outer statement has
			// none of its own.
			if (null == builder.GetTopClause())
			{
				builder.SetTopClause(clauses[0]);
			}
			if (null == builder.GetOrderByClause())
			{
				builder.SetOrderByClause(clauses[1]);
			}
		}

		private JoinKind ResolveJoinKind(SqlTable leftTable, ColumnReference leftColumn, SqlTable rightTable, ColumnReference rightColumn, VisitContext context, JoinKind kind)
		{
			// Only a left outer join is upgraded. With no context to look up keys, or with any
			// other kind, the kind comes back unchanged, so a LeftAnti passed for NOT stays anti.
			if (context == null || kind != JoinKind.LeftOuter)
			{
				return kind;
			}

			// Both tables must have exactly one primary key column; a null result from a failed
			// lookup also leaves the kind unchanged.
			CacheList<Column> leftKeys = GetKeyColumns(context, null, leftTable.GetSchema(), leftTable.GetName());
			if (!(leftKeys != null && leftKeys.Size() == 1))
			{
				return kind;
			}

			CacheList<Column> rightKeys = GetKeyColumns(context, null, rightTable.GetSchema(), rightTable.GetName());
			if (!(rightKeys != null && rightKeys.Size() == 1))
			{
				return kind;
			}

			// Joining key to key keeps every row, so an inner join gives the same result.
			if (Compare.AreEqual(leftColumn.GetName(), leftKeys.ItemAt(0).GetName()) && Compare.AreEqual(rightColumn.GetName(), rightKeys.ItemAt(0).GetName()))
			{
				return JoinKind.Inner;
			}
			return kind;
		}

		private JoinKind ResolveJoinKindForCondition(Expression condition, VisitContext context, SqlTable leftTable, SqlTable rightTable, JoinKind kind)
		{
			JoinKind retVal;
			if (condition is Binary)
			{
				Binary binary = (Binary)condition;
				if (!(binary.GetLeft() is ColumnReference && binary.GetRight() is ColumnReference))
				{
					retVal = kind;
				}
				else
				{
					ColumnReference left = (ColumnReference)binary.GetLeft();
					ColumnReference right = (ColumnReference)binary.GetRight();
					// Orients the comparison so that the column whose table alias is the right
					// table's alias is passed as the right column, whichever side of the operator
					// it was written on.
					if (left.GetTable() != null && Compare.AreEqual(left.GetTable().GetAlias(), rightTable.GetAlias()))
					{
						retVal = ResolveJoinKind(leftTable, right, rightTable, left, context, kind);
					}
					else
					{
						retVal = ResolveJoinKind(leftTable, left, rightTable, right, context, kind);
					}
				}
			}
			else if (condition is Pair)
			{
				Expression left = ((Pair)condition).GetLeft();
				Expression right = ((Pair)condition).GetRight();
				// If either side alone allows an inner join, the whole condition does; anything
				// other than a binary or a pair keeps the given kind.
				if (ResolveJoinKindForCondition(left, context, leftTable, rightTable, kind) == JoinKind.Inner)
				{
					retVal = JoinKind.Inner;
				}
				else if (ResolveJoinKindForCondition(right, context, leftTable, rightTable, kind) == JoinKind.Inner)
				{
					retVal = JoinKind.Inner;
				}
				else
				{
					retVal = kind;
				}
			}
			else
			{
				retVal = kind;
			}
			return retVal;
		}

		private CacheList<Column> GetKeyColumns(VisitContext context, string catalog, string schema, string table)
		{
			CacheList<Column> retVal = null;
			try
			{
				// If GetTables throws, the exception is swallowed and retVal is still null, which
				// callers read as having no usable key.
				Column[] columns = context.GetTables(catalog, schema, table);
				retVal = new CacheList<Column>();
				foreach (Column column in columns)
				{
					if (column.IsPrimaryKey())
					{
						retVal.Add(column);
					}
				}
			}
			catch (Exception)
			{
			}
			return retVal;
		}

		private void UnnestSubqueries(ItemList<ColumnReference2> columns, SqlTable[] tables, Condition[] conditions, JoinKind kind, Expression[] clauses, VisitContext context)
		{
			Condition condition = conditions[0];
			if (condition is Wrapper || condition is Binary)
			{
				SqlTable table = tables[0];
				Binary comparison = (Binary)condition;
				// Only a binary whose right side is a GroupExpression is unnested here; any other
				// binary is left untouched.
				if (comparison.GetRight() is GroupExpression && (queryKind == QueryKind.InSubquery || queryKind == QueryKind.AllSubqueries))
				{
					GroupExpression group = (GroupExpression)comparison.GetRight();
					JobHandle subquery = group.GetQuery();
					// The subquery must select a plain column free of aggregates, have no GROUP BY
					// and read a base table, and it must face an outer base table compared through
					// a plain column; otherwise the statement is rejected.
					bool supported = !QueryShapeChecks.ContainsUnsupportedItem(subquery.GetColumns()) && subquery.GetGroupBy().Size() == 0 && subquery.GetTable().IsBaseTable() && table.IsBaseTable() && comparison.GetLeft() is ColumnReference && subquery.GetColumns().ItemAt(0) is ColumnReference;
					if (!supported)
					{
						throw ErrorFactory.Create("Normalization No Support Exception", "Normalization is not supported for the SQL statement '{0}'.", new object[] { subquery.ToString() });
					}

					string outerAlias = table.GetAlias();
					string innerAlias = subquery.GetTable().GetAlias();
					// Equal aliases would make the joined columns ambiguous, so both get suffixes:
					// outer t and inner t become t1 and t2.
					if (outerAlias.Equals(innerAlias))
					{
						outerAlias += "1";
						innerAlias += "2";
					}

					SqlTable innerTable = SqlTable.Create(subquery.GetTable().GetCatalog(), subquery.GetTable().GetSchema(), subquery.GetTable().GetName()).WithAlias(innerAlias).Build();
					SqlTable outerReference = SqlTable.Create(table.GetCatalog(), table.GetSchema(), outerAlias).Build();
					SqlTable innerReference = SqlTable.Create(innerTable.GetCatalog(), table.GetSchema(), innerAlias).Build();

					// The join condition is outer column = first subquery column, keeping the
					// comparison's modifier, with each side requalified to its own alias.
					Binary joinCondition = new Binary(ExpressionRewriter.RewriteExpression(comparison.GetLeft(), comparison, substituter.WithSourceTable(outerReference)), ComparisonOperator.Equal, comparison.GetModifier(), ExpressionRewriter.RewriteExpression(subquery.GetColumns().ItemAt(0), null, substituter.WithSourceTable(innerReference)));
					kind = ResolveJoinKind(table, (ColumnReference)comparison.GetLeft(), subquery.GetTable(), (ColumnReference)subquery.GetColumns().ItemAt(0), context, kind);
					SqlJoin join = new SqlJoin(kind, innerTable, joinCondition);

					// The outer table is rebuilt with the new alias and join, while its next link,
					// options, sample, column aliases and lateral flag are carried over.
					table = SqlTable.Create(table.GetCatalog(), table.GetSchema(), table.GetName())
						.WithAlias(outerAlias)
						.WithJoin(join)
						.WithNext(table.GetNext())
						.WithOptions(table.GetOptions())
						.WithSample(table.GetSample())
						.WithColumnAliases(table.GetColumnAliases())
						.WithLateral(table.IsLateral())
						.Build();
					tables[0] = table;
					// The subquery's own WHERE condition replaces the IN comparison, qualified to
					// the inner alias, so its filters still apply after the join.
					conditions[0] = (Condition)ExpressionRewriter.RewriteExpression(subquery.GetForeignKey(), null, substituter.WithSourceTable(innerReference));
					clauses[0] = subquery.GetTopClause();
					clauses[1] = subquery.GetOrderByClause();

					// Outer select items are requalified to the outer alias; only items the
					// rewrite returned as a new object are stored back.
					for (int i = 0; i < columns.Size(); i++)
					{
						ColumnReference2 column = columns.ItemAt(i);
						ColumnReference2 rewritten = (ColumnReference2)ExpressionRewriter.RewriteExpression(column, null, substituter.WithSourceTable(outerReference));
						if (!ReferenceEquals(rewritten, column))
						{
							columns.SetAt(i, rewritten);
						}
					}
				}
			}
			else if (condition is Parameter && (queryKind == QueryKind.ExistsSubquery || queryKind == QueryKind.AllSubqueries))
			{
				Parameter exists = (Parameter)condition;
				JobHandle subquery = exists.GetQuery();
				ItemList<SqlTable> pairTables = new ItemList<SqlTable>();
				SqlTable table = tables[0];
				// The compatibility check sees each table by name and alias only.
				pairTables.Add(SqlTable.Named(table.GetName()).WithAlias(table.GetAlias()).Build());
				pairTables.Add(SqlTable.Named(subquery.GetTable().GetName()).WithAlias(subquery.GetTable().GetAlias()).Build());
				bool compatible = ExpressionRewriter.ArePairsCompatible(subquery.GetForeignKey(), pairTables);
				bool supported = QueryShapeChecks.ContainsUnsupportedItem(subquery.GetColumns()) || subquery.GetGroupBy().Size() != 0 || !subquery.GetTable().IsBaseTable() ? false : compatible;
				if (!supported)
				{
					throw ErrorFactory.Create("Normalization No Support Exception", "Normalization is not supported for the SQL statement '{0}'.", new object[] { subquery.ToString() });
				}

				kind = ResolveJoinKindForCondition(subquery.GetForeignKey(), context, table, subquery.GetTable(), kind);
				table = ExpressionRewriter.AttachJoinPredicate(table, subquery.GetTable(), kind, false, false, subquery.GetForeignKey());
				tables[0] = table;
				// The EXISTS test is now carried by the join, so it leaves the WHERE condition
				// entirely.
				conditions[0] = null;
			}
			else if (condition is Pair)
			{
				Pair pair = (Pair)condition;
				Expression left = pair.GetLeft();
				Condition[] leftConditions = new Condition[] { (Condition)left };
				Expression right = pair.GetRight();
				Condition[] rightConditions = new Condition[] { (Condition)right };
				// Both calls share the tables array, so joins added while unnesting the left side
				// are already on the table that the right side extends.
				UnnestSubqueries(columns, tables, leftConditions, kind, clauses, context);
				UnnestSubqueries(columns, tables, rightConditions, kind, clauses, context);

				// A new pair is built when either side changed and both survive; if one side became
				// null, the other is kept alone, and if both did, the condition is null.
				if (!(ReferenceEquals(leftConditions[0], left) && ReferenceEquals(rightConditions[0], right)) && leftConditions[0] != null && rightConditions[0] != null)
				{
					// If neither side changed and neither became null, no branch here fires and
					// the original pair is kept.
					conditions[0] = new Pair(leftConditions[0], pair.GetKind(), rightConditions[0]);
				}
				else if (!(leftConditions[0] == null || rightConditions[0] != null))
				{
					conditions[0] = leftConditions[0];
				}
				else if (!(rightConditions[0] == null || leftConditions[0] != null))
				{
					conditions[0] = rightConditions[0];
				}
				else if (leftConditions[0] == null)
				{
					conditions[0] = null;
				}
			}
			else if (condition is Unary && kind == JoinKind.LeftOuter)
			{
				Expression operand = ((Unary)condition).GetOperand();
				if (operand is Condition)
				{
					Condition[] innerConditions = new Condition[] { (Condition)operand };
					// A NOT around a subquery is unnested as a left anti join. When the inner call
					// changed the operand, its result replaces the whole NOT, so NOT EXISTS leaves
					// no condition behind.
					UnnestSubqueries(columns, tables, innerConditions, JoinKind.LeftAnti, clauses, context);
					if (!ReferenceEquals(innerConditions[0], operand))
					{
						conditions[0] = innerConditions[0];
					}
				}
			}
		}
	}
}
