/*
 * Copies per-row inputs into a sites connection, runs it as a SharePoint operation with this
 * command as listener, and reports one result record back. The loop fills indexed slots of the
 * shared conn field from the "name", "description", "ownerlogin", "defaultlogin" and "ownertype"
 * columns. printNextResult later reads slot 0 of that same field, so run must set conn before any
 * callback. A ServiceException is printed, and an AppException is rethrown; the connection is
 * destroyed first in both cases.
 */
using System;

namespace rxo220u {
  class SRZ : Command, SharePointOperationListener {
    private SharePointSitesConnection conn;

    public void run(Connection con) {
      conn = new SharePointSitesConnection();
      SharePointHelper.addConnectionProperties(con, conn);

      if (Util.isGlue()) {
        Util.fixProxies(con, null);
        conn.addConnectionProperty("UsePlatformHTTPClient=true");
      }

      SharePointHelper.assertArray("name", con);

      try {
        // The "name" row count bounds the loop. The other columns are optional and are copied only
        // where they have a row at index i.
        for (int i = 0; i < con.getRowCount("name"); i++) {
          conn.clear();

          if (con.getRowCount("name") > i) {
            conn.setName(i, con.get("name", i));
          }

          if (con.getRowCount("description") > i) {
            conn.setDescription(i, con.get("description", i));
          }

          if (con.getRowCount("ownerlogin") > i) {
            conn.setOwnerlogin(i, con.get("ownerlogin", i));
          }

          if (con.getRowCount("defaultlogin") > i) {
            conn.setDefaultlogin(i, con.get("defaultlogin", i));
          }

          if (con.getRowCount("ownertype") > i) {
            // The comparison is case-insensitive: "User" or "USER" give 0, while any other text,
            // such as "Group" or "", gives 1.
            if (con.get("ownertype", i).ToLower().Equals("user")) {
              conn.setOwnertype(i, 0);
            }
            else {
              conn.setOwnertype(i, 1);
            }
          }
        }

        ((SharePointOperation)conn).execute(this);
        conn.dispose();
      }
      catch (ServiceException e) {
        SharePointHelper.destroyConnection(con, conn, e);
        SharePointHelper.printException(con, e);
      }
      catch (AppException e) {
        SharePointHelper.destroyConnection(con, conn, e);
        throw;
      }

      SharePointHelper.releaseConnection(con, conn);
    }

    public string getUsageString() {
      return "";
    }

    /// <summary>
    /// Listener callback that reports slot 0 only. A null name is written as "", and the other
    /// values are written as returned.
    /// </summary>
    public void printNextResult(Connection con) {
      con.set("@affectedrows", "1");
      con.set("defaultlogin", conn.getDefaultlogin(0));
      con.set("description", conn.getDescription(0));
      con.set("name", conn.getName(0) ?? "");
      con.set("ownerlogin", conn.getOwnerlogin(0));

      // Reverses the mapping in run: 0 becomes "User" and every other value becomes "Group".
      if (conn.getOwnertype(0) == 0) {
        con.set("ownertype", "User");
      }
      else {
        con.set("ownertype", "Group");
      }

      con.ready();
    }
  }
}
