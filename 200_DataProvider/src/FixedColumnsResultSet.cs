/*
 * Wraps another result set but reports the column list passed in.
 */
namespace DataProvider {
internal sealed class FixedColumnsResultSet: ColumnFilteringAccessor {

    public FixedColumnsResultSet ( IDatabaseEx p, ResultSet t, ConnectionSettings5[] mt ): base ( p, t ) {
        columns = mt;
    }
}
}
