/*
 * Updates a document in a library, optionally from a local file, with a comment that defaults to
 * "". The remote path is split into site URL, library and file name, which set the connection
 * before update runs. Any exception is printed, and the result is set to "true" only when update
 * returns.
 */
using System;

namespace rxo220u {
  class SfV : Command, SharePointDocumentsListener {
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

      string comment = SharePointHelper.getString("comment", con, "");
      string localFile = con.getString("localFile");
      DocumentPath path = SharePointHelper.splitPath(con.getString("siteURL"), con.getString("library"), con.getString("remotefile"));

      try {
        // With no "localFile" input, update runs without a local file being set.
        if (!Util.isNull(localFile)) conn.setLocalFile(localFile);

        conn.setSiteUrl(path.SiteUrl);
        conn.setLibrary(path.Library);
        conn.update(path.FileName, comment);

        con.set("result", "true");
        con.printInfo("Successfully added the document to document library " + con.getString("library"), null);
      }
      catch (Exception e) {
        SharePointHelper.printException(con, e);
      }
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
