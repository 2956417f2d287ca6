/*
 * An EntityHandlerBase command whose Execute does nothing and whose default text is empty.
 */
namespace DataProvider.Metadata {
  class EmptyHandler : EntityHandlerBase, ICommand {
    public void Execute(ExecutionContext context) {}
    public string GetDefaultText() {
      string text = "";
      return text;
    }
  }
}
