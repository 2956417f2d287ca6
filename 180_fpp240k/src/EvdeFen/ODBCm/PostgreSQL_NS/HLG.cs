namespace EvdeFen.ODBCm.PostgreSQL_NS
{
  /// <summary>
  /// Connection hook that repeats its group for as long as the group asks for it.
  /// </summary>
  internal abstract class HLG : HLc<HeM>
  {
    /// <summary>
    /// The group created for this hook.
    /// </summary>
    private NqJ group;

    protected internal abstract NqJ CreateGroup();
    protected internal HLG(HeM cnx) : base(cnx)
    {
    }

    protected internal override NBZ<HeM> NextGroup(NBZ<HeM> _if)
    {
      NBZ<HeM> _terminal;
      if (_if == null)
      {
        // A new group is created at each chain start and reused while its E check keeps asking for
        // another run.
        group = this.CreateGroup();
        _terminal = group;
      }
      else if (_if == group && group.E())
      {
        _terminal = group;
      }
      else
      {
        _terminal = null;
      }
      return _terminal;
    }
  }
}
