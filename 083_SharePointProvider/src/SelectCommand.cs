/*
 * ExecuteSelect clears Rows before each of three requests: a ListTableVisitor resolves the table's
 * internal list name, a ColumnListQuery gets each column's internal name and data type, and a
 * ListItemsOperation returns the items. From the column rows it builds internalNameMap and
 * columnTypeMap, which map a lower-cased internal name to parallel lists of column names and
 * types, so one internal name can feed several output columns. FetchResultPage then walks the item
 * rows, cleans each value by column type, and writes it and any pseudo columns into Context. It
 * also tracks rowCount against the limit and the page size.
 */
using System;

namespace SharePointProvider {
  /// <summary>
  /// <p>Execute command allow for the execution of Sharepoint lists.</p>
  /// </summary>
  internal class SelectCommand : SharePointOperation, ActivityBase, IMetadataProvider {
    /// <summary>
    /// Static, so every SelectCommand shares one count; it is reset only when a request has no
    /// rows@next marker, which lets it count rows across the pages of one query.
    /// </summary>
    private static int rowCount;
    /// <summary>
    /// -1 means no cap; it changes only when the _query properties supply a limit.
    /// </summary>
    private int limit = -1;
    private ColumnMap internalNameMap = new ColumnMap();
    private ColumnMap columnTypeMap = new ColumnMap();
    /// <summary>
    /// Set for lists whose basetemplate is Events, and it switches FetchResultPage from writing
    /// item markers to the page-size check.
    /// </summary>
    internal bool ExpandRecurrence = false;


