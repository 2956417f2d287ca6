/*
 * Initialize configures this metadata command with a new ConnectionConfigurator; GetQueryPrefix
 * returns an empty string.
 */
namespace DataProvider.Metadata {
  class ErpProcessResponder : RetrieveMetadataCommand, ICommand {
    public void Initialize(ExecutionContext context) {
      this.Configure(context, new ConnectionConfigurator());
    }
    public string GetQueryPrefix() {
      string text = "";
      return text;
    }
  }
}
