namespace EvdeFen.ODBCm.PostgreSQL_NS
{
  /// <summary>
  /// Represents a stored procedure/function call built from a parameterized command.
  /// </summary>
  internal class HLw : HLX
  {
    /// <summary>
    /// Built from a parameterized command; the SQL text is stored where the name would go.
    /// </summary>
    public HLw(NBq conn, string objFnName, bool procedureResult, int[] callPrep, LpZ<eHp> objParams) : base(conn, objFnName, true, procedureResult, callPrep, objParams)
    {
    }
  }
}
