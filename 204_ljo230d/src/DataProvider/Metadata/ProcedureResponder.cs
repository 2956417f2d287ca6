/*
 * Hands context.RU the ProcedureFilterHandler that EditionFactory.CreateProcedureResponder picks
 * for the connection's edition.
 */
namespace DataProvider.Metadata {
  class ProcedureResponder : ICommand {
    public void Execute(ExecutionContext context) {
      context.RU((ICommand)EditionFactory.CreateProcedureResponder(context));
    }
    public string GetDefaultText() {
      string text = "";
      return text;
    }
  }
}
