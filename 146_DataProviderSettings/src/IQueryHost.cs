/*
 * Evaluates a query builder over rows and gives its handler, function and aggregate flag.
 */
namespace DataProviderSettings {
    internal interface IQueryHost {
        object Evaluate(QueryBuilder row, IRowSet rows);
        ValueHandler GetHandler(QueryBuilder row);
        IFormatProvider2 GetFunction(QueryBuilder row);
        bool IsAggregate();
    }
}
