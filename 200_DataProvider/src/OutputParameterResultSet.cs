/*
 * Adds row telemetry to an inner result set and forwards parameter reads to it when it is a
 * ConnectionHandle; otherwise it returns an empty array or null.
 */
namespace DataProvider {
internal sealed class OutputParameterResultSet: TelemetryResultSet, ConnectionHandle {

    protected internal OutputParameterResultSet ( IDatabaseEx database, ResultSet o, VersionCheckReporter reporter ): base ( database, o, reporter ) {
    }

    public ColumnInfo2[] GetParameters () {
        if ( inner is ConnectionHandle ) {
            return ((ConnectionHandle)inner).GetParameters ();
        }
        // When the inner set is not a ConnectionHandle there are no parameters, so the result is
        // an empty array rather than null.
        return new ColumnInfo2[0];
    }

    public object GetParameter ( string name, int i ) {
        if ( inner is ConnectionHandle ) {
            // Each read of a parameter value is counted like a row step, unless telemetry is
            // missing or disabled.
            if ( telemetry != null && !telemetryDisabled) {
                telemetry.RecordCounter ( (IDatabase)settings, 3, 1 );
            }
            return ((ConnectionHandle)inner).GetParameter ( name, i );
        }
        return null;
    }

    public object GetOutputParameter ( int i ) {
        if ( inner is ConnectionHandle ) {
            if ( telemetry != null && !telemetryDisabled) {
                telemetry.RecordCounter ( (IDatabase)settings, 3, 1 );
            }
            return ((ConnectionHandle)inner).GetOutputParameter ( i );
        }
        return null;
    }
}
}
