/*
 * Sets the moderation status and comments of one list item. A single item is added with three
 * lookups holding the item ID, the status code and the comments. update then sends it with
 * "Moderate=True" set on the connection. A ServiceException is printed and the connection is
 * released, while an AppException is rethrown after the connection is destroyed.
 */
using System;

namespace rxo220u {
  class SfQ : Command, SharePointListListener {
    private Connection cs;

    public void run(Connection con) {
      cs = con;
      SharePointListConnection conn = new SharePointListConnection(this);
      SharePointHelper.addConnectionProperties(con, conn);
      if (Util.isGlue()) {
        Util.fixProxies(con, null);
        conn.config("UsePlatformHTTPClient=true");
      }

      SharePointHelper.assertConnected("list", con);
      SharePointHelper.assertConnected("itemid", con);
      SharePointHelper.assertConnected("status", con);

      conn.setList(con.getString("list"));
      conn.config("Moderate=True");

      try {
        conn.addItem();
        // The item just added is the last one, so its index is the item count minus one.
        int index = conn.getNumberOfItems() - 1;
        // Three lookups are used: 0 for ID, 1 for status and 2 for comments. Each is selected with
        // setLookup before its name and value are set.
        conn.setNewLookup(index, 3);
        conn.setLookup(index, 0);
        conn.setFieldName(index, "ID");
        conn.setFieldValue(index, con.getString("itemid"));

        // Matching is case-insensitive: "Approved" gives "0", "rejected" gives "1" and "PENDING"
        // gives "2". Any other text sets no value for lookup 1.
        String status = con.getString("status").ToLower();
        conn.setLookup(index, 1);
        conn.setFieldName(index, "_ModerationStatus");
        if (status.Equals("approved")) {
          conn.setFieldValue(index, "0");
        }
        else if (status.Equals("rejected")) {
          conn.setFieldValue(index, "1");
        }
        else if (status.Equals("pending")) {
          conn.setFieldValue(index, "2");
        }

        // Missing comments become "" before Util.unscan is applied.
        String comments = Util.unscan(Util.coalesce(con.getString("comments"), ""));
        conn.setLookup(index, 2);
        conn.setFieldName(index, "_ModerationComments");
        conn.setFieldValue(index, comments);

        conn.update();
      }
      catch (ServiceException e) {
        SharePointHelper.destroyConnection(con, conn, e);
        SharePointHelper.printException(con, e);
        SharePointHelper.releaseConnection(con, conn);
        return;
      }
      catch (AppException e) {
        SharePointHelper.destroyConnection(con, conn, e);
        throw;
      }

      // A printed service error returns above, so "result" is set to true only on success.
      SharePointHelper.releaseConnection(con, conn);

      con.set("result", "true");
      con.printInfo("Successfully performing approval item on " + con.getString("list"), null);
    }

    public string getUsageString() {
      return "";
    }

    /// <summary>
    /// The interface requires these listener callbacks, but they do nothing here.
    /// </summary>
    public void setResponseXML(string documentXML) {
      // no-op
    }

    public void saveDocumentToDisk(int i, string file) {
      // no-op
    }

    public void printNextResult(int i, string file, string title, string created) {
      // no-op
    }
  }
}
