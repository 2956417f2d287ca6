using System;
using System.Runtime.CompilerServices;
using System.Web;

namespace DataProvider {
sealed class ClientExecute : IIdentified
{

  public void Accept(RequestContext context) {
    ListManager client = new ListManager(this);
    RequestDispatcher.ConfigureClient(context, client);
    // Use Platform HTTP Client only if UsePlatformHTTPClient is set and No Adonet Proxy is set.
if (StringUtil.IsPlatformHttpAvailable()) {
      StringUtil.ApplyProxy(context, null);
      client.HandleRequest("UsePlatformHTTPClient=true");
    }

    try {
      client.GetWebCollection();

      // Disconnect (for safety)
      RequestDispatcher.Disconnect(context, client);
    } catch (Exception e)
    {
      RequestDispatcher.LogClientError(context, client, e);
      RequestDispatcher.HandleError(context, e);
    }
  }

  public string GetIdentifier() {
    // Intentionally Empty
    string identifier = "";
    return identifier;
  }
}
}
