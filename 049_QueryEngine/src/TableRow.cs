/*
 * Holds one status record as raw values alongside its column metadata, the accessor that owns it,
 * and the command it was read for. GetValue resolves a field name through the owner's
 * GetFieldValue.
 */
namespace QueryEngine
{
    internal sealed class TableRow
    {
        // Fields
        protected internal ColumnMetadata[] Columns;
        protected internal object[] Values;
        private StatusTableAccessor owner;
        private SqlCommand context;

        // Methods
        public TableRow(ColumnMetadata[] columns, object[] values) {
            this.Columns = columns;
            this.Values = values;
        }

        public void SetContext(SqlCommand command) {
            this.context = command;
        }

        public SqlCommand GetContext() {
            return this.context;
        }

        public void SetOwner(StatusTableAccessor accessor) {
            this.owner = accessor;
        }

        /// <summary>
        /// SetOwner must be called before this, because GetValue dereferences owner.
        /// </summary>
        public object GetValue(string field) {
            return this.owner.GetFieldValue(field, this);
        }
    }
}
