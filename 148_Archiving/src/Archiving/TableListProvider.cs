/*
 * Stores a connection for later retrieval and reports the type names counted as tables and as
 * views. Each call returns a fresh array, and subclasses may override both lists.
 */
namespace Archiving {
     class TableListProvider : TableListBase, ITableListProvider {
        public void SetConnection(DbConnection2 connection) {
            this.connection = connection;
        }

        public DbConnection2 GetConnection() {
            return this.connection;
        }

        public virtual string[] GetTableTypes() {
            return new string[] { "TABLE" };
        }

        public virtual string[] GetViewTypes() {
            return new string[] { "VIEW" };
        }

        private DbConnection2 connection;
    }
}
