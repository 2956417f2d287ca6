/*
 * Narrows SqlQueryValidator by setting partial formula mode without loading features, so every
 * feature flag stays false. It also rejects subquery terms and comparisons in conditions outright.
 */
namespace QueryRewriting
{
  internal class RestrictedQueryValidator : SqlQueryValidator
  {
    public override void SetCurrentState(IConnectionHost e)
    {
      this.SchemaContext = e;
      this.FormulaMode = SqlQueryValidator.PartialFormulaMode;
    }

    protected internal override bool IsExpressionAllowed(Expression e, IQueryBuilder f)
    {
      if (e is AbstractTerm)
      {
        this.TrackUnsupported(((AbstractTerm) e).A());
        return false;
      }
      if (!(e is BinaryExpression))
        return base.IsExpressionAllowed(e, f);
      this.AddError(e, ContextKey.Where);
      return false;
    }
  }
}
