/*
 * Termination hook over a Hew connection whose group sequence is a single new Nqr.
 */
namespace EvdeFen.ODBCm.PostgreSQL_NS
{
  /// <summary>
  /// Connection hook for copy-from flows.
  /// </summary>
  internal sealed class HeN : HLc<Hew>
  {
    public HeN(Hew cnx) : base(cnx)
    {
    }

    protected internal override NBZ<Hew> NextGroup(NBZ<Hew> _if)
    {
      // A null previous group means the first request, and any later request ends the termination
      // loop.
      NBZ<Hew> _terminal = (_if == null ? new Nqr() : null);
      return _terminal;
    }

    public override string ToString()
    {
      string str = "Copy from flow";
      return str;
    }
  }
}
