/*
 * Runs one page of an Exchange item or folder query and carries the paging state between pages. Wf
 * turns column metadata, filter, sort, limit and the 'rows@next' continuation into settings in R,
 * picks one of four operations and runs the matching request through the context with itself as
 * the row receiver. Nf reshapes each row, counts it in offset, queues child folders for folder
 * searches and writes 'rows@next'. u, called after the request, hands the next continuation tokens
 * to the page provider, using F to split queued folders into pages.
 */
namespace belmelia
{
  using ceo240r;
  using System;

  internal class AUl : belmelia.AUI, Yl, zY
  {
    private QQU context;
    /// <summary>
    /// recurringTables, O and recurringSupportColumns drive AddRequiredColumns; O and
    /// recurringSupportColumns are parallel, so O[i] pulls in recurringSupportColumns[i].
    /// </summary>
    private static String recurringTables;
    public static String[] O;
    private static String[] recurringSupportColumns;
    private static String RecurrenceTypes;
    private static String RecurrenceDurations;
    private static String GetItemOperation;
    private static String GetFolderOperation;
    private static String FindItemOperation;
    private static String FindFolderOperation;
    /// <summary>
    /// Fixed page size in content mode; content page n starts at offset 250 * (n - 1).
    /// </summary>
    private static int ContentPageSize;
    private int contentTotalItems;
    private bool contentIncludesLastItem;
    private bool includeContent;
    private int currentPageSize;
    private Hve pageProvider;
    private int directoryDepth;
    private int folderPageSize;
    /// <summary>
    /// offset resumes from the continuation in Wf and grows by one per row in Nf; limit is the
    /// overall row cap, and the checks below treat zero or less as no cap.
    /// </summary>
    private int offset = 0;
    private int limit = 0;
    private bool useCalendarView = false;
    private int folderDepth = 0;
    private QOF columnNames = new QOF();
    private vJd<String, String> xpathColumns = new vJd<String, String>();
    private int contentPage = 1;
    private String itemId = "";
    private String folderId = "";
    private pd selectedColumns = new pd();
    private String traversal = "";
    /// <summary>
    /// T is true for Shallow or unset traversal; with a folder search it makes Nf queue child
    /// folders so deeper levels are fetched as later pages.
    /// </summary>
    internal bool T = false;
    private bool isFolderSearch = false;
    private QOK<String[]> mirrorColumns = new QOK<String[]>();
    private String parentFolderId = "";
    /// <summary>
    /// a turns true once offset reaches a positive limit, after which Nf stops writing 'rows@next'
    /// and u emits no paging token.
    /// </summary>
    internal bool a = false;
    private String indexedOffset = "";
    private String totalItems = "";
    private String includesLastItem = "";
    private int childFolderCount = 0;
    /// <summary>
    /// Accumulates 'folderid|childcount;' entries from Nf, which u groups with F.
    /// </summary>
    private String pendingFolders = "";

    static AUl()
    {
      recurringTables = "calendar";
      O = new String[] { "IsRecurring" };
      recurringSupportColumns = new String[] { "CalendarItemType" };
      RecurrenceTypes = "RelativeYearlyRecurrence,AbsoluteYearlyRecurrence,RelativeMonthlyRecurrence,AbsoluteMonthlyRecurrence,WeeklyRecurrence,DailyRecurrence,DailyRegeneration,WeeklyRegeneration,MonthlyRegeneration,YearlyRegeneration";
      RecurrenceDurations = "NoEndRecurrence,EndDateRecurrence,NumberedRecurrence";
      GetItemOperation = "ewsGetItem";
      GetFolderOperation = "ewsGetFolder";
      FindItemOperation = "ewsFindItem";
      FindFolderOperation = "ewsFindFolder";
      ContentPageSize = 250;
    }

    public AUl()
    {
    }

