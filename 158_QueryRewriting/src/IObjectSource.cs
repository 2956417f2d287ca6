/*
 * Tabular source with column names, row and column counts, and values by row and column index.
 */
namespace QueryRewriting {
	internal interface IObjectSource
	{
		string[] GetColumnNames();

		int GetRowCount();

		int GetColumnCount();

		object GetValue(int row, int column);

		void Close();
	}
}
