namespace EvdeFen.ODBCm.PostgreSQL_NS
{
  /// <summary>
  /// Connection hook that runs through a single generic <see cref="NqO{Hev}"/> group.
  /// </summary>
  internal sealed class HLA : HLc<Hev>
  {
    protected internal HLA(Hev cnx) : base(cnx)
    {
    }

    protected internal override NBZ<Hev> NextGroup(NBZ<Hev> _if)
    {
      NBZ<Hev> _terminal;
      // The chain starts with a new generic group and ends after it has run once.
      if (_if == null)
      {
        _terminal = new NqO<Hev>();
      }
      else
      {
        _terminal = null;
      }
      return _terminal;
    }
  }
}
