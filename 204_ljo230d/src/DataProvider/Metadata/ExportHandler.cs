/*
 * Configures an export request and runs the inherited x step; Execute is empty, so the work
 * happens only in ProcessRequest.
 */
namespace DataProvider.Metadata {
  class ExportHandler : ExportHandlerBase, ICommand {
    public void Execute(ExecutionContext context) {}
    protected internal virtual void PrepareRequest(ExecutionContext context) {
      base.BB(context);
    }
    /// <summary>
    /// PrepareRequest runs BB before any flags are set. Settings are written into dqi and the OData
    /// version is read before x runs.
    /// </summary>
    protected internal void ProcessRequest(ExecutionContext context, ConnectionSettings settings) {
      this.PrepareRequest(context);
      this.dql = false;
      this.dqm = true;
      this.dqu = this.dqq.dM("BindOnNavigations", true);
      this.p = true;
      this.g("yyyy-MM-dd'T'HH:mm:ssZ");
      settings.WriteSettings(context, this.dqi);
      this.dqr = settings.GetOdataVersion(context);
      this.x(context);
    }
    public string GetDefaultText() {
      string text = "";
      return text;
    }
  }
}
