/*
 * Uploads the local file in "file" to the library in "library", under the name in "name" and with
 * the optional "comment" (default ""). When no name is given, it is taken from the file's path
 * through the "file.service" object in the configuration. Library and name errors are wrapped and
 * thrown, while upload errors are printed after the connection is destroyed.
 */
using System;

namespace rxo220u {
  class SRu : Command, SharePointDocumentsListener {
    private Connection cs;

    public void run(Connection con) {
      cs = con;

      SharePointConnection conn = new SharePointConnection(this);
      SharePointHelper.addConnectionProperties(con, conn);
      SharePointHelper.assertConnected("library", con);

      if (Util.isGlue()) {
        Util.fixProxies(con, null);
        conn.addConnectionProperty("UsePlatformHTTPClient=true");
      }

      // A bad library aborts the command with a WrappedException rather than a printed error.
      try {
        conn.setLibrary(con.getString("library"));
      }
      catch (Exception e) {
        SharePointHelper.destroyConnection(con, conn, e);
        throw new WrappedException(e);
      }

      string file = con.getString("file");
      string name = con.getString("name");
      string comment = SharePointHelper.getString("comment", con, "");

      // Only the local file is required; an empty name is filled in below.
      if (Util.isNull(file)) throw ExceptionFactory.createException("SharePoint Exception", "The local filename is invalid.");

      if (Util.isNull(name)) {
        FileService fileService = (FileService)con.getConfig("file.service");

        try
        {
          name = fileService.getFileNameFromPath(file);
        } 
        catch (System.IO.IOException ex) {
          throw new WrappedException(ex);
        }
      }

      try {
        conn.setLocalFile(file);
        conn.update(name, comment);

        // The release and the "true" result happen only after update returns without an exception.
        SharePointHelper.releaseConnection(con, conn);

        con.set("result", "true");
        con.printInfo("Successfully added the document to document library " + con.getString("library"), null);
      }
      catch (Exception e) {
        SharePointHelper.destroyConnection(con, conn, e);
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
