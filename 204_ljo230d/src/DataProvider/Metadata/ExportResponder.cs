/*
 * Hands context.RU the ExportHandler that EditionFactory.CreateExportResponder picks for the
 * connection's edition.
 */
namespace DataProvider.Metadata {
  class ExportResponder : ICommand {
    public void Execute(ExecutionContext context) {
      context.RU((ICommand)EditionFactory.CreateExportResponder(context));
    }
    public string GetDefaultText() {
      string text = "";
      return text;
    }
  }
}
