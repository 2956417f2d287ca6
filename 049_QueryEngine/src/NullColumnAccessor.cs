/*
 * Supplies the output column for a select item that neither a function nor the simplified query
 * provides. Its values are always null, and its metadata has no source position and uses the
 * column's own names.
 */
namespace QueryEngine {
    internal sealed class NullColumnAccessor : IFieldReader {
        ColumnBase column;
        public NullColumnAccessor( ColumnBase originalExp ) {
            this.column = originalExp;
        }

        public bool IsEmpty() {
            bool result = true;
            return result;
        }

        public object ReadValue( DbConnection2 processor, int optimize ) {
            object result = null;
            return result;
        }

        public string ReadText( DbConnection2 processor ) {
            string result = null;
            return result;
        }

        public ColumnMetadata GetField() {
            // Position -1 marks a column with no source. Type code 16 and size 2000 are fixed
            // values passed to the descriptor.
            ColumnMetadata result = new ExtendedDescriptor( -1, "", "", "", "", this.column.h(), this.column.n(), 16, 0, 2000, 0, 0, false, false, false, true, true, false, false, null, null, null );
            return result;
        }
    }
}
