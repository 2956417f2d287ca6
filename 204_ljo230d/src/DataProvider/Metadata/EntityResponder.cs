/*
 * Hands context.RU the command that EditionFactory.CreateEntityResponder picks from the edition
 * and UseEntityDefinitions.
 */
namespace DataProvider.Metadata {
  class EntityResponder : ICommand {
    public void Execute(ExecutionContext context) {
      context.RU(EditionFactory.CreateEntityResponder(context));
    }
    public string GetDefaultText() {
      string text = "";
      return text;
    }
  }
}
