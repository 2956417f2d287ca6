/*
 * Resolves a table in an FvU context. CanResolve and IsVirtual test the same table and context
 * pair.
 */
namespace QuickBooksAdapter {
    interface ITableResolver {
        TableMeta Resolve(TableMeta table, FvU context);
        bool CanResolve(TableMeta table, FvU context);
        bool IsVirtual(TableMeta table, FvU context);
    }
}
