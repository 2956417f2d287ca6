/*
 * Creates list columns from parallel input rows; SfJ invokes it with its column parameters. One
 * item is added per "ColumnName" row. The display name falls back to the column name, each other
 * attribute is set only when its row is non-null, and every item gets field type 0. All columns go
 * out in a single createColumns call. A ServiceException from that call is printed and ends the
 * command, while an AppException is rethrown.
 */
using System;

namespace rxo220u {
  class Sfc : Command {
    public void run(Connection con) {
      SharePointListsConnection conn = new SharePointListsConnection(this);
      SharePointHelper.addConnectionProperties(con, conn);

      String list = con.getString("list");

      int columncount = con.getRowCount("ColumnName");
      for (int i = 0; i < columncount; i++) {
        String columnname = con.get("ColumnName", i);
        conn.addItem();
        int index = conn.getNumberOfItems() - 1;
        conn.setColumnName(index, columnname);
        conn.setDisplayName(index, Util.isNull(con.get("DisplayName", i)) ? columnname : con.get("DisplayName", i));

        if (!Util.isNull(con.get("DefaultValue", i))) {
          conn.setDefaultValue(index, con.get("DefaultValue", i));
        }
        if (!Util.isNull(con.get("ColumnType", i))) {
          conn.setColumnType(index, SharePointHelper.mapColumnType(con.get("ColumnType", i)));
        }
        if (!Util.isNull(con.get("MaxLength", i))) {
          // An unparsable length becomes 2000.
          int maxlength = Util.parseInt(con.get("MaxLength", i), 2000);
          conn.setMaxLength(index, maxlength);
        }
        if (!Util.isNull(con.get("PrimaryKey", i))) {
          // An unparsable value in any of the three flags becomes false.
          bool key = Util.parseBoolean(con.get("PrimaryKey", i), false);
          conn.setPrimaryKey(index, key);
        }
        if (!Util.isNull(con.get("ReadOnly", i))) {
          bool readonly2 = Util.parseBoolean(con.get("ReadOnly", i), false);
          conn.setReadOnly(index, readonly2);
        }
        if (!Util.isNull(con.get("Required", i))) {
          bool required = Util.parseBoolean(con.get("Required", i), false);
          conn.setRequired(index, required);
        }

        conn.setFieldType(index, 0);
      }

      try {
        conn.createColumns(list);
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

      con.set("Result", "Success");
      con.ready();
    }

    public string getUsageString() {
      return null;
    }
  }
}
