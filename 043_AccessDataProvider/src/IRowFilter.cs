/*
 * Accepts or rejects a column change, given its table and its old and new values.
 */
namespace AccessDataProvider {
    internal interface IRowFilter {
        bool Accept(IResultRow table, string column, object oldValue, object newValue);
    }
}
