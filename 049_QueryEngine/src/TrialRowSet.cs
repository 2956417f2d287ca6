/*
 * Counts down a row allowance on each MoveNext and, once it reaches zero, replaces string values
 * of visible columns with a fixed placeholder. With an allowance of 3 the count hits 0 on the
 * third MoveNext, so rows 1 and 2 keep their strings and row 3 onward is replaced.
 */
namespace QueryEngine
{
	internal sealed class TrialRowSet : RowSetDecorator
	{
		private int remainingRows;

		public TrialRowSet(DbConnection2 inner, int remainingRows) : base(inner)
		{
			this.remainingRows = remainingRows;
		}

		public override bool MoveNext()
		{
			if (remainingRows > 0)
			{
				remainingRows--;
			}
			return base.MoveNext();
		}

		public override object GetValue(int index)
		{
			object value = base.GetValue(index);
			if (remainingRows == 0 && value is string)
			{
				ColumnMetadata[] columns = base.GetColumns();
				if (columns != null && index < columns.Length)
				{
					ColumnMetadata column = columns[index];
					if (!column.IsHidden())
					{
						value = "N/A-Trial Version";
						// The placeholder is cut to the column's max length; a max length of 5
						// gives "N/A-T".
						if (column.GetMaxLength() < "N/A-Trial Version".Length)
						{
							value = "N/A-Trial Version".Substring(0, column.GetMaxLength());
						}
					}
				}
			}
			return value;
		}
	}
}
