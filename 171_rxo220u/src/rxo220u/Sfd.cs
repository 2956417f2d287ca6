/*
 * Creates a view on a list from "name", "list", "fields", "isdefault", "query" and "type". On
 * success it echoes the view's ID and settings as read back from the connection. An unparsable
 * "isdefault" means false, and a missing "type" means "HTML". Any failure destroys the connection
 * and prints the error.
 */
using System;

namespace rxo220u {
  class Sfd : Command, SharePointViewsListener {
    private Connection cs;

    public void run(Connection con) {
      cs = con;
      SharePointManageViewConnection conn = new SharePointManageViewConnection(this);
      SharePointHelper.addConnectionProperties(con, conn);
      if (Util.isGlue()) {
        Util.fixProxies(con, null);
        conn.addConnectionProperty("UsePlatformHTTPClient=true");
      }

      SharePointHelper.assertConnected("name", con);
      SharePointHelper.assertConnected("list", con);

      conn.setList(con.getString("list"));
      conn.setViewName(con.getString("name"));
      conn.setViewFields(con.getString("fields"));
      conn.setDefaultView(Util.parseBoolean(con.getString("isdefault"), false));
      conn.setQuery(con.getString("query"));
      conn.setViewType(SharePointHelper.getString("type", con, "HTML"));

      try {
        conn.createView();

        // The connection is released before the echoed values are read from conn.
        SharePointHelper.releaseConnection(con, conn);

        con.set("@affectedrows", "1");
        con.set("result", "true");
        con.set("viewid", conn.getViewID());
        con.set("name", conn.getViewName());
        con.set("list", conn.getList());
        con.set("fields", conn.getViewFields());
        // Concatenation turns the bool into "True" or "False".
        con.set("isdefault", "" + conn.getDefaultView());
        con.set("query", conn.getQuery());
        con.set("type", conn.getViewType());
        con.printInfo("Successfully added the view to list " + con.getString("list"), null);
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
    public void printDocumentResult(int i, string documentXML) {
      // no-op
    }

    public void printViewsResult(string file, string checkedout, string checkinversion, string modified, bool isdefault) {
      // no-op
    }
  }
}
