/*
 * Dispatches operations by name. Run first initializes the command, which also runs Configure on
 * the shared Request. It then compares operationName against eight known names and queues the step
 * object for the first match. A name that matches none of them queues nothing and returns without
 * error.
 */
namespace QueryRewriting
{
  class AuthCommand : CommandBase, IRestTask
  {
    public void Run(ImportRequest context)
    {
      Initialize(context);
      string operationName = context.WG("operationName");
      ConnectionCore connection = (ConnectionCore)context.Wl("connection");

      connection.i(context.WG("constraintType"), operationName);

      if (ImportHelpers.Cr("GetOAuthAccessToken", operationName))
      {
        context.tq(new NyF(), this.Request);
      }
      else if (ImportHelpers.Cr("RefreshOAuthAccessToken", operationName))
      {
        // Only the refresh step gets authScheme set to none before queuing, replacing the scheme
        // that Configure chose for this Request.
        this.Request.tY("authScheme", "none");
        context.tq(new OAuthRefreshStep(), this.Request);
      }
      else if (ImportHelpers.Cr("GetOAuthAuthorizationUrl", operationName))
      {
        context.tq(new NyI(), this.Request);
      }
      else if (ImportHelpers.Cr("AddToCart", operationName))
      {
        context.tq(new AddToCartOperation(), this.Request);
      }
      else if (ImportHelpers.Cr("SubmitOrder", operationName))
      {
        context.tq(new SubmitOrderOperation(), this.Request);
      }
      else if (ImportHelpers.Cr("CreateSchema", operationName))
      {
        context.tq(new CreateSchemaOperation(), this.Request);
      }
      else if (ImportHelpers.Cr("DownloadAttachment", operationName))
      {
        context.tq(new DownloadAttachmentOperation(), this.Request);
      }
      else if (ImportHelpers.Cr("UploadAttachment", operationName))
      {
        context.tq(new UploadAttachmentOperation(), this.Request);
      }
    }

    public string GetTargetName()
    {
      string result = null;

      return result;
    }
  }
}
