/*
 * Evaluates a binary arithmetic or concatenation node over two child executors. Evaluate gets both
 * operand values and returns null as soon as either is null. Otherwise it either joins the two
 * values as text or picks one of four numeric helpers by the f value of the resolved
 * TypeDescriptor, casting the helper's wide result down where the switch says so. ResolveType
 * works out that descriptor once from the two children and caches it in resolvedType, so the first
 * context it sees fixes the result type for the life of the node.
 */
namespace QueryRewriting
{
internal sealed class ArithmeticOperator : Si {

  private readonly IQueryExecutor left;
  private readonly IQueryExecutor right;
  private readonly ExpressionKind kind;
  /// <summary>
  /// Set by ResolveType on its first call and never reset; null until then.
  /// </summary>
  private TypeDescriptor resolvedType;

  public ArithmeticOperator (IQueryExecutor left, ExpressionKind kind, IQueryExecutor right) { this.left = left; this.kind = kind; this.right = right;} 

  public override object Evaluate (ContextBase context, IItemCollection items)
  {
    // The left side runs first; when it yields null the right executor is never run.
    object leftValue = this.left.Execute(context, items);
    if (leftValue == null)
      return null;

    object rightValue = this.right.Execute(context, items);
    if (rightValue == null)
      return null;

    IValueConverter2 converter = context.GetPrimaryTable();
    // Concat joins the text forms of both values whatever the resolved type, so 1 concatenated
    // with 2 gives "12", not 3.
    if (kind == ExpressionKind.Concat)
      return converter.ConvertToText(leftValue, "") + converter.ConvertToText(rightValue, "");

    TypeDescriptor type = ResolveType(context);
    // Add also becomes text concatenation when the resolved f is 16; any other operator with that
    // f reaches the default branch and throws.
    if (kind == ExpressionKind.Add && type.f == 16)
      return converter.ConvertToText(leftValue, "") + converter.ConvertToText(rightValue, "");

    // The narrower cases compute in long, ulong or double and then cast. In the default unchecked
    // context a cast keeps only the low bits, so a long sum of 3000000000 cast to int gives
    // -1294967296.
    switch (type.f)
    {
      case 20:
        return ComputeUnsigned(context, leftValue, rightValue, kind);
      case 12:
        return ComputeSigned(context, leftValue, rightValue, kind);
      case 19:
        return (uint) ComputeUnsigned(context, leftValue, rightValue, kind);
      case 11:
        return (int) ComputeSigned(context, leftValue, rightValue, kind);
      case 18:
        return (ushort) ComputeUnsigned(context, leftValue, rightValue, kind);
      case 10:
        return (short) ComputeSigned(context, leftValue, rightValue, kind);
      case 2:
        return (byte) ComputeUnsigned(context, leftValue, rightValue, kind);
      case 14:
        // Code 14 is computed signed and cast to sbyte.
        return (sbyte) ComputeSigned(context, leftValue, rightValue, kind);
      case 8:
        return ComputeDouble(context, leftValue, rightValue, kind);
      case 15:
        return (float) ComputeDouble(context, leftValue, rightValue, kind);
      case 7:
      // The f values 7 and 21 share the decimal path.
      case 21:
        return ComputeDecimal(context, leftValue, rightValue, kind);
      default:
        throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.InvalidExpression, "Unable to evaluate the expression.", new object[0]);
    }
  }

  public override TypeDescriptor ResolveType (ContextBase context) 
  {
    if (this.resolvedType == null)
    {
      // Starts from the left child's descriptor. The right child's descriptor replaces it only
      // when TypeCodeTable.MatchesTypeCode(left f, right f) returns true, so the argument order of
      // that check decides which side wins.
      this.resolvedType = left.GetResultSet(context);
      TypeDescriptor rightType = right.GetResultSet(context);
      if (TypeCodeTable.MatchesTypeCode(this.resolvedType.f, rightType.f))
        this.resolvedType = rightType;
    }
    return this.resolvedType;
  }

  /// <summary>
  /// Constant only when both children report IsReady.
  /// </summary>
  public override bool IsConstant () {return this.left.IsReady() && this.right.IsReady();}

