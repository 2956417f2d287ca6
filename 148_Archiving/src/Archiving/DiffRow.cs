/*
 * Holds three strings. RowDiffCommand reads ColumnKey as the column or parameter name and
 * ColumnName as the bound value.
 */
namespace Archiving {
     class DiffRow {
        public DiffRow(string columnKey, string columnName, string columnType) {
            this.ColumnKey = columnKey;
            this.ColumnName = columnName;
            this.ColumnType = columnType;
        }
        
        public string ColumnKey;
        public string ColumnName;
        public string ColumnType;
    }
}
