/*
 * Configures a settings request with the AllowCreate flag and runs the inherited Ba step from
 * ProcessRequest; Execute is empty.
 */
namespace DataProvider.Metadata {
  class SettingsAwareHandler : SettingsHandlerBase, ICommand {
    protected internal bool AllowCreate = true;
    public SettingsAwareHandler() {}
    public void Execute(ExecutionContext context) {}
    protected internal virtual void PrepareRequest(ExecutionContext context) {
      base.BB(context);
    }
    protected internal void ProcessRequest(ExecutionContext context, ConnectionSettings settings) {
      this.PrepareRequest(context);
      this.r(AllowCreate);
      this.dql = false;
      // BindOnNavigations defaults to true when the connection leaves it unset.
      this.dqu = this.dqq.dM("BindOnNavigations", true);
      this.p = true;
      this.g("yyyy-MM-dd'T'HH:mm:ssZ");
      settings.WriteSettings(context, this.dqi);
      this.dqr = settings.GetOdataVersion(context);
      // Written after WriteSettings, so this ContinueOnErrorFormat value is the last one set for
      // that key.
      this.dqi.TO("ContinueOnErrorFormat", "Implicit");
      base.Ba(context);
    }
    protected internal bool AllowUpdate = true;
    public string GetDefaultText() {
      string text = "";
      return text;
    }
  }
}