    public void ExecuteSelect(ActivityContext trans) {
      Initialize(trans);
      ILanguageService lService = (ILanguageService) trans.sq("language.service");
      IRequestParams cachedProps = lService.qu("_query");
      IRequestParams connectionProps = lService.qu("_connection");
      Request.ik("connectionobject", connectionProps.Vi("connectionobject"));
      Request.ik("tablename", trans.sL("table"));

      Rows.Clear();
      ((ICommandHost) trans).OV(new ListTableVisitor(), Request, this);

      // if Table is a system view, use it as the internalName.
      for (int i = 0; i < Rows.w(); i++) {
        // The first row whose tablename equals the table input, ignoring case, supplies the
        // internal list name; any later matches are ignored.
        IRow row = (IRow) Rows.t(i);
        if (!row.K("tablename").ToLower().Equals(trans.sL("Table").ToLower()))
          continue;
        Request.ik("list", row.K("internaltablename"));
        Request.ik("query:table", row.K("internaltablename"));
        if (row.K("basetemplate").Equals("Events")) {
          Request.ik("expandrecurrence", "True");
          this.ExpandRecurrence = true;
        }
        break;
      }

      // if no list was found use the table name.
      if (PlatformHelper.xN(Request.Vi("list"))) {
        Request.ik("list", trans.sL("Table"));
        Request.ik("query:table", trans.sL("Table"));
        }

      // support filtering by id
      if (!PlatformHelper.xN(trans.sL("id"))) {
        Request.ik("rec:id", trans.sL("id"));
        }

      Rows.Clear();
      ((ICommandHost) trans).OV(new ColumnListQuery(), Request, this);
      // When the _query properties are null or give no limit, limit keeps its -1 default.
      if ((cachedProps != null) && !PlatformHelper.xN(cachedProps.Vi("limit"))) {
        limit = PlatformHelper.xg(cachedProps.Vi("limit"));
      }

      // support query paging
      if (!PlatformHelper.xN(Request.Vi("rows@next"))) {
        // A marker continues an earlier query and keeps the rowCount built up by its earlier
        // pages.
        Request.ik("itemmarker", Request.Vi("rows@next"));
        }
      else {
        // Without a marker this is a new query, so the count starts over; the check that follows
        // returns before items are requested once earlier pages have reached the limit.
        rowCount = 0;
        }

      // query limit has been reached, return the results.
      if (limit > -1 && rowCount >= limit)
        return;

      // map internalnames
      for (int i = 0; i < Rows.w(); i++) {
        IRow row = (IRow) Rows.t(i);
        string internalName = PlatformHelper.Mc(row.K("internalcolumnname"), row.K("columnname"));
        // A second column with the same internal name has its name and type appended at the same
        // position in both lists, so index y in one list always matches index y in the other.
        if (internalNameMap.ContainsKey(internalName.ToLower())) {
          ObjectList internalNames = (ObjectList) internalNameMap.Vu(internalName.ToLower());
          ObjectList columnTypes   = (ObjectList) columnTypeMap.Vu(internalName.ToLower());
          internalNames.Add(row.K("columnname"));
          columnTypes.Add(row.K("DataSourceDataType"));
        }
        else {
          ObjectList internalNames = new ObjectList();
          ObjectList columnTypes = new ObjectList();
          internalNames.Add(row.K("columnname"));
          columnTypes.Add(row.K("DataSourceDataType"));
          internalNameMap.j(internalName.ToLower(), internalNames);
          columnTypeMap.j(internalName.ToLower(), columnTypes);
        }
        // Written once per column row, including repeats of a shared internal name.
        Request.ik("internalname#",
          internalName);
        }

      Request.ik("fields", cachedProps.Vi("SelectColumns"));
      // A CAMLQuery input takes precedence over the CAMLQuery held in the _query properties.
      if (!PlatformHelper.xN(trans.sL("CAMLQuery")))
        Request.ik("filter", trans.sL("CAMLQuery"));
      else
        Request.ik("filter", cachedProps.Vi("CAMLQuery"));
      // custom query options
      if (!PlatformHelper.xN(trans.sL("QueryOptions"))) {
        Request.ik("queryoptions", trans.sL("QueryOptions"));
        }
      // maximum results
      if (!PlatformHelper.xN(connectionProps.Vi("pagesize"))) {
        // Example: pagesize 50, limit 100 and rowCount 80 give maxresults 20, so the request never
        // asks for more rows than the limit leaves.
        int maxResults = PlatformHelper.xg(connectionProps.Vi("pagesize"));
        if (limit > -1 && (rowCount + maxResults) > limit) {
          maxResults = limit - rowCount;
        }
        Request.ik("maxresults", string.Concat(maxResults));
      }

      Rows.Clear();
      ((ICommandHost) trans).OV(new ListItemsOperation(), Request, this);

      FetchResultPage();
    }
    /// <summary>
    /// process search records
    /// </summary>
    public void FetchResultPage() {
      ILanguageService lService = (ILanguageService) Context.sq("language.service");
      IRequestParams cProps = lService.qu("_connection");

      // paging
      int ctpageSize = 1000;
      // ctpageSize starts at 1000 and is replaced by the pagesize connection property; only the
      // recurrence check below uses it, and paging, once set, ends the row loop after the current
      // row.
      bool paging = false;

      bool createMultiLookupIdCols = PlatformHelper.Mk(cProps.Vi("createmultilookupidcolumns"), true);
      bool createIdCols = PlatformHelper.Mk(cProps.Vi("createidcolumns"), true);
      if (!PlatformHelper.xN(cProps.Vi("pagesize"))) {
        ctpageSize = PlatformHelper.xg(cProps.Vi("pagesize"));
      }

      // <Internal Column Name, Columns>
      for (int i = 0; i < Rows.w() && !paging; i++) {
        IRow row = (IRow) Rows.t(i);

        // support identical internal names (e.g. d1 and ApprovalStatus)
        ObjectList colKeySet = row.G("");

        // Each key of the row goes through StringHelper.G with 4 before the lookup, and a key with
        // no entry in internalNameMap produces no output.
        for (int x = 0; x < colKeySet.w(); x++) {
          string internalName = (string) colKeySet.x(x);
          internalName = StringHelper.G(internalName, 4);
          
          if (internalNameMap.ContainsKey(internalName)) {
            ObjectList internalNames = (ObjectList) internalNameMap.Vu(internalName);
            ObjectList columnTypes   = (ObjectList) columnTypeMap.Vu(internalName);
            string rowValue       = row.K(internalName);
            // A shared internal name writes the same raw value to every column mapped to it, and
            // each copy is cleaned according to that column's own type.
            for (int y = 0; y < columnTypes.w(); y++) {
              string columnName     = (string) internalNames.t(y);
              string columnType     = (string) columnTypes.t(y);
                
              columnType = columnType.ToLower();
              string resultValue = rowValue;
              // Calculated and computed values lose their type prefixes; a value that then starts
              // with error;# exits the loop, so neither this column nor the remaining columns
              // mapped to the same internal name get a value for this row.
              if (columnType.StartsWith("calculated")
              || columnType.StartsWith("computed")) {
                resultValue = resultValue.Replace("datetime;#", "");
                resultValue = resultValue.Replace("boolean;#", "");
                resultValue = resultValue.Replace("float;#", "");
                resultValue = resultValue.Replace("string;#", "");
                 if (resultValue.StartsWith("error;#"))
                  break;  // must skip values of #Error
              }
              else if (createIdCols && createMultiLookupIdCols && columnType.Equals("lookupmulti")
                || columnType.Equals("lookup")
                || columnType.Equals("user")
                || columnType.Equals("taxonomyfieldtype")) {
                  if (resultValue.IndexOf(";#") > 0)
                    resultValue = StringHelper.G(resultValue, resultValue.IndexOf(";#") + 2);
              }
              else if (createIdCols && (
                columnType.Equals("user_id")
                || columnType.Equals("lookup_id")
                || columnType.Equals("taxonomyfieldtype_id")
                || columnType.Equals("lookupmulti_id"))) {
                // The _id types are reshaped only when createIdCols is true and ;# appears after
                // the first character.
                if (resultValue.IndexOf(";#") > 0)
                  resultValue = StringHelper.m(resultValue, 0, resultValue.IndexOf(";#"));
              }
              // The name goes through PlatformHelper.xL both for the written column and for the
              // pseudo-column check.
              Context.LM(PlatformHelper.xL(columnName),
                resultValue);
              PseudoColumnsHelper(PlatformHelper.xL(columnName), resultValue);
            }
          }
        }

        // reset itemmarker after query limit has been met, thus avoiding an additional query request
        if (limit > -1 && rowCount >= limit) {
          // The check uses rowCount from before this row is counted; the row that sets paging is
          // still written and counted, but it writes no rows@next value, and the loop stops after
          // it.
          paging = true;
        }

        if (!paging) {
          if (!ExpandRecurrence) {
            // Every row written before the limit is reached sets rows@next from its own
            // itemmarker.
            Context.LM("rows@next", row.K("itemmarker"));
          }
          else {
            // With recurrence expansion no marker is written; instead, reaching exactly ctpageSize
            // rows with no limit, or still under the limit, throws. Example: the default 1000 and
            // no limit throw on i = 999.
            if (limit <= 0 || i + 1 < limit) {
              if (ctpageSize == i+1) {
                // total results may be higher than the rows that were returned
                throw ExceptionFactory.x("SharePoint Exception",
                  "There may be additional results to return that were missed by the query. Specify a higher page size to get all results.");
              }
            }
          }
        }

        rowCount++;

        Context.qi();
      }
    }
    /// <summary>
    /// editor and author become modifiedby and createdby through NormalizeValue, _uiversionstring
    /// and encodedabsurl are copied to version and absurl, and _moderationstatus values 0, 1 and 2
    /// become Approved, Rejected and Pending; any other moderation value writes nothing.
    /// </summary>
    private void PseudoColumnsHelper(string name, string value) {
      string lowerName = name.ToLower();
      
      if (lowerName.Equals("editor")) {
          Context.LM("modifiedby", NormalizeValue(value));
      }
      else if (lowerName.Equals("author")) {
        Context.LM("createdby", NormalizeValue(value));
      }
      else if (lowerName.Equals("_uiversionstring")) {
        Context.LM("version", value);
      }
      else if (lowerName.Equals("encodedabsurl")) {
        Context.LM("absurl", value);
      }
      else if (lowerName.Equals("_moderationstatus")) {
        if (value.Equals("0")) {
          Context.LM("moderationstatus", "Approved");
        } else if (value.Equals("1")) {
          Context.LM("moderationstatus", "Rejected");
        } else if (value.Equals("2")) {
          Context.LM("moderationstatus", "Pending");
        }
      }
    }
    /// <summary>
    /// Returns fixed text built from five rsb:info lines.
    /// </summary>
    public string GetDescription() {
      CamlBuilder sb = new CamlBuilder();
      sb.Vu("<rsb:info                     desc='Executes a stored procedure.'>");
      sb.Vu("<input name='*'               desc='Inputs may vary for various operations.' />");
      sb.Vu("<output name='id'             desc='Id of the returned entity.' />");
      sb.Vu("<output name='*'              desc='Entities may be returned with many values.' />");
      sb.Vu("</rsb:info>");
      string description = sb.ToString();
      return description;
    }

    /// <summary>
    /// The only method in this class that adds to Rows; each step of ExecuteSelect clears Rows
    /// before its request.
    /// </summary>
    public void CollectRow(IRequestParams r ) {
      IRow row = ((IRowFactory) r).m();
      Rows.Add(row);
      return;
    }
  }
}
