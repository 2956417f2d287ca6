namespace Archiving
{
  /// <summary>
  /// Implements the SQL ISNULL function.
  /// </summary>
  sealed class IsNullFunction : FunctionExpression
  {
    /// <summary>
    /// The expression result;
    /// </summary>
    private global::ColumnMetadata result = null;

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="provInfo">The sql source where the function is declared.</param>
    /// <param name="parameters">The parameters.</param>
    public IsNullFunction(FunctionCall provInfo, ItemList2<ColumnAccessor> parameters)
      : base(provInfo, "ISNULL", parameters)
    { }

    /// <summary>
    /// Evaluates the execution context over a row.
    /// </summary>
    /// <param name="eContext">The execution context.</param>
    /// <param name="row">The current row.</param>
    /// <returns>Returns the result value after evaluation.</returns>
    public override object Evaluate(EvaluationContext eContext, ExecutionResult row)
    {
      // A null result of the base evaluation stays null; other values are converted to the type of
      // the first parameter.
      object res = base.Evaluate(eContext, row);

      if (res == null)
        return null;

      global::ColumnMetadata eRes = this.GetResultType(eContext);

      return eContext.Ri().Wv(res, eRes.ccc, eRes.i, null);
    }


    public override global::ColumnMetadata GetResultType(EvaluationContext eContext)
    {
      // The result type is that of the first parameter, looked up once and cached; a call with no
      // parameters has no first parameter to take it from.
      if (this.result == null)
      {
        this.result = this.V(0).GetResultType(eContext);
      }
      return this.result;
    }
  }
}
