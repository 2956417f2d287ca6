namespace EvdeFen.ODBCm.PostgreSQL_NS
{
  /// <summary>
  /// Connection hook that runs through a single group.
  /// </summary>
  internal sealed class HeK : HLc<HeM>
  {
    protected internal HeK(HeM cnx) : base(cnx)
    {
    }

    protected internal override NBZ<HeM> NextGroup(NBZ<HeM> _if)
    {
      NBZ<HeM> _terminal;
      if (_if == null)
      {
        // Only a single Nqp group runs; any earlier group ends the chain.
        _terminal = new Nqp();
      }
      else
      {
        _terminal = null;
      }
      return _terminal;
    }
  }
}
