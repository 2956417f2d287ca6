/*
 * MySQL builder that quotes with backticks from a private copy of CIF.bji; CoU registers it.
 */
namespace eo160m {
internal sealed class CoJ : CoU
{
    public CoJ() : base(null)
    {
       this.bjt.mG(CIF.bji.F());
    }
    
    public override string pw()
    {
       string rv = "MySQL";
      return rv;
    }
    
    public override CoU py()
    {
       CoU rv = new CoJ();
      return rv;
    }
}
}
