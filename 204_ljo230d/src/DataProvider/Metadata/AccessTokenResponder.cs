/*
 * Runs the inherited F step with an OAuth connection named "AccessToken"; GetDefaultText returns
 * an empty string.
 */
namespace DataProvider.Metadata {
  class AccessTokenResponder : AccessTokenBase, ICommand {
    public void Execute(ExecutionContext context) {
      F(context, new OAuthConnection("AccessToken"));
    }
    public string GetDefaultText() {
      string text = "";
      return text;
    }
  }
}
