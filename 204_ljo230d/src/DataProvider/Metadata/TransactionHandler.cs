/*
 * Configures a transaction request with the AllowDelete flag and runs the inherited K step from
 * ProcessRequest; Execute is empty.
 */
namespace DataProvider.Metadata {
  class TransactionHandler : TransactionHandlerBase, ICommand {
    protected internal bool AllowDelete = true;
    public TransactionHandler() {}
    public void Execute(ExecutionContext context) {}
    protected internal void ProcessRequest(ExecutionContext context, ConnectionSettings settings) {
      base.BB(context);
      this.r(AllowDelete);
      this.dql = false;
      // Settings go into dqi and the OData version is read before K runs.
      settings.WriteSettings(context, this.dqi);
      this.dqr = settings.GetOdataVersion(context);
      this.K(context);
    }
    public string GetDefaultText() {
      string text = "";
      return text;
    }
  }
}
