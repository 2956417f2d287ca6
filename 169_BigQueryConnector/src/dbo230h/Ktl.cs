namespace dbo230h
{
  /// <summary>
  /// A length-prefixed sequence of uint8 bytes that can be read all at once.
  /// (a binary data type)
  /// </summary>
  internal class Ktl : KtW
  {
  }
}
