/*
 * Visitable description of a named table with its column names, a column-set source and a
 * temporary flag. Clone builds its copy through the private copy constructor.
 */
using System.Web;
using System.Security.Cryptography;
namespace QueryEngine {
    internal
    class TableReference: ISqlElement, ValueBase {
        private readonly string name;

        private readonly ItemList<string> columnNames;

        private readonly ColumnSet source;

        private readonly bool isTemporary;

        public TableReference(string name, ItemList<string> columnNames, ColumnSet source, bool isTemporary) {
            this.name = name;
            this.columnNames = columnNames;
            this.source = source;
            this.isTemporary = isTemporary;
        }

        /// <summary>
        /// Copies the name and flag, and stores clones of the column names and source rather than
        /// the same instances. Both must be non-null for the copy to succeed.
        /// </summary>
        private TableReference(TableReference other) {
            name = other.Name();
            isTemporary = other.IsTemporary();
            columnNames = (ItemList<string>)other.ColumnNames().Clone();
            source = (ColumnSet)other.Source().Clone();
        }

        public ColumnSet Source() {
            ColumnSet result = source;
            return result;
        }

        public string Name() {
            string result = name;
            return result;
        }

        public ItemList<string> ColumnNames() {
            ItemList<string> result = columnNames;
            return result;
        }

        /// <summary>
        /// Dispatches to the visitor's TableReference overload.
        /// </summary>
        public void Accept(IVisitor visitor) {
            visitor.Traverse(this);
        }

        public object Clone() {
            object result = new TableReference(this);
            return result;
        }

        public bool IsTemporary() {
            bool result = isTemporary;
            return result;
        }
    }
}
