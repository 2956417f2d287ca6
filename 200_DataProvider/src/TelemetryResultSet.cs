/*
 * Forwards row access to an inner result set and records a telemetry counter for each successful
 * HasPreviousRow. No counter is recorded when no reporter is set or the DisableTelemetry setting
 * is true. Chunked byte reads are forwarded too.
 */
using System.Text;

namespace DataProvider {
internal class TelemetryResultSet:ForwardingAccessor, IChunkReader {
    protected internal IDatabaseEx settings;
    protected internal VersionCheckReporter telemetry;
    protected internal bool telemetryDisabled;

    protected internal TelemetryResultSet ( IDatabaseEx database, ResultSet o, VersionCheckReporter reporter ): base ( o ) {
        settings = database;
        telemetry = reporter;
        // Read once here, so changing the setting later has no effect on this object.
        telemetryDisabled = database.GetBoolValue ( "DisableTelemetry", false );
    }


    public override bool HasPreviousRow () {
        if ( base.HasPreviousRow () ) {
            if ( telemetry != null && !telemetryDisabled) {
                telemetry.RecordCounter ( (IDatabase)settings, 3, 1 );
            }
            return true;
        } else {
            return false;
        }
    }

    public override void Rewind () {
        base.Rewind ();
        // After Rewind no counters are recorded, since telemetry is null.
        settings = null;
        telemetry = null;
    }

    public bool HasChunk ( int column, int chunk ) {
        if ( inner is IChunkReader ) {
            return ((IChunkReader)inner).HasChunk ( column, chunk );
        }
        return false;
    }

    public bool GetBytes ( int column, out byte[] buffer, out int offset, out int length, out Encoding encoding ) {
        // Casts without checking, so inner must implement IChunkReader; HasChunk returns false
        // when it does not.
        return ((IChunkReader)inner).GetBytes ( column, out buffer, out offset, out length, out encoding );
    }
}
}
