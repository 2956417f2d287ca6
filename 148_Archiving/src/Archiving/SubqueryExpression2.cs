namespace Archiving
{
  /// <summary>
  /// An identifier whose result type is taken from the single column of the current query.
  /// </summary>
  internal sealed class SubqueryExpression2 : IdentifierExpression
  {
    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="factory">The expression factory.</param>
    public SubqueryExpression2(ExpressionFactory factory)
      : base(factory)
    { }

    /// <summary>
    /// Gets the result type information.
    /// </summary>
    /// <param name="eContext">The execution context.</param>
    /// <returns>Returns the result type information.</returns>
    public override global::ColumnMetadata GetResultType(EvaluationContext eContext)
    {
      // The type is cached only when found; with more or fewer than one column it stays null and
      // is looked up again on each call.
      if (this.m == null) {
        // The current query is fetched from the service locator, so this needs a QueryContext to
        // be registered there.
        QueryContext query = (QueryContext)(object)ServiceLocator.Np();
        QueryBlock block = query.G();
        ItemList<ColumnInfo3> columns = block.NQ();

        if (columns.L() == 1) {
          ColumnAccessor column = new ExpressionBuilder().SF(columns.w(0));
          this.m = column.GetResultType(eContext);
        }
      }

      return this.m;
    }
  }
}
