namespace EvdeFen.ODBCm.PostgreSQL_NS
{
  /// <summary>
  /// Represents a stored subprogram call statement.
  /// </summary>
  internal class HLu : HLX
  {
    /// <summary>
    /// Always marked as a call; the text may be a quoted name or a full CALL/SELECT statement.
    /// </summary>
    public HLu(NBq conn, string objFnName, bool returnsCursors, int[] resultFlags, LpZ<eHp> objParams) : base(conn, objFnName, true, returnsCursors, resultFlags, objParams)
    {
    }
  }
}
