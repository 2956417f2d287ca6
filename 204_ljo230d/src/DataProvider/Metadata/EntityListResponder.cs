/*
 * Hands context.RU the command that EditionFactory.CreateEntityListResponder picks from the
 * edition and UseEntityDefinitions.
 */
namespace DataProvider.Metadata {
  class EntityListResponder : ICommand {
    public void Execute(ExecutionContext context) {
      context.RU(EditionFactory.CreateEntityListResponder(context));
    }
    public string GetDefaultText() {
      string text = "";
      return text;
    }
  }
}
