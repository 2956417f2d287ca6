namespace Archiving
{
  /// <summary>
  /// Implements an execution context for the LEAST function.
  /// </summary>
  sealed class LeastFunction : FunctionExpression
  {
    /// <summary>
    /// The result deduced type;
    /// </summary>
    private global::ColumnMetadata result = null;

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="provInfo">The sql source where the function is declared.</param>
    /// <param name="parameters">The parameters.</param>
    public LeastFunction(FunctionCall provInfo, ItemList2<ColumnAccessor> parameters)
      : base(provInfo, "LEAST", parameters)
    { }

    /// <summary>
    /// Evaluates the execution context over a row.
    /// </summary>
    /// <param name="eContext">The execution context.</param>
    /// <param name="row">The current row.</param>
    /// <returns>Returns the result value after evaluation.</returns>
    public override object Evaluate(EvaluationContext eContext, ExecutionResult row)
    {
      // A null from the base evaluation is passed through; otherwise the value is converted to the
      // deduced result type with its scale.
      object res = base.Evaluate(eContext, row);

      if (res == null)
        return null;

      global::ColumnMetadata eRes = this.GetResultType(eContext);

      return eContext.Ri().Wv(res, eRes.ccc, eRes.i, null);
    }


    /// <summary>
    /// Deduces the result type once and caches it, by the same rule as GREATEST: a later parameter
    /// replaces the pick when IsExcluded returns true for the pair.
    /// </summary>
    public override global::ColumnMetadata GetResultType(EvaluationContext eContext)
    {
      if (this.result != null)
        return this.result;

      int paramCount = this.H();

      for (int i = 0; i < paramCount; i++)
      {
        global::ColumnMetadata eRes = this.V(i).GetResultType(eContext);

        if (this.result != null && !CodeFilter.IsExcluded(this.result.ccc, eRes.ccc))
          continue;

        this.result = eRes;
      }

      // The type stays null only when there are no parameters, so a LEAST call with none fails
      // here.
      if (this.result == null)
        throw ErrorFactory.I(ErrorCode.RuleValidationError, "Invalid LEAST expression.", new object[0]);

      return this.result;
    }
  }
}
