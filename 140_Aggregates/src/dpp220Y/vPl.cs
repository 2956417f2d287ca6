/*
 * Three handlers turn SQL-style statements into service requests, using stored table and column
 * metadata and the shared parameter bag base.g. vPl answers SELECT in two phases: a Metadata pass
 * that either forwards rows or collects key XML in ids, then RequestByIds, which switches mode to
 * Lists and issues one request per collected id. Qd handles each row in both phases, holding rows
 * in pendingRows and tagging them with a paging marker. vPv sends one keyed record request. vPO
 * builds an XML document from the column values of an INSERT, UPDATE or DELETE and sends it with a
 * method name derived from the table.
 */
using System;
using evdefen.tds;
using evdefen.olap;
using System.Web;
using System.IO;
using evdefen.util;
using evdefen.odbc;
using evdefen.data;

namespace dpp220Y {
  internal partial class vPl : vPw, RT, MN {

    /// <summary>
    /// Column layout used for output rows; replaced by the first Metadata-mode row's layout and
    /// also holds the "rows@next" slot position that AppendPagingValue adds.
    /// </summary>
    private lMR rowInfo = new lMR();
    /// <summary>
    /// Lower-cased internal path to lower-cased column name, holding only columns whose name
    /// differs from their internal path.
    /// </summary>
    private lPs<string, string> internalPathMap = null;
    /// <summary>
    /// Key XML fragments built by Qd in Metadata mode; RequestByIds sends one request per entry.
    /// </summary>
    private XyE<string> ids = new XyE<string>();
    /// <summary>
    /// Key element tree read from the service schema; SetKeyPath fills the Path of leaves that map
    /// to key columns.
    /// </summary>
    private XyE<KeyNode> keyTree = new XyE<KeyNode>();
    /// <summary>
    /// Starts as Metadata and becomes Lists in RequestByIds, which changes how Qd treats each row.
    /// </summary>
    private jF mode = jF.Metadata;
    /// <summary>
    /// Parsed form of lastPagingValue for date-typed paging columns, so it is parsed only once per
    /// distinct value.
    /// </summary>
    private Hc lastDate = null;
    private string lastPagingValue = "";
    private string pagingColumn = "";
    private string tableName = "";
    /// <summary>
    /// Number of consecutive held rows sharing lastPagingValue; when it equals 1000 the paging
    /// marker uses "GreaterThan" instead of "From".
    /// </summary>
    private int sameValueCount = 0;
    /// <summary>
    /// Rows held back until a larger paging value shows their group is complete.
    /// </summary>
    private lMK<lMs> pendingRows = new lMK<lMs>();
    private int rowCount = 0;
    /// <summary>
    /// Stays 16 unless a configured paging column is found in the column list, so a key-derived
    /// paging column always takes the string comparison branch in Qd.
    /// </summary>
    private int pagingColumnType = 16;
    private bool lookupIds = false;
    private bool firstRow = true;
    private static Hc dateParser = new Hc();

