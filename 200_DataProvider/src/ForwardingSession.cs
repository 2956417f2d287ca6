namespace DataProvider {
  /// <summary>
  /// Result set that forwards reader calls to the wrapped result set and reports their use.
  /// </summary>
  internal sealed class ForwardingSession : TelemetryResultSet, ResultCursor, ConnectionHandle {

    /// <summary>
    /// Initializes a new instance of the <see cref="ForwardingSession"/> class.
    /// </summary>
    /// <param name="cmd">The command that is being executed.</param>
    /// <param name="enumerator">The result set to be wrapped.</param>
    /// <param name="connection">The connection.</param>
    protected internal ForwardingSession(IDatabaseEx cmd, ResultSet enumerator, VersionCheckReporter connection)
      : base(cmd, enumerator, connection) {
    }

    /// <summary>
    /// Checks the state of the wrapped result set.
    /// </summary>
    /// <returns>true if the wrapped result set is valid; otherwise, false.</returns>
    public bool ValidateState() {
      // The usage counter is recorded only when the wrapped cursor is both valid and available; a
      // valid but unavailable cursor still returns true without counting.
      if (inner is ResultCursor) {
        if (((ResultCursor) inner).ValidateState()) {
          if (((ResultCursor) inner).IsAvailable()) {
            if (telemetry != null && !telemetryDisabled) {
              telemetry.RecordCounter(settings, 3, 1);
            }
          }
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Shows if the wrapped result set is available.
    /// </summary>
    /// <returns>true if the wrapped result set is available; otherwise, false.</returns>
    public bool IsAvailable() {
      // Anything that is not a ResultCursor is reported as unavailable rather than raising an
      // error.
      if (inner is ResultCursor) {
        return ((ResultCursor) inner).IsAvailable();
      }
      return false;
    }

    /// <summary>
    /// Gets all entries that the wrapped result set provides.
    /// </summary>
    /// <returns>All entries that the wrapped result set provides.</returns>
    public ColumnInfo2[] GetEntries() {
      if (inner is ConnectionHandle) {
        return ((ConnectionHandle) inner).GetEntries();
      }

      // An empty array, never null, is returned when the wrapped result set cannot list entries,
      // so callers may iterate without a null check.
      return new ColumnInfo2[0];
    }

    /// <summary>
    /// Gets the value of the specified key with a specified type.
    /// </summary>
    /// <param name="name">The name of the value.</param>
    /// <param name="type">The type of the value.</param>
    /// <returns>the value.</returns>
    public object Lookup(string name, int type) {
      // The usage counter is recorded before forwarding, so a lookup that throws is still counted.
      if (inner is ConnectionHandle) {
        if (telemetry != null && !telemetryDisabled) {
          telemetry.RecordCounter(settings, 3, 1);
        }
        return ((ConnectionHandle) inner).Lookup(name, type);
      }

      // Null here means the wrapped result set is not a ConnectionHandle, which callers cannot
      // tell apart from a stored null value.
      return null;
    }

    /// <summary>
    /// Gets all values with the requested type.
    /// </summary>
    /// <param name="type">The desired type.</param>
    /// <returns>All values with the requested type.</returns>
    public object ReadItem(int type) {
      // Counted like Lookup: one counter increment per forwarded read, recorded before the call.
      if (inner is ConnectionHandle) {
        if (telemetry != null && !telemetryDisabled) {
          telemetry.RecordCounter(settings, 3, 1);
        }
        return ((ConnectionHandle) inner).ReadItem(type);
      }

      return null;
    }
  }
}
