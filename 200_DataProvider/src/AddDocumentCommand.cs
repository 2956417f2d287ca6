using System;
using System.IO;

namespace DataProvider {

  internal class AddDocumentCommand : IIdentified, ILineWriter {

    private RequestContext context;

    /// <summary>
    /// Perform the processing on the query
    /// </summary>
    public void Accept(RequestContext context) {
      this.context = context;
      // create the soap connection
      SharePointListClient client = new SharePointListClient(this);
      RequestDispatcher.B(context, client);
      RequestDispatcher.o("library", context);
      if (StringUtil.g()) {
        StringUtil.rA(context, null);
        client.HandleRequest("UsePlatformHTTPClient=true");
      }

      try {
        client.SetLibrary(context.La("library"));
      } catch (Exception ex) {
        RequestDispatcher.F(context, (SharePointClient)client, ex);
        throw new ParseException(ex);
      }

      String localFilename = context.La("file");
      String remoteFilename = context.La("name");

      string comment = RequestDispatcher.Y("comment", context, "");

      if (StringUtil.vO(localFilename)) {
        throw SharePointMessages.CreateException("SharePoint Exception", "The local filename is invalid.", new object[0]);
      }

      if (StringUtil.vO(remoteFilename)) {
        DocumentSource fileService = (DocumentSource)context.LM("file.service");
        try {
          remoteFilename = fileService.kt(localFilename);
        } catch (IOException ex) {
          throw new ParseException(ex);
        }
      }

      try {
        client.LoadSetting(localFilename);

        // perform the operation
        client.CheckInDocument(remoteFilename, comment);

        // populate results
        RequestDispatcher.r(context, client);
        context.hS("result", "true");
        context.hZ("Successfully added the document to document library " + context.La("library"), null);
      } catch (Exception ex) {
        RequestDispatcher.F(context, (SharePointClient)client, ex);
        RequestDispatcher.F(context, ex);
      }
    }

    public string GetIdentifier() {
      String identifier = "";
      return identifier;
    }

    public void OnDocumentBegin(string a, string b, string c, string d, string e, string f, string g, bool h) {
      // don't do anything here since we don't have to worry about rows coming back
    }

    public void OnDocumentProgress(string a, string b, string c, long d, string e, string f) {
      // don't do anything here since we don't have to worry about rows coming back
    }

    public void WriteTriple(int code, string name, String message) {
      // don't do anything here since we don't have to worry about rows coming back
    }

    public void HandleSslData(byte[] buffer, string resource, string name, String mime,
          bool[] handled) {
      try {
        handled[0] = CertificateValidator.ValidateFromConnection(context, buffer, handled[0]);
      } catch (Exception) {
      }
    }
  }
}
