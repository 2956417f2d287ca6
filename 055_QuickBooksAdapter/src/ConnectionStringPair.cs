namespace QuickBooksAdapter {
  /// <summary>
  /// One keyword (Name) and its value (Value) read from a connection string.
  /// </summary>
  internal sealed class ConnectionStringPair {
    public readonly string Name;
    public readonly string Value;

    public ConnectionStringPair(string key, string value) {
      Name = key;
      Value = value;
    }
  }
}
