/*
 * Floating-point type with no backing node whose precision is always 1, so both its typed array
 * and its type id come from the precision-1 path.
 */
namespace dbo230h
{
  class KRK : Ktm
  {
    public KRK() : base(null)
    {
    }

    public override KRO Lj()
    {
      KRO rp = new KRm(null, Lp());
      return rp;
    }

    protected internal override int eV(int schemaVersion)
    {
      // Skips Ktm's switch on Lp() and maps the version straight through the precision-1 table.
      int rp = this.E(schemaVersion);
      return rp;
    }

    /// Overridden Child Getter with Hardcoded precision
    public override short Lp()
    {
      short rp = 1;
      return rp;
    }
  }
}
