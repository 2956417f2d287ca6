namespace SalesforceConnector {
  /// <summary>
  /// One keyword (K) and its value (Q) read from a connection string.
  /// </summary>
  internal sealed class ConnectionStringPair {
    public readonly string K;
    public readonly string Q;

    public ConnectionStringPair(string key, string value) {
      K = key;
      Q = value;
    }
  }
}
