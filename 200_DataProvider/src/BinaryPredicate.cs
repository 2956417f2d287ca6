/*
 * Represents an And/Or combination of two expressions using SQL three-valued logic, with early
 * resolution. The predicate counts as resolved once both operands are resolved. It also counts as
 * resolved once a single resolved operand decides the outcome on its own: a false operand under
 * And, or a true one under Or. GetResult relies on IsResolved and on the private IsFalse, IsTrue
 * and IsNull probes, which read an operand's result and treat any exception as "no". Normalize,
 * Accept and Clone recurse only into operands that are themselves predicates.
 */
namespace DataProvider {
using System;
internal sealed class BinaryPredicate : Predicate
{
  private readonly CompareOperator op;
  private readonly Expression left;
  private readonly Expression right;
  public BinaryPredicate(Expression left, CompareOperator op,
      Expression right)
  {
    this.left = left;
    this.op = op;
    this.right = right;
  }

  public override bool IsResolved()
  {
    bool result;
    // If either operand is null, the predicate is unresolved, and GetResult then yields the null
    // value.
    if (this.left != null && right != null)
    {
      if (right.IsResolved() && this.left.IsResolved())
      {
        result = true;
      }
      else if (right.IsResolved())
      {
        // Only the right side is resolved, so it settles the result alone when it is false under
        // And or true under Or; otherwise the left side must be waited for.
        if (CompareOperator.And == this.GetOperator())
        {
          result = IsFalse(right);
        }
        else if (CompareOperator.Or == this.GetOperator())
        {
          result = IsTrue(right);
        }
        else {
          // Operators other than And and Or need both operands resolved.
          result = false;
        }
      }
      else if (this.left.IsResolved())
      {
        // Mirrors the right-only case for a resolved left operand.
        if (CompareOperator.And == this.GetOperator())
        {
          result = IsFalse(this.left);
        }
        else if (CompareOperator.Or == this.GetOperator())
        {
          result = IsTrue(this.left);
        }
        else {
          result = false;
        }
      }
      else {
        result = false;
      }
    }
    else {
      result = false;
    }
    return result;
  }
  public override SqlValue GetResult()
  {
    SqlValue result;
    if (this.IsResolved())
    {
      // For And, a false resolved operand wins over null, and null wins over true. Example: left
      // false with right unresolved gives false; left null with right true gives null.
      if (CompareOperator.And == op)
      {
        if (
          (this.left.IsResolved() && IsFalse(this.left)) ||
          (right.IsResolved() && IsFalse(right))
        )
        {
          result = SqlValue.GetFalseValue();
        }
        else if (
          (this.left.IsResolved() && IsNull(this.left)) ||
          (right.IsResolved() && IsNull(right))
        )
        {
          result = SqlValue.GetNullValue();
        }
        else {
          result = SqlValue.GetTrueValue();
        }
      }
      else if (CompareOperator.Or == op)
      {
        // For Or, a true resolved operand wins over null, and null wins over false. Example: left
        // null with right false gives null; left unresolved with right true gives true.
        if (
          (this.left.IsResolved() && IsTrue(this.left)) ||
          (right.IsResolved() && IsTrue(right))
        )
        {
          result = SqlValue.GetTrueValue();
        }
        else if (
          (this.left.IsResolved() && IsNull(this.left)) ||
          (right.IsResolved() && IsNull(right))
        )
        {
          result = SqlValue.GetNullValue();
        }
        else {
          result = SqlValue.GetFalseValue();
        }
      }
      else {
        // Any other operator yields false once resolved.
        result = SqlValue.GetFalseValue();
      }
    }
    else {
      // An unresolved predicate reports the null value.
      result = SqlValue.GetNullValue();
    }
    return result;
  }
  public override bool IsConstant()
  {
    // Never constant, even when both operands are literals.
    bool result = false;
    return result;
  }
  public override void Normalize()
  {
    if (this.left is Predicate)
    {
      ((Predicate) this.left).Normalize();
    }
    if (right is Predicate)
    {
      ((Predicate) right).Normalize();
    }
  }

  public Expression GetLeft()
  {
    Expression result = this.left;
    return result;
  }
  public Expression GetRight()
  {
    Expression result = right;
    return result;
  }
  public CompareOperator GetOperator()
  {
    CompareOperator result = op;
    return result;
  }
  public override void Accept(IVisitor visitor)
  {
    // Walks into predicate operands only; this node itself is not passed to the visitor, and
    // operands that are not predicates are skipped.
    var leftOperand = this.GetLeft();
    var rightOperand = this.GetRight();
    if (leftOperand is Predicate)
    {
      ((Predicate) leftOperand).Accept(visitor);
    }
    if (rightOperand is Predicate)
    {
      ((Predicate) rightOperand).Accept(visitor);
    }
  }

  public override object Clone()
  {
    // Deep-copies predicate operands; other expressions are shared with the copy.
    var leftOperand = this.GetLeft();
    var rightOperand = this.GetRight();
    if (leftOperand is Predicate)
    {
      leftOperand = (Expression) ((Predicate) leftOperand).Clone();
    }
    if (rightOperand is Predicate)
    {
      rightOperand = (Expression) ((Predicate) rightOperand).Clone();
    }
    object result = new BinaryPredicate(leftOperand, this.GetOperator(), rightOperand);
    return result;
  }

  private static bool IsFalse(
      Expression expression
  )
  {
    // True only for a Boolean-kind result that converts to false; a null result, a non-Boolean
    // kind or an exception from GetResult all give false.
    bool result = false;
    try
    {
      var value = expression.GetResult();
      if (!(null == value))
      {
        if (
          LiteralKind.Boolean == value.GetKind() &&
          !value.ToBool(true)
        )
        {
          result = true;
        }
      }
    } catch (Exception)
    {
    }
    var outcome = result;
    return outcome;
  }

  private static bool IsTrue(
      Expression expression
  )
  {
    // True only for a Boolean-kind result that converts to true; a null result, another kind or an
    // exception all give false.
    bool result = false;
    try
    {
      var value = expression.GetResult();
      if (!(null == value))
      {
        if (LiteralKind.Boolean == value.GetKind())
        {
          result = value.ToBool(false);
        }
      }
    } catch (Exception)
    {
    }
    var outcome = result;
    return outcome;
  }

  private static bool IsNull(Expression expression)
  {
    try
    {
      // Any exception raised during evaluation is swallowed and reported as not-null.
      var value = expression.GetResult();
      if (!(null == value))
      {
        if (value.IsNullValue())
        {
          return true;
        }
      }
    } catch (Exception)
    {
    }
    return false;
  }
}
}
