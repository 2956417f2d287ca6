/*
 * Gives NEGATE the type of its first argument, computed once and cached; evaluation itself is left
 * entirely to the QGb base class.
 */
namespace QueryRewriting
{
internal sealed class NegateFunction : QGb
{
  private TypeDescriptor resolvedType;

  public NegateFunction (AliasedColumn column, ResultList<IQueryExecutor> arguments) : base(column, "NEGATE", arguments) {}

  public override TypeDescriptor ResolveType (ContextBase context)
  {
    if (this.resolvedType == null)
      this.resolvedType = F(0).GetResultSet(context);
    return this.resolvedType;
  }
}
}
