/*
 * Adds row telemetry to an inner result set. It forwards multiple-result navigation and
 * output-parameter support to the inner set when that set is a ResultCursor, and otherwise answers
 * false.
 */
namespace DataProvider {
internal sealed class NavigationResultSet: TelemetryResultSet,ResultCursor {

    protected internal NavigationResultSet ( IDatabaseEx database, ResultSet o, VersionCheckReporter reporter ): base ( database, o, reporter ) {
    }

    public bool NextResultSet () {
        return inner is ResultCursor ? ((ResultCursor)inner).NextResultSet () : false;
    }

    public bool SupportsOutputParameters () {
        return inner is ResultCursor ? ((ResultCursor)inner).SupportsOutputParameters () : false;
    }
}
}
