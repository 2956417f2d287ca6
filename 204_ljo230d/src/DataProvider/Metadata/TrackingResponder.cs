/*
 * Hands context.RU the edition's entity-tracking command only when ConnectionHelper.yX returns
 * true; otherwise Execute does nothing.
 */
namespace DataProvider.Metadata {
  class TrackingResponder : ICommand {
    public void Execute(ExecutionContext context) {
      bool enabled = ConnectionHelper.yX(context);
      if(enabled) {
        context.RU(EditionFactory.CreateEntityTrackingResponder(context));
      }
    }
    public string GetDefaultText() {
      string text = "";
      return text;
    }
  }
}
