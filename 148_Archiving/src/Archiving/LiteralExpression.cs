namespace Archiving
{
  /// <summary>
  /// The evaluator of an exact-value literal (string).
  /// </summary>
  internal sealed class LiteralExpression : ExpressionBase
  {
    /// <summary>
    /// The string value.
    /// </summary>
    private readonly string value;

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="value">The string value.</param>
    public LiteralExpression(string value)
    {
      this.value = value;
    }

    /// <summary>
    /// Evaluates the expression static value.
    /// </summary>
    /// <param name="eContext">The provider context to use in calculations.</param>
    /// <param name="currTuple">The current row.</param>
    /// <returns>The result of the expression.</returns>
    public override object Evaluate(EvaluationContext eContext, ExecutionResult currTuple)
    {
      return this.value;
    }

    /// <summary>
    /// Gets the result type information; a literal has none.
    /// </summary>
    /// <param name="eContext">The execution context.</param>
    /// <returns>Returns null.</returns>
    public override global::ColumnMetadata GetResultType(EvaluationContext eContext)
    {
      // A null type lets CodeFilter-based deduction in enclosing expressions rely on the other
      // operand; a caller that reads members of the result must check for null.
      return null;
    }

    /// <summary>
    /// This method is used in the interfaces definition to inform if an expression can be calculated as a constant value.
    /// </summary>
    public override bool IsConstant()
    {
      return true;
    }
  }
}
