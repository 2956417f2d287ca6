/*
 * Resolves the result type for LEAST and converts the value from the base QGb evaluation into it,
 * returning null unchanged.
 */
namespace QueryRewriting
{
internal sealed class LeastFunction : QGb
{
  private TypeDescriptor resolvedType;

  public LeastFunction (AliasedColumn column, ResultList<IQueryExecutor> arguments) : base(column, "LEAST", arguments) {}

  public override object Evaluate (ContextBase context, IItemCollection items)
  {
    object value = base.Evaluate(context, items);
    if (value == null)
      return null;
    TypeDescriptor type = ResolveType(context);
    return context.GetPrimaryTable().ConvertWithDefault(value, type.f, type.e, null);
  }

  /// <summary>
  /// Uses the same scan as GREATEST. While no type is held, each argument's descriptor is taken
  /// outright. Afterwards a candidate replaces it only when TypeCodeTable.MatchesTypeCode(held f,
  /// candidate f) returns true. If nothing is held at the end, InvalidExpression is thrown, and the
  /// cached choice is fixed by the first context.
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
        throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.InvalidExpression, "Invalid LEAST expression.", new object[0]);
    }
    return this.resolvedType;
  }
}
}
