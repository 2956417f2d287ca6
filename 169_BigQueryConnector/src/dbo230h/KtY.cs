namespace dbo230h
{
  /// <summary>
  /// This handles reading in and extracting the metadata header provided
  /// within an batch.
  /// </summary>
  internal class KtY
  {
    /// <summary>
    /// Carries the values KtK.T computed; startPosition is -1 + metadata length when there is no
    /// body.
    /// </summary>
    private int startPosition;
    private int length;
    private Ktv footer;

    public KtY(Ktv footer, int startPos, int length)
    {
      startPosition = startPos;
      this.length = length;
      this.footer = footer;
    }

    /// <summary>
    /// Gets the message header.
    /// </summary>
    /// <returns> the message containing the metadata header. </returns>
    public Ktv Y()
    {
      Ktv rp = footer;
      return rp;
    }

    /// <summary>
    /// Gets the start position for this batch.
    /// </summary>
    /// <returns> the start position of this batch. </returns>
    public int W()
    {
      int rp = startPosition;
      return rp;
    }

    /// <summary>
    /// Gets the length of this ReadOnlyTable.
    /// </summary>
    /// <returns> the length of this table </returns>
    public int s()
    {
      int rp = length;
      return rp;
    }
  }
}
