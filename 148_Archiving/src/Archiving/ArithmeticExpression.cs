/*
 * Evaluates a binary arithmetic or concatenation expression for one row. Evaluate gets both
 * operand values and returns null as soon as either is null. Concatenation joins the values as
 * strings. Every other operator takes one of four paths chosen by the result type code: unsigned
 * 64-bit, signed 64-bit, double or decimal, and the 64-bit results are cast down for the smaller
 * integer codes. GetResultType works out the result type from the two operands on its first call
 * and stores it in a field, so every later call reuses that first answer, whatever context is
 * passed.
 */
namespace Archiving
{
  /// <summary>
  /// The evaluator of the arithmetic and concatenation expressions.
  /// </summary>
  internal sealed class ArithmeticExpression : ExpressionBase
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
    /// What arithmetic operator will be evaluated.
    /// </summary>
    private readonly ArithmeticOperator kind;

    /// <summary>
    /// The result deduced type.
    /// </summary>
    private global::ColumnMetadata result;

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="leftOperand">The left-sided operand.</param>
    /// <param name="kind">What arithmetic operator will be evaluated.</param>
    /// <param name="rightOperand">The right-sided operand.</param>
    public ArithmeticExpression(ColumnAccessor leftOperand, ArithmeticOperator kind, ColumnAccessor rightOperand)
    {
      this.operand1 = leftOperand;
      this.kind = kind;
      this.operand2 = rightOperand;
    }

    /// <summary>
    /// Evaluates the expression over the operands with given values.
    /// </summary>
    /// <param name="eContext">The provider context to use in calculations.</param>
    /// <param name="currTuple">The current row.</param>
    /// <returns>The result of the expression.</returns>
    public override object Evaluate(EvaluationContext eContext, ExecutionResult currTuple)
    {
      // The left operand is evaluated first; when it is null, the right operand is never evaluated
      // for this row.
      object lObj1 = this.operand1.Evaluate(eContext, currTuple);

      if (lObj1 == null)
        return null;

      object lObj2 = this.operand2.Evaluate(eContext, currTuple);

      if (lObj2 == null)
        return null;

      ValueConverter conv = eContext.Ri();

      // Concat never consults the result type, so it works even when the operand types would make
      // GetResultType fail or the switch throw.
      if (this.kind == ArithmeticOperator.Concat)
        return conv.kW(lObj1, "") + conv.kW(lObj2, "");

      global::ColumnMetadata eRes = this.GetResultType(eContext);

      // When the result type code is 16, Add also joins the two values as strings instead of
      // adding them.
      if (this.kind == ArithmeticOperator.Add && eRes.ccc == 16)
        return conv.kW(lObj1, "") + conv.kW(lObj2, "");

      // Codes 20, 19, 18 and 2 use the unsigned path; 12, 11, 10 and 14 use the signed path; 8 and
      // 15 use double; 7 and 21 use decimal. Any other code throws.
      switch (eRes.ccc) {
        case 20:
          return this.EvaluateUInt64(eContext, lObj1, lObj2, this.kind);
        case 12:
          return this.EvaluateInt64(eContext, lObj1, lObj2, this.kind);
        case 19:
          // The narrowing casts keep only the low bits in an unchecked context. For example, a
          // byte result of 200 + 100 = 300 comes back as 44.
          return (uint)this.EvaluateUInt64(eContext, lObj1, lObj2, this.kind);
        case 11:
          return (int)this.EvaluateInt64(eContext, lObj1, lObj2, this.kind);
        case 18:
          return (ushort)this.EvaluateUInt64(eContext, lObj1, lObj2, this.kind);
        case 10:
          return (short)this.EvaluateInt64(eContext, lObj1, lObj2, this.kind);
        case 2:
          return (byte)this.EvaluateUInt64(eContext, lObj1, lObj2, this.kind);
        case 14:
          return (sbyte)this.EvaluateInt64(eContext, lObj1, lObj2, this.kind);
        case 8:
          return this.EvaluateDouble(eContext, lObj1, lObj2, this.kind);
        case 15:
          return (float)this.EvaluateDouble(eContext, lObj1, lObj2, this.kind);
        case 7:
        case 21:
          return this.EvaluateDecimal(eContext, lObj1, lObj2, this.kind);
        default:
          throw ErrorFactory.I(ErrorCode.RuleValidationError, "Unable to evaluate the expression.", new object[0]);
      }
    }

