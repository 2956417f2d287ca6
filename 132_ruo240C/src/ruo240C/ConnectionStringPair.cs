namespace ruo240C {
  /// <summary>
  /// One keyword (s) and its value (P) read from a connection string.
  /// </summary>
  internal sealed class ConnectionStringPair {
    public readonly string s;
    public readonly string P;

    public ConnectionStringPair(string key, string value) {
      s = key;
      P = value;
    }
  }
}
