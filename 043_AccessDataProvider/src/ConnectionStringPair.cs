namespace AccessDataProvider {
  /// <summary>
  /// One keyword (Key) and its value (Value) read from a connection string.
  /// </summary>
  internal sealed class ConnectionStringPair {
    public readonly string Key;
    public readonly string Value;

    public ConnectionStringPair(string key, string value) {
      Key = key;
      Value = value;
    }
  }
}
