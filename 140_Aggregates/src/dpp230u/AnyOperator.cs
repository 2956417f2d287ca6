/*
 * Relation operator of kind ANY that keeps the given list of values and returns that same list.
 */
namespace dpp230u
{
  internal class AnyOperator : RelationOperator
  {
    public AnyOperator(GOn<GOT> c) : base(GTa.ANY)
    {
      this.values = c;
    }

    public GOn<GOT> Values()
    {
      GOn<GOT> result = this.values;
      return result;
    }

    private GOn<GOT> values;
  }
}
