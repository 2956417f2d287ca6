namespace Archiving
{
  /// <summary>
  /// Implements an execution context for the POWER function.
  /// </summary>
  sealed class PowerFunction : FunctionExpression
  {
    /// <summary>
    /// The calculated result to return.
    /// </summary>
    global::ColumnMetadata result = null;

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="provInfo">The sql source where the function is declared.</param>
    /// <param name="parameters">The parameters.</param>
    public PowerFunction(FunctionCall provInfo, ItemList2<ColumnAccessor> parameters)
      : base(provInfo, "POWER", parameters)
    { }

    /// <summary>
    /// Evaluates the execution context over a row.
    /// </summary>
    /// <param name="eContext">The execution context.</param>
    /// <param name="row">The current row.</param>
    /// <returns>Returns the result value after evaluation.</returns>
    public override object Evaluate(EvaluationContext eContext, ExecutionResult row)
    {
      object res = base.Evaluate(eContext, row);

      if (res == null)
        return null;

      global::ColumnMetadata eRes = this.GetResultType(eContext);

      return eContext.Ri().Wv(res, eRes.ccc, eRes.i, null);
    }

    /// <summary>
    /// Gets the result type, which is the type of the first parameter.
    /// </summary>
    public override global::ColumnMetadata GetResultType(EvaluationContext eContext)
    {
      // The result type is taken once from the first parameter, so POWER with an integer base is
      // converted back to that integer type.
      if (this.result == null)
      {
        int paramCount = this.H();

        if (paramCount > 0)
          this.result = this.V(0).GetResultType(eContext);

        // With no parameters there is no type to take, so the call is rejected.
        if (this.result == null)
        {
          throw ErrorFactory.I(ErrorCode.RuleValidationError, "Invalid {0} expression.", new object[] { "POWER" });
        }
      }

      return this.result;
    }
  }
}