    public void Wf(QQU job)
    {
      this.context = job;
      this.L(job, true);
      // directoryDepth is the deepest folderDepth at which Nf still queues children;
      // folderPageSize is the child-count budget F allows per folder page.
      this.directoryDepth = rH.DA(this.eaw.aI("DirectoryRetrievalDepth"), -1);
      this.folderPageSize = rH.pC(this.eaw.aI("pagesize"));
      this.pageProvider = (Hve)this.context.Ox("pageprovider");
      String bodyType = null;
      // BodyType 'html', 'text' or 'best' maps to HTML, Text or Best; any other value leaves null,
      // which is still written to R.
      if (rH.Dm(this.eaw.aI("BodyType"), "html"))
      {
        bodyType = "HTML";
      }
      else
      {
        if (rH.Dm(this.eaw.aI("BodyType"), "text"))
        {
          bodyType = "Text";
        }
        else
        {
          if (rH.Dm(this.eaw.aI("BodyType"), "best"))
            bodyType = "Best";
        }
      }
      this.R.gx("bodytype", bodyType);
      String filter = this.K.F(this.R);
      String sortOrder = this.K.w();
      String columns = this.AddRequiredColumns(this.K.F(), this.eay);
      String excludedFolders = "";
      String parentFolder = "";
      this.limit = ((Hzc)this.eax.s()).X();
      String operation = "";
      // Content mode needs IncludeContent and is ruled out for the Folders and attendee tables.
      this.includeContent = rH.DF(this.eaw.aI("IncludeContent"), false) && !QTA.c(this.eay, "Folders") && !QTA.c(this.eay, "Calendar_OptionalAttendees") && !QTA.c(this.eay, "Calendar_RequiredAttendees");
      this.useCalendarView = rH.DF(this.R.BI("UseCalendarView"), false);
      this.itemId = (String)this.K.D().w("itemid");
      this.folderId = (String)this.K.D().w("folderid");
      // offset is still 0 here, so a limit of 1 alone makes this a single-row fetch.
      bool singleRow = rH.DF(this.R.BI("IsSingleRowFetch"), false) || this.offset == 0 && this.limit == 1;
      // Attendee tables are read through one item, so an item id is mandatory.
      if ((rH.Dm(this.eay, "Calendar_OptionalAttendees") || rH.Dm(this.eay, "Calendar_RequiredAttendees")) && rH.Le(this.itemId))
        throw new OW("500", "An ItemId must be specified to query the " + this.eay + " table.");
      // Precedence: content mode forces ewsGetItem, then an operation name on the context, then
      // Get or Find Folder for Folders and Get or Find Item otherwise, Get only for single-row
      // fetches.
      if (this.includeContent)
      {
        operation = GetItemOperation;
      }
      else
      {
        if (!rH.Le(this.context.OO("operationname")))
        {
          operation = this.context.OO("operationName");
        }
        else
        {
          if (QTA.c(this.eay, "Folders"))
          {
            operation = singleRow ? GetFolderOperation : FindFolderOperation;
          }
          else
          {
            operation = singleRow ? GetItemOperation : FindItemOperation;
          }
        }
      }
      base.u();
      // Fallback when the context supplied an empty operation name.
      if (operation.Length == 0)
      {
        operation = rH.Dm(this.eay, "Folders") ? FindFolderOperation : FindItemOperation;
      }
      parentFolder = this.K.e();
      this.R.gx("parentfolderid", parentFolder);
      int totalLimit = 0;
      this.currentPageSize = -1;
      bool finished = false;
      this.traversal = job.OO("traversal");
      // Shallow or unset traversal sets T; calendar views and shallow folder searches then send no
      // filter.
      this.T = rH.Dm(this.traversal, "Shallow") || rH.Le(this.traversal);
      if (this.useCalendarView || this.T && rH.Dm(operation, FindFolderOperation))
        filter = "";
      QdM query = this.context.mU();
      query.gx("query:table", this.eay);
      query.gx("connectionobject", this.eaw.aI("connectionobject"));
      // An explicit column list is lowercased and looked up in eaz; '*' selects every column eaz
      // holds.
      if (!QTA.c(columns, "*"))
      {
        String[] names = rH.CF(columns.ToLower(), true, ',');
        foreach (String columnName in names)
          this.selectedColumns.u(this.eaz.A(columnName));
      }
      else
      {
        this.selectedColumns = this.eaz;
      }
      vvU[] columnList = this.selectedColumns.q();
      for (int i = 0; i < columnList.Length; ++i)
      {
        vvU column = columnList[i];
        String name = column.w();
        String xpath = rH.Do(column.dE("other:xPath"), "");
        String fieldUri = rH.Do(column.dE("other:fielduri"), "");
        String fieldIndex = rH.Do(column.dE("other:fieldindex"), "");
        String columnOperation = rH.Do(column.dE("other:operation"), "");
        String fieldFolders = rH.Do(column.dE("other:fieldfolders"), "");
        String aggregateXpath = rH.Do(column.dE("other:aggregatexPath"), "");
        // Columns without other:xPath default to the table path from AUI.i plus the column name.
        xpath = rH.Le(xpath) ? belmelia.AUI.i(this.eay) + "/" + name : xpath;
        this.AddMirrorColumn(column, this.context, "other:mirror", this.mirrorColumns, (HYF)this.eax.i().PS());
        // A column is sent for Get operations, for ewsFindItem only if its other:operation is
        // ewsFindItem, and for ewsFindFolder only if rH.Le holds for other:fieldfolders or that
        // value contains excludedFolders; any other operation sends none.
        bool skipColumn = !operation.Equals(GetItemOperation) && !operation.Equals(GetFolderOperation) && (!operation.Equals(FindItemOperation) || !columnOperation.Equals(FindItemOperation)) && (!operation.Equals(FindFolderOperation) || !rH.Le(fieldFolders) && (rH.Le(excludedFolders) || !(fieldFolders.IndexOf(excludedFolders) > -1)));
        if (!skipColumn)
        {
          if (!this.columnNames.ContainsKey((Object)name))
            this.columnNames.F((Object)name.ToLower(), (Object)name);
          // A {rec_type} path becomes one field group per name in RecurrenceTypes;
          // Recurrence_Interval is renamed per type, e.g. DailyRecurrence_Recurrence_Interval, so
          // the groups stay distinct.
          if (xpath.IndexOf("{rec_type}") > -1)
          {
            String[] types = rH.Aq(RecurrenceTypes, ",");
            int index;
            for (index = 0; index < types.Length; ++index)
            {
              String recurrenceType = types[index];
              if (rH.Dm(name, "Recurrence_Interval"))
              {
                this.R.gx("fieldname#", recurrenceType + "_" + name);
              }
              else
              {
                this.R.gx("fieldname#", name);
              }
              this.R.gx("fieldotherxpath#", xpath.Replace("{rec_type}", recurrenceType));
              this.R.gx("fielduri#", fieldUri);
              this.R.gx("fieldindex#", fieldIndex);
              // xpathColumns maps the lowercased path, with {key} replaced by '/' plus the field
              // index, to the lowercased column name.
              this.xpathColumns.k(xpath.Replace("{key}", "/" + fieldIndex).ToLower(), name.ToLower());
            }
          }
          else
          {
            // {rec_dur} paths expand the same way over RecurrenceDurations, with
            // Recurrence_StartDate prefixed by the duration name.
            if (xpath.IndexOf("{rec_dur}") > -1)
            {
              String[] durations = rH.Aq(RecurrenceDurations, ",");
              int index;
              for (index = 0; index < durations.Length; ++index)
              {
                String duration = durations[index];
                if (rH.Dm(name, "Recurrence_StartDate"))
                {
                  this.R.gx("fieldname#", duration + "_" + name);
                }
                else
                {
                  this.R.gx("fieldname#", name);
                }
                this.R.gx("fieldotherxpath#", xpath.Replace("{rec_dur}", duration));
                this.R.gx("fielduri#", fieldUri);
                this.R.gx("fieldindex#", fieldIndex);
                this.xpathColumns.k(xpath.Replace("{key}", "/" + fieldIndex).ToLower(), name.ToLower());
              }
            }
            else
            {
              this.R.gx("fieldname#", name);
              this.R.gx("fieldotherxpath#", xpath);
              this.R.gx("fielduri#", fieldUri);
              this.R.gx("fieldindex#", fieldIndex);
              this.R.gx("fieldaggregatexpath#", aggregateXpath);
              this.xpathColumns.k(xpath.Replace("{key}", "/" + fieldIndex).ToLower(), name.ToLower());
            }
          }
        }
      }
      // Shallow folder searches need FolderId and ChildFolderCount in every row because Nf reads
      // them to queue subfolders, so an explicit list lacking them gets them added.
      if (this.T && !rH.Dm(columns, "*") && rH.Dm(operation, FindFolderOperation))
      {
        String[] requested = rH.Aq(columns, ",");
        if (!rH.Ct(requested, "FolderId", true))
        {
          columns += ",FolderId";
          this.R.gx("fieldotherxpath#", "/Folders/Folder/FolderId@Id");
          this.R.gx("fielduri#", "folder:FolderId");
          this.R.gx("fieldname#", "FolderId");
        }
        if (!rH.Ct(requested, "ChildFolderCount", true))
        {
          columns += ",ChildFolderCount";
          this.R.gx("fieldotherxpath#", "/Folders/Folder/ChildFolderCount");
          this.R.gx("fielduri#", "folder:ChildFolderCount");
          this.R.gx("fieldname#", "ChildFolderCount");
        }
      }
      if (!rH.Le(filter))
        this.R.gx("filter", filter);
      if (!rH.Le(sortOrder))
        this.R.gx("sortorder", sortOrder);
      if (this.limit > 0)
        this.R.gx("limit", "" + this.limit);
      if (!rH.Le(columns))
        this.R.gx("select", columns);
      this.R.gx("url", this.context.OO("server"));
      this.R.gx("foldername", this.eay.ToLower());
      // An explicit item id ends content mode, but the ewsGetItem operation chosen earlier stays,
      // so that item is fetched directly.
      if (!rH.Le(this.itemId) && this.includeContent)
        this.includeContent = false;
      // Without an id, G derives one from the table and filter.
      if (operation.Equals(GetItemOperation) && !this.includeContent && rH.Le(this.itemId))
        this.itemId = this.G(this.eay, filter);
      // Continuations come in two forms. With '|' it is 'total|offset|finished' plus an optional
      // fourth part: e.g. '120|50|false' with limit 100 keeps limit 100 since 120 is not smaller,
      // resumes at offset 50 and sends nextpage 50. Without '|' it is 'folders:depth' from u,
      // which re-roots the query at those folders.
      if (!rH.Le(this.context.OO("rows@next")))
      {
        String[] nextParts = rH.CF(this.context.OO("rows@next"), false, '|');
        if (nextParts.Length > 1)
        {
          totalLimit = rH.DA(nextParts[0], -1);
          if (totalLimit > 0 && totalLimit < this.limit)
            this.limit = totalLimit;
          this.offset = rH.DA(nextParts[1], -1);
          finished = rH.DF(nextParts[2], operation.Equals(GetItemOperation) || operation.Equals(GetFolderOperation));
          this.R.gx("nextpage", "" + this.offset);
        }
        else
        {
          nextParts = rH.CF(nextParts[0], false, ':');
          this.R.gx("parentfolderid", nextParts[0]);
          this.parentFolderId = nextParts[0];
          this.folderDepth = rH.DA(nextParts[1], -1);
          this.R.gx("parentfolderid", nextParts[0]);
          this.R.gx("parentfoldername", "");
        }
        // The fourth part is a content page number in content mode, e.g. page 3 gives nextpage
        // 500, and otherwise 'parentFolderId:depth'.
        if (nextParts.Length > 3)
        {
          if (this.includeContent)
          {
            this.contentPage = rH.pC(nextParts[3]);
            this.R.gx("nextpage", "" + ContentPageSize * (this.contentPage - 1));
          }
          else
          {
            String[] folderParts = rH.Aq(nextParts[3], ":");
            this.parentFolderId = folderParts[0];
            this.folderDepth = rH.DA(folderParts[1], -1);
            this.R.gx("parentfolderid", this.parentFolderId);
          }
        }
        else
        {
          this.R.gx("nextpage", "" + this.offset);
        }
      }
      // Content pages hold 250 rows except the last one under a limit: limit 600 on page 3 gives
      // 600 - 500 = 100.
      if (this.includeContent)
      {
        if (this.limit > 0 && this.limit < ContentPageSize * this.contentPage)
          this.currentPageSize = this.limit - ContentPageSize * (this.contentPage - 1);
        else
          this.currentPageSize = ContentPageSize;
        this.R.gx("pagesize", "" + this.currentPageSize);
      }
      else
      {
        // Other page sizes come from settings and are cut at the limit or the continuation total:
        // pagesize 100 at offset 950 with limit 1000 gives 50.
        if (!rH.Le(this.eaw.aI("pagesize")))
        {
          this.currentPageSize = rH.pC(this.eaw.aI("pagesize"));
          if (this.limit > 0 && this.currentPageSize + this.offset > this.limit)
            this.currentPageSize = this.limit - this.offset;
          else
          {
            if (totalLimit > 0 && this.offset + this.currentPageSize > totalLimit)
              this.currentPageSize = totalLimit - this.offset;
          }
          this.R.gx("pagesize", "" + this.currentPageSize);
        }
      }
      // Nothing runs once the continuation says finished, the limit is reached or the page size
      // works out to 0; -1 means no page size was set.
      if (!finished && (this.limit <= 0 || this.offset < this.limit) && this.currentPageSize != 0)
      {
        if (this.includeContent)
        {
          // In content mode the page's item ids are fetched first; with none left the method ends
          // without running the query or emitting a continuation.
          this.itemId = this.FetchItemIds();
          if (rH.Le(this.itemId))
            return;
        }
        this.U.Clear();
        if (operation.Equals(GetItemOperation))
        {
          this.R.gx("ItemId", this.itemId);
          this.context.IH(new AvW(), this.R, this);
        }
        else if (operation.Equals(FindItemOperation))
        {
          this.context.IH(new AvB(), this.R, this);
        }
        else if (operation.Equals(GetFolderOperation))
        {
          this.R.gx("folderId", this.folderId);
          this.context.IH(new AvM(), this.R, this);
        }
        else if (operation.Equals(FindFolderOperation))
        {
          // isFolderSearch lets Nf queue child folders.
          this.isFolderSearch = true;
          this.context.IH(new AvT(), this.R, this);
        }
        else
        {
          throw new OW("ExchangeException", "The operation [" + operation + "] has not been mapped.");
        }
        // Runs after the request so the continuation reflects the rows Nf just counted.
        this.u();
      }
    }

