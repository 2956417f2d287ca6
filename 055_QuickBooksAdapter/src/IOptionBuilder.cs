/*
 * Builds an EMl from connection info, a column and a record of string values.
 */
namespace QuickBooksAdapter {
    interface IOptionBuilder {
        EMl Build(ConnectionInfo info, ColumnInfo column, IStringStore values);
    }
}
