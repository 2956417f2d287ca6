/*
 * Hands context.RU the ODataHandlerBase that EditionFactory.CreateCrmOrErpBase chooses for the
 * connection's edition.
 */
namespace DataProvider.Metadata {
  class CrmBaseResponder : ICommand {
    public void Execute(ExecutionContext context) {
      context.RU((ICommand)EditionFactory.CreateCrmOrErpBase(context));
    }
    public string GetDefaultText() {
      string text = "";
      return text;
    }
  }
}
