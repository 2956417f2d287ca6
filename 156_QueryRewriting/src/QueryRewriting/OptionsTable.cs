/*
 * Exposes the connection's options as sys_options name/value rows. GetOptions walks every
 * OptionKey value, asks the connection host for it and turns each usable value into a row.
 * BuildRows can then narrow the list when the query's condition is a single column comparison,
 * using FilterRows. CreateRow builds each row against one shared column index.
 */
using System;
using System.Data;

namespace QueryRewriting
{
	internal sealed class OptionsTable : SchemaRowsetBase
	{
		public static readonly int NameColumn = 0;
		public static readonly int ValueColumn = 1;
		public OptionsTable() : base("sys_options")
		{
		}
		public override void Initialize()
		{
			this.Columns = new ColumnInfo2[2];
			this.Columns[OptionsTable.NameColumn] = CreateColumn(OptionsTable.NameColumn, "Name", 255);
			this.Columns[OptionsTable.ValueColumn] = CreateColumn(OptionsTable.ValueColumn, "Value", 2000);
			base.Initialize();
		}
		/// <summary>
		/// Only a top-level BinaryExpression with a column on the left, a non-null operator and a
		/// non-null right side filters the rows. Any other condition, including AND/OR combinations
		/// or no condition, returns every option row.
		/// </summary>
		public override ResultList<ResultRow> BuildRows(IQuerySource source, ColumnSetNode node, BindParameterList parameters)
		{
			ResultList<ResultRow> rows = this.GetOptions(((ConnectionAdapter)source).GetConnection());
			PredicateNode condition = node.GetCondition();
			ResultList<ResultRow> result;
			if (!(condition is BinaryExpression))
			{
				result = rows;
			}
			else
			{
				BinaryExpression comparison = (BinaryExpression)condition;
				if (comparison.GetLeft() is ColumnReference && comparison.GetOperator() != null && comparison.GetRight() != null)
				{
					result = OptionsTable.FilterRows(comparison.GetColumnName(), comparison.GetOperator(), comparison.GetRight().GetValue().AsString(null), rows);
				}
				else
				{
					result = rows;
				}
			}
			return result;
		}
		/// <summary>
		/// Keeps rows whose named column is non-null and matches. LIKE is case-insensitive on the
		/// operator name and converts the value to a pattern first. "=" compares
		/// case-insensitively, e.g. "Timeout" = "timeout" matches. Any other operator matches no
		/// row, so the result is empty.
		/// </summary>
		private static ResultList<ResultRow> FilterRows(string columnName, string op, string value, ResultList<ResultRow> rows)
		{
			ResultList<ResultRow> filtered = new ResultList<ResultRow>();
			RowEnumerator<ResultRow> enumerator = rows.Enumerate();
			try
			{
				while (enumerator.MoveNext())
				{
					ResultRow item = enumerator.Current;
					string str = item.GetString(columnName);
					if (str != null)
					{
						bool flag = false;
						if (StringHelper.EqualsIgnoreCase(op, "LIKE"))
						{
							flag = PatternMatcher3.IsMatch(str, StringUtil2.LikeToPattern(value));
						}
						else if (op.Equals("="))
						{
							flag = StringHelper.EqualsIgnoreCase(str, value);
						}
						if (flag)
						{
							filtered.Add(item);
						}
					}
				}
			}
			finally
			{
				if (enumerator != null)
				{
					((IDisposable)enumerator).Dispose();
				}
			}
			return filtered;
		}
		/// <summary>
		/// The value array is sized from the column index count, so index 0 holds the name and
		/// index 1 holds the value.
		/// </summary>
		private ResultRow CreateRow(ColumnIndex columnIndex, string name, string value)
		{
			RowValues values = new RowValues(columnIndex.Count());
			values.SetLength(columnIndex.Count());
			values.SetValue(OptionsTable.NameColumn, name);
			values.SetValue(OptionsTable.ValueColumn, value);
			return new RowResult(new ResultSource("", new RowSource(false, columnIndex, values, null)), true);
		}
		/// <summary>
		/// Options the host returns as null are skipped, as are values of any type other than
		/// string, bool, int or string[].
		/// </summary>
		private ResultList<ResultRow> GetOptions(IConnectionHost host)
		{
			ResultList<ResultRow> rows = new ResultList<ResultRow>();
			ColumnInfo2[] columns = this.MergeColumns(this.Columns, null);
			ColumnIndex columnIndex = this.BuildColumnIndex(columns);
			Array values = System.Enum.GetValues(typeof(OptionKey));
			if (values != null)
			{
				for (int i = 0; i < values.Length; i++)
				{
					OptionKey key = (OptionKey)values.GetValue(i);
					object obj = host.GetOption(key);
					if (obj != null)
					{
						if (obj is string || obj is bool || obj is int)
						{
							// Uses ToString, so a bool is shown as "True" or "False" and an int as
							// its decimal digits.
							rows.Add(this.CreateRow(columnIndex, System.Enum.GetName(typeof(OptionKey), key), obj.ToString()));
						}
						else if (obj is string[])
						{
							// Joins a string array with commas and no spaces, e.g. {"a","b"}
							// becomes "a,b". An empty array gives "".
							TextBuilder builder = new TextBuilder();
							string[] array2 = (string[])obj;
							for (int j = 0; j < array2.Length; j++)
							{
								if (j != 0)
								{
									builder.Append(",");
								}
								builder.Append(array2[j]);
							}
							rows.Add(this.CreateRow(columnIndex, System.Enum.GetName(typeof(OptionKey), key), builder.ToString()));
						}
					}
				}
			}
			return rows;
		}
	}
}
