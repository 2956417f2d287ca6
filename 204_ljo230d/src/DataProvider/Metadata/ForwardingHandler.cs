/*
 * Configures a request with the AllowWrite flag and runs the inherited J step from ProcessRequest;
 * Execute is empty.
 */
namespace DataProvider.Metadata {
  class ForwardingHandler : ForwardingHandlerBase, ICommand {
    protected internal bool AllowWrite = true;
    public ForwardingHandler() {}
    public void Execute(ExecutionContext context) {}
    /// <summary>
    /// Settings are written into dqi and the OData version is read before J runs.
    /// </summary>
    protected internal void ProcessRequest(ExecutionContext context, ConnectionSettings settings) {
      base.BB(context);
      this.r(this.AllowWrite);
      this.D = false;
      this.dql = false;
      settings.WriteSettings(context, this.dqi);
      this.dqr = settings.GetOdataVersion(context);
      this.J(context);
    }
    public string GetDefaultText() {
      string text = "";
      return text;
    }
  }
}
