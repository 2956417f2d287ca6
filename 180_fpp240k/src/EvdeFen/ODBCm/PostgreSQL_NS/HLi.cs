namespace EvdeFen.ODBCm.PostgreSQL_NS
{
  /// <summary>
  /// Represents a direct reference to a table source.
  /// </summary>
  internal class HLi : HLX
  {
    /// <summary>
    /// A table source: not a call, no cursors, no result flags, no signature.
    /// </summary>
    public HLi(NBq conn, string objFnName) : base(conn, objFnName, false, false, null, null)
    {
    }
  }
}
