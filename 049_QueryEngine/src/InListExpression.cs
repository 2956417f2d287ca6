/*
 * A subquery node whose result must be a single column. It reads every row into a ValueSet, where
 * duplicates collapse and nulls are dropped. It can render that set either as the SQL text "IN
 * (...)" or as one-column rows of formatted strings.
 */
using System;
namespace QueryEngine
{
	internal class InListExpression : SubQueryNodeBase
	{
		internal InListExpression(SubqueryClause clause, string alias, IRelation relation, bool option, ExecModelBase model, ComparerSource comparerSource) : base(clause, alias, relation, option, true, model, comparerSource)
		{
		}

		/// <summary>
		/// Builds a copy of the same kind with the same arguments.
		/// </summary>
		protected override ColumnNodeBase CreateNode(SubqueryClause clause, string alias, IRelation relation, bool option, ExecModelBase model, ComparerSource comparerSource)
		{
			ColumnNodeBase node = new InListExpression(clause, alias, relation, option, model, comparerSource);
			return node;
		}

		/// <summary>
		/// The subquery result is accepted only when it has exactly one column; the row count is
		/// not checked.
		/// </summary>
		protected override bool IsPresent(DbConnection2 connection)
		{
			bool result = connection.GetColumnCount() == 1;
			return result;
		}

		/// <summary>
		/// The value type is taken from the precision of the first column, and every value is
		/// wrapped with the settings' collation. Null cells are skipped, and the ValueSet drops
		/// repeated values.
		/// </summary>
		protected override IValue ResolveValue(DbConnection2 connection)
		{
			ColumnMetadata[] columns = connection.GetColumns();
			int valueType = columns[0].GetPrecision();
			ValueSet values = new ValueSet(valueType, this.GetSettings());
			while (connection.Read())
			{
				object raw = connection.GetValue(0);
				IValue value;
				if (raw != null)
				{
					value = new ValueNode(raw, valueType, this.GetSettings().GetCollation());
					values.AddValue(value);
				}
			}
			IValue result = values;
			return result;
		}

		public string GetSqlText()
		{
			string text = this.BuildSqlText();
			return text;
		}

		public TypedList<TypedList<ExpressionBase>> GetValueRows()
		{
			TypedList<TypedList<ExpressionBase>> rows = this.BuildValueRows();
			return rows;
		}

		/// <summary>
		/// Returns null, not an empty list, when the set is empty. Otherwise each non-null value
		/// becomes a row with one string ColumnRef holding its formatted text.
		/// </summary>
		protected virtual TypedList<TypedList<ExpressionBase>> BuildValueRows()
		{
			ValueSet values = (ValueSet)this.Evaluate();
			TypedList<TypedList<ExpressionBase>> result;
			if (values.GetCount() == 0)
			{
				result = null;
			}
			else
			{
				TypedList<TypedList<ExpressionBase>> rows = new TypedList<TypedList<ExpressionBase>>();
				foreach (IValue current in values.Keys)
				{
					if (current.IsNull())
					{
						continue;
					}
					string str = this.GetSettings().GetFormatter(false).Format(current.GetValue());
					TypedList<ExpressionBase> row = new TypedList<ExpressionBase>();
					row.Add(new ColumnRef(new ColumnMeta(ValueKind.STRING2, str)));
					rows.Add(row);
				}
				result = rows;
			}
			return result;
		}

		/// <summary>
		/// Returns null when the set is empty or holds no non-null values. For the values a and O'b
		/// the result is IN ('a', 'O''b').
		/// </summary>
		protected virtual string BuildSqlText()
		{
			ValueSet values = (ValueSet)this.Evaluate();
			string result;
			if (values.GetCount() == 0)
			{
				result = null;
			}
			else
			{
				TextBuilder builder = new TextBuilder();
				builder.Append("IN (");
				bool flag = false;
				foreach (IValue current in values.Keys)
				{
					if (current.IsNull())
					{
						continue;
					}
					if (flag)
					{
						builder.Append(", ");
					}
					string text = this.GetSettings().GetFormatter(false).Format(current.GetValue());
					if (text != null)
					{
						// A single quote inside the value is doubled so that it stays inside the
						// quoted literal.
						builder.Append("'").Append(text.Replace("'", "''")).Append("'");
					}
					flag = true;
				}
				if (!flag)
				{
					result = null;
				}
				else
				{
					builder.Append(")");
					result = builder.ToString();
				}
			}
			return result;
		}
	}
}
