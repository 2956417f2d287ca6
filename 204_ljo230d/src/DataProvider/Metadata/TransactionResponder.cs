/*
 * Hands context.RU the TransactionHandler that EditionFactory.CreateTransactionResponder picks for
 * the connection's edition.
 */
namespace DataProvider.Metadata {
  class TransactionResponder : ICommand {
    public void Execute(ExecutionContext context) {
      context.RU((ICommand)EditionFactory.CreateTransactionResponder(context));
    }
    public string GetDefaultText() {
      string text = "";
      return text;
    }
  }
}
