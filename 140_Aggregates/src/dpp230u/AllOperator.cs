/*
 * Relation operator whose kind is always EACH; it holds no values.
 */
namespace dpp230u
{
  internal class AllOperator : RelationOperator
  {
    public AllOperator() : base(GTa.EACH)
    {
    }
  }
}
