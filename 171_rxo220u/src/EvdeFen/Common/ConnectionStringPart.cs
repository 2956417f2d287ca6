namespace EvdeFen.Common {
  /// <summary>
  /// One keyword (Key) and its value (Value) read from a connection string.
  /// </summary>
  internal sealed class ConnectionStringPart {
    public readonly string Key;
    public readonly string Value;

    public ConnectionStringPart(string key, string value) {
      Key = key;
      Value = value;
    }
  }
}
