namespace ue240u {
  /// <summary>
  /// One keyword (Key) and its value (Value) read from a connection string.
  /// </summary>
  internal sealed class ConnectionStringEntry {
    public readonly string Key;
    public readonly string Value;

    public ConnectionStringEntry(string key, string value) {
      Key = key;
      Value = value;
    }
  }
}
