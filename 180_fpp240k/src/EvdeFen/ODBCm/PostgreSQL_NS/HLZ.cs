namespace EvdeFen.ODBCm.PostgreSQL_NS
{
  /// <summary>
  /// Repeating connection hook with a <see cref="NqJ"/> group.
  /// </summary>
  internal sealed class HLZ : HLG
  {
    protected internal HLZ(HeM cnx) : base(cnx)
    {
    }

    /// <summary>
    /// Each chain start gets a fresh NqJ group.
    /// </summary>
    protected internal override NqJ CreateGroup()
    {
      NqJ group = new NqJ();
      return group;
    }
  }
}
