/*
 * Loads a table schema named by the context's "transform:tableName" attribute through the
 * "connection" object, attaches it to the operation's element under "other:internalname", and
 * stays pending until executed.
 */
namespace ProviderMetadata {
  internal class TableLoadStep:PipelineStep {
    protected internal ColumnSchema table = default;
    protected internal string tableName = default;

    public override void Configure(ExecutionContext context) {
      tableName = context.GetAttribute("transform:tableName");
      // The connection object must be both an IConnectionFacade and a ConnectionSettings, or a
      // cast throws InvalidCastException.
      table = ConnectorUtil.LoadTable((ConnectionSettings) (IConnectionFacade) context.GetObject("connection"), tableName);
    }

    public override void Execute(OperationContext context) {
      ConnectorUtil.AttachTable((ElementMap) (object) context.GetElement(), table, "other:internalname");
      executed = true;
    }

    public override bool IsPending() {
      return alwaysPending || !executed;
    }
  
    protected internal bool executed = false;
    private bool alwaysPending = false;
  
    public TableLoadStep() {
    }
  }
}
