/*
 * Creates site roles from the "name" input rows, with optional "description" and "permissions"
 * rows. It fills indexed role slots and sends them in one createRoles call. printNextResult turns
 * a result record into output by adding "@affectedrows" and a "name" column for each column
 * returned for "*name". A ServiceException is printed rather than thrown, and an AppException is
 * rethrown after the connection is destroyed.
 */
namespace rxo220u {
  class SfS : Command, SharePointOperationListener {
    private SharePointSitesConnection conn;
    private Connection cs;

    public void run(Connection con) {
      cs = con;
      conn = new SharePointSitesConnection();
      SharePointHelper.addConnectionProperties(con, conn);

      if (Util.isGlue()) {
        Util.fixProxies(con, null);
        conn.addConnectionProperty("UsePlatformHTTPClient=true");
      }

      SharePointHelper.assertArray("name", con);

      try {
        // Cleared once before filling, so every slot set in the loop reaches createRoles.
        conn.clearRoles();

        for (int i = 0; i < con.getRowCount("name"); i++) {
          if (con.getRowCount("name") > i) {
            conn.setRoleName(i, con.get("name", i));
          }
          if (con.getRowCount("description") > i) {
            conn.setRoleDescription(i, con.get("description", i));
          }
          if (con.getRowCount("permissions") > i) {
            // Each permissions value is parsed as a long with Util.parseLong.
            conn.setPermissions(i, Util.parseLong(con.get("permissions", i)));
          }
        }

        conn.createRoles();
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

    public void printNextResult(Connection con) {
      DataItem row = con.getCurrentRecord();

      row.addColumn("@affectedrows", "1");

      string[] columns = con.getCurrentRecord().getColumns("*name");
      for (int i = 0; i < columns.Length; i++) {
        string columnname = columns[i];
        // Each matched column's value is appended under "name", so two matches add two "name"
        // columns.
        row.addColumn("name", row.getValue(columnname));
      }

      con.ready();
    }
  }
}
