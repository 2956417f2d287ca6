/*
 * Checks out a document, locating it by splitting "siteURL", "library" and "remotefile" into site
 * URL, library and file name. The result is "true" only when checkOut returns; any exception is
 * printed instead.
 */
using System;

namespace rxo220u {
  class SfX : Command, SharePointDocumentsListener {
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

      DocumentPath path = SharePointHelper.splitPath(con.getString("siteURL"), con.getString("library"), con.getString("remotefile"));

      try {
        conn.setSiteUrl(path.SiteUrl);
        conn.setLibrary(path.Library);
        conn.checkOut(path.FileName);

        con.set("result", "true");
        con.printInfo("Successfully check outs the document from document library " + con.getString("library"), null);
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
