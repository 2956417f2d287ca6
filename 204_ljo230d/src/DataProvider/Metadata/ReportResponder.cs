/*
 * Hands context.RU the ReportHandler that EditionFactory.CreateReportResponder picks for the
 * connection's edition.
 */
namespace DataProvider.Metadata {
  class ReportResponder : ICommand {
    public void Execute(ExecutionContext context) {
      context.RU((ICommand)EditionFactory.CreateReportResponder(context));
    }
    public string GetDefaultText() {
      string text = "";
      return text;
    }
  }
}
