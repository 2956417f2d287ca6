/*
 * Hands context.RU the list navigation handler that EditionFactory.CreateListNavigationResponder
 * chooses for the connection's edition.
 */
namespace DataProvider.Metadata {
  class CrmListResponder : ICommand {
    public void Execute(ExecutionContext context) {
      context.RU((ICommand)EditionFactory.CreateListNavigationResponder(context));
    }
    public string GetDefaultText() {
      string text = "";
      return text;
    }
  }
}
