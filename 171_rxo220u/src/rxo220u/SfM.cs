/*
 * Deletes a document or folder from a library. The site URL, library and path inputs are split
 * into a DocumentPath, whose parts set the connection before deleteFile runs. On success the
 * connection is released and an "rss:guid" of library and path is reported. A ServiceException is
 * printed and ends the command, and an AppException is rethrown after the connection is destroyed.
 */
namespace rxo220u {
  class SfM : Command, SharePointDocumentsListener {
    private Connection cs;

    public void run(Connection con) {
      cs = con;
      SharePointConnection conn = new SharePointConnection(this);
      SharePointHelper.addConnectionProperties(con, conn);
      if (Util.isGlue()) {
        Util.fixProxies(con, null);
        conn.addConnectionProperty("UsePlatformHTTPClient=true");
      }

      SharePointHelper.assertConnected("library", con);

      DocumentPath path = SharePointHelper.splitPath(con.getString("siteurl"), con.getString("library"), con.getString("path"));

      try {
        conn.setSiteUrl(path.SiteUrl);
        conn.setLibrary(path.Library);
        conn.deleteFile(path.FileName);
      }
      catch (ServiceException e) {
        SharePointHelper.destroyConnection(con, conn, e);
        SharePointHelper.printException(con, e);
        return;
      }
      catch (AppException e) {
        SharePointHelper.destroyConnection(con, conn, e);
        throw;
      }

      SharePointHelper.releaseConnection(con, conn);

      // The guid joins the raw inputs, not the split path: library "Docs" and path "a/b.txt" give
      // "Docs/a/b.txt".
      con.set("rss:guid", con.getString("library") + "/" + con.getString("path"));

      con.set("result", "true");
      con.printInfo("Successfully deleted document (or folder) from the document library " + con.getString("library"), null);
    }

    public string getUsageString() {
      return "";
    }

    /// <summary>
    /// The interface requires these listener callbacks, but they do nothing here.
    /// </summary>
    public void printNextResult(string id, string title, string icon, string created, string createdby, string modified, string modifiedby, bool isfolder) {
      // no-op
    }

    public void printNextResult(string id, string modified2, string modifiedby2, long filesize, string file, string serverrelativeurl) {
      // no-op
    }
  }
}
