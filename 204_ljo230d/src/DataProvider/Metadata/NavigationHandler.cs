/*
 * Configures a navigation request and runs the inherited J step; only ProcessRequest does work,
 * and Execute is empty.
 */
namespace DataProvider.Metadata {
  class NavigationHandler : NavigationHandlerBase, ICommand {
    public NavigationHandler() { }
    public void Execute(ExecutionContext context) {}
    protected internal virtual void PrepareRequest(ExecutionContext context) {
      base.BB(context);
    }
    protected internal void ProcessRequest(ExecutionContext context, ConnectionSettings settings) {
      this.PrepareRequest(context);
      this.dql = false;
      this.dqm = true;
      // BindOnNavigations defaults to true when the connection leaves it unset.
      this.dqu = this.dqq.dM("BindOnNavigations", true);
      this.p = true;
      this.g("yyyy-MM-dd'T'HH:mm:ssZ");
      // Settings go into dqi and the OData version is read before J runs.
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
