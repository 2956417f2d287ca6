/*
 * Hands context.RU the command that EditionFactory.CreateDeleteResponder chooses for the
 * connection's edition.
 */
namespace DataProvider.Metadata {
  class DeleteResponder : ICommand {
    public void Execute(ExecutionContext context) {
      context.RU((ICommand)EditionFactory.CreateDeleteResponder(context));
    }
    public string GetDefaultText() {
      string text = "";
      return text;
    }
  }
}
