/*
 * Negates a boolean and keeps unknown as unknown. A null operand gives null, and any other value
 * goes through ConvertToBool with false as the fallback before being inverted.
 */
namespace QueryRewriting
{
internal sealed class NotOperator : Si 
{
  private readonly IQueryExecutor operand;

  public NotOperator (IQueryExecutor operand) {this.operand = operand;}

  public override object Evaluate (ContextBase context, IItemCollection items)
  {
    object value = this.operand.Execute(context, items);
    if (value == null)
      return null;
    return !context.GetPrimaryTable().ConvertToBool(value, false);
  }

  public override TypeDescriptor ResolveType (ContextBase context) {return TypeDescriptor.p;}

  public override bool IsConstant () {return this.operand.IsReady();}
}
}
