namespace Archiving
{
  /// <summary>
  /// The evaluator of the logical NOT expression.
  /// </summary>
  internal sealed class NotExpression : ExpressionBase
  {
    /// <summary>
    /// The operand.
    /// </summary>
    private readonly ColumnAccessor operand;

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="operand">The operand.</param>
    public NotExpression(ColumnAccessor operand)
    {
      this.operand = operand;
    }

    /// <summary>
    /// Evaluates the expression over the operand with a given value.
    /// </summary>
    /// <param name="eContext">The provider context to use in calculations.</param>
    /// <param name="currTuple">The current row.</param>
    /// <returns>The result of the expression.</returns>
    public override object Evaluate(EvaluationContext eContext, ExecutionResult currTuple)
    {
      object obj = this.operand.Evaluate(eContext, currTuple);

      // NOT of null yields false rather than null, unlike the null results of the comparisons.
      if (obj == null)
        return false;
      else
        return !eContext.Ri().kR(obj, false);
    }

    /// <summary>
    /// Gets the result type information.
    /// </summary>
    /// <param name="eContext">The execution context.</param>
    /// <returns>Returns the result type information.</returns>
    public override global::ColumnMetadata GetResultType(EvaluationContext eContext)
    {
      return global::ColumnMetadata.m;
    }

    /// <summary>
    /// Informs if the expression can be calculated as a constant value.
    /// </summary>
    /// <returns>True if the operand is constant.</returns>
    public override bool IsConstant()
    {
      return this.operand.IsConstant();
    }
  }
}
