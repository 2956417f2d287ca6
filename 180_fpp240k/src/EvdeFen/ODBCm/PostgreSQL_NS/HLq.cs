namespace EvdeFen.ODBCm.PostgreSQL_NS
{
  /// <summary>
  /// Connection hook that runs through a single group.
  /// </summary>
  internal sealed class HLq : HLc<Hev>
  {
    protected internal HLq(Hev cnx) : base(cnx)
    {
    }

    protected internal override NBZ<Hev> NextGroup(NBZ<Hev> _if)
    {
      // Only a single Nqf group runs; any earlier group ends the chain.
      NBZ<Hev> _terminal = (_if == null ? new Nqf() : null);
      return _terminal;
    }
  }
}
