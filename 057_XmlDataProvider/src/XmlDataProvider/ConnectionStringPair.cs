namespace XmlDataProvider {
  /// <summary>
  /// One keyword (Left) and its value (Right) read from a connection string.
  /// </summary>
  internal sealed class ConnectionStringPair {
    public readonly string Left;
    public readonly string Right;

    public ConnectionStringPair(string left, string right) {
      Left = left;
      Right = right;
    }
  }
}
