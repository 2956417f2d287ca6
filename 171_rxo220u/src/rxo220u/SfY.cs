/*
 * Adds list items in one of two modes. Without "itemcount", one item is built from the parallel
 * "name", "value" and "format" rows. With it, that many items are built, each taking field names
 * and formats from the "fieldname" and "format" rows and values from its own row of each field's
 * column. The itemCount field records which mode ran, so printNextResult can report either
 * per-item success or the new item's title. The items are sent by execute with "ReturnItems=True"
 * and this command as listener.
 */
using System;

namespace rxo220u {
  class SfY : Command, SharePointOperationListener {
    /// <summary>
    /// -1 means single-item mode; run overwrites it with the parsed "itemcount" when that input is
    /// given.
    /// </summary>
    private int itemCount = -1;

    public void run(Connection con) {
      SharePointListConnection conn = new SharePointListConnection(this);
      SharePointHelper.addConnectionProperties(con, conn);
      if (Util.isGlue()) {
        Util.fixProxies(con, null);
        conn.config("UsePlatformHTTPClient=true");
      }

      SharePointHelper.assertConnected("list", con);

      try {
        conn.setList(con.getString("list"));
        if (!Util.isNull(con.getString("continueonerror"))) conn.config("ContinueOnError=" + con.getString("continueonerror"));
      }
      catch (Exception e) {
        SharePointHelper.destroyConnection(con, conn, e);
        throw new WrappedException(e);
      }

      int cc = con.getRowCount("name");
      int vac = con.getRowCount("value");

      // The counts are compared in both modes, so 3 names with 2 values throw before anything is
      // sent.
      if (cc != vac) {
        throw ExceptionFactory.createException("SharePoint Exception", "Your parameter names and values must contain the same number of entries.");
      }

      try {
        if (!Util.isNull(con.getString("subfolder"))) conn.config("Subfolder=" + con.getString("subfolder"));

        if (!Util.isNull(con.getString("itemcount"))) {
          // Unparsable text gives -1, so the loop below adds no items.
          itemCount = Util.parseInt(con.getString("itemcount"), -1);

          // Example: itemcount 2 with fieldname rows Title and Size builds two items. Item 1 takes
          // row 1 of the Title column and row 1 of the Size column, formatted by format rows 0 and
          // 1, which default to "String".
          for (int index = 0; index < itemCount; index++) {
            conn.addItem();
            conn.setNewLookup(index, con.getRowCount("fieldname"));

            for (int i = 0; i < conn.getFieldCount(index); i++) {
              conn.setLookup(index, i);
              string fieldName = con.get("fieldname", i);
              conn.setFieldName(index, fieldName);

              // A metadata column named "attr_" plus the field name takes precedence as the value
              // source.
              if (con.getMetaValues().getColumns("attr_" + fieldName).Length > 0) {
                fieldName = "attr_" + fieldName;
              }
              String value = SharePointHelper.formatLookupValue(con.get(fieldName, index), Util.coalesce(con.get("format", i), "String"));
              conn.setFieldValue(index, value);
            }
          }
        }
        else {
          conn.addItem();

          int index = conn.getNumberOfItems() - 1;

          // Single mode uses one lookup per value row, each paired with the name and format in the
          // same row.
          conn.setNewLookup(index, vac);

          for (int i = 0; i < vac; i++) {
            String value = SharePointHelper.formatLookupValue(con.get("value", i), con.get("format", i));

            conn.setLookup(index, i);
            conn.setFieldName(index, con.get("name", i));
            conn.setFieldValue(index, value);
          }
        }

        conn.config("ReturnItems=True");

        ((SharePointOperation)conn).execute(this);
        conn.dispose();
      }
      catch (ServiceException e) {
        SharePointHelper.destroyConnection(con, conn, e);
        // In itemcount mode, a ServiceException with error code 909 is not printed; every other
        // service error is.
        if (Util.isNull(con.getString("itemcount")) || e.getErrorCode() != 909) {
          SharePointHelper.printException(con, e);
        }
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
      DataItem dataItem = con.getCurrentRecord();

      con.set("id", dataItem.getValue("ows_id"));

      // Batch mode reports success for each returned item from its "errortext" value, with the
      // error text when present.
      if (itemCount > -1) {
        if (Util.isNull(dataItem.getValue("errortext"))) {
          con.set("Success", "true");
        }
        else {
          con.set("Success", "false");
          con.set("ErrorMessage", dataItem.getValue("errortext"));
        }
      }
      else {
        con.set("title", dataItem.getValue("ows_title"));
        con.set("@affectedrows", "1");
        con.set("result", "true");
      }

      con.ready();
    }
  }
}
