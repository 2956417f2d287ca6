namespace Archiving
{
  /// <summary>
  /// The evaluator of a conditional value: the value is returned when the condition holds.
  /// </summary>
  internal sealed class IfThenExpression : ExpressionBase
  {
    /// <summary>
    /// The value returned when the condition does not hold.
    /// </summary>
    public static object NullSentinel = new object();

    /// <summary>
    /// The condition.
    /// </summary>
    private readonly ColumnAccessor condition;

    /// <summary>
    /// The value.
    /// </summary>
    private readonly ColumnAccessor value;

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="condition">The condition.</param>
    /// <param name="value">The value.</param>
    public IfThenExpression(ColumnAccessor condition, ColumnAccessor value)
    {
      this.condition = condition;
      this.value = value;
    }

    public ColumnAccessor GetCondition()
    {
      return this.condition;
    }

    public ColumnAccessor GetElseValue()
    {
      return this.value;
    }

    /// <summary>
    /// Evaluates the expression over a row.
    /// </summary>
    /// <param name="eContext">The provider context to use in calculations.</param>
    /// <param name="currTuple">The current row.</param>
    /// <returns>The value, or the sentinel when the condition does not hold.</returns>
    public override object Evaluate(EvaluationContext eContext, ExecutionResult currTuple)
    {
      object cond = this.condition.Evaluate(eContext, currTuple);

      // A bool true takes the fast path; any other value is converted, so a nonzero number can
      // also select the value.
      if (cond is bool && (bool)cond)
        return this.value.Evaluate(eContext, currTuple);

      if (eContext.Ri().kR(cond, false))
        return this.value.Evaluate(eContext, currTuple);

      // A failed condition returns the shared sentinel object, not null, so callers can tell "no
      // match" apart from a value that is null.
      return NullSentinel;
    }

    /// <summary>
    /// Gets the result type information, which is that of the value.
    /// </summary>
    /// <param name="eContext">The execution context.</param>
    /// <returns>Returns the result type information.</returns>
    public override global::ColumnMetadata GetResultType(EvaluationContext eContext)
    {
      return this.value.GetResultType(eContext);
    }

    /// <summary>
    /// Informs if the expression can be calculated as a constant value.
    /// </summary>
    /// <returns>True if both the condition and the value are constant.</returns>
    public override bool IsConstant()
    {
      // A missing condition or value makes the expression non-constant.
      if (this.condition == null || this.value == null)
        return false;

      return this.condition.IsConstant() && this.value.IsConstant();
    }
  }
}
