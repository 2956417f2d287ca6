/*
 * Abstract base storing the relation kind chosen by each subclass constructor.
 */
namespace dpp230u
{
  public abstract class RelationOperator
  {
    private GTa kind;

    public RelationOperator(GTa c)
    {
      this.kind = c;
    }

    public GTa Kind()
    {
      GTa result = this.kind;
      return result;
    }
  }
}
