/*
 * Requests an OAuth authorization URL for a HubSpot connection. Execute requires a hubid in the
 * _connection attributes. It copies the callbackurl and scope inputs, and the hubid as portalid,
 * onto this.Connection. It then invokes an OAuthAuthorization through the handle with that
 * connection and this operation.
 */
namespace Formatters {
  internal class HubSpotGetAuthorizationUrlOperation : OperationBase, ICommand, IOperationInfo {
    public void Execute(ConnectionHandle handle) {
      base.Initialize(handle);
      IConnectionService service = (IConnectionService)handle.GetService("language.service");
      ConnectorAttributes connection = service.GetAttributes("_connection");
      // An empty or missing hubid throws before anything is written to this.Connection.
      bool hasHubId = !HttpUtil.IsNullOrEmpty(connection.GetAttr("hubid"));
      if (!hasHubId) {
        throw ErrorMessages.CreateError("GetOAuthAuthorizationURL", "The HubId must be specified to retrieve an access token.");
      }
      this.Connection.SetAttr("callbackurl", handle.GetInput("callbackurl"));
      this.Connection.SetAttr("portalid", connection.GetAttr("hubid"));
      this.Connection.SetAttr("scope", handle.GetInput("scope"));
      handle.Invoke(new OAuthAuthorization(), this.Connection, this);
    }

    public string GetDescription() {
      LogBuilder builder = new LogBuilder();
      builder.AppendLine("<rsb:info                     desc='Executes a request against Hubspot.'>");
      builder.AppendLine("<input name='*'               desc='Inputs may vary depending on the request being executed.' />");
      builder.AppendLine("<output name='*'              desc='Outputs may vary depending on the request being executed.' />");
      builder.AppendLine("</rsb:info>");
      string description = builder.ToString();
      return description;
    }

    public void CopyAttributes(ConnectorAttributes attributes) {
      string[] names = attributes.ListAttrs();
      int index = 0;
      while (index < names.Length) {
        // Each attribute contributes only its value at index 0 to Context.
        Context.WriteAttribute(names[index], attributes.GetAttr(names[index], 0));
        index++;
      }
      // Commit is called once after all writes, even when ListAttrs returns no names.
      Context.Commit();
    }
  }
}
