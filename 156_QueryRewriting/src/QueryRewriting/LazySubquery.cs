/*
 * Works out, on first request, the result type of a procedure-call column whose column set has
 * exactly one entry, and caches it in the inherited cachedType. When the context finds no function
 * for that entry, the column metadata is fetched by running the node through the connection's view
 * provider. A fresh QueryContext is then built from that metadata before the entry is turned into
 * an executor and asked for its type.
 */
namespace QueryRewriting
{
internal sealed class LazySubquery : ColumnExpression
{

  public LazySubquery (ProcedureCallNode node) : base(node) {}

  public override TypeDescriptor ResolveType (ContextBase context)
  {
    if (this.cachedType == null)
    {
      ProcedureCall call = (ProcedureCall) this.columnRef.Ld();
      ColumnSetNode node = call.N();
      ExpressionList<Expression2> columns = node.Th();
      // With any other column count nothing is cached, so the method returns null and repeats the
      // lookup on every call.
      if (columns.l() == 1)
      {
        Expression2 column = columns.t(0);
        if (context.FindFunction(column) == null)
        {
          Connection connection = (Connection) context.GetHost();
          ColumnInfo2[] columnInfo = FetchColumns(node, connection);
          // The new context replaces the parameter only for the type lookup below; the caller's
          // context is not changed.
          context = new QueryContext(connection, node, columnInfo);
        }
        IQueryExecutor executor = new FormulaFactory().sx(column);
        this.cachedType = executor.GetResultSet(context);
      }
    }
    return this.cachedType;
  }

  /// <summary>
  /// Returns the array from GetAllItems, which is obtained before the finally block runs
  /// ClearItems. The items are cleared even when GetAllItems throws, provided ds returned them.
  /// </summary>
  private static ColumnInfo2[] FetchColumns (ColumnSetNode node, Connection connection)
  {
    node = (ColumnSetNode) node.TT();
    node.ia(BinaryExpression.M);
    IItemCollection items = null;
    try
    {
      items = connection.CreateViewProvider().ds(new ConnectedCacheRequest(connection, new ConnectionSource(new ICommandText((QueryNode) node), 1)), null, 2);
      return items.GetAllItems();
    }
    finally
    {
      if (items != null) 
        items.ClearItems();
    }
  }
}
}
