namespace QueryEngine
{
  /// <summary>
  /// One pair read by ConnectionStringParser: Name as written, Value the normalized keyword and
  /// Description the value (null for a keyword without one).
  /// </summary>
  internal class ConnectionSettings
  {
    public string Name;

    public string Value;

    public string Description;
  }
}
