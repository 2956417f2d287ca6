/*
 * Gives ISNULL the type of its first argument, cached after the first call, and converts whatever
 * the base QGb evaluation returns into that type, passing null through.
 */
namespace QueryRewriting
{
internal sealed class IsNullFunction : QGb
{
  private TypeDescriptor resolvedType;

  public IsNullFunction (AliasedColumn column, ResultList<IQueryExecutor> arguments) : base(column, "ISNULL", arguments) {}

  public override object Evaluate (ContextBase context, IItemCollection items)
  {
    object value = base.Evaluate(context, items);
    if (value == null)
      return null;
    TypeDescriptor type = ResolveType(context);
    return context.GetPrimaryTable().ConvertWithDefault(value, type.f, type.e, null);
  }

  public override TypeDescriptor ResolveType (ContextBase context)
  {
    // Only argument 0 is consulted; the other arguments never affect the result type.
    if (this.resolvedType == null)
      this.resolvedType = F(0).GetResultSet(context);
    return this.resolvedType;
  }
}
}
