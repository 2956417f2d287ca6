namespace EvdeFen.ODBCm.PostgreSQL_NS
{
  /// <summary>
  /// Connection hook that runs through one or two groups depending on the connection.
  /// </summary>
  internal sealed class HLT : HLc<HeO>
  {
    /// <summary>
    /// Tells whether the first group is followed by a second one.
    /// </summary>
    private bool twoStage;
    
    protected internal HLT(HeO cnx) : base(cnx)
    {
      // The two-stage setting is read once at construction; later changes on the connection are
      // ignored.
      this.twoStage = cnx.n();
    }

    protected internal override NBZ<HeO> NextGroup(NBZ<HeO> _if)
    {
      NBZ<HeO> _terminal;
      if (_if == null)
      {
        // Two-stage connections run Nqe then NqL; others run only NqL.
        _terminal = (twoStage ? (NBZ<HeO>)new Nqe() : new NqL());
      }
      else if (_if is Nqe)
      {
        _terminal = new NqL();
      }
      else
      {
        _terminal = null;
      }
      return _terminal;
    }
  }
}