  /// <summary>
  /// Converts both values with ConvertToLong, using 0 as the fallback, and applies the operator. A
  /// zero divisor for Divide or Modulo throws DivideByZeroException, and any operator other than
  /// these five throws InvalidExpression.
  /// </summary>
  private long ComputeSigned (ContextBase context, object leftValue, object rightValue, ExpressionKind operation)
  {
    IValueConverter2 converter = context.GetPrimaryTable();
    long leftNumber = converter.ConvertToLong(leftValue, 0L);
    long rightNumber = converter.ConvertToLong(rightValue, 0L);

    if (operation == ExpressionKind.Add)
      return rightNumber + leftNumber;
    if (operation == ExpressionKind.Subtract)
      return leftNumber - rightNumber;
    if (operation == ExpressionKind.Modulo)
      return leftNumber % rightNumber;
    if (operation == ExpressionKind.Multiply)
      return leftNumber * rightNumber;
    if (operation == ExpressionKind.Divide)
      return leftNumber / rightNumber;
    throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.InvalidExpression, "Unable to evaluate the expression.", new object[0]);
  }

  /// <summary>
  /// Same shape as ComputeSigned but in ulong. Subtract wraps below zero in an unchecked context,
  /// so 3 - 5 yields 18446744073709551614.
  /// </summary>
  private ulong ComputeUnsigned (ContextBase context, object leftValue, object rightValue, ExpressionKind operation)
  {
    IValueConverter2 converter = context.GetPrimaryTable();
    ulong leftNumber = (ulong) converter.ConvertWithDefault(leftValue, 20, 0, 0);
    ulong rightNumber = (ulong) converter.ConvertWithDefault(rightValue, 20, 0, 0);

    if (operation == ExpressionKind.Add)
      return rightNumber + leftNumber;
    if (operation == ExpressionKind.Subtract)
      return leftNumber - rightNumber;
    if (operation == ExpressionKind.Modulo)
      return leftNumber % rightNumber;
    if (operation == ExpressionKind.Multiply)
      return leftNumber * rightNumber;
    if (operation == ExpressionKind.Divide)
      return leftNumber / rightNumber;
    throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.InvalidExpression, "Unable to evaluate the expression.", new object[0]);
  }

  /// <summary>
  /// Double arithmetic does not throw on a zero divisor: 1 / 0 gives positive infinity and 1 % 0
  /// gives NaN.
  /// </summary>
  private double ComputeDouble (ContextBase context, object leftValue, object rightValue, ExpressionKind operation)
  {
    IValueConverter2 converter = context.GetPrimaryTable();
    double leftNumber = converter.ConvertToDouble(leftValue, 0d);
    double rightNumber = converter.ConvertToDouble(rightValue, 0d);

    if (operation == ExpressionKind.Add)
      return rightNumber + leftNumber;
    if (operation == ExpressionKind.Subtract)
      return leftNumber - rightNumber;
    if (operation == ExpressionKind.Modulo)
      return leftNumber % rightNumber;
    if (operation == ExpressionKind.Multiply)
      return leftNumber * rightNumber;
    if (operation == ExpressionKind.Divide)
      return leftNumber / rightNumber;
    throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.InvalidExpression, "Unable to evaluate the expression.", new object[0]);
  }

  /// <summary>
  /// Decimal arithmetic throws DivideByZeroException on a zero divisor and OverflowException when a
  /// result leaves the decimal range.
  /// </summary>
  private decimal ComputeDecimal (ContextBase context, object leftValue, object rightValue, ExpressionKind operation)
  {
    IValueConverter2 converter = context.GetPrimaryTable();
    decimal leftNumber = converter.ConvertToDecimal(leftValue, 0m);
    decimal rightNumber = converter.ConvertToDecimal(rightValue, 0m);

    if (operation == ExpressionKind.Add)
      return leftNumber + rightNumber;
    if (operation == ExpressionKind.Subtract)
      return leftNumber - rightNumber;
    if (operation == ExpressionKind.Multiply)
      return leftNumber * rightNumber;
    if (operation == ExpressionKind.Divide)
      return leftNumber / rightNumber;
    if (operation == ExpressionKind.Modulo)
      return leftNumber % rightNumber;
    throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.InvalidExpression, "Unable to evaluate the expression.", new object[0]);
  }
}
}
