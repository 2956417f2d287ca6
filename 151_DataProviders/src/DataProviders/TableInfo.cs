/*
 * Holds the description of one table: schema name, table name, temporary-table name, primary key
 * and column name arrays, and a flag that marks it temporary, each read and written through a
 * plain getter and setter pair.
 */
namespace DataProviders {

    internal class TableInfo {
        private string schemaName;

        private string tableName;

        private string tempTableName;

        private string[] primaryKeys;

        private string[] columnNames;

        public bool IsTemporary() {
            return isTemporary;
        }

        public string GetSchemaName() {
            return schemaName;
        }

        public string GetTableName() {
            return tableName;
        }

        public string GetTempTableName() {
            return tempTableName;
        }

        public string[] GetPrimaryKeys() {
            return primaryKeys;
        }

        public string[] GetColumnNames() {
            return columnNames;
        }

        public void SetIsTemporary(bool b) {
            isTemporary = b;
        }

        public void SetSchemaName(string b) {
            schemaName = b;
        }

        public void SetTableName(string b) {
            tableName = b;
        }

        public void SetTempTableName(string b) {
            tempTableName = b;
        }

        /// <summary>
        /// The array reference is stored as given, so later changes the caller makes to that array
        /// show through GetPrimaryKeys; the same holds for SetColumnNames.
        /// </summary>
        public void SetPrimaryKeys(string[] b) {
            primaryKeys = b;
        }

        public void SetColumnNames(string[] b) {
            columnNames = b;
        }

        private bool isTemporary = false;
    }
}
