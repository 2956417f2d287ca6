/*
 * Creates a named folder in a document library through a SharePointListClient, taking the library
 * and name from the request context; WriteSuccess then records Success as true, or as false after
 * any exception.
 */
using System;

namespace DataProvider {

  internal class CreateFolderCommand : IIdentified {

    public void Accept(RequestContext context) {
      // create the soap connection
      SharePointListClient client = new SharePointListClient(this);
      RequestDispatcher.B(context, client);
      if (StringUtil.g()) {
        StringUtil.rA(context, null);
        client.HandleRequest("UsePlatformHTTPClient=true");
      }
      try {
        // set the library name
        client.SetLibrary(context.La("library"));
        string name = context.La("name");
        client.SetDeferred(true);
        client.CreateFolder(name);
        WriteSuccess(context, true);
      } catch (Exception ex) {
        RequestDispatcher.F(context, (SharePointClient)client, ex);
        RequestDispatcher.F(context, ex);
        WriteSuccess(context, false);
      }
    }

    private void WriteSuccess(RequestContext context, bool success) {
      context.hS("Success", success ? "true" : "false");
      context.Oh();
    }

    public string GetIdentifier() {
      String identifier = "";
      return identifier;
    }
  }
}
