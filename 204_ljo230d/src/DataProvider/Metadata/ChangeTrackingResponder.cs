/*
 * Hands context.RU the change-tracking command that EditionFactory picks for the connection's
 * edition; Execute is virtual, so a subclass can replace it.
 */
namespace DataProvider.Metadata {
  class ChangeTrackingResponder : ChangeTrackingBase, ICommand {
    public virtual void Execute(ExecutionContext context) {
      context.RU(EditionFactory.CreateChangeTrackingResponder(context));
    }
    public string GetDefaultText() {
      string text = "";
      return text;
    }
  }
}
