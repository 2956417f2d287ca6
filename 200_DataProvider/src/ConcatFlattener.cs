/*
 * Turns a tree of binary concat operations into one CONCAT function call whose arguments are the
 * leaves. ExpressionRewriter hands it to ExpressionTreeUtil.RewriteWithMatcher as the matcher.
 * ShouldReplace only tests the shape. ReplaceNode collects the leaves, rewrites each with this
 * same matcher and builds the call, carrying over an ExpressionWrapper's alias.
 */
namespace DataProvider
{
  internal sealed class ConcatFlattener : IOrderer
  {
    /// <summary>
    /// Passing null operands makes the walk a pure shape test.
    /// </summary>
    public bool ShouldReplace(Expression expression, Expression parent)
    {
      bool result = CollectConcatOperands(expression, null);
      return result;
    }

    /// <summary>
    /// Accepts a concat whose nested binary children are all concats too, adding non-binary leaves
    /// left to right. For example, (a concat b) concat c yields [a, b, c]. A nested binary
    /// expression with any other operator returns false, so the whole tree stays as it is.
    /// </summary>
    private bool CollectConcatOperands(Expression expression, ItemList2<Expression> operands)
    {
      BinaryExpression binary;
      if (expression is ExpressionWrapper)
      {
        binary = (BinaryExpression)((ExpressionWrapper)expression).GetExpression();
      }
      else
      {
        if (!(expression is BinaryExpression))
        {
          return false;
        }
        binary = (BinaryExpression)expression;
      }
      if (binary.GetOperatorKind() != OperatorKind.Concat)
      {
        return false;
      }
      bool leftFlattened = true;
      if (binary.GetLeft() is BinaryExpression)
      {
        leftFlattened = CollectConcatOperands(binary.GetLeft(), operands);
      }
      else if (operands != null)
      {
        operands.Add(binary.GetLeft());
      }
      bool rightFlattened = true;
      if (binary.GetRight() is BinaryExpression)
      {
        rightFlattened = CollectConcatOperands(binary.GetRight(), operands);
      }
      else if (operands != null)
      {
        operands.Add(binary.GetRight());
      }
      return (leftFlattened ? rightFlattened : false);
    }

    public Expression ReplaceNode(Expression expression, Expression parent)
    {
      checked
      {
        Expression result;
        if (expression is ExpressionWrapper)
        {
          SqlNode node = (SqlNode)expression;
          BinaryExpression binary = (BinaryExpression)node.GetExpression();
          Expression replaced = ReplaceNode(binary, node);
          // An unchanged inner expression returns the wrapper itself, so callers can detect that
          // nothing changed by reference.
          if (replaced == binary)
          {
            result = node;
          }
          else if (node.HasAlias() && replaced is FunctionCall)
          {
            result = new FunctionCall(((FunctionCall)replaced).GetName(), node.GetAlias(), ((FunctionCall)replaced).GetArguments());
          }
          else
          {
            result = replaced;
          }
        }
        else
        {
          ItemList2<Expression> operands = new ItemList2<Expression>();
          if (CollectConcatOperands(expression, operands))
          {
            int num = 0;
            while (num < operands.GetCount())
            {
              Expression operand = operands.GetAt(num);
              // Each leaf is passed through this matcher before it becomes an argument, so any
              // concat tree inside a leaf is flattened as well.
              Expression rewritten = ExpressionTreeUtil.RewriteWithMatcher(operand, expression, this);
              if (rewritten != operand) operands.SetAt(num, rewritten);
              num = checked(num + 1);
            }
            result = new FunctionCall("CONCAT", operands);
          }
          else
          {
            result = expression;
          }
        }
        return result;
      }
    }
  }
}
