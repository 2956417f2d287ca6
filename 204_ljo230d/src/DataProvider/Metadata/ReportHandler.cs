/*
 * Configures a report request with the AllowSummary flag and runs the inherited D step; only
 * ProcessRequest does work.
 */
namespace DataProvider.Metadata {
  class ReportHandler : ReportHandlerBase, ICommand {
    protected internal bool AllowSummary = true;
    public ReportHandler() {}
    public void Execute(ExecutionContext context) {}
    protected internal void ProcessRequest(ExecutionContext context, ConnectionSettings settings) {
      base.BB(context);
      this.r(AllowSummary);
      this.dql = false;
      // Settings go into dqi and the OData version is read before D runs.
      settings.WriteSettings(context, this.dqi);
      this.dqr = settings.GetOdataVersion(context);
      this.D(context);
    }
    public string GetDefaultText() {
      string text = "";
      return text;
    }
  }
}
