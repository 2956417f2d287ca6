/*
 * Runs the inherited g step while the "_listNavigations" property is set and clears it afterwards.
 * The rest of the setup matches NavigationHandler.
 */
namespace DataProvider.Metadata {
  class ListNavigationHandler : ListHandlerBase, ICommand {
    public ListNavigationHandler() { }
    public void Execute(ExecutionContext context) {}
    protected internal virtual void PrepareRequest(ExecutionContext context) {
      base.BB(context);
    }
    protected internal void ProcessRequest(ExecutionContext context, ConnectionSettings settings) {
      this.PrepareRequest(context);
      // true.ToString() stores "True". ReadOnlyKeyHandler reads a property of this name when it
      // decides whether to include navigation columns.
      this.dqq.vZ("_listNavigations", true.ToString());
      this.dql = false;
      this.dqm = true;
      this.dqu = this.dqq.dM("BindOnNavigations", true);
      this.p = true;
      ((EntityHandlerBase)this).g("yyyy-MM-dd'T'HH:mm:ssZ");
      settings.WriteSettings(context, this.dqi);
      this.dqr = settings.GetOdataVersion(context);
      this.g(context);
      // Resets the property to an empty string once g returns.
      this.dqq.vZ("_listNavigations", "");
    }
    public string GetDefaultText() {
      string text = "";
      return text;
    }
  }
}
