/*
 * Wraps a SelectStatement as a predicate that never evaluates: it is never resolved or constant,
 * always reports the null value and ignores Normalize, and its clones share the same query.
 */
namespace DataProvider {
internal sealed class ValuePredicate : Predicate
{
  private readonly SelectStatement query;
  public ValuePredicate(SelectStatement query)
  {
    this.query = query;
  }
  public override void Accept(
      IVisitor visitor
  )
  {
    // Hands only itself to the visitor; the wrapped query is not traversed.
    visitor.VisitExpression(this);
  }

  public override bool IsResolved()
  {
    bool result = false;
    return result;
  }
  public override SqlValue GetResult()
  {
    SqlValue result = SqlValue.GetNullValue();
    return result;
  }
  public override bool IsConstant()
  {
    bool result = false;
    return result;
  }
  public override void Normalize()
  {
  }

  public SelectStatement GetValue()
  {
    SelectStatement result = query;
    return result;
  }
  public override object Clone()
  {
    object result = new ValuePredicate(GetValue());
    return result;
  }

}
}
