/*
 * Checks in the document named by "name" in the library given by "library", with overwrite turned
 * on, and then reports a single row whose "result" is "true". Both inputs are asserted before the
 * connection is configured. A failure during setup or check-in destroys the connection before the
 * error is printed.
 */
using System;

namespace rxo220u {
  class SRk : Command {
    public void run(Connection con) {
      SharePointConnection conn = new SharePointConnection(this);
      SharePointHelper.addConnectionProperties(con, conn);

      SharePointHelper.assertConnected("library", con);
      SharePointHelper.assertConnected("name", con);
      
      if (Util.isGlue()) {
        Util.fixProxies(con, null);
        conn.addConnectionProperty("UsePlatformHTTPClient=true");
      }

      string name;

      try {
        conn.setLibrary(con.getString("library"));
        name = con.getString("name");
        conn.setOverwrite(true);
        conn.checkIn(name);
      }
      catch (Exception e) {
        // A failed check-in is printed but not rethrown; it returns before "true" is reported.
        SharePointHelper.destroyConnection(con, conn, e);
        SharePointHelper.printException(con, e);
        return;
      }

      con.getCurrentRecord().addColumn(new Column());
      con.getCurrentRecord().addRow("*");

      con.set("result", "true");
      con.ready();
    }

    public string getUsageString() {
      return "";
    }
  }
}
