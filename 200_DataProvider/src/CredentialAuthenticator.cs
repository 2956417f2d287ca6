/*
 * Provides one handler for connections that need role assumption. The handler passes the request
 * attributes to StringUtil.Uk, sets UseOriginalCredentials to true and applies the connection's
 * credentials. Unless BypassTemporaryCreds is set, it then applies role credentials on top.
 * CreateAlternateHandler returns null, so there is no alternate handler.
 */
namespace DataProvider {
internal class CredentialAuthenticator : IBlockMap {
  public sealed class CredentialHandler : IIdentified {
    public void Accept(RequestContext context) {
      ConnectionContext connection = (ConnectionContext)context.Lk("connection");
      AttributeCollection2 attributes = context.OQ();
      StringUtil.Uk(context.OR(), attributes, false);
      attributes.XP("UseOriginalCredentials", "true");
      AwsCredentialResolver.ApplyConnectionCredentials(attributes, connection);

      // Defaults to false, so role credentials are applied unless the option is turned on.
      bool bypassTemporaryCreds = connection.GetBoolValue("BypassTemporaryCreds", false);

      if(!bypassTemporaryCreds) {
         AwsCredentialResolver.ApplyRoleCredentials(context, connection, attributes);
      }
    }

    public string GetIdentifier() {
      string buildSession = null;
      return buildSession;
    }
  }

  public IIdentified CreateHandler() {
    return new CredentialHandler();
  }

  public IIdentified CreateAlternateHandler() {
    return null;
  }

  public bool SupportsAuthMethod(IDatabase database) {
    // The cast assumes the database is a ConnectionContext; any other IDatabase throws
    // InvalidCastException.
    bool needsRole = AwsCredentialResolver.NeedsRoleAssumption((ConnectionContext)database);
    return needsRole;
  }
}

}