    /// <summary>
    /// Gets the result type information.
    /// </summary>
    /// <param name="eContext">The execution context.</param>
    /// <returns>Returns the result type information.</returns>
    public override global::ColumnMetadata GetResultType(EvaluationContext eContext)
    {
      // Operand 1's type is taken by default. Operand 2's type replaces it only when
      // CodeFilter.IsExcluded returns true for the pair of codes, in that order.
      if (this.result == null) {
        this.result = this.operand1.GetResultType(eContext);
        global::ColumnMetadata eRes2 = this.operand2.GetResultType(eContext);

        if (CodeFilter.IsExcluded(this.result.ccc, eRes2.ccc))
          this.result = eRes2;
      }

      return this.result;
    }

    /// <summary>
    /// Informs if the expression can be calculated as a constant value.
    /// </summary>
    /// <returns>True if both operands are constant.</returns>
    public override bool IsConstant()
    {
      return this.operand1.IsConstant() && this.operand2.IsConstant();
    }

    private long EvaluateInt64(EvaluationContext eContext, object val1, object val2, ArithmeticOperator op)
    {
      ValueConverter conv = eContext.Ri();
      long l1 = conv.ki(val1, 0L);
      long l2 = conv.ki(val2, 0L);

      switch (op) {
        case ArithmeticOperator.Add:
          return l2 + l1;
        case ArithmeticOperator.Subtract:
          // Signed overflow wraps in an unchecked context, e.g. long.MaxValue + 1 gives
          // long.MinValue.
          return l1 - l2;
        case ArithmeticOperator.Modulo:
          // Integer modulo or division with a zero right operand throws DivideByZeroException
          // rather than returning null.
          return l1 % l2;
        case ArithmeticOperator.Multiply:
          return l1 * l2;
        case ArithmeticOperator.Divide:
          return l1 / l2;
        default:
          throw ErrorFactory.I(ErrorCode.RuleValidationError, "Unable to evaluate the expression.", new object[0]);
      }
    }

    private ulong EvaluateUInt64(EvaluationContext eContext, object val1, object val2, ArithmeticOperator op)
    {
      ValueConverter conv = eContext.Ri();
      ulong l1 = (ulong)conv.Wv(val1, 20, 0, 0);
      ulong l2 = (ulong)conv.Wv(val2, 20, 0, 0);

      switch (op) {
        case ArithmeticOperator.Add:
          return l2 + l1;
        case ArithmeticOperator.Subtract:
          // Unsigned subtraction with l1 < l2 wraps in an unchecked context, e.g. 3 - 5 gives
          // 18446744073709551614.
          return l1 - l2;
        case ArithmeticOperator.Modulo:
          return l1 % l2;
        case ArithmeticOperator.Multiply:
          return l1 * l2;
        case ArithmeticOperator.Divide:
          return l1 / l2;
        default:
          throw ErrorFactory.I(ErrorCode.RuleValidationError, "Unable to evaluate the expression.", new object[0]);
      }
    }

    private double EvaluateDouble(EvaluationContext eContext, object val1, object val2, ArithmeticOperator op)
    {
      ValueConverter conv = eContext.Ri();
      double d1 = conv.kT(val1, 0.0);
      double d2 = conv.kT(val2, 0.0);

      switch (op) {
        case ArithmeticOperator.Add:
          return d2 + d1;
        case ArithmeticOperator.Subtract:
          return d1 - d2;
        case ArithmeticOperator.Modulo:
          // Double modulo and division do not throw on zero. For example, 1.0 / 0.0 is positive
          // infinity and 1.0 % 0.0 is NaN.
          return d1 % d2;
        case ArithmeticOperator.Multiply:
          return d1 * d2;
        case ArithmeticOperator.Divide:
          return d1 / d2;
        default:
          throw ErrorFactory.I(ErrorCode.RuleValidationError, "Unable to evaluate the expression.", new object[0]);
      }
    }

    private decimal EvaluateDecimal(EvaluationContext eContext, object val1, object val2, ArithmeticOperator op)
    {
      ValueConverter conv = eContext.Ri();
      decimal d1 = conv.kS(val1, 0m);
      decimal d2 = conv.kS(val2, 0m);

      switch (op) {
        case ArithmeticOperator.Add:
          // Decimal arithmetic always checks: overflow throws OverflowException, and division or
          // modulo by zero throws DivideByZeroException.
          return d1 + d2;
        case ArithmeticOperator.Subtract:
          return d1 - d2;
        case ArithmeticOperator.Multiply:
          return d1 * d2;
        case ArithmeticOperator.Divide:
          return d1 / d2;
        case ArithmeticOperator.Modulo:
          return d1 % d2;
        default:
          throw ErrorFactory.I(ErrorCode.RuleValidationError, "Unable to evaluate the expression.", new object[0]);
      }
    }
  }
}
