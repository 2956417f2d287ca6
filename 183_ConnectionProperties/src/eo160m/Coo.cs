/*
 * Sqlite builder that quotes with a private copy of CIF.i; CoU registers it and uses it as the
 * fallback.
 */
namespace eo160m {
  internal sealed class Coo : CoU
{
    public Coo() : base(null)
    {
       this.bjt.mG(CIF.i.F());
    }

    public override string pw()
    {
       string rv = "Sqlite";
      return rv;
    }
    
    public override CoU py()
    {
       CoU rv = new Coo();
      return rv;
    }
}
}
