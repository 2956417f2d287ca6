namespace Archiving
{
  /// <summary>
  /// The evaluator of the logical AND and OR expressions.
  /// </summary>
  internal sealed class LogicalExpression : ExpressionBase
  {
    /// <summary>
    /// The left-sided operand.
    /// </summary>
    private readonly ColumnAccessor operand1;

    /// <summary>
    /// The right-sided operand.
    /// </summary>
    private readonly ColumnAccessor operand2;

    /// <summary>
    /// What logical operator will be evaluated.
    /// </summary>
    private readonly LogicalOperator kind;

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="leftOperand">The left-sided operand.</param>
    /// <param name="kind">What logical operator will be evaluated.</param>
    /// <param name="rightOperand">The right-sided operand.</param>
    public LogicalExpression(ColumnAccessor leftOperand, LogicalOperator kind, ColumnAccessor rightOperand)
    {
      this.operand1 = leftOperand;
      this.kind = kind;
      this.operand2 = rightOperand;
    }

    /// <summary>
    /// Evaluates the expression over the operands with given values.
    /// </summary>
    /// <param name="eContext">The provider context to use in calculations.</param>
    /// <param name="currTuple">The current row</param>
    /// <returns>The result of the expression.</returns>
    public override object Evaluate(EvaluationContext eContext, ExecutionResult currTuple)
    {
      // Both operands are always evaluated; there is no short circuit.
      object lObj1 = this.operand1.Evaluate(eContext, currTuple);
      object lObj2 = this.operand2.Evaluate(eContext, currTuple);

      // AND keeps three-valued logic: false with unknown is false, true with unknown is unknown.
      // For example, false AND null gives false, and true AND null gives null.
      if (this.kind == LogicalOperator.AND) {
        if (lObj1 != null && lObj2 != null)
          return eContext.Ri().kR(lObj1, false) && eContext.Ri().kR(lObj2, false);
        else {
          if (lObj1 != null) {
            bool canNotBeTrue = eContext.Ri().kR(lObj1, false);
            return canNotBeTrue ? (object)null : (object)false;
          }
          else if (lObj2 != null) {
            bool canNotBeTrue = eContext.Ri().kR(lObj2, false);
            return canNotBeTrue ? (object)null : (object)false;
          }
          else
            return null;
        }
      }
      else {
        // OR with one unknown side gives true only when the known side is true, and null
        // otherwise. For example, true OR null gives true, and false OR null gives null.
        if (lObj1 != null && lObj2 != null)
          return eContext.Ri().kR(lObj1, false) || eContext.Ri().kR(lObj2, false);
        else {
          if (lObj1 != null) {
            bool maybeBeTrue = eContext.Ri().kR(lObj1, false);
            return maybeBeTrue ? (object)maybeBeTrue : null;
          }
          else if (lObj2 != null) {
            bool maybeBeTrue = eContext.Ri().kR(lObj2, false);
            return maybeBeTrue ? (object)maybeBeTrue : null;
          }
          else
            return null;
        }
      }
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
    /// <returns>True if both operands are constant.</returns>
    public override bool IsConstant()
    {
      return this.operand1.IsConstant() && this.operand2.IsConstant();
    }
  }
}
