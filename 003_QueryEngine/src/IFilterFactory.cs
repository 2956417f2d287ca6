/*
 * Declares building a QueryStatement from a connection, flags and filter text.
 */
namespace QueryEngine {
internal interface IFilterFactory {
QueryStatement CreateFilter(ConnectionBase connection, int flags, string filter);
}
}
