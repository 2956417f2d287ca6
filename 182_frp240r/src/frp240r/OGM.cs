namespace frp240r
{
  /// <summary>
  /// Server message codes that only this connection variant recognises.
  /// </summary>
  internal sealed class OGM : MessageType
  {
    public static OGM K = new OGM("k");
    public static OGM r = new OGM("m");

    private OGM(string value)
      : base(value)
    {
    }

    /// <summary>
    /// Names are always taken from the server-to-client row.
    /// </summary>
    public override string ToString() => MessageType.dsv[1][(int) this.d()];
  }
}
