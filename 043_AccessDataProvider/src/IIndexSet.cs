/*
 * Supplies the row source and schema source behind an index.
 */
namespace AccessDataProvider {
    internal interface IIndexSet {
        IRowSource GetRows();
        ISchemaSource GetSchemaSource();
    }
}
