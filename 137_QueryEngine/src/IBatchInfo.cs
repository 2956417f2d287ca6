/*
 * Read view of a batch as a grid of string cells with column names, plus Submit.
 */
namespace QueryEngine {
	internal interface IBatchInfo {
		string[] GetColumnNames();
		int GetColumnCount();
		int GetRowCount();
		string GetCell(int row, int column);
		void Submit();
	}

}
