/*
 * Resolves the result type for GREATEST and converts the value from the base QGb evaluation into
 * that type, leaving null unchanged.
 */
namespace QueryRewriting
{
internal sealed class GreatestFunction : QGb
{
  private TypeDescriptor resolvedType;

  public GreatestFunction (AliasedColumn column, ResultList<IQueryExecutor> arguments) : base(column, "GREATEST", arguments) {}

  public override object Evaluate (ContextBase context, IItemCollection items)
  {
    object value = base.Evaluate(context, items);
    if (value == null)
      return null;
    TypeDescriptor type = ResolveType(context);
    return context.GetPrimaryTable().ConvertWithDefault(value, type.f, type.e, null);
  }

  /// <summary>
  /// Scans every argument's descriptor. While no type is held, each argument's descriptor is taken
  /// outright; after that, a later one replaces the held choice only when
  /// TypeCodeTable.MatchesTypeCode(held f, candidate f) is true. If nothing is held at the end,
  /// InvalidExpression is thrown. The choice is cached, so the first context decides it.
  /// </summary>
  public override TypeDescriptor ResolveType (ContextBase context)
  {
    if (this.resolvedType == null)
    {
      int count = c();
      for (int index = 0; index < count; index++)
      {
        TypeDescriptor argumentType = F(index).GetResultSet(context);
        if (this.resolvedType == null || TypeCodeTable.MatchesTypeCode(this.resolvedType.f, argumentType.f))
          this.resolvedType = argumentType;
      }
      if (this.resolvedType == null)
        throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.InvalidExpression, "Invalid GREATEST expression.", new object[0]);
    }
    return this.resolvedType;
  }
}
}