    /// <summary>
    /// Validates the SELECT, resolves the table (or its parent), paging column and criteria into
    /// base.g, runs the listing request with this object as handler, then runs the by-id requests
    /// and flushes any rows still held.
    /// </summary>
    public void rE(lJZ evdefenJSON) {
      base.c = evdefenJSON;
      Y(evdefenJSON);

      // Get the query
      XTc query = (XTc)evdefenJSON.du("query");
      if (query.Y() != XcF.SELECT) {
        throw new UM("The following query is not supported: " + query.R());
      }
      tableName = query.q().n();

      // Get table metadata
      XaR knownTableMetadata = Nc.I(evdefenJSON, tableName, true);
      // The metadata's own name replaces the query name, and a non-empty parent name then replaces
      // it again, so criteria and gpobject refer to the parent table.
      this.tableName = knownTableMetadata.l();
      if (!bT.EV(knownTableMetadata.OW("OTHER:PARENT"))) {
        tableName = knownTableMetadata.OW("OTHER:PARENT");
      }
      int maximumBatchSize = 0;
      if(query.Y() == XcF.SELECT) {
        maximumBatchSize = query.H().m();
      }

      // Get the column metadata
      XFE[] cols = Nc.o(evdefenJSON, knownTableMetadata.l());

      // Get the paging column configured in the Data Model
      pagingColumn = Nc.R((XKc)cvw.q().Ay(), "pagingcolumn");

      // With no configured paging column, the first column whose XX() is true is used, or "" when
      // there is none.
      if (bT.EV(pagingColumn)) {
        // Try to set using the PK
        pagingColumn = FindPrimaryKey(cols);
      } else {
        FO columns = Nc.Y(evdefenJSON, knownTableMetadata.l());
        if (columns.s(pagingColumn)) {
          pagingColumnType = columns.B(pagingColumn);
        }
      }

      // Build the search criteria string
      vPX tableGetKeysCriteria = new vPX();
      tableGetKeysCriteria.v(tableName);
      // The criteria continue from the "rows@next" value of the request.
      tableGetKeysCriteria.Y(pagingColumn, evdefenJSON.dh("rows@next"));
      tableGetKeysCriteria.B(cols);
      tableGetKeysCriteria.Y(query.H());
      string tableGetKeysCriteriaString = tableGetKeysCriteria.m();

      bool ignoreLookupIdErrors = cvv.NV("IgnoreLookupIdErrors", true);
      // Lookup needs both the LISTISSUMMARY flag (defaulting to the current false value) and the
      // LookupIds setting.
      lookupIds = bT.la(knownTableMetadata.OW("OTHER:LISTISSUMMARY"), lookupIds) && cvv.NV("LookupIds", false);

      // Get internal path each field
      this.internalPathMap = BuildInternalPathMap(cols);

      base.g.ki("context", vPw.U(cvv, tableName));
      base.g.ki("criteria", tableGetKeysCriteriaString);
      base.g.ki("gpobject", tableName);
      string parentPath = knownTableMetadata.OW("OTHER:PARENT");

      if (!bT.EV(parentPath)) {
        BuildKeyTree(cols, parentPath);
        base.g.ki("repeatpath", knownTableMetadata.OW("other:listxpath"));
        evdefenJSON.Jh(new vdT(), base.g, this);
        this.RequestByIds(knownTableMetadata.OW("other:getbykeyxpath"), "", ignoreLookupIdErrors, maximumBatchSize, cols);
      } else {
        // There is no parent on this table.
        lookupIds = true;
        BuildKeyTree(cols, parentPath);
        base.g.ki("repeatpath", knownTableMetadata.OW("other:listxpath"));
        evdefenJSON.Jh(new vdT(), base.g, this);
        this.RequestByIds(knownTableMetadata.OW("other:getbykeyxpath"), knownTableMetadata.OW("other:itempath"), ignoreLookupIdErrors, maximumBatchSize, cols);
      }

      // Request any remaining items
      if (this.pendingRows.B() > 0) {
        // After all requests, held rows are flushed with markers when the last group reached 1000,
        // or with blank markers when fewer than 1000 rows were seen; otherwise they stay held.
        if (this.sameValueCount == 1000) {
          FlushRows(this.pendingRows.B(), false);
        }
        else if (rowCount < 1000) {
          FlushRows(this.pendingRows.B(), true);
        }
      }
    }

