/*
 * Sends a minimal GET request to check that a HubSpot connection works. BuildConnectionTestRequest
 * reads the connection's test-service setting, with contacts as the default, and maps contacts,
 * events or settings to an endpoint URL and a repeat element. Where the endpoint takes a size
 * parameter it asks for a single row. It appends the OAuth access token when one is configured and
 * hands the assembled Connection attributes to RequestExecutor.
 */
using System;
using System.Web;
using System.Security.Cryptography;

namespace Formatters {
internal class ConnectionTester : OperationBase, ICommand {
    public void BuildConnectionTestRequest(ConnectionHandle context) {
      // Initialize must run before Connection is written to below.
      Initialize(context);

      IConnectionService langmgr = (IConnectionService)context.GetResource("language.service");
      ConnectorAttributes connector = langmgr.GetDefinition("_connection");

      string url = "";
      string repeat = "";
      string svc = "contacts";
      if (!HttpUtil.IsUnset(connector.GetAttr("testConnectionService"))) {
        svc = connector.GetAttr("TestConnectionService").ToLower();
      }

      // Any value other than these three leaves url empty and ends in the error below. The
      // settings endpoint gets no size parameter.
      if (svc.Equals("contacts")) {
        url = HubSpotEndpoints.urlToUseForType(HubSpotEndpoints.HubSpotObjectType.CONTACTS_RECENTLYCREATED) + "?";
        repeat = HubSpotEndpoints.xpathFromUrlType(HubSpotEndpoints.HubSpotObjectType.CONTACTS_RECENTLYCREATED);
        // Each paramnames# entry is paired with the paramvalues# entry set right after it.
        // RequestExecutor rejects a request whose two lists differ in length.
        Connection.SetAttr("paramnames#", "count");
        Connection.SetAttr("paramvalues#", "1");
      } else if (svc.Equals("events")) {
        url = HubSpotEndpoints.urlToUseForType(HubSpotEndpoints.HubSpotObjectType.ENGAGGEMENTS_RECENT) + "?";
        repeat = HubSpotEndpoints.xpathFromUrlType(HubSpotEndpoints.HubSpotObjectType.ENGAGGEMENTS_RECENT);
        Connection.SetAttr("paramnames#", "limit");
        Connection.SetAttr("paramvalues#", "1");
      } else if (svc.Equals("settings"))
            {
                url = HubSpotEndpoints.urlToUseForType(HubSpotEndpoints.HubSpotObjectType.OWNERS) + "?";
        repeat = HubSpotEndpoints.xpathFromUrlType(HubSpotEndpoints.HubSpotObjectType.OWNERS);
             }

      if (HttpUtil.IsUnset(url)) {
        throw ErrorMessages.CreateError("TestConnection", "The service specified in the Test Connection Service property is not supported. You can select Contacts, Events, Prospects, or Settings.", new object[0]);
      }

      // The token is appended after the size pair, so a contacts test carries count=1 and then
      // access_token. With its default inputs, RequestExecutor refuses to send a request that has
      // no access_token parameter.
      if (!HttpUtil.IsUnset(connector.GetAttr("OAuthAccessToken"))) {
        Connection.SetAttr("paramnames#", "access_token");
        Connection.SetAttr("paramvalues#", connector.GetAttr("OAuthAccessToken"));
      }

      Connection.SetAttr("requesttype", "GET");
      Connection.SetAttr("url", url);
      Connection.SetAttr("repeatelement", repeat);
      context.ExecuteRequest(new RequestExecutor(), Connection);
    }

    public string GetInfoXml() {
      LogBuilder sb = new LogBuilder();
      sb.AddRaw("<rsb:info                     desc='Executes a request against Hubspot.'>");
      sb.AddRaw("<input name='*'               desc='Inputs may vary depending on the request being executed.' />");
      sb.AddRaw("<output name='*'              desc='Outputs may vary depending on the request being executed.' />");
      sb.AddRaw("</rsb:info>");
      return sb.ToString();
    }
  }
}
