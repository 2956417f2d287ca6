/*
 * Holds one column's display name, path and type found by scanning.
 */
namespace App.Errors {
	internal sealed class ColumnInfo {
		public string columnName = "";
		public string xpath = "";
		public string columnType = "";

		public ColumnInfo() {}
	}
}
