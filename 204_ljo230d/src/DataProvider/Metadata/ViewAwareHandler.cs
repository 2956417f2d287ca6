/*
 * Configures a view request with the AllowRead flag and runs the inherited K step from
 * ProcessRequest; Execute is empty.
 */
namespace DataProvider.Metadata {
  class ViewAwareHandler : ViewHandlerBase, ICommand, IConfigurable {
    protected internal bool AllowRead = true;
    public ViewAwareHandler() {}
    public void Execute(ExecutionContext context) {}
    protected internal void ProcessRequest(ExecutionContext context, ConnectionSettings settings) {
      base.BB(context);
      this.r(AllowRead);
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
