/*
 * Represents one condition and result pair of a CASE expression. Evaluate runs the result only
 * when the condition holds; otherwise it returns the shared NoMatchSentinel, so a caller can tell
 * "no branch matched" apart from a result that is itself null.
 */
namespace QueryRewriting
{
internal sealed class CaseExpression2 : Si { 

  /// <summary>
  /// Compared by reference; it is a bare object, so no evaluated value can equal it.
  /// </summary>
  public static object NoMatchSentinel = new object();

  private readonly IQueryExecutor condition;
  private readonly IQueryExecutor result;

  public CaseExpression2 (IQueryExecutor condition, IQueryExecutor result) {this.condition = condition; this.result = result;}

  public IQueryExecutor GetCondition () {return condition;}

  public IQueryExecutor GetResult () {return result;}

  public override object Evaluate (ContextBase context, IItemCollection items)
  {
    object conditionValue = condition.Execute(context, items);

    // A boxed true skips conversion. Every other value, including null, is handed to ConvertToBool
    // with false as the fallback.
    if ((conditionValue is bool) && (bool) conditionValue)
      return result.Execute(context, items);
    if (context.GetPrimaryTable().ConvertToBool(conditionValue, false))
      return result.Execute(context, items);
    return CaseExpression2.NoMatchSentinel;
  }

  public override TypeDescriptor ResolveType (ContextBase context)
  {
    return result.GetResultSet(context);
  }

  public override bool IsConstant () 
  {
    if (condition == null || result == null)
      return false;
    return condition.IsReady() && result.IsReady();
  }
}
}
