namespace EvdeFen.ODBCm.PostgreSQL_NS
{
  /// <summary>
  /// Connection hook that runs through a single group.
  /// </summary>
  internal sealed class HLy : HLc<HeD>
  {
    protected internal HLy(HeD cnx) : base(cnx)
    {
    }

    protected internal override NBZ<HeD> NextGroup(NBZ<HeD> _if)
    {
      // Only a single NqN group runs; any earlier group ends the chain.
      NBZ<HeD> _terminal = (_if == null ? (NBZ<HeD>)new NqN() : null);
      return _terminal;
    }
  }
}
