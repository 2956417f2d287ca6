/*
 * Advances a cursor and reports whether a schema reader is needed.
 */
namespace DataProviderSettings {
    internal interface IFlagged {
        bool MoveNext();
        bool NeedsSchemaReader();
    }
}