    private void AddMirrorColumn(vvU column, QQU job, String attribute, QOK<String[]> mirrors, HYF source)
    {
      // Only columns whose attribute passes rH.DF store a [name, mirror] pair, and only when rH.Le
      // does not hold for what ez.sB returns.
      if (rH.DF(column.dE(attribute), false))
      {
        String mirror = ez.sB(source, column.w());
        if (!rH.Le(mirror))
          mirrors.Add((Object)new String[2]{ column.w(), mirror });
      }
    }

    private String AddRequiredColumns(String columns, String table)
    {
      // Only tables whose lowercased name occurs within 'calendar' are changed; e.g.
      // 'Subject,IsRecurring' on Calendar becomes 'Subject,IsRecurring,CalendarItemType', while a
      // list already naming CalendarItemType stays as is.
      if (recurringTables.IndexOf(table.ToLower()) < 0)
        return columns;
      String result = columns;
      for (int i = 0; i < O.Length; ++i)
      {
        if (result.IndexOf(O[i]) > -1 && result.IndexOf(recurringSupportColumns[i]) < 0)
          result = result + "," + recurringSupportColumns[i];
      }
      return result;
    }

    public void u()
    {
      // Content mode hands over 'total|offset|includesLast|nextPage', e.g. '900|250|False|2',
      // which Wf reads back with the content page as the fourth part.
      if (this.includeContent)
      {
        this.pageProvider.JR(string.Concat(new object[7]
        {
          this.contentTotalItems,
          "|",
          this.offset,
          "|",
          this.contentIncludesLastItem,
          "|",
          this.contentPage + 1
        }));
      }
      else
      {
        // Queued child folders are grouped by F under folderPageSize, and each group becomes a
        // 'folders:depth' token one level below the current folderDepth.
        if (!rH.Le(this.pendingFolders))
        {
          String[] pages = this.F(QTA.X(this.pendingFolders, 0, this.pendingFolders.Length - 1), this.folderPageSize);
          foreach (String page in pages)
            this.pageProvider.JR(QTA.X(page, 0, page.Length - 1) + ":" + (this.folderDepth + 1));
        }
        // A paging token follows unless the limit was hit, with 'parent:depth' appended as the
        // fourth part Wf expects when a parent folder is set.
        if (!this.a && !rH.Le(this.totalItems))
        {
          this.pageProvider.JR(this.totalItems + "|" + this.indexedOffset + "|" + this.includesLastItem + (rH.Le(this.parentFolderId) ? "" : "|" + this.parentFolderId + ":" + this.folderDepth));
        }
      }
    }

