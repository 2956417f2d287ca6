/*
 * Passes the context and an OAuth connection named "AdminAuthURL" to the inherited K step.
 */
namespace DataProvider.Metadata {
  class AdminUrlResponder : AdminUrlBase, ICommand {
    public void Execute(ExecutionContext context) {
      this.K(context, new OAuthConnection("AdminAuthURL"));
    }
  }
}
