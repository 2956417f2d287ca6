/*
 * Wraps a reader and counts remainingRows down on each HasRows call. Once the count reaches 0,
 * string values from GetValue in columns whose Xy() is false are replaced by a fixed notice, cut
 * to the column's mr() length. GetMappedValue is not altered.
 */
namespace QueryEngine
{
	internal sealed class TrialRowSource : RowSourceDecorator
	{
		private int remainingRows;

		public TrialRowSource(DataReader inner, int rows) : base(inner)
		{
			remainingRows = rows;
		}

		public override bool HasRows()
		{
			bool result;
			// The counter stops at 0: with rows = 2, values read after the second HasRows call are
			// replaced. A start value of 0 replaces at once, and a negative start never reaches 0.
			if (remainingRows > 0)
			{
				remainingRows--;
			}
			result = base.HasRows();
			return result;
		}

		public override object GetValue(int index)
		{
			object value = base.GetValue(index);
			IColumnInfo[] columns;
			IColumnInfo column;
			object result;
			if (remainingRows == 0 && value is string)
			{
				columns = base.GetColumns();
				if (columns != null && index < columns.Length)
				{
					column = columns[index];
					if (!column.Xy())
					{
						value = "N/A-Trial Version";
						// The notice is 17 characters long; a column with an mr() of 10 gets its
						// first 10 characters.
						if ("N/A-Trial Version".Length > column.mr())
						{
							value = "N/A-Trial Version".Substring(0, column.mr());
						}
					}
				}
			}
			result = value;
			return result;
		}
	}
}