    private String FetchItemIds()
    {
      // Copies R into a fresh request and runs an AvB search for item ids only, taking the total
      // and last-item flag from the first row.
      QdM request = this.context.mU();
      rH.sr(this.R, request, false);
      request.gx("select", "itemid");
      QdM[] rows = this.context.gI(new AvB(), request);
      String ids = "";
      if (rows.Length >= 1)
      {
        this.contentTotalItems = rH.pC(rows[0].BI("totalitemsinview"));
        this.contentIncludesLastItem = rH.DF(rows[0].BI("includeslastiteminrange"), true);
        QTT builder = new QTT();
        String idKey = "itemid@id";
        bool limited = this.limit > 0;
        int remaining = limited ? this.limit : -1;
        String[] keys = rows[0].mP();
        // The id column may carry a prefix, so the first key ending ':itemid@id' is used, else
        // 'itemid@id'.
        for (int i = 0; i < keys.Length; ++i)
        {
          String key = keys[i];
          if (key.EndsWith(":itemid@id"))
          {
            idKey = key;
            break;
          }
        }
        foreach (QdM row in rows)
        {
          // remaining drops only for rows with an id and caps against the overall limit: limit 2
          // over ids a, b, c gives 'a,b'.
          if (!rH.Le(row.BI(idKey)) && (!limited || remaining-- > 0))
            builder.BK(row.BI(idKey)).BK(",");
        }
        // The trailing comma is removed; an empty builder leaves ids empty, which Wf treats as
        // nothing left.
        if (builder.i() > 0 && builder.p(builder.i() - 1) == ',')
          ids = QTA.r(builder, 0, builder.i() - 1);
      }
      else
      {
        // With no rows the view is marked complete.
        this.contentIncludesLastItem = true;
      }
      return ids;
    }

