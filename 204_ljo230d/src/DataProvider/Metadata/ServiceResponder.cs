/*
 * Hands context.RU the SettingsHandlerBase that EditionFactory.CreateCrmOrErpService picks for the
 * edition; GetDefaultText returns null.
 */
namespace DataProvider.Metadata {
  class ServiceResponder : ICommand {
    public string GetDefaultText() {
      string text = null;
      return text;
    }
    public void Execute(ExecutionContext context) {
      context.RU((ICommand)EditionFactory.CreateCrmOrErpService(context));
    }
  }
}
