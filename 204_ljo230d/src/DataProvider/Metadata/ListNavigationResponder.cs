/*
 * Hands context.RU the NavigationHandler that EditionFactory.CreateNavigationResponder picks for
 * the connection's edition.
 */
namespace DataProvider.Metadata {
  class ListNavigationResponder : ICommand {
    public void Execute(ExecutionContext context) {
      context.RU((ICommand)EditionFactory.CreateNavigationResponder(context));
    }
    public string GetDefaultText() {
      string text = "";
      return text;
    }
  }
}
