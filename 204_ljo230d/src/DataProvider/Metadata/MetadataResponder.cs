/*
 * Hands context.RU the RetrieveMetadataCommand that EditionFactory.CreateProcessResponder picks
 * for the connection's edition.
 */
namespace DataProvider.Metadata {
  class MetadataResponder : ICommand {
    public void Execute(ExecutionContext context) {
      context.RU((ICommand)EditionFactory.CreateProcessResponder(context));
    }
    public string GetDefaultText() {
      string text = "";
      return text;
    }
  }
}
