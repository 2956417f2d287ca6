namespace Archiving
{
  /// <summary>
  /// An expression over an interval that is never calculated as a constant value.
  /// </summary>
  internal sealed class NonConstantExpression : ExpressionBase
  {
    /// <summary>
    /// The interval.
    /// </summary>
    private readonly IntervalExpression interval;

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="interval">The interval.</param>
    public NonConstantExpression(IntervalExpression interval)
    {
      this.interval = interval;
    }

    /// <summary>
    /// Informs if the expression can be calculated as a constant value.
    /// </summary>
    /// <returns>Always false.</returns>
    public override bool IsConstant()
    {
      // It is never treated as constant, so it is not folded ahead of time.
      return false;
    }
  }
}
