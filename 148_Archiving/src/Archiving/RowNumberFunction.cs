namespace Archiving
{
  /// <summary>
  /// Implements an execution context for the ROW_NUMBER function.
  /// </summary>
  sealed class RowNumberFunction : FunctionExpression
  {
    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="provInfo">The sql source where the function is declared.</param>
    /// <param name="parameters">The parameters.</param>
    public RowNumberFunction(FunctionCall provInfo, ItemList2<ColumnAccessor> parameters)
      : base(provInfo, "_ROW_NUMBER_", parameters)
    { }

    /// <summary>
    /// Evaluates the execution context over a row.
    /// </summary>
    /// <param name="eContext">The execution context.</param>
    /// <param name="row">The current row.</param>
    /// <returns>Returns the result value after evaluation.</returns>
    public override object Evaluate(EvaluationContext eContext, ExecutionResult row)
    {
      // Evaluating this function requires the context to be a CommandCursor; the cast throws for
      // any other context.
      object lRet = ((CommandCursor)(object)eContext).Rl();
      return lRet;
    }
  }
}