    public String WI()
    {
      String result = "";
      return result;
    }

    public void Nf(QdM row)
    {
      // Rows carrying TotalItemsInView refresh the paging values used by u and by the rows@next
      // token.
      if (!rH.Le(row.BI("TotalItemsInView")))
      {
        this.indexedOffset = rH.Do(row.BI("IndexedPagingOffset"), "0");
        this.totalItems = row.BI("TotalItemsInView");
        this.includesLastItem = row.BI("IncludesLastItemInRange");
      }
      // Each non-empty '*@key*' column names a new column, which receives the value of the column
      // named by the first piece rH.Aq returns for the key name around '@key'.
      String[] keyFields = row.BU("*@key*");
      for (int i = 0; i < keyFields.Length; ++i)
      {
        String keyField = keyFields[i];
        if (!rH.Le(row.BI(keyField)))
        {
          row.gx(row.BI(keyField), row.BI(rH.Aq(keyField, "@key")[0]));
        }
      }
      String[] addressKeys = row.BU("physicaladdresses_entry*key");
      // Each physical address entry's value, such as Home, prefixes five address columns filled
      // from the matching _street, _city, _state, _countryorregion and _postalcode columns, e.g.
      // HomeAddress_City.
      foreach (String addressKey in addressKeys)
      {
        String addressType = row.BI(addressKey);
        String prefix = rH.CK(addressKey, "@key", "");
        row.gx(addressType + "Address_Street", row.BI(prefix + "_street"));
        row.gx(addressType + "Address_City", row.BI(prefix + "_city"));
        row.gx(addressType + "Address_State", row.BI(prefix + "_state"));
        row.gx(addressType + "Address_Country", row.BI(prefix + "_countryorregion"));
        row.gx(addressType + "Address_PostalCode", row.BI(prefix + "_postalcode"));
      }
      // For recurrence fields the middle piece is looked up in RecurrenceTypes and
      // RecurrenceDurations to set Recurrence_Type or Recurrence_Duration, and the value is copied
      // to a column named from the first and third pieces.
      String[] recurrenceFields = row.BU("recurrence_*recurrence_*");
      if (recurrenceFields.Length > 0)
      {
        foreach (String recurrenceField in recurrenceFields)
        {
          String[] parts = rH.Aq(recurrenceField, "_");
          if (!rH.Le(row.BI(recurrenceField)))
          {
            String kind = parts[1];
            if (rH.DI(rH.Aq(RecurrenceTypes, ","), kind) > -1)
            {
              String[] types = rH.Aq(RecurrenceTypes, ",");
              int index = rH.DI(types, kind);
              row.gx("Recurrence_Type", types[index]);
            }
            else
            {
              if (rH.DI(rH.Aq(RecurrenceDurations, ","), kind) > -1)
              {
                String[] durations = rH.Aq(RecurrenceDurations, ",");
                int index = rH.DI(durations, kind);
                row.gx("Recurrence_Duration", durations[index]);
              }
            }
          }
          row.gx(parts[0] + "_" + parts[2], row.BI(recurrenceField));
        }
      }
      // offset counts every row delivered, including rows after a reached limit.
      this.offset++;
      // Folder rows with children, at a depth within directoryDepth, are queued for u; e.g. depth
      // 0 with DirectoryRetrievalDepth 2 qualifies.
      if (this.folderDepth <= this.directoryDepth && this.T && this.isFolderSearch)
      {
        this.childFolderCount = rH.DA(row.BI("ChildFolderCount"), 0);
        if (this.childFolderCount > 0)
        {
          this.pendingFolders = this.pendingFolders + row.BI("folderid") + "|" + this.childFolderCount + ";";
        }
      }
      // Calendar views write a third part of true, so the next Wf call treats the query as
      // finished.
      if (this.useCalendarView)
        this.context.gC("rows@next", this.totalItems + "|0|true");
      else
      {
        if (!this.a)
          this.context.gC("rows@next", this.totalItems + "|" + this.indexedOffset + "|" + this.includesLastItem);
      }
      this.context.mW();
      // a is set only after mW, so the row that reaches the limit still writes rows@next and later
      // rows do not.
      this.a = this.limit > 0 && this.offset == this.limit;
    }

    internal String[] F(String folders, int maxCount)
    {
      String result = "";
      int count = 0;
      String[] entries = rH.Aq(folders, ";");
      rH.Az(entries, new belmelia.AUS());
      for (int i = 0; i < entries.Length; ++i)
      {
        String[] entry = rH.Aq(entries[i], "|");
        int children = rH.DA(entry[1], 0);
        if (count + children <= maxCount)
        {
          result = result + entry[0] + ";";
          count += children;
        }
        else
        {
          if (count == 0)
          {
            result = result + entry[0] + (i + 1 == entries.Length ? ";" : ";|");
            count = 0;
          }
          else
          {
            result += "|";
            result = result + entry[0] + ";";
            count += children;
          }
        }
      }
      String[] pages = rH.Aq(result, "|");
      return pages;
    }
  }
}
