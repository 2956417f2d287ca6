/*
 * Handlers for list operations: a paged and limited select, an update, view operations, session
 * cookie retrieval and taxonomy term lookup, plus a static registry of operation keys and a
 * wrapper that forwards to an inner instance. Each handler's IP receives the request, puts
 * attributes on cgl, and passes a sub-operation to ux with itself as the record receiver. Records
 * reaching Iw are added to J, which the handler clears before each ux call and walks afterwards.
 * The select handler runs three such steps in order (tables, then columns, then items) and keeps a
 * static row count across calls for paging.
 */
using System;
using System.Resources;
using System.Data.Odbc;
using System.Data.OleDb;
using System.Data.SqlTypes;
using rsb.adoops;
using rsb.adoops.requests;
using rso150;
using rso150G;
using evdefen;
using csscr;
using csscr.csda;
namespace rso150G {
  /// <summary>
  /// Select handler that resolves the list's internal name, maps each column's internal name to its
  /// output names and data types, fetches items in pages, and writes one value per output column
  /// for each item.
  /// </summary>
  internal class MXM : MJX, AJ, JB {
    /// <summary>
    /// Row cap taken from the query's limit attribute; -1 means no cap.
    /// </summary>
    private int limit = -1;
    /// <summary>
    /// Static, so every MXM instance shares it, and it carries across paged calls; it is reset to
    /// zero only when cgl has no rows@next value according to MGL.KY.
    /// </summary>
    private static int rowsRead;
    /// <summary>
    /// Keyed by lowercased internal column name; each entry holds the output column names that
    /// share that internal name, in the same order as the matching entry in columnTypes.
    /// </summary>
    private MLt columnNames = new MLt();
    private MLt columnTypes = new MLt();
    /// <summary>
    /// Set when the matched table's base template is Events; it switches c() from writing a
    /// continuation marker to checking whether a page came back full.
    /// </summary>
    internal bool isEventsList = false;
    /// <summary>
    /// The ux steps must run in this order: the table lookup fills list, the column lookup fills
    /// the name and type maps, and only then is the item query built from both.
    /// </summary>
    public void IP(Mww request) {
      g(request);
      Msz language = (Msz)request.HF("language.service");
      MQL query = language.FR("_query");
      MQL connection = language.FR("_connection");
      cgl.SetAttr("connectionobject", connection.GetAttr("connectionobject"));
      cgl.SetAttr("tablename", request.HY("table"));
      this.J.Clear();
      ((Mwe)request).ux(new rso150G.Ah(), cgl, this);
      for (int j = 0; j < this.J.k(); j++) {
        Mwn table = (Mwn)this.J.g(j);
        // The display name is compared case-insensitively with the request's Table value; the
        // first match supplies the internal name used for both list and query:table.
        bool matches = table.p("tablename").ToLower().Equals(request.HY("Table").ToLower());
        if (matches) {
          cgl.SetAttr("list", table.p("internaltablename"));
          cgl.SetAttr("query:table", table.p("internaltablename"));
          if (table.p("basetemplate").Equals("Events")) {
            cgl.SetAttr("expandrecurrence", "True");
            isEventsList = true;
          }
          break;
        }
      }
      // When the table loop set no list, the requested table name is used as given for list and
      // query:table.
      bool v = !MGL.KY(cgl.GetAttr("list"));
      if (!v) {
        cgl.SetAttr("list", request.HY("Table"));
        cgl.SetAttr("query:table", request.HY("Table"));
      }
      v = MGL.KY(request.HY("id"));
      if (!v) {
        cgl.SetAttr("rec:id", request.HY("id"));
      }
      this.J.Clear();
      ((Mwe)request).ux(new rso150G.AO(), cgl, this);
      // query may be null; the null check short-circuits, so limit then stays -1.
      v = query == null || MGL.KY(query.GetAttr("limit"));
      if (!v) {
        limit = MGL.Yp(query.GetAttr("limit"));
      }
      // A rows@next value carries on from the previous page through itemmarker; without one this
      // is a fresh select, so the shared row count starts over.
      v = MGL.KY(cgl.GetAttr("rows@next"));
      if (!v) {
        cgl.SetAttr("itemmarker", cgl.GetAttr("rows@next"));
      } else {
        rso150G.MXM.rowsRead = 0;
      }
      // When an earlier page already reached the limit, no item query is sent and no rows are
      // produced.
      v = limit <= -1 || rso150G.MXM.rowsRead < limit;
      if (v) {
        for (int j = 0; j < this.J.k(); j++) {
          Mwn column = (Mwn)this.J.g(j);
          string internalName = MGL.n(column.p("internalcolumnname"), column.p("columnname"));
          MLf names;
          MLf types;
          // Several columns can share one internal name; each gets its own name and type entry, so
          // one returned attribute later fills all of them.
          if (columnNames.ContainsKey(internalName.ToLower())) {
            names = (MLf)columnNames.r(internalName.ToLower());
            types = (MLf)columnTypes.r(internalName.ToLower());
            names.Add(column.p("columnname"));
            types.Add(column.p("DataSourceDataType"));
          } else {
            names = new MLf();
            types = new MLf();
            names.Add(column.p("columnname"));
            types.Add(column.p("DataSourceDataType"));
            columnNames.k(internalName.ToLower(), names);
            columnTypes.k(internalName.ToLower(), types);
          }
          cgl.SetAttr("internalname#", internalName);
        }
        cgl.SetAttr("fields", query.GetAttr("SelectColumns"));
        // A CAMLQuery given on the request takes priority over the one on the query.
        v = MGL.KY(request.HY("CAMLQuery"));
        if (!v) {
          cgl.SetAttr("filter", request.HY("CAMLQuery"));
        } else {
          cgl.SetAttr("filter", query.GetAttr("CAMLQuery"));
        }
        v = MGL.KY(request.HY("QueryOptions"));
        if (!v) {
          cgl.SetAttr("queryoptions", request.HY("QueryOptions"));
        }
        v = MGL.KY(connection.GetAttr("pagesize"));
        if (!v) {
          int maxResults = MGL.Yp(connection.GetAttr("pagesize"));
          // The page size is cut so the fetch can't pass the limit. Example: limit 250, rowsRead
          // 200, pagesize 100 gives 200 + 100 > 250, so maxresults becomes 50.
          v = limit <= -1 || !(rso150G.MXM.rowsRead + maxResults > limit);
          if (!v) {
            maxResults = limit - rso150G.MXM.rowsRead;
          }
          cgl.SetAttr("maxresults", maxResults + "");
        }
        this.J.Clear();
        ((Mwe)request).ux(new rso150G.MOJ(), cgl, this);
        this.c();
      }
    }
    /// <summary>
    /// Walks the fetched items in J, turns each mapped attribute into values for every output
    /// column bound to it, and counts rows toward the limit.
    /// </summary>
    public void c() {
      Msz language = (Msz)N.HF("language.service");
      MQL connection = language.FR("_connection");
      // Used only by the Events-list full-page check; a pagesize attribute on the connection
      // replaces it.
      int pageSize = 1000;
      bool limitReached = false;
      // Both flags default to true, so lookup and ID columns are split unless the connection turns
      // them off.
      bool createMultiLookupIds = MGL.t(connection.GetAttr("createmultilookupidcolumns"), true);
      bool createIds = MGL.t(connection.GetAttr("createidcolumns"), true);
      bool v = MGL.KY(connection.GetAttr("pagesize"));
      if (!v) {
        pageSize = MGL.Yp(connection.GetAttr("pagesize"));
      }
      for (int row = 0; row < this.J.k() && !limitReached; row++) {
        Mwn item = (Mwn)this.J.g(row);
        MLf attributes = item.b("");
        for (int q = 0; q < attributes.k(); q++) {
          string attribute = (string)attributes.U(q);
          attribute = csscr.Mds.k(attribute, 4);
          // Attributes with no entry in columnNames are skipped, so only columns found by the
          // column step are written.
          if (!columnNames.ContainsKey(attribute)) {
            continue;
          }
          MLf names = (MLf)columnNames.r(attribute);
          MLf types = (MLf)columnTypes.r(attribute);
          string rawValue = item.p(attribute);
          // Each output column starts again from the unmodified attribute value, so changes made
          // for one data type don't reach the next column.
          for (int index = 0; index < types.k(); index++) {
            string columnName = (string)names.g(index);
            string dataType = (string)types.g(index);
            dataType = dataType.ToLower();
            string value = rawValue;
            // Calculated and computed values have their type prefixes removed; a value that starts
            // with error;# ends the loop, so this column and any later ones sharing the attribute
            // get no value for this item.
            v = !dataType.StartsWith("calculated") && !dataType.StartsWith("computed");
            if (!v) {
              value = value.Replace("datetime;#", "");
              value = value.Replace("boolean;#", "");
              value = value.Replace("float;#", "");
              value = value.Replace("string;#", "");
              if (value.StartsWith("error;#")) {
                break;
              }
            } else {
              // Lookup, user and taxonomy columns, and multi-value lookups when both flags are on,
              // keep the part after the first ;#. A separator at position 0 or no separator leaves
              // the value as it is.
              v = (!createIds || !createMultiLookupIds || !dataType.Equals("lookupmulti")) && (!dataType.Equals("lookup") && !dataType.Equals("user")) && !dataType.Equals("taxonomyfieldtype");
              if (!v) {
                if (value.IndexOf(";#") > 0) {
                  value = csscr.Mds.k(value, value.IndexOf(";#") + 2);
                }
              } else {
                // With createIds on, the _id variants keep the part before the first ;#; with it
                // off they pass through unchanged.
                v = !createIds || !dataType.Equals("user_id") && !dataType.Equals("lookup_id") && !dataType.Equals("taxonomyfieldtype_id") && !dataType.Equals("lookupmulti_id");
                if (!v) {
                  if (value.IndexOf(";#") > 0) {
                    value = csscr.Mds.W(value, 0, value.IndexOf(";#"));
                  }
                }
              }
            }
            N.Yq(MGL.Kg(columnName), value);
            this.SetDerivedColumns(MGL.Kg(columnName), value);
          }
        }
        // The check reads rowsRead before this row's increment, and the outer loop condition stops
        // iteration after the row on which it fails.
        v = limit <= -1 || rso150G.MXM.rowsRead < limit;
        if (!v) {
          limitReached = true;
        }
        if (!limitReached) {
          // Events lists write no rows@next marker, so their results never continue into a later
          // page.
          if (!isEventsList) {
            N.Yq("rows@next", item.p("itemmarker"));
          } else {
            // A page exactly as long as pageSize throws, unless the limit has been reached.
            // Example: pageSize 1000, limit -1, row 999 gives 1000 == 1000 and throws; with limit
            // 1000 it does not.
            v = limit > 0 && row + 1 >= limit || !(pageSize == row + 1);
            if (!v) {
              throw MVd.f("SharePoint Exception", "There may be additional results to return that were missed by the query. Specify a higher page size to get all results.", new object[0]);
            }
          }
        }
        rso150G.MXM.rowsRead++;
        N.Fo();
      }
    }
    /// <summary>
    /// Adds friendlier output columns for a few system fields. Names are matched in lower case, but
    /// moderation values must equal 0, 1 or 2 exactly; any other value adds no moderationstatus.
    /// </summary>
    private void SetDerivedColumns(string columnName, string value) {
      string name = columnName.ToLower();
      bool h = !name.Equals("editor");
      if (!h) {
        N.Yq("modifiedby", n(value));
      } else {
        h = !name.Equals("author");
        if (!h) {
          N.Yq("createdby", n(value));
        } else {
          h = !name.Equals("_uiversionstring");
          if (!h) {
            N.Yq("version", value);
          } else {
            h = !name.Equals("encodedabsurl");
            if (!h) {
              N.Yq("absurl", value);
            } else {
              h = !name.Equals("_moderationstatus");
              if (!h) {
                h = !value.Equals("0");
                if (!h) {
                  N.Yq("moderationstatus", "Approved");
                } else {
                  h = !value.Equals("1");
                  if (!h) {
                    N.Yq("moderationstatus", "Rejected");
                  } else {
                    h = !value.Equals("2");
                    if (!h) {
                      N.Yq("moderationstatus", "Pending");
                    }
                  }
                }
              }
            }
          }
        }
      }
    }
    /// <summary>
    /// Returns a fixed info block assembled from the lines below.
    /// </summary>
    public string Ya() {
      MdQ info = new MdQ();
      info.Ha("<rsb:info                     desc='Executes a stored procedure.'>");
      info.Ha("<input name='*'               desc='Inputs may vary for various operations.' />");
      info.Ha("<output name='id'             desc='Id of the returned entity.' />");
      info.Ha("<output name='*'              desc='Entities may be returned with many values.' />");
      info.Ha("</rsb:info>");
      string result = info.ToString();
      return result;
    }
    public void Iw(MQL record) {
      Mwn item = ((MQd)record).c();
      this.J.Add(item);
    }
  }
  /// <summary>
  /// Update handler that resolves the list's internal name and columns, then sends name, value and
  /// format triples along with the item id.
  /// </summary>
  internal class MXr : MJX, AJ, JB {
    public void IP(Mww request) {
      g(request);
      string operation = "spsUpdate";
      Msz language = (Msz)request.HF("language.service");
      MQL query = language.FR("_query");
      MQL connection = language.FR("_connection");
      string itemId = "";
      string table = request.HY("table");
      // A missing table throws before any lookup is made.
      bool v = !(table == null);
      if (!v) {
        throw MVd.f("Update", "The list must be specified.", new object[0]);
      }
      bool handled = this.U(operation, this);
      if (!handled) {
        MQL input = request.FY();
        input.SetAttr("connectionobject", connection.GetAttr("connectionobject"));
        input.SetAttr("tablename", table);
        input.SetAttr("query:table", table);
        MQL[] tables = ((Mwe)request).YC(new rso150G.Ah(), input);
        string listName = null;
        // If no table name matches, listName stays null and list is set to null.
        for (int t = 0; t < tables.Length; t++) {
          MQL entry = tables[t];
          if (entry.GetAttr("tablename").ToLower().Equals(table.ToLower())) {
            listName = entry.GetAttr("internaltablename");
            break;
          }
        }
        cgl.SetAttr("list", listName);
        MQL[] columns = ((Mwe)request).YC(new rso150G.AO(), input);
        for (int t = 0; t < columns.Length; t++) {
          MQL column = columns[t];
          string columnName = column.GetAttr("ColumnName");
          string inputName = MGL.Kg(columnName);
          // Writable columns with an input value are staged as update fields. Read-only columns
          // and columns without input are looked at only as possible keys.
          v = MhJ.y(column.GetAttr("IsReadOnly")) || request.HY(inputName) == null;
          if (!v) {
            cgl.SetAttr("name#", column.GetAttr("internalcolumnname"));
            cgl.SetAttr("value#", request.HY(inputName));
            cgl.SetAttr("format#", column.GetAttr("systemdatatype"));
          } else {
            // A key column other than FileRef that falls into this branch must have an input
            // value, which becomes the item id; otherwise the update throws, naming the column and
            // table.
            v = !MGL.t(column.GetAttr("iskey"), false) || columnName.Equals("FileRef");
            if (!v) {
              v = request.HY(inputName) == null;
              if (!v) {
                itemId = request.HY(inputName);
              } else {
                throw MVd.f("Update", "Specify the {0} column  to update data in the {1} table.", new object[] { columnName, table });
              }
            }
          }
        }
        cgl.SetAttr("itemid", itemId);
        ((Mwe)request).YT(new MVB(), cgl);
      } else {
        V(this.J);
      }
    }
    public string Ya() {
      MdQ info = new MdQ();
      info.Ha("<rsb:info                     desc='Updates a SharePoint list.'>");
      info.Ha("<input name='Id'              desc='The Id of the list item to be updated.' />");
      info.Ha("<input name='*'               desc='Other columns that need to be updated.' />");
      info.Ha("<output name='*'              desc='The Id and other results from the update.' />");
      info.Ha("</rsb:info>");
      string result = info.ToString();
      return result;
    }
    public void Iw(MQL record) {
      Mwn item = ((MQd)record).c();
      this.J.Add(item);
    }
  }
  internal class MXs : MJX, AJ, JB {
    /// <summary>
    /// Maps a view operation name to a new handler instance by exact, case-sensitive match. An
    /// unmapped name throws MwL, and a null name throws NullReferenceException when Equals is
    /// called on it.
    /// </summary>
    public static AJ f(string operationName) {
      AJ operation = null;
      bool h = !operationName.Equals("spsListViews");
      if (!h) {
        operation = new rso150G.MVL();
      } else {
        h = !operationName.Equals("spsAddView");
        if (!h) {
          operation = new rso150G.MXX();
        } else {
          h = !operationName.Equals("spsUpdateView");
          if (!h) {
            operation = new rso150G.MVn();
          } else {
            h = !operationName.Equals("spsDeleteView");
            if (!h) {
              operation = new rso150G.MOI();
            } else {
              throw new MwL("operation", "The operation [" + operationName + "] has not been mapped.");
            }
          }
        }
      }
      return operation;
    }
    private int limit = -1;
    public void IP(Mww request) {
      g(request);
      string operationName = request.HY("operationname");
      cgl.SetAttr("nextpage", cgl.GetAttr("rows@next"));
      bool v = MGL.KY(request.HY("id"));
      if (!v) {
        // The id must split on | into exactly two parts, list then view id; any other count
        // throws.
        string[] idParts = MGL.mX(request.HY("id"), "|");
        v = idParts.Length == 2;
        if (!v) {
          throw MVd.f("SharePoint Exception", "Invalid Id.", new object[0]);
        }
        cgl.SetAttr("list", idParts[0]);
        cgl.SetAttr("viewid", idParts[1]);
      }
      this.J.Clear();
      ((Mwe)request).ux(rso150G.MXs.f(operationName), cgl, this);
      Msz language = (Msz)request.HF("language.service");
      MQL query = language.FR("_query");
      v = query == null || MGL.KY(query.GetAttr("limit"));
      if (!v) {
        limit = MGL.Yp(query.GetAttr("limit"));
      }
      this.c();
    }
    /// <summary>
    /// Writes each returned view as a row whose sps:id joins list and viewid with |, the form IP
    /// splits apart again.
    /// </summary>
    public void c() {
      for (int index = 0; index < this.J.k(); index++) {
        Mwn item = (Mwn)this.J.g(index);
        Mwn row = ((MQd)N.Fu()).c();
        row.n(item.V());
        N.Yq("sps:id", item.p("list") + "|" + item.p("viewid"));
        N.Fo();
      }
    }
    public string Ya() {
      MdQ info = new MdQ();
      info.Ha("<rsb:info                     desc='Executes a stored procedure.'>");
      info.Ha("<input name='operationname'   desc='The name of the operation being executed.' required='true' />");
      info.Ha("<input name='*'               desc='Inputs may vary for various operations.' />");
      info.Ha("<output name='id'             desc='Id of the returned entity.' />");
      info.Ha("<output name='*'              desc='Entities may be returned with many values.' />");
      info.Ha("</rsb:info>");
      string result = info.ToString();
      return result;
    }
    public void Iw(MQL record) {
      Mwn item = ((MQd)record).c();
      this.J.Add(item);
    }
  }
  internal class MXy : JB {
    public string O;
    public string P;
    private MLf results = new MLf();
    /// <summary>
    /// Runs the MOu operation and reads only the first returned record. When there is a cookie it
    /// goes into O and is stored on the connection. Results are cleared at the end, so each call
    /// starts empty.
    /// </summary>
    public void D(Mww request, MQL input) {
      Msz language = (Msz)request.HF("language.service");
      MQL connection = language.FR("_connection");
      ((Mwe)request).ux(new rso150.N.MOu(), input, this);
      bool h = results.k() <= 0;
      if (!h) {
        Mwn item = (Mwn)results.g(0);
        h = item.U("cookie") <= 0;
        if (!h) {
          this.O = item.p("cookie");
          connection.SetAttr("_persist_cookie", this.O);
        }
        h = item.U("expires") <= 0;
        if (!h) {
          P = item.p("expires");
          connection.SetAttr("_persist_expires", P);
        } else {
          // When no expiry comes back, the default is one day from now, written as whole minutes
          // since 1 January 1970. For example, a time exactly 20,000 days after that date gives
          // 28,800,000 minutes.
          System.DateTime date = System.DateTime.UtcNow;
          date = date.AddDays(1);
          long ticks = date.Ticks;
          date = new System.DateTime(1970, 1, 1);
          long minutes = (long)System.TimeSpan.FromTicks(ticks - date.Ticks).TotalMinutes;
          P = minutes + "";
          connection.SetAttr("_persist_expires", P + "");
        }
      }
      results.Clear();
    }
    public void Iw(MQL record) {
      Mwn item = ((MQd)record).c();
      results.Add(item);
    }
  }
  internal class MXw : MJX, AJ, JB {
    /// <summary>
    /// Finds the taxonomy field whose sps:name matches columnname case-insensitively, takes its
    /// term store, term set and anchor ids, then queries terms.
    /// </summary>
    public void IP(Mww request) {
      g(request);
      string columnName = request.HY("columnname");
      this.J.Clear();
      ((Mwe)request).ux(new rso150G.MOB(), cgl, this);
      string termStoreId = "";
      string termSetId = "";
      string anchorId = "";
      for (int j = 0; j < this.J.k(); j++) {
        Mwn field = (Mwn)this.J.g(j);
        bool matches = field.p("sps:name").ToLower().Equals(columnName.ToLower());
        if (matches) {
          if (!MGL.KY(field.p("sps:termstoreid"))) {
            termStoreId = field.p("sps:termstoreid");
          }
          if (!MGL.KY(field.p("sps:termsetid"))) {
            termSetId = field.p("sps:termsetid");
          }
          if (!MGL.KY(field.p("sps:anchorid"))) {
            anchorId = field.p("sps:anchorid");
          }
          break;
        }
      }
      // Both the term store id and the term set id must be non-empty; otherwise the field counts
      // as not found and the call throws.
      bool v = !termStoreId.Equals("") && !termSetId.Equals("");
      if (!v) {
        throw MVd.f("SharePoint Exception", "A taxonomy field with the name {0} could not be located.", new object[] { columnName });
      }
      cgl.SetAttr("termstoreid", termStoreId);
      cgl.SetAttr("termsetid", termSetId);
      // An anchor id containing 0000 or 0-0 is not sent as termid, so the query isn't limited to
      // one anchor term.
      v = anchorId.IndexOf("0000") != -1 || !anchorId.IndexOf("0-0").Equals(-1);
      if (!v) {
        cgl.SetAttr("termid", anchorId);
      }
      cgl.SetAttr("lcid", request.HY("localeid"));
      this.J.Clear();
      ((Mwe)request).ux(new rso150G.MOA(), cgl, this);
      this.O();
    }
    /// <summary>
    /// Copies each returned term into a new row, skipping items for which MGL.KY of item.p("") is
    /// true.
    /// </summary>
    public void O() {
      for (int index = 0; index < this.J.k(); index++) {
        Mwn item = (Mwn)this.J.g(index);
        bool empty = MGL.KY(item.p(""));
        if (!empty) {
          Mwn row = ((MQd)N.Fu()).c();
          row.n(item.V());
          N.Fo();
        }
      }
    }
    public string Ya() {
      string info = "";
      return info;
    }
    public void Iw(MQL record) {
      Mwn item = ((MQd)record).c();
      this.J.Add(item);
    }
  }
  /// <summary>
  /// Static registry: U holds fixed capability settings, MXL is registered through rso150.OP.y, and
  /// x pairs each operation key with its handler type. The key ending in EXECUTESELECT goes with
  /// MXM, EXECUTEUPDATE with MXr, GETVALIDTERMS with MXw, and EXECUTEVIEWOP with MXs.
  /// </summary>
  internal class MXe {
    public static bool J = false;
    public static bool D = true;
    public static string[] n = null;
    public static string[] H = null;
    public static MLn<String, System.Type> x = new MLn<String, System.Type>();
    public static XM U = new XM();
    public static MLn<String, System.Type> u = null;
    /// <summary>
    /// A static constructor runs once, before the first use of MXe, so the registrations are made a
    /// single time per application domain.
    /// </summary>
    static MXe() {
      U.r("PseudoColumns=Subfolder,CAMLQuery,QueryOptions,ViewId");
      U.r("IsBulkModeSupport=true");
      U.r("ReplicationTimeCheckColumn=Modified");
      U.r("ReplicationSupportDeleted=false");
      rso150.OP.y(new MXL());
      x.b("MELMETRO.SHAREPOINTADOOPS.EXECUTEOPERATION", typeof(MXc));
      x.b("MELMETRO.SHAREPOINTADOOPS.CREATESCHEMA", typeof(MJV));
      x.b("MELMETRO.SHAREPOINTADOOPS.GETVALIDTERMS", typeof(MXw));
      x.b("MELMETRO.SHAREPOINTADOOPS.EXECUTESELECT", typeof(MXM));
      x.b("MELMETRO.SHAREPOINTADOOPS.EXECUTEINSERT", typeof(MJz));
      x.b("MELMETRO.SHAREPOINTADOOPS.EXECUTEUPDATE", typeof(MXr));
      x.b("MELMETRO.SHAREPOINTADOOPS.EXECUTEDELETE", typeof(MJh));
      x.b("MELMETRO.SHAREPOINTADOOPS.SYSCOLUMNS", typeof(MXd));
      x.b("MELMETRO.SHAREPOINTADOOPS.SYSTABLES", typeof(MXI));
      x.b("MELMETRO.SHAREPOINTADOOPS.EXECUTEVIEWOP", typeof(MXs));
    }
  }
  /// <summary>
  /// Forwards both overrides to an evdefen.ssi.MXf instance that each MXQ creates and keeps for its
  /// lifetime.
  /// </summary>
  internal class MXQ : Xu {
    private evdefen.ssi.MXf inner = new evdefen.ssi.MXf();
    public override MLJ<string> oP() {
      MLJ<string> result = this.inner.oP();
      return result;
    }
    public override string mv(string name, kh context) {
      string result = this.inner.mv(name, context);
      return result;
    }
  }
}
