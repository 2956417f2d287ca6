/*
 * Prepares an OData entity request and runs the inherited g step, turning "Resource not found"
 * failures into ExecutionException.
 */
using System;

namespace DataProvider.Metadata {
  class ODataEntityHandlerBase : ODataHandlerBase, ICommand {
    public ODataEntityHandlerBase() { }
    public void Execute(ExecutionContext context) {}
    protected internal virtual void PrepareRequest(ExecutionContext context) {
      base.BB(context);
    }
    protected internal void ProcessRequest(ExecutionContext context, ConnectionSettings settings) {
      this.PrepareRequest(context);
      this.dql = false;
      this.dqm = true;
      settings.WriteSettings(context, this.dqi);
      ((EntityHandlerBase)this).g("yyyy-MM-dd'T'HH:mm:ssZ");
      this.dqr = settings.GetOdataVersion(context);
      // OnInitialize runs inside the try, so an HttpStatusException from it is mapped the same way
      // as one from g.
      try {
        this.OnInitialize();
        this.g(context);
      }
      catch (HttpStatusException ex) {
        string message = StringUtil.lH(ex);
        // A message containing "Resource not found" becomes an ExecutionException with that text.
        // Any other error is rethrown unchanged with throw;.
        bool otherError = !message.Contains("Resource not found");
        if(!otherError) {
          throw new ExecutionException(message);
        }
        throw;
      }
    }
    protected internal virtual void OnInitialize() {}
    public string GetDefaultText() {
      string text = "";
      return text;
    }
  }
}
