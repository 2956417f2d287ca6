/*
 * An IN-list subquery whose rows have a fixed number of columns. Each result row is stored as one
 * key in a ReaderValueSet. It can be rendered only as value rows; requesting SQL text throws.
 */
namespace QueryEngine
{
	internal class MultiColumnInListExpression : InListExpression
	{
		private int columnCount;

		internal MultiColumnInListExpression(SubqueryClause clause, string alias, IRelation relation, bool option, ExecModelBase model, ComparerSource comparerSource, int columnCount) : base(clause, alias, relation, option, model, comparerSource)
		{
			this.columnCount = columnCount;
		}

		/// <summary>
		/// Carries columnCount over into the new instance so that copies keep the same width check.
		/// </summary>
		protected override ColumnNodeBase CreateNode(SubqueryClause clause, string alias, IRelation relation, bool option, ExecModelBase model, ComparerSource comparerSource)
		{
			ColumnNodeBase result = new MultiColumnInListExpression(clause, alias, relation, option, model, comparerSource, this.columnCount);
			return result;
		}

		/// <summary>
		/// The result must have exactly the number of columns given at construction.
		/// </summary>
		protected override bool IsPresent(DbConnection2 connection)
		{
			bool result = connection.GetColumnCount() == this.columnCount;
			return result;
		}

		protected override IValue ResolveValue(DbConnection2 connection)
		{
			ReaderValueSet rows = new ReaderValueSet(this.GetSettings());
			rows.LoadFromReader(connection, this.GetSettings());
			IValue result = rows;
			return result;
		}

		/// <summary>
		/// A multi-column list has no textual IN form here, so asking for one throws DataException.
		/// </summary>
		protected override string BuildSqlText()
		{
			throw new DataException("Method not supported");
		}

		/// <summary>
		/// Each key is a RowSet of cell values. Nulls stay in their position as NULL column
		/// references, so a row (5, null) becomes the formatted string for 5 followed by NULL.
		/// Returns null when there are no rows.
		/// </summary>
		protected override TypedList<TypedList<ExpressionBase>> BuildValueRows()
		{
			ReaderValueSet rows = (ReaderValueSet)this.Evaluate();
			TypedList<TypedList<ExpressionBase>> result;
			if (rows.GetCount() == 0)
			{
				result = null;
			}
			else
			{
				TypedList<TypedList<ExpressionBase>> list = new TypedList<TypedList<ExpressionBase>>();
				foreach (IValue current in rows.Keys)
				{
					RowSet rowSet = (RowSet)current;
					TypedList<ExpressionBase> row = new TypedList<ExpressionBase>();
					using (Cursor2<IValue> cursor = rowSet.CreateEnumerator())
					{
						while (cursor.MoveNext())
						{
							IValue item = cursor.Current;
							if (item.IsNull())
							{
								row.Add(new ColumnRef(new ColumnMeta(ValueKind.NULL, "NULL")));
							}
							else
							{
								string str = this.GetSettings().GetFormatter(false).Format(item.GetValue());
								row.Add(new ColumnRef(new ColumnMeta(ValueKind.STRING2, str)));
							}
						}
					}
					list.Add(row);
				}
				result = list;
			}
			return result;
		}
	}
}
