/*
 * Abstract binder whose subclasses build a ByteArrayValue for a document node.
 */
namespace QueryEngine {
    internal abstract class RecordBinder : BinderBase {
        public abstract ByteArrayValue BindRecord(DataConnection connection, IColumnInfo column, IDocumentNode node);
    }
}
