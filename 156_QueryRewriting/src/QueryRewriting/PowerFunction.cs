/*
 * Gives POWER the type of its first argument and converts the base QGb result to it with
 * ConvertWithDefault, passing null through.
 */
namespace QueryRewriting
{
internal sealed class PowerFunction : QGb
{
  private TypeDescriptor resolvedType;

  public PowerFunction (AliasedColumn column, ResultList<IQueryExecutor> arguments) : base(column, "POWER", arguments) {}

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
    if (this.resolvedType == null)
    {
      // With no arguments, or when the first argument's descriptor is null, InvalidExpression is
      // thrown with POWER filled into the message. A successful result is cached.
      if (c() > 0)
        this.resolvedType = F(0).GetResultSet(context);
      if (this.resolvedType == null)
        throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.InvalidExpression, "Invalid {0} expression.", new object[] { "POWER" });
    }
    return this.resolvedType;
  }
}
}
