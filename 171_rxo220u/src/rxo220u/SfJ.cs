/*
 * Creates a list from "list", "description" and "template". It then applies each optional list
 * property the caller supplied and, if "columns" is given, adds columns through the Sfc
 * subcommand. Each property is sent as its own updateList call, and the connection is released
 * after the create and after every update. Column definitions are parsed from "columns" and
 * appended to the command's parameters as indexed rows, which Sfc then reads. If any step fails
 * after the list exists, the Sfe subcommand runs with the same parameters before the error is
 * printed.
 */
using System;

namespace rxo220u {
  class SfJ : Command {
    /// <summary>
    /// Parameters of this command, extended in run by Util.addSprocDefaults. They later receive the
    /// column rows and are passed to both subcommands.
    /// </summary>
    private DataItem parameters;

    public void run(Connection con) {
      parameters = con.getParameters();
      Util.addSprocDefaults(con.getMetaValues(), parameters, false);

      // Set only after createList returns, so the catch can tell whether a list now exists.
      bool created = false;

      SharePointListsConnection conn = new SharePointListsConnection(this);
      SharePointHelper.addConnectionProperties(con, conn);
      if (Util.isGlue()) {
        Util.fixProxies(con, null);
        conn.addConnectionProperty("UsePlatformHTTPClient=true");
      }

      SharePointHelper.assertConnected("list", con);
      SharePointHelper.assertConnected("template", con);
      SharePointHelper.assertConnected("description", con);

      String list = con.getString("list");

      try {
        // A missing template falls back to "GenericList". The name goes through mapTemplate and
        // then ListTemplateTypes.fromName, and the result is passed as an int.
        conn.createList(list, con.getString("description"), (int)ListTemplateTypes.fromName(SharePointHelper.mapTemplate(SharePointHelper.getString("template", con, "GenericList"))));
        created = true;
        SharePointHelper.releaseConnection(con, conn);

        // Each property is sent only when its input is non-null, in this fixed order, one request
        // per property.
        if (!Util.isNull(con.getString("allowmultiresponses"))) {
          conn.updateList(list, "AllowMultiResponses", con.getString("allowmultiresponses"));
          SharePointHelper.releaseConnection(con, conn);
        }
        if (!Util.isNull(con.getString("direction"))) {
          conn.updateList(list, "Direction", con.getString("direction"));
          SharePointHelper.releaseConnection(con, conn);
        }
        if (!Util.isNull(con.getString("enableassignedtoemail"))) {
          conn.updateList(list, "EnableAssignedToEmail", con.getString("enableassignedtoemail"));
          SharePointHelper.releaseConnection(con, conn);
        }
        if (!Util.isNull(con.getString("enableattachments"))) {
          conn.updateList(list, "EnableAttachments", con.getString("enableattachments"));
          SharePointHelper.releaseConnection(con, conn);
        }
        if (!Util.isNull(con.getString("enablemoderation"))) {
          conn.updateList(list, "EnableModeration", con.getString("enablemoderation"));
          SharePointHelper.releaseConnection(con, conn);
        }
        if (!Util.isNull(con.getString("enableversioning"))) {
          conn.updateList(list, "EnableVersioning", con.getString("enableversioning"));
          SharePointHelper.releaseConnection(con, conn);
        }
        if (!Util.isNull(con.getString("hidden"))) {
          conn.updateList(list, "Hidden", con.getString("hidden"));
          SharePointHelper.releaseConnection(con, conn);
        }
        if (!Util.isNull(con.getString("multipledatalist"))) {
          conn.updateList(list, "MultipleDataList", con.getString("multipledatalist"));
          SharePointHelper.releaseConnection(con, conn);
        }
        if (!Util.isNull(con.getString("ordered"))) {
          conn.updateList(list, "Ordered", con.getString("ordered"));
          SharePointHelper.releaseConnection(con, conn);
        }
        if (!Util.isNull(con.getString("showuser"))) {
          conn.updateList(list, "ShowUser", con.getString("showuser"));
          SharePointHelper.releaseConnection(con, conn);
        }
        if (!Util.isNull(con.getString("columns"))) {
          // The parser receives the underlying connection from the "connection" object along with
          // the raw "columns" text.
          DataItem[] columnarray = ColumnParser.parse(((ConnectionInfo)con.getObject("connection")).getConnection(), con.getString("columns"), "", "", true, true);
          for (int i = 0; i < columnarray.Length; i++) {
            // Row i of each of the eight columns describes parsed column i, so two parsed
            // definitions add rows 0 and 1 to every name. The parser's ColumnSize value is stored
            // as MaxLength, and a missing value becomes "".
            parameters.addColumn("ColumnName", Util.coalesce(columnarray[i].getValue("ColumnName"), ""), i);
            parameters.addColumn("DisplayName", Util.coalesce(columnarray[i].getValue("DisplayName"), ""), i);
            parameters.addColumn("DefaultValue", Util.coalesce(columnarray[i].getValue("DefaultValue"), ""), i);
            parameters.addColumn("ColumnType", Util.coalesce(columnarray[i].getValue("ColumnType"), ""), i);
            parameters.addColumn("MaxLength", Util.coalesce(columnarray[i].getValue("ColumnSize"), ""), i);
            parameters.addColumn("PrimaryKey", Util.coalesce(columnarray[i].getValue("PrimaryKey"), ""), i);
            parameters.addColumn("ReadOnly", Util.coalesce(columnarray[i].getValue("ReadOnly"), ""), i);
            parameters.addColumn("Required", Util.coalesce(columnarray[i].getValue("Required"), ""), i);
          }
          // Sfc loops over the "ColumnName" rows added above and creates all the columns in one
          // request.
          con.executeSubCommand(new Sfc(), parameters);
        }
      }
      catch (Exception e) {
        // A failure before createList returned skips Sfe, since created is still false.
        if (created) {
          con.executeSubCommand(new Sfe(), parameters);
        }

        SharePointHelper.destroyConnection(con, conn, e);
        SharePointHelper.printException(con, e);
        return;
      }
      // These lines run only when every step succeeded; a caught failure returns after the
      // error is printed.
      con.set("result", "true");
      con.printInfo("Successfully created list " + con.getString("list"), null);
    }

    public string getUsageString() {
      return "";
    }
  }
}