    /// <summary>
    /// Only when lookup is on: builds keyTree from the schema element named after the table, then
    /// attaches each key column's internal path to its leaf. A missing schema disables lookup.
    /// </summary>
    private void BuildKeyTree(XFE[] arry, string pth) {
      if (lookupIds) {
        vdl hash = (vdl)vdN.x().w("http://schemas.microsoft.com/dynamics/gp/2010/01:Get" + tableName + "ByKey");
        if (hash == null) {
          lookupIds = false;
        } else {
          foreach (vdX item in hash.d) {
            this.AddKeyNodes(this.keyTree, item, false);
          }

          // With a parent path, column metadata is reloaded for the parent so its key columns are
          // mapped.
          if (!bT.EV(pth)) {
            arry = Nc.o(this.c, pth);
          }
          // Map each key column to its node in the key tree
          foreach (XFE item in arry) {
            if (item.XX() == true) {
              // An internal path such as "CustomerKey_Id" splits into ["CustomerKey", "Id"];
              // single-segment paths are skipped.
              string[] part = bT.Vh(bT.lk(item.OW("OTHER:INTERNALPATH"), ""), "_");
              XyE<string> al = new XyE<string>();
              foreach (string n in part) {
                al.Add(n);
              }
              if (al.AP() > 1) {
                // A first segment ending in "key" (any case), or any first segment for one named
                // table, is renamed "key" so it matches the top schema node; for example ["key",
                // "Id"].
                if (al.kA(0).ToLower().EndsWith("key") || tableName.Equals("HRRequisition")) {
                  al.n(0, "key");
                }
                SetKeyPath(this.keyTree, al, bT.lk(item.OW("OTHER:INTERNALPATH"), ""));
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Mirrors the schema element chain into KeyNode lists. With blwr false a new node is created
    /// for gpPath; with true the last node already in the list is reused, so an element reached
    /// through x adds its children to that node instead of getting its own.
    /// </summary>
    private void AddKeyNodes(XyE<KeyNode> ijKl, vdX gpPath, bool blwr) {
      KeyNode itemz = null;
      if (blwr == false) {
        itemz = new KeyNode();
        itemz.Name = gpPath.g;
        itemz.Namespace = gpPath.O;
        ijKl.Add(itemz);
      }
      else {
        itemz = ijKl.kA(ijKl.AP() - 1);
      }
      if (gpPath is vdl) {
        vdl gpPathWithChildren = (vdl)gpPath;
        foreach (vdX preChild in gpPathWithChildren.d) {
          this.AddKeyNodes(itemz.Children, preChild, false);
        }
      }
      // Follows the x link recursively, attaching its content to the node just used.
      if (gpPath.x != null) {
        this.AddKeyNodes(ijKl, gpPath.x, true);
      }
    }

    /// <summary>
    /// Consumes clmn from the front, descending one tree level per matching segment, and stores
    /// path on the node reached by the last segment; clmn is emptied in the process.
    /// </summary>
    private void SetKeyPath(XyE<KeyNode> ijKl, XyE<string> clmn, string path) {
      KeyNode itemz = null;
      foreach (KeyNode child in ijKl) {
        if (bT.lS(child.Name, clmn.kA(0))) {
          itemz = child;
          clmn.RemoveAt(0);
          break;
        }
      }
      if (itemz == null) {
        // Any segment without a matching node aborts the whole query.
        throw new UM("A problem occurred while reading the metadata for " + tableName + ".");
      }
      if (clmn.AP() > 0) {
        SetKeyPath(itemz.Children, clmn, path);
      }
      else {
        itemz.Path = path;
      }
    }

    public string Qy() {
      string ch = "";
      return ch;
    }

    /// <summary>
    /// Runs only when ids were collected or a by-key path exists; switches base.g from listing
    /// criteria to per-id requests and each successful request increments the count.
    /// </summary>
    private void RequestByIds(string getkeyspath, string itempath, bool ignoreIdLookupErrors, int batchSize, XFE[] attrs) {
      if (this.ids.AP() > 0 || !bT.EV(getkeyspath)) {
        base.g.ki("repeatpath", getkeyspath);
        if (!bT.EV(itempath)) {
          base.g.ki("subrepeatpath", getkeyspath + "/" + itempath);
        }
        // Removing the criteria and setting Lists mode before the loop makes Qd treat the rows
        // that follow as list rows rather than key rows.
        base.g.Ck("criteria");
        this.mode = jF.Lists;
        if (this.ids.AP() > 0) {
          Nc.w(this.rowInfo, attrs, "OTHER:INTERNALPATH", false, null);
        }

        int lookedUpIdCount = 0;
        foreach (string id in ids) {
          base.g.ki("id", id);

          try {
            this.c.Jh(new vdE(), base.g, this);
            lookedUpIdCount++;
          } catch (HE e) {
            cvv.Lu("Request failed for Id: \r\n" + id, 1);
            if (!ignoreIdLookupErrors) {
              // A failed id is logged and skipped unless errors are not to be ignored, in which
              // case the loop stops by rethrowing.
              throw e;
            }
          }

          // A positive batch size caps the number of successful lookups; zero means no cap.
          if (lookedUpIdCount >= batchSize && batchSize > 0) {
            break;
          }
        }
      }
    }

    /// <summary>
    /// Columns without an internal path are keyed by "".
    /// </summary>
    private static lPs<string, string> BuildInternalPathMap(XFE[] attrs) {
      lPs<string, string> ht = new lPs<string, string>();
      foreach (XFE att in attrs) {
        string gpfield = bT.lk(att.OW("OTHER:INTERNALPATH"), "");
        if (!bT.lS(att.U(), gpfield)) {
          ht.g(gpfield.ToLower(), att.U().ToLower());
        }
      }
      return ht;
    }

    private static string FindPrimaryKey(XFE[] attrs) {
      string pk = "";
      foreach (XFE att in attrs) {
        if (att.XX() == true) {
          pk = att.U();
          break;
        }
      }
      return pk;
    }

    /// <summary>
    /// Forwards or holds rows in Lists mode, and in Metadata mode when lookup is off; in Metadata
    /// mode with lookup on it only turns the row into key XML.
    /// </summary>
    public void Qd(lFy row) {

      if (this.mode == jF.Lists || (lookupIds == false && this.mode == jF.Metadata)) {
        this.rowCount++;
        if (this.mode == jF.Lists) {
          Nc.v(row, this.c, rowInfo);
        }
        else if (this.firstRow) {
          // Only the first Metadata row sets the layout, copying each internal path's position
          // under its column name.
          this.firstRow = false;
          // Get a listing of the internal paths
          rowInfo = (lMR)row.Gr();
          // Re-map the internal names to the column names
          lMc dictEnum = this.internalPathMap.q();
          while (dictEnum.Gh()) {
            string internalPath = (string)dictEnum.GG();
            if (rowInfo.ContainsKey(internalPath))
              rowInfo.w(this.internalPathMap.w(internalPath), rowInfo.a(internalPath));
          } // End While
        } // End If

        this.c.PM().CA(true);
        this.c.PM().CT(rowInfo);
        bool putInChain = false;
        bool reqested = false;

        // Rows with an empty paging value are never held and go straight to c.Pu().
        string rowvalue = row.Cr(pagingColumn);
        if (!bT.EV(rowvalue)) {
          if (bT.EV(this.lastPagingValue)) {
            // Don't filter anything. This is the first row of a new dataset
            this.lastPagingValue = rowvalue;
            pendingRows.Add(row.GQ());
            this.sameValueCount++;
            putInChain = true;
          }
          else {
            // Type codes 6 and 5 are compared as parsed date-times; a row is held only when it is
            // later than the last value, so equal or earlier dates pass through unheld.
            if (pagingColumnType == 6 || pagingColumnType == 5) {
              if(lastDate == null) {
                lastDate = dateParser.o(this.lastPagingValue, "yyyy-MM-dd'T'HH:mm:ss");
              }
              Hc rowdatetime = dateParser.o(rowvalue, "yyyy-MM-dd'T'HH:mm:ss");

              // Only a result of -1 counts as the row being later.
              int firstDateObjectAboveSecondDateObject = lastDate.ST(rowdatetime);
              if(firstDateObjectAboveSecondDateObject == -1) {
                this.lastPagingValue = rowvalue;
                lastDate = rowdatetime;
                pendingRows.Add(row.GQ());
                this.sameValueCount = 1;
                putInChain = true;
                reqested = true;
              }
            } else {
              // A larger string starts a new group and a string equal to the last value joins it;
              // a smaller string is not held.
              if(bT.Vw(this.lastPagingValue, rowvalue) < 0) {
                this.lastPagingValue = rowvalue;
                pendingRows.Add(row.GQ());
                this.sameValueCount = 1;
                putInChain = true;
                reqested = true;
              } else if(bT.Vw(this.lastPagingValue, rowvalue) == 0) {
                pendingRows.Add(row.GQ());
                this.sameValueCount++;
                putInChain = true;
              }
            }
          }
        }

        // Every row gets the current paging marker, held or not.
        AppendPagingValue((lMs)row.GQ());

        if (putInChain == false) {
          this.c.Pu();
        }

        // A row that starts a new group flushes all earlier held rows; with 3 held plus the new
        // one, FlushRows(3) emits the three and keeps the new row.
        if (reqested == true) {
          // Request items during the query
          FlushRows(pendingRows.B() - 1, false);
        }
      }
      else if (lookupIds == true && this.mode == jF.Metadata) {
        this.ids.Add(BuildKeyXml(new lIb(), this.keyTree, row, "    "));
      }
    }

    /// <summary>
    /// Emits up to batchSize held rows from the front, each with either the paging marker or a
    /// blank marker, through CF then Pu, and stops early when none remain.
    /// </summary>
    private void FlushRows(int batchSize, bool ignoreUnique) {
      for (int i = 0; i < batchSize && pendingRows.B() > 0; i++) {
        lMs items = pendingRows.B(0);
        if (ignoreUnique == false) {
          AppendPagingValue(items);
        }
        else {
          PadPagingValue(items);
        }
        this.c.PM().CF(items);
        this.c.Pu();
        pendingRows.v(0);
      }
    }

    /// <summary>
    /// On the first call the marker slot is registered at the row's current v() and the marker
    /// appended; later calls pad with "" while v() is at most that slot, then pass the marker and
    /// slot to K. The marker is lastPagingValue, "|||", then "From" or "GreaterThan".
    /// </summary>
    private void AppendPagingValue(lMs items) {
      bool hasPAging = rowInfo.ContainsKey("rows@next");
      if (!hasPAging) {
        rowInfo.w("rows@next", items.v());
        items.Add(lastPagingValue + "|||" + (this.sameValueCount == 1000 ? "GreaterThan" : "From"));
      }
      else {
        int rowsize = (int)rowInfo.a("rows@next");
        while (items.v() <= rowsize) {
          items.Add("");
        }
        items.K(lastPagingValue + "|||" + (this.sameValueCount == 1000 ? "GreaterThan" : "From"), rowsize);
      }
    }

    /// <summary>
    /// Clears the marker slot with "" only when the row already reaches that slot.
    /// </summary>
    private void PadPagingValue(lMs items) {
      bool hasPAging = rowInfo.ContainsKey("rows@next");
      if (hasPAging) {
        int rowsize = (int)rowInfo.a("rows@next");
        if (rowsize <= items.v()) {
          items.K("", rowsize);
        }
      }
    }

    /// <summary>
    /// Builds one element per node with a Path from the row's value at that path, indents children
    /// two spaces deeper, and writes a parent only when its children produced text; nodes with
    /// neither are skipped.
    /// </summary>
    private string BuildKeyXml(lIb builder, XyE<KeyNode> nodes, lFy row, string indent) {
      foreach (KeyNode item in nodes) {
        if (!bT.EV(item.Path)) {
          builder.Cy(string.Format(indent + "<{0} xmlns=\"{1}\">{2}</{0}>\r\n", item.Name, item.Namespace, bT.hh(row.Cr(item.Path))));
        } else if (item.Children.AP() > 0) {
          string strItem = BuildKeyXml(new lIb(), item.Children, row, indent + "  ");
          if (!bT.EV(strItem)) {
            builder.Cy(string.Format(indent + "<{0} xmlns=\"{1}\">\r\n{2}" + indent + "</{0}>\r\n", item.Name, item.Namespace, strItem));
          }
        }
      }
      string rtrn = builder.ToString();
      return rtrn;
    }

    /// <summary>
    /// Name and Namespace come from the schema; Path is empty unless SetKeyPath assigned an
    /// internal path.
    /// </summary>
    internal sealed class KeyNode {
      public string Name = "";
      public string Path = "";
      public string Namespace = "";
      public XyE<KeyNode> Children = new XyE<KeyNode>();
    }
  }

  internal class vPv : vPw, RT {

    /// <summary>
    /// The request's id is inserted at {0}.
    /// </summary>
    private static string keyTemplate =
      "<key xmlns:b=\"http://schemas.datacontract.org/2004/07/Microsoft.Dynamics.GP\"\n" +
      "  xmlns:i=\"http://www.w3.org/2001/XMLSchema-instance\">\n" +
      "  <b:Id>{0}</b:Id>\n" +
      "</key>";

    /// <summary>
    /// Builds the key from the request id and sends it with the requested method and object name.
    /// </summary>
    public void rE(lJZ evdefenJSON) {
      Y(evdefenJSON);

      string id = bT.VI(keyTemplate, evdefenJSON.dh("id"));
      string method = evdefenJSON.dh("method");
      string table = evdefenJSON.dh("gpobject");
      base.g.ki("record", id);
      base.g.ki("gpobject", table);
      base.g.ki("method", method);
      evdefenJSON.bO(new vdI(), base.g);
    }

    public string Qy() {
      string ch = null;
      return ch;
    }
  }

  internal class vPO : vPw, RT {

    private String tableName;

    /// <summary>
    /// Checks the table supports the action, chooses the method name and wrapper element, writes
    /// the values and sends the wrapped document; any other action leaves both method and wrapper
    /// empty.
    /// </summary>
    public void rE(lJZ evdefenJSON) {
      Y(evdefenJSON);
      XcF action = cvw.Y();
      this.tableName = cvw.q().n();
      string method = "";
      XaR knownTableMetadata = Nc.I(evdefenJSON, tableName, true);
      this.tableName = knownTableMetadata.l();
      XKs<XKN> columns = cvw.q().AS();
      XKa cndtn = cvw.q().Ay();
      FO tableColumns = Nc.Y(evdefenJSON, knownTableMetadata.l());
      Oy newDocument = new Oy();
      newDocument.B(false);
      lIb temp = new lIb();
      String virtualPath = "";

      if (action == XcF.INSERT) {
        // INSERT
        if (bT.la(knownTableMetadata.OW("OTHER:SUPPORTSINSERT"), false) == false) {
          throw new HE("500", "Table does not support INSERT operations.");
        }
        // <bus_obj>/Create<bus_obj>
        method = "Create" + tableName;
        virtualPath = knownTableMetadata.OW("OTHER:CREATEOBJECTPATH");
      } else if (action == XcF.DELETE) {

        if (bT.la(knownTableMetadata.OW("OTHER:SUPPORTSDELETE"), false) == false) {
          throw new HE("500", "Table does not support DELETE operations.");
        }
        // Equality criteria become columns so the record's key values are written into the
        // document.
        verifyCriteriaColumnsWork(cndtn, columns);
        virtualPath = knownTableMetadata.OW("OTHER:DELETEOBJECTPATH");
        // <bus_obj>/Delete<bus_obj>
        method = "Delete" + tableName;

      } else if (action == XcF.UPDATE) {
        if (bT.la(knownTableMetadata.OW("OTHER:SUPPORTSUPDATE"), false) == false) {
          throw new HE("500", "Table does not support UPDATE operations.");
        }

        verifyCriteriaColumnsWork(cndtn, columns);
        virtualPath = knownTableMetadata.OW("OTHER:UPDATEOBJECTPATH");
        method = "Update" + tableName;
      }

      // Columns must be complete before this call, including those added from the criteria.
      g(newDocument, columns, tableColumns, evdefenJSON, action);

      // The document is wrapped in an element named by the configured object path.
      temp.Cy("<").Cy(virtualPath).Cy(">").Cy("\r\n");
      temp.Cy(newDocument.ToString()).Cy("\r\n");
      temp.Cy("</").Cy(virtualPath).Cy(">");

      base.g.ki("record", temp.ToString());
      base.g.ki("gpobject", tableName);
      base.g.ki("method", method);
      evdefenJSON.bO(new vdI(), base.g);
    }

    /* Writes the values of the statement's columns into the XML document,
     * each at the path configured for its table column.
     */
    protected internal static void g(Oy newDocument, XKs<XKN> columns, FO tableColumns, lJZ evdefenJSON,
      XcF action) {
      // Walk each column listed
      for (int i = 0; i < tableColumns.w(); i++) {
        XFE column = tableColumns.g(i);
        // Find out what that columns parameter was and apply the same information to the
        // XML Document
        XKN myParamater;
        using (XKE<XKN> columnenum = columns.s()) {
          while (columnenum.MoveNext()) {
            myParamater = columnenum.get_Current();
            // Only the first statement column whose name matches is used.
            if (bT.lS(column.U(), myParamater.l()) == true) {

              // Found it: what value is there and what is the XML destination
              string value = myParamater.Tr().TJ().R("");
              string name = column.U();
              string path = column.OW("");

              // Modify the path if we are performing a delete - the first segment
              // is removed.
              if (action == XcF.DELETE) {
                // The first path segment is blanked before the segments are rejoined.
                string[] xmldocid = bT.Vh(path, "/");
                xmldocid[0] = "";
                path = bT.uL("/", xmldocid, true);
              }

              // Determine if we are looking at an "aggregate" value
              if (bT.la(column.OW("OTHER:ISAGGREGATE"), false) == true) {

                // Does the value refer to a temporary table?
                if (bT.S(value, "#TEMP", true) == true) {
                  // Yes: iterate this table
                  CopyTempTableRows(newDocument, name, value, evdefenJSON);
                }
                else {
                  newDocument.s(path, value, false);
                }
              }
              else {

                // On delete, every field but BatchID is written
                if (action == XcF.DELETE) {
                  if (bT.lS(name, "BatchID") == false) {
                    newDocument.q(path, value);
                  }
                }
                else {
                  // Place inside the XML Document
                  newDocument.q(path, value);
                }
              }
              break;
            }
          }
        }
      }
    }

    /* Copies the rows of a temporary table into the XML document,
     * filling each column's path with the row index.
     */
    private static void CopyTempTableRows(Oy document, string name, string table, lJZ evdefenJSON) {
      // The text before "#TEMP", found without regard to case, names the table whose metadata
      // describes the rows.
      string tablecleaned = lIv.f(table, 0, table.ToUpper().IndexOf("#TEMP"));
      lFy[] tocopy;
      cg connection;
      try {
        connection = (cg)evdefenJSON.du("CONNECTION");
        tocopy = Xvv.f(connection.iu(), table, name, tablecleaned, false, false);
      } catch (System.Exception) {
        throw new HE("500", "Failed to get items from temp table: " + table);
      }
      FO columns = Nc.Y(evdefenJSON, tablecleaned);
      // Loops columns, then rows, then the row's column order, so each value is written once under
      // its column.
      if (tocopy.Length > 0) {
        for (int columnIndex = 0; columnIndex < columns.w(); columnIndex++) {
          XFE columnatrbute = columns.g(columnIndex);
          for (int i = 0; i < tocopy.Length; i++) {
            string[] order = tocopy[i].GJ();
            for (int j = 0; j < order.Length; j++) {
              string tempcolumnname = order[j];
              // Is this a column we want?
              if (columns.v(tempcolumnname, tempcolumnname) == false) {
                throw new HE("500", "Could not find column: " + tempcolumnname + " in table: " + tablecleaned);
              }
              // The two strings should match exactly
              if (bT.lS(tempcolumnname, columnatrbute.U()) == true) {
                // Yes - get the data
                string myDestination = columnatrbute.OW("");
                // The row index as text (0 for the first row) is applied to the column's
                // destination through bT.VI.
                myDestination = bT.VI(myDestination, string.Concat(i));
                string myNewValue = tocopy[i].Cr(tempcolumnname);
                document.q(myDestination, myNewValue);
              }
            }
          }
        }
      }
    }

    /* Adds the columns compared for equality in the criteria of a DELETE or
     * UPDATE to the column list. Recurses through AND conditions.
     */
    private void verifyCriteriaColumnsWork(XKc cdrn, XKs<XKN> columns) {
      // Conditions other than AND and single comparisons, including OR, add nothing.
      if (cdrn is XKM) {
        XKM logical = (XKM)cdrn;
        XEZ op = logical.g();
        if (op == XEZ.AND) {
          verifyCriteriaColumnsWork(logical.o(), columns);
          verifyCriteriaColumnsWork(logical.f(), columns);
        }
      } else if (cdrn is XKZ) {
        XKZ comparison = (XKZ)cdrn;
        // Only a column compared with EQUALS to an XcN operand is added.
        if (comparison.t() is XEK && comparison.K() == XsH.EQUALS &&
          comparison.j() is XcN) {
          XEK column = new XEK((((XEK)comparison.t()).l()), (XcN)comparison.j());
          columns.Add(column);
        }
      }
    }

    public string Qy() {
      string ch = null;
      return ch;
    }
  }
}
