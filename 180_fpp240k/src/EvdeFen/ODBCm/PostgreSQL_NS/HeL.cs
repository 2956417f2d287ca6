namespace EvdeFen.ODBCm.PostgreSQL_NS
{
  /// <summary>
  /// Repeating connection hook with a <see cref="Nqv"/> group.
  /// </summary>
  internal sealed class HeL : HLG
  {
    protected internal HeL(HeM cnx) : base(cnx)
    {
    }

    protected internal override NqJ CreateGroup()
    {
      // Supplies an Nqv as the repeating group.
      NqJ group = new Nqv();
      return group;
    }
  }
}
