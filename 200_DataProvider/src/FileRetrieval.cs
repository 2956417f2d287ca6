/*
 * Lists the versions of one file in a document library. Accept stores the context, configures a
 * SharePointListClient with this object as its callback target, requires platform HTTP support and
 * a file parameter, fetches the file's versions and commits one named row per version. The library
 * defaults to "Shared Documents". All callbacks are empty except HandleSslData, which relies on
 * the stored context.
 */
using System;
using System.Runtime.CompilerServices;
using System.Web;
using System.IO;

namespace DataProvider {
sealed class FileRetrieval : IIdentified, ILineWriter
{

  public string GetIdentifier() {
    // Intentionally Empty
    string identifier = "";
    return identifier;
  }


  // The Current Instance
  RequestContext current;

  public void Accept(RequestContext context) {
    // current is assigned first so that HandleSslData has the active context whenever it is
    // invoked.
    current = context;
    SharePointListClient client = new SharePointListClient(this);
    RequestDispatcher.ConfigureClient(context, client);

    // Without platform HTTP support the request fails here, before the library or file parameters
    // are read.
    if (!StringUtil.IsPlatformHttpAvailable())
      throw SharePointMessages.CreateException("SharePoint Exception", "This operation is not supported in the GAE platform.");
    string library = StringUtil.Coalesce(context.GetParameter("library"), "Shared Documents");

    RequestDispatcher.RequireParameter("file", context);

    client.SetLibrary(library);

    string filename = context.GetParameter("file");
    try {
      client.GetVersions(filename);

      // Disconnect (for safety)
      RequestDispatcher.Disconnect(context, client);

      for (int i = 0; i < client.GetAuthScheme(); i++) {
        context.SetOutput("comments", client.GetVersionComments(i));
        context.SetOutput("createby", client.GetVersionCreatedBy(i));
        context.SetOutput("date", client.GetVersionUrl(i));
        context.SetOutput("size", string.Empty + client.GetVersionSize(i));
        context.SetOutput("url", client.GetVersionCreatedDate(i));
        context.SetOutput("version", client.GetVersionRawDate(i));
        context.SetOutput("file", filename);
        context.SetOutput("library", library);
        context.SetOutput("id", client.GetVersionRawDate(i));
        // Each row is named from the file name and the version value, e.g. "a.docx version: 2.0"
        // when that value is "2.0".
        context.CommitNamedRow(filename + " version: " + client.GetVersionRawDate(i), null);
      }

    }
    catch (Exception e) {
      RequestDispatcher.LogClientError(context, client, e);
      RequestDispatcher.HandleError(context, e);
    }
  }

  public void OnDocumentBegin(string ServerName, string SiteName, string SourceFile, string DirectoryName,
    string siteURL, string username, string password, bool OverWriteFile) {}

  public void OnDocumentProgress(string Url, string LibraryName, string filename,
    long Size, string Directory,
    string username) { }

  public void WriteTriple(int RowNum, string FileName, string ErrorDesc) { }

  public void HandleSslData(byte[] file, string ServerName, string LibraryName,
    string DirName, bool[] OverWriteFile) {
    try {
      // The verdict is written back into the first slot of OverWriteFile, which acts as the out
      // value; an exception leaves that slot unchanged.
      OverWriteFile[0] = CertificateValidator.ValidateFromConnection(current, file, OverWriteFile[0]);
    }
    catch (Exception) {
    }
  }
}
}
