/*
 * Returns the column descriptions as an IColumnInfo array.
 */
namespace QueryEngine {
	internal interface TableSchema {
		QueryEngine.IColumnInfo[] GetColumns();
	}

}
