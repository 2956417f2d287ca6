/*
 * Copies a document from one library to another, optionally under a new name and optionally
 * reporting the copy's column values and item ID. Source and destination are both split from the
 * same site URL input. When their site URLs differ, the file is downloaded to a temporary file and
 * uploaded; otherwise a single copyFile call is used with overwrite on. The command refuses to run
 * on the platform reported by Util.isGlue. Any failure in the copy or reporting path is printed
 * after the connection is destroyed.
 */
using System;
using System.IO;

namespace rxo220u {
  class Sfh : Command, SharePointDocumentsListener {
    private Connection cs;

    public void run(Connection con) {
      cs = con;
      SharePointConnection conn = new SharePointConnection(this);
      SharePointHelper.addConnectionProperties(con, conn);
      if (Util.isGlue()) throw ExceptionFactory.createException("SharePointException", "This operation is not supported in the GAE platform.");

      SharePointHelper.assertConnected("library", con);
      SharePointHelper.assertConnected("newlibrary", con);

      try {
        String fromurl = con.getString("siteurl");
        String sourcename = con.getString("documentname");
        // Without a new name, the copy keeps the source name.
        String destname = Util.isNull(con.getString("newdocumentname")) ? sourcename : con.getString("newdocumentname");

        DocumentPath source = SharePointHelper.splitPath(fromurl, con.getString("library"), sourcename);
        DocumentPath destination = SharePointHelper.splitPath(fromurl, con.getString("newlibrary"), destname);
        // fromurl now holds the split source site URL, which the ID lookup below reuses.
        fromurl = source.SiteUrl;
        String tourl = destination.SiteUrl;
        // One trailing slash is dropped, so "site/" and "site" compare as equal below.
        source.SiteUrl = fromurl.EndsWith("/") ? fromurl.Substring(0, fromurl.Length - 1) : fromurl;
        destination.SiteUrl = tourl.EndsWith("/") ? tourl.Substring(0, tourl.Length - 1) : tourl;

        conn.setSiteUrl(source.SiteUrl);
        conn.setLibrary(source.Library);
        // This XPath serves the cross-site path; the same-site branch replaces it.
        conn.setXPath("Envelope/Body/GetListItemsResponse/GetListItemsResult/listitems/rs:data/z:row/*/");

        if (!Util.stringEquals(source.SiteUrl, destination.SiteUrl)) {
          // A new GUID on each run keeps the temporary file name unique within the system temp
          // folder.
          String tempFile = Path.Combine(GetTempFilePath(), "EvdeFen.Temp" + Guid.NewGuid().ToString() + ".bak");
          try {
            conn.setLocalFile(tempFile);
            conn.downloadFile(source.FileName);
            conn.setSiteUrl(destination.SiteUrl);
            conn.setLibrary(destination.Library);
            conn.uploadFile(destination.FileName);
          }
          catch (Exception e) {
            SharePointHelper.destroyConnection(con, conn, e);
            // The wrapped error reaches the outer catch, which prints it.
            throw new WrappedException(e);
          }
          finally {
            FileEntry tempFileObj = new FileEntry(tempFile);
            if (tempFileObj.exists()) {
              tempFileObj.delete();
            }
          }
        }
        else {
          conn.setOverwrite(true);
          conn.setXPath("soap:Envelope/soap:Body/GetListItemsResponse/*/*/rs:data/z:row/*/");
          conn.copyFile(source.FileName, destination.Library, destination.FileName);
        }

        SharePointHelper.releaseConnection(con, conn);

        con.set("result", "true");

        // The extra output is produced only when "ReturnID" equals "true".
        if (!Util.isNull(con.getString("ReturnID")) && Util.stringEquals(con.getString("ReturnID"), "true")) {
          if (conn.response.getRowCount() > 0) {
            DataItem dataItem = conn.response.getDataItem(0);
            string[] columns = dataItem.getColumns();
            for (int i = 0; i < columns.Length; i++) {
              string column = columns[i];
              // Every column of response row 0 is copied under its own name, and "document_name"
              // is also written as "FileRef".
              if (Util.stringEquals("document_name", column))
              {
                con.set("FileRef", dataItem.getValue(column));
              }
              con.set(column, dataItem.getValue(column));
            }
          }

          try {
            // The ID lookup uses the "newlist" input as the library, together with the destination
            // name.
            DocumentPath ListParts = SharePointHelper.splitPath(fromurl, con.getString("newlist"), destname);
            conn.setLibrary(ListParts.Library);
            conn.getFileInfo(ListParts.FileName);

            if (conn.response.getRowCount() > 0) {
              con.set("ID", conn.response.getDataItem(0).getValue("ows_id"));
            }
          } 
          catch (Exception e) {
            // A failed ID lookup reports an empty ID and does not fail the copy.
            con.set("ID", "");
            SharePointHelper.destroyConnection(con, conn, e);
          }

          SharePointHelper.releaseConnection(con, conn);
        }

        con.printInfo("Successfully copied the document from document library " + con.getString("library") + " to new document library " + con.getString("newlibrary"), null);
      }
      catch (Exception e) {
        SharePointHelper.destroyConnection(con, conn, e);
        SharePointHelper.printException(con, e);
      }
    }
    /// <summary>
    /// Returns the system temporary folder from Path.GetTempPath.
    /// </summary>
    static private string GetTempFilePath() {
      string path = System.IO.Path.GetTempPath();
      return path;
    }

    public string getUsageString() {
      return "";
    }

    public void printNextResult(string id, string title, string icon, string created, string createdby, string modified, string modifiedby, bool isfolder) {
      // no-op
    }

    public void printNextResult(string id, string modified2, string modifiedby2, long filesize, string file, string serverrelativeurl) {
      // no-op
    }
  }
}
