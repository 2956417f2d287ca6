/*
 * Gathers cells into rows: AddField appends to the open row, creating it on demand, and EndRow
 * moves that row into the list. GetRows returns that list, which is null until EndRow first runs.
 */
using System.Data.Common;


namespace QueryEngine
{
	internal sealed class RowCollector : ICsvSink
	{
		private ValueList<CellBatch> rows;

		private CellBatch currentRow;

		
		public void AddField(string value)
		{
			bool flag = this.currentRow == null;
			if (flag)
			{
				this.currentRow = new CellBatch();
			}
			this.currentRow.Add(value);
		}
		/// <summary>
		/// With no AddField since the last EndRow, a null row is added.
		/// </summary>
		public void EndRow()
		{
			bool flag = this.rows == null;
			if (flag)
			{
				this.rows = new ValueList<CellBatch>();
			}
			this.rows.Add(this.currentRow);
			this.currentRow = null;
		}
		public ValueList<CellBatch> GetRows()
		{
			ValueList<CellBatch> result = this.rows;
			return result;
		}
	}
}
