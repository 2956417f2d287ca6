/*
 * Replaces PickListQuery's Execute by handing context.RU the query that
 * EditionFactory.CreatePickListQuery picks; the default text is null.
 */
namespace DataProvider.Metadata {
  class PickListResponder : PickListQuery, ICommand {
    public void Execute(ExecutionContext context) {
      context.RU((ICommand)EditionFactory.CreatePickListQuery(context));
    }
    public string GetDefaultText() {
      string text = null;
      return text;
    }
  }
}
