/*
 * Default builder bound to a query; py copies it with that same query.
 */
namespace eo160m {
  internal sealed class CoI : CoU
{
    public CoI(CCJ q) : base(q)
    {
    }

    public override CoU py()
    {
       CoU rv = new CoI(this.j());
      return rv;
    }
}
}
