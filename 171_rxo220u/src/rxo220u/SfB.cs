/*
 * Adds one or more users to the role named by "role". The loop copies each "loginname" row, plus
 * any matching "name", "email" and "notes" rows, into indexed user slots on the conn field. A
 * single addUsersToRole call then sends all of them. On success the first user and the role name
 * are echoed as one record. A ServiceException is printed and ends the command, while an
 * AppException is rethrown; the connection is destroyed first in both cases.
 */
namespace rxo220u {
  class SfB : Command, SharePointSitesListener {
    private SharePointSitesConnection conn;
    private Connection cs;
    
    public void run(Connection con) {
      cs = con;
      conn = new SharePointSitesConnection(this);
      SharePointHelper.addConnectionProperties(con, conn);
      if (Util.isGlue()) {
        Util.fixProxies(con, null);
        conn.addConnectionProperty("UsePlatformHTTPClient=true");
      }

      // Both inputs are asserted before any user slot is filled.
      SharePointHelper.assertArray("loginname", con);
      SharePointHelper.assertConnected("role", con);

      try {
        conn.clearUsers();
        for (int i = 0; i < con.getRowCount("loginname"); i++) {
          // Cleared once before the loop, so every index holds data when the call is made.

          if (con.getRowCount("loginname") > i) {
            conn.setLoginName(i, con.get("loginname", i));
          }
          // Optional columns shorter than "loginname" leave later slots without that value.
          if (con.getRowCount("name") > i) {
            conn.setUserName(i, con.get("name", i));
          }
          if (con.getRowCount("email") > i) {
            conn.setEmail(i, con.get("email", i));
          }
          if (con.getRowCount("notes") > i) {
            conn.setNotes(i, con.get("notes", i));
          }
        }

        conn.addUsersToRole(con.getString("role"));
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

      // Echoes only slot 0.
      con.set("@affectedrows", "1");
      con.set("name", conn.getUserName(0));
      con.set("loginname", conn.getLoginName(0));
      // Email and notes fall back to "" when null; name and login name are written as returned.
      con.set("email", conn.getEmail(0) ?? "");
      con.set("notes", conn.getNotes(0) ?? "");
      con.set("role", con.getString("role") ?? "");

      con.set("Result", "True");
      con.ready();

      // The connection is released only after the record is marked ready.
      SharePointHelper.releaseConnection(con, conn);
    }

    public string getUsageString() {
      return "";
    }

    /// <summary>
    /// The interface requires these listener callbacks, but they do nothing here.
    /// </summary>
    public void printAssociateGroupSiteUser(int i, string ID) {

    }

    public void printSiteUserGroupsResult(string uppercase_ID, string uppercase_description, string uppercase_name, string uppercase_isDefaultGroup, string uppercase_ownerTitle) {
      // no-op
    }

    public void printSiteUsersResult(string file, bool onqs, string title, string node, long revision, string server) {
      // no-op
    }

    public void printSiteGroupsResult(string file, string title, bool checkedout, bool dirty, string original, string local, string type, string status) {
      // no-op
    }
  }
}
