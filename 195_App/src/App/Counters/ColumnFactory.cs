/*
 * Builds column metadata for one table: a factory holds a table name and a display name,
 * SetSettings supplies the settings, and CreateColumn turns a column name and ordinal into a
 * ColumnInfo3 whose other attributes are fixed literals.
 */
namespace App.Counters {
    internal class ColumnFactory {
        protected internal string tableName;
        protected internal string displayName;
        protected internal ColumnSettings settings;
        private string description;

        public ColumnFactory() {
        }

        public ColumnFactory(string typeName, string name) {
            tableName = typeName;
            displayName = name;
        }

        public void SetSettings(ColumnSettings sqlBuilderOption) {
            this.settings = sqlBuilderOption;
        }

        /// <summary>
        /// SetSettings must run first, because settings.Y is read for every name; when Y is true
        /// the two fixed literal names, the column name (passed twice) and the table name (passed
        /// twice) each go through KeywordValidator.iY, otherwise they are passed as given, and a
        /// null settings throws NullReferenceException.
        /// </summary>
        public virtual ColumnDefinition CreateColumn(int ordinalPosition, string column) {
            ColumnInfo3 columnInfo = new ColumnInfo3(ordinalPosition, settings.Y ? KeywordValidator.iY("EvdeFen") : "EvdeFen", settings.Y ? KeywordValidator.iY("Couchbase") : "Couchbase", settings.Y ? KeywordValidator.iY(column) : column, settings.Y ? KeywordValidator.iY(column) : column, settings.Y ? KeywordValidator.iY(tableName) : tableName, settings.Y ? KeywordValidator.iY(tableName) : tableName, 16, 0, 255, 0, 0, false, false, false, true,
                false, false, false, null, null, null);
            return columnInfo;
        }

        public virtual string GetDisplayName() {
            return displayName;
        }

        public string GetDescription() {
            return description;
        }
    }
}
