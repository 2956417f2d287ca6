/*
 * Passes the context and an OAuth connection named "AuthURL" to the inherited t step; the default
 * text is empty.
 */
namespace DataProvider.Metadata {
  class AuthUrlResponder : AuthUrlBase, ICommand {
    public void Execute(ExecutionContext context) {
      t(context, new OAuthConnection("AuthURL"));
    }
    public string GetDefaultText() {
      string text = "";
      return text;
    }
  }
}
