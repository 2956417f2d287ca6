/*
 * Evaluates AND and OR with SQL three-valued logic, where null stands for unknown. Both children
 * are always executed before any decision is made, so there is no short-circuit.
 */
namespace QueryRewriting
{
internal sealed class LogicalConnective : Si {

  private readonly IQueryExecutor left;
  private readonly IQueryExecutor right;
  private readonly LogicalOperator op;

  public LogicalConnective (IQueryExecutor left, LogicalOperator op, IQueryExecutor right) {this.left = left; this.op = op; this.right = right;}

  public override object Evaluate (ContextBase context, IItemCollection items)
  {
    object leftValue = left.Execute(context, items);
    object rightValue = right.Execute(context, items);
    bool known;

    // Any op other than And is handled as OR below.
    if (op == LogicalOperator.And)
    {
      if (leftValue != null && rightValue != null)
        return context.GetPrimaryTable().ConvertToBool(leftValue, false) && context.GetPrimaryTable().ConvertToBool(rightValue, false);

      if (leftValue != null)
        known = context.GetPrimaryTable().ConvertToBool(leftValue, false);
      else if (rightValue != null)
        known = context.GetPrimaryTable().ConvertToBool(rightValue, false);
      else
        return null;
      // AND with one unknown side: a false known side decides false, while a true one leaves the
      // result unknown. Example: null AND false gives false, and null AND true gives null.
      return known ? null : (object) false;
    }

    if (leftValue != null && rightValue != null)
      return context.GetPrimaryTable().ConvertToBool(leftValue, false) || context.GetPrimaryTable().ConvertToBool(rightValue, false);

    if (leftValue != null)
      known = context.GetPrimaryTable().ConvertToBool(leftValue, false);
    else if (rightValue != null)
      known = context.GetPrimaryTable().ConvertToBool(rightValue, false);
    else
      return null;
    // OR with one unknown side: a true known side decides true, while a false one leaves it
    // unknown. So null OR true is true, and null OR false is null.
    return known ? (object) true : null;
  }

  public override TypeDescriptor ResolveType (ContextBase context) {return TypeDescriptor.p;}

  public override bool IsConstant () {return left.IsReady() && right.IsReady();}
}
}
