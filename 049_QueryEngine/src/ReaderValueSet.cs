/*
 * A ValueSet whose keys are whole reader rows, each built as a flattened row set of cell values.
 */
namespace QueryEngine
{
	internal sealed class ReaderValueSet : ValueSet
	{
		/// <summary>
		/// Because the value type passed here is not 16, the string conversion in ValueSet never
		/// applies to rows.
		/// </summary>
		public ReaderValueSet(ComparerSource comparerSource) : base(-99, comparerSource)
		{
		}

		/// <summary>
		/// Looks the row up directly, with none of the base class's value conversion.
		/// </summary>
		public override bool ContainsValue(IValue value)
		{
			bool result = this.ContainsKey(value);
			return result;
		}

		/// <summary>
		/// Reads until the reader is exhausted. Each cell uses its own column's precision as its
		/// type, and null cells are kept, unlike in InListExpression. Rows that compare equal are
		/// added only once.
		/// </summary>
		public void LoadFromReader(DbConnection2 connection, ComparerSource comparerSource)
		{
			ColumnMetadata[] columns = connection.GetColumns();
			while (connection.Read())
			{
				IRowSetView row = new EmptyRowSet();
				int num = 0;
				while (num < columns.Length)
				{
					object value = connection.GetValue(num);
					row.AddFlattened(new ValueNode(value, columns[num].GetPrecision(), comparerSource.GetCollation()));
					num++;
				}
				this.AddValue(row);
			}
		}
	}
}
