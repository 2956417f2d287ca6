/*
 * Hands context.RU the BatchCommandBase that EditionFactory.CreateCrmOrErpReport picks for the
 * connection's edition.
 */
namespace DataProvider.Metadata {
  class NavigationResponder : ICommand {
    public void Execute(ExecutionContext context) {
      context.RU((ICommand)EditionFactory.CreateCrmOrErpReport(context));
    }
    public string GetDefaultText() {
      string text = "";
      return text;
    }
  }
}
