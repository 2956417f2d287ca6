namespace bs160q 
{ 
  /// <summary>
  /// Inherits all behaviour from LFU.
  /// </summary>
  internal class LiQ : LFU
  {
  }
}
