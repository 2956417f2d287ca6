namespace lordaro {
  /// <summary>
  /// One keyword (U) and its value (A) read from a connection string.
  /// </summary>
  internal sealed class ConnectionStringPair {
    public readonly string U;
    public readonly string A;

    public ConnectionStringPair(string key, string value) {
      U = key;
      A = value;
    }
  }
}
