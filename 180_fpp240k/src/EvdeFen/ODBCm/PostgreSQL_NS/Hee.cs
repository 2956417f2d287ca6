/*
 * Termination hook over a Hei connection whose group sequence is a single new NqM.
 */
namespace EvdeFen.ODBCm.PostgreSQL_NS
{
  /// <summary>
  /// Connection hook for bulk flows.
  /// </summary>
  internal sealed class Hee : HLc<Hei>
  {
    public Hee(Hei cnx) : base(cnx)
    {
    }

    protected internal override NBZ<Hei> NextGroup(NBZ<Hei> _if)
    {
      NBZ<Hei> _terminal = (_if == null ? new NqM() : null);
      return _terminal;
    }

    public override string ToString()
    {
      // A fixed label, unlike the base form, which appends the connection's own text.
      string str = "Bulk flow";
      return str;
    }
  }
}
