/*
 * Returns the cursor position of the QueryContext as the value and is never constant; any other
 * ContextBase makes the cast throw InvalidCastException.
 */
namespace QueryRewriting
{
internal sealed class RowNumberFunction2 : QGb
{

  public RowNumberFunction2 (AliasedColumn column, ResultList<IQueryExecutor> arguments) : base(column, "_ROW_NUMBER_", arguments) {}

  public override object Evaluate (ContextBase context, IItemCollection items)
  {
    return ((QueryContext) context).GetCursorPosition();
  }

  public override bool IsConstant () {return false;}
}
}
