/*
 * Builds column metadata rows for tables and database views from the platform's REST table
 * endpoints. So captures the schema and catalog names and calls LoadMetadata, which lists tables
 * and narrows them to the table named by tableName when one is set. It then runs paged fetches
 * through U against sys_dictionary, the view-table tables and sys_documentation. fetchMode is set
 * before each fetch because iu routes every returned row by it into the columnsByTable,
 * viewTablesByView, fieldsByViewTable or labelsByTable caches. EmitColumns reads those caches only
 * after the fetches end and writes one row per column through EmitColumn.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace bn220f
{
  class gsN
    : gsj,
      eW,
      Ak
  {
    public void So(frc query)
    {
      base.b(query);

      // Captured before LoadMetadata because EmitColumn writes both names into every row it
      // produces.
      this.schemaName = dag.XN();
      this.catalogName = dag.XV();

      this.LoadMetadata();
    }

    string catalogName = null;
    string schemaName = null;
    bool useColumnLabels = false;
    enum FetchMode
    {
      Dictionary,
      Documentation,
      ViewTables,
      ViewTableFields
    }

    FetchMode fetchMode = FetchMode.Dictionary;
    /// <summary>
    /// Keyed by the UO.wm form of each column's table name, as AddColumn stores them. It holds
    /// dictionary columns plus the generated _link and _display_value columns, in arrival order.
    /// </summary>
    private readonly fYq<string, qIg<ColumnInfo>> columnsByTable = new fYq<
      string, qIg<ColumnInfo>> ();

    /// <summary>
    /// Element and label pairs per UO.wm table name, filled from sys_documentation and searched by
    /// P.
    /// </summary>
    private readonly fYq<string, qIg<gsd>> labelsByTable = new fYq<
      string, qIg<gsd>> ();
    /// <summary>
    /// View-table entries grouped by the view_value of each sys_db_view_table row; EmitViewColumns
    /// looks them up by a view's parentsysid.
    /// </summary>
    private readonly fYq<string, qIg<gsp>> viewTablesByView = new fYq<
      string, qIg<gsp>> ();
    /// <summary>
    /// Listed fields per view_table_value; IsFieldExcluded does not filter a view table that has no
    /// entry here.
    /// </summary>
    private readonly fYq<string, qIg<string>> fieldsByViewTable = new fYq<
      string, qIg<string>> ();

    /// <summary>
    /// Table list from ((jf)dag).v, used for type checks, internal names and the parent chain.
    /// </summary>
    private qIk tables = new qIk();
    private fYq<
      string,
      string> typeMap = new fYq<
        string,
        string>();

    /// <summary>
    /// Checked before useColumnLabels is set, so when this is true labels stay off and EmitColumn
    /// takes Description from comments.
    /// </summary>
    bool useColumnComments = false;

    private void LoadMetadata()
    {
      string s = daf.pE("ShowDescriptions");
      // A ShowDescriptions value matching ColumnComments wins; otherwise ColumnLabels or
      // TableAndColumnLabels can turn labels on through UO.gg.
      useColumnComments = UO.Jn("ColumnComments", s);

      if (!useColumnComments)
      {
        this.useColumnLabels = UO.gg(
          new string[] {
            "ColumnLabels",
            "TableAndColumnLabels" },
          s,
          true);
      }

      try
      {
        tables = ((jf)dag).v(
          null,
          null,
          null,
          true);
      }
      catch (Exception ex)
      {
        // Failure to list tables is rethrown as Xc tagged ListTables, with the original exception
        // kept as its inner exception.
        throw new Xc(
          "ListTables",
          UO.kV(ex),
          ex);
      }

      string tableFilter = "";
      string viewId = "",
             tn = daf.pE("tableName");

      bool isTable = true,
           isView  = true,
           hasTableName = !UO.Ow(tn);

      // When tableName is set, a name the table list does not know returns here before any fetch,
      // so no rows are emitted. Otherwise only one of the table and view branches stays enabled.
      if (hasTableName)
      {
        if (IsUnknownTable(tn))
        {
          return;
        }

        qIg<string> names = new qIg<string>();

        // For a TABLE, the filter holds the table and all its ancestors, so inherited dictionary
        // entries are fetched too. For example, a table with two ancestors yields three
        // comma-joined names.
        if (UO.Jn(
          tables.K(tn),
          "TABLE"))
        {
          isView = false;

          CollectTableHierarchy(
            tn,
            names);
        }
        else
        {
          // For a view, its parentsysid keys the view-table fetch, and only the view's internal
          // name goes into the filter used by the documentation fetch.
          isTable = false;

          var tableRow = tables.c(tn);

          viewId = tableRow.BZ(
            "other:parentsysid");

          names.Add(
            tableRow.BZ(
              "other:internalname"));
        }

        tableFilter = JoinEncoded(
          names);
      }

      // These settings stay in daf for every U call that follows; U changes only the url on each
      // page.
      daf.Gy(
        "jsonPath",
        "/json/result");

      daf.Gy(
        "requesttype",
        "GET");

      daf.Gy(
        "metadatacall",
        "true");

      // Built before the dictionary fetch because MapDataType reads it while dictionary rows
      // arrive.
      typeMap = CreateTypeMap();

      // When a single view is requested this fetch is skipped, and its columns come from the view
      // paths instead.
      if (isTable)
      {
        LoadDictionary(
          tableFilter);
      }

      // View tables are fetched only when UO.Jd on IncludeDatabaseViews, with false as its second
      // argument, returns true.
      if (isView &&
          UO.Jd(
            daf.pE(
              "IncludeDatabaseViews"),
            false))
      {
        this.LoadViewTables(viewId);
      }

      if (useColumnLabels)
      {
        fetchMode = FetchMode.Documentation;

        // The documentation query reuses the same names, so labels are fetched for the tables
        // being emitted. With no filter, the query part is left off and all documentation rows are
        // requested.
        string filter = UO.Jf(
          tableFilter,
          "");

        if (!UO.Ow(filter))
        {
          filter = "&sysparm_query=nameIN" +
              UO.OO(filter);
        }

        this.U(
          "sys_documentation",
          "&sysparm_fields=label,element,name" +
          filter);
      }

      // Runs last, after every cache is filled; tn may be empty, and then EmitColumns walks the
      // whole table list.
      this.EmitColumns(tn);
    }

    /// <summary>
    /// Runs two paged fetches in order: view tables, limited to viewId when one is given, and then
    /// their fields. With a viewId, the second fetch depends on the first, because its filter lists
    /// the H values cached for that view.
    /// </summary>
    private void LoadViewTables(string viewId)
    {
      fetchMode = FetchMode.ViewTables;

      this.U(
        "sys_db_view_table",
        "&sysparm_fields=sys_id,view,table,variable_prefix" +
        (UO.Ow(viewId) ?
           "" :
           "&sysparm_query=" +
             UO.OO(
               "view=" + viewId)));


      string filter = "";

      if (!UO.Ow(viewId))
      {
        // If the view has no cached view tables, the field fetch is skipped and fieldsByViewTable
        // stays empty, so no view column is excluded.
        if (!(viewTablesByView.ContainsKey(viewId) &&
              viewTablesByView.d(viewId).AC() > 0))
        {
          return;
        }

        var ids = new fAp();

        using (fAV<gsp> viewTableIt = viewTablesByView.d(viewId).s())
        {
          while (viewTableIt.MoveNext())
          {
            gsp viewTable = viewTableIt.Current;

            if (ids.c() > 0)
            {
              ids.uB(",");
            }

            ids.uB(viewTable.H);
          }
        }

        // For example, two cached entries with H values a1 and b2 give view_tableIN followed by
        // the UO.OO form of "a1,b2".
        filter = "&sysparm_query=view_tableIN" +
            UO.OO(
              ids.ToString());
      }

      // Without a viewId this fetch has no filter and loads the fields of every view table.
      fetchMode = FetchMode.ViewTableFields;

      this.U(
        "sys_db_view_table_field",
        "&sysparm_fields=view_table,field" +
        filter);
    }

    private void LoadDictionary(string tableFilter)
    {
      // With an empty filter every dictionary row is requested; otherwise the query keeps only
      // rows whose name is in the comma list.
      tableFilter = UO.Ow(tableFilter) ? "" :
          "&sysparm_query=nameIN" +
          UO.OO(tableFilter);

      fetchMode = FetchMode.Dictionary;

      // comments is requested only when descriptions come from comments.
      this.U(
        "sys_dictionary",
        "&sysparm_fields=name,sys_id,internal_type,element,reference,max_length" +
        (useColumnComments ? ",comments" : "") +
        tableFilter);
    }

    /// <summary>
    /// Appends the internal name of tableName, then follows parenttableid to the table row whose
    /// parentsysid matches and recurses on it. As a result, names is ordered from the table itself
    /// up through its ancestors, and only the first matching row is followed at each step.
    /// </summary>
    private void CollectTableHierarchy(string tableName, qIg<string> names)
    {
      var tableRow = tables.c(tableName);

      string internalName = tableRow.BZ(
        "other:internalname");

      names.Add(UO.wm(internalName));

      string parentTableId = tableRow.BZ(
        "other:parenttableid");

      if (!UO.Ow(parentTableId))
      {
        foreach (qpY candidate in tables.c())
        {
          if (UO.Jn(
            parentTableId,
            candidate.BZ("other:parentsysid")))
          {
            CollectTableHierarchy(
              candidate.kH(),
              names);

            break;
          }
        }
      }
    }

    /// <summary>
    /// Joins the names with commas after passing each one through v; an empty list gives an empty
    /// string, which callers treat as no filter.
    /// </summary>
    private string JoinEncoded(qIg<string> names)
    {
      var builder = new fAp();

      using (fAV<string> nameIt = names.s())
      {
        while (nameIt.MoveNext())
        {
          string name = nameIt.Current;

          if (builder.c() > 0)
          {
            builder.uB(",");
          }

          builder.uB(
            v(name, false));
        }
      }

      string joined = builder.ToString();

      return joined;
    }

    /// <summary>
    /// Called for each fetched row; the fetchMode set before the current fetch decides which Read
    /// method receives the row.
    /// </summary>
    public void iu(feZ row)
    {
      switch (fetchMode)
      {
        case FetchMode.Dictionary: this.ReadDictionaryEntry(row); break;
        case FetchMode.Documentation: this.ReadDocumentation(row); break;
        case FetchMode.ViewTables: this.ReadViewTable(row); break;
        case FetchMode.ViewTableFields: this.ReadViewTableField(row); break;
      }
    }

    /// <summary>
    /// Rows for which UO.Ow flags view, sys_id or table are dropped. Each kept row adds a gsp built
    /// from sys_id, the table passed through v, the prefix, and FindTableName of that name, which
    /// is null when no TABLE row matches.
    /// </summary>
    private void ReadViewTable(feZ row)
    {
      string view = row.pE(
        "view_value");

      string sysId = row.pE(
        "sys_id");

      string table = row.pE(
        "table");

      string prefix = UO.Jf(
        row.pE("variable_prefix"),
        "");

      if (!UO.Ow(view) &&
          !UO.Ow(sysId) &&
          !UO.Ow(table))
      {
        if (!this.viewTablesByView.ContainsKey(view))
        {
          this.viewTablesByView.SC(
            view,
            new qIg<gsp> ());
        }

        qIg<gsp> viewTables = this.viewTablesByView.d(view);
        string encodedTable = v(table, true);

        viewTables.Add(new gsp(
          sysId,
          encodedTable,
          prefix,
          this.FindTableName(encodedTable)));
      }
    }

    /// <summary>
    /// Adds the field to the list for its view_table_value. Repeats are kept, which does no harm
    /// because IsFieldExcluded only tests membership.
    /// </summary>
    private void ReadViewTableField(feZ row)
    {
      string viewTable = row.pE(
        "view_table_value");

      string field = row.pE(
        "field");

      if (!UO.Ow(viewTable) &&
          !UO.Ow(field))
      {
        if (!fieldsByViewTable.ContainsKey(viewTable))
        {
          fieldsByViewTable.SC(
            viewTable,
            new qIg<string> ());
        }

        qIg<string> fields = fieldsByViewTable.d(viewTable);
        fields.Add(field);
      }
    }

    /// <summary>
    /// Groups label rows under the UO.wm form of the table name, the same key form P uses for
    /// lookups; rows for which UO.Ow flags table, label or element are dropped.
    /// </summary>
    private void ReadDocumentation(feZ row)
    {
      string element = row.pE(
        "element");

      string tableName = v(
        row.pE("name"),
        true);

      string label = row.pE(
        "label");

      if (!UO.Ow(tableName) &&
          !UO.Ow(label) &&
          !UO.Ow(element))
      {
        tableName = UO.wm(tableName);

        qIg<gsd> labels;

        if (labelsByTable.ContainsKey(tableName))
        {
          labels = labelsByTable.d(tableName);
        }
        else
        {
          labels = new qIg<
            gsd>();
        }

        labels.Add(new gsd(
          element,
          label));

        labelsByTable.SC(
          tableName,
          labels);
      }
    }

    /// <summary>
    /// Turns one sys_dictionary row into one to three columns. These are the column itself, a _link
    /// companion for a reference with a target table, and a _display_value companion when base.V
    /// equals fT.fO.
    /// </summary>
    private void ReadDictionaryEntry(feZ row)
    {
      string internalType = row.pE(
        "internal_type_value");

      // From here on, document_id entries are handled as reference entries, including the _link
      // column and the References value.
      if (UO.Jn(
        internalType,
        "document_id"))
      {
        internalType = "reference";
      }

      string element = row.pE(
        "element");

      bool isDomainId = UO.Jn(
        internalType,
        "domain_id");

      string tableName = v(
        row.pE("name"),
        true);

      string comments = row.pE(
        "comments");

      string referenceTable = row.pE(
        "reference_value");

      // Rows are skipped when the internal type or table name is null, when UO.Ow flags the
      // element, or when the type matches collection.
      if (!(internalType == null ||
            UO.Ow(element) ||
            tableName == null ||
            (UO.Jn(internalType, "collection") &&
             !UO.Jn(internalType, "reference"))))
      {
        // sys_id marks the key, and the same flag is passed as isResourceId, so the key column is
        // also the resource id.
        bool isKey = UO.Jn(
          element,
          "sys_id");

        string dataType = this.MapDataType(
          internalType);

        // For string-mapped types GetColumnSize gives null, unless the entry is translated_html or
        // task.description.
        string size = this.GetColumnSize(
          row.pE(
            "max_length"),
          tableName,
          element,
          internalType,
          dataType);

        // Keeps the size only for types whose qhO.d code equals DbType.String; both generated
        // string companions reuse it.
        string stringSize = qhO.d(
          dataType) == (
            int)DbType.String ?
              size :
              null;

        ColumnInfo column = new ColumnInfo(
          element,
          dataType,
          tableName,
          isKey,
          internalType,
          "",
          false,
          isDomainId,
          size,
          isKey);

        if (!UO.Ow(comments))
        {
          column.c = comments;
        }

        // For example, element caller_id referencing sys_user gives References "[x].[sys_id]",
        // where x is v of sys_user. It also gives a string column caller_id_link whose projection
        // is caller_id.
        if (UO.Jn(internalType, "reference") &&
            !UO.Ow(referenceTable))
        {
          string referencedTable = v(
            referenceTable,
            true);

          column.E = "[" +
            referencedTable +
            "].[sys_id]";

          var linkColumn = new ColumnInfo(
            column.N + "_link",
            "string",
            column.B,
            column.M,
            "string",
            "",
            false,
            false,
            stringSize,
            false);

          linkColumn.v = column.N;
          
          // The _link column is added before its source column; GetTableColumns sorts the list
          // again with ColumnComparer.
          this.AddColumn(linkColumn);
        }

        this.AddColumn(column);

        if (base.V == fT.fO)
        {
          // Copies the key flag, internal type, pseudo-column flag and comments, is typed string
          // with isResourceId false, and projects back to the source column.
          var displayColumn = new ColumnInfo(
            column.N + "_display_value",
            "string",
            column.B,
            column.M,
            column.j,
            "",
            column.dar,
            false,
            stringSize,
            false);

          displayColumn.c = column.c;
          displayColumn.v = column.N;

          this.AddColumn(displayColumn);
        }
      }
    }

    /// <summary>
    /// Appends under the UO.wm form of the column's table name and creates the list on first use.
    /// Same-named columns are kept here and are only deduplicated in GetTableColumns.
    /// </summary>
    private void AddColumn(ColumnInfo column)
    {
      qIg<ColumnInfo> columns;

      if (columnsByTable.ContainsKey(UO.wm(column.B)))
      {
        columns = columnsByTable.d(UO.wm(column.B));
      }
      else
      {
        columns = new qIg<
          ColumnInfo> ();
      }

      columns.Add(column);
      columnsByTable.SC(
        UO.wm(column.B),
        columns);
    }

    /// <summary>
    /// With no table name, every table-list row that IsUnknownTable accepts is emitted: TABLE rows
    /// from cached columns, all others as views from the cache. With a name, a view is read from
    /// its live schema instead (fromSchema true).
    /// </summary>
    private void EmitColumns(string tableName)
    {
      if (UO.Ow(tableName))
      {
        foreach (qpY tableRow in tables.c())
        {
          if (IsUnknownTable(tableRow.kH()))
          {
            continue;
          }

          if (UO.Jn(
            tableRow.kV(),
            "TABLE"))
          {
            EmitTableColumns(tableRow.kH());
          }
          else
          {
            EmitViewColumns(tableRow.kH(), false);
          }
        }
      }
      else
      {
        if (UO.Jn(
          tables.K(tableName),
          "TABLE"))
        {
          EmitTableColumns(tableName);
        }
        else
        {
          EmitViewColumns(tableName, true);
        }
      }
    }

    private void EmitTableColumns(string tableName)
    {
      using (fAV<ColumnInfo> columnIt = GetTableColumns(tableName).s())
      {
        while (columnIt.MoveNext())
        {
          EmitColumn(
            columnIt.Current,
            tableName);
        }
      }
    }

    /// <summary>
    /// Gathers the columns of the table and its ancestors as copies, so labels and view prefixes
    /// applied later never change the cached ColumnInfo. Because names starts with the table
    /// itself, a child column hides an ancestor column of the same name. For example, if both
    /// define number, only the child's copy is kept.
    /// </summary>
    private qIg<ColumnInfo> GetTableColumns(string tableName)
    {
      var columns = new qIg<ColumnInfo> ();
      var seen = new System.Collections.Generic.HashSet<string>();
      var names = new qIg<string>();

      CollectTableHierarchy(
        tableName,
        names);

      using (fAV<string> nameIt = names.s())
      {
        while (nameIt.MoveNext())
        {
          string name = nameIt.Current;

          if (columnsByTable.ContainsKey(name))
          {
            using (fAV<ColumnInfo> columnIt = columnsByTable.d(name).s())
            {
              while (columnIt.MoveNext())
              {
                ColumnInfo copy = columnIt.Current.d();

                if (!(seen.Contains(copy.N)))
                {
                  if (useColumnLabels)
                  {
                    // Labels are searched across the whole hierarchy, child first.
                    P(
                      copy,
                      names);
                  }

                  columns.Add(copy);
                  seen.Add(copy.N);
                }
              }
            }
          }
        }
      }

      // With no columns, a META warning goes to dag.XS() when there is one, and the empty list is
      // returned without sys_tags. Otherwise sys_tags is appended and the list is sorted with
      // ColumnComparer.
      if (columns.AC() <= 0 &&
          dag.XS() != null)
      {
        dag.XS().NA(
          1,
          "META",
          UO.rI("Unable to list columns for table that matches {0}. Please check whether you have configured the right scopes to access this table. ",
            tableName));
      }
      else
      {
        columns.Add(new ColumnInfo("sys_tags", "varchar", tables.Nr(tableName, "other:internalname"), false, "varchar", "", false, false, null, "System Tags", "System Tags", null, false));
        UO.rl<ColumnInfo>(columns, new ColumnComparer());
      }

      return columns;
    }

    /// <summary>
    /// Finds the view's entries in viewTablesByView by its parentsysid; a view with none emits and
    /// logs nothing. Each entry whose N is not flagged by UO.Ow adds columns from the schema or the
    /// cache. A warning is logged after any entry for which found is false.
    /// </summary>
    private void EmitViewColumns(string view, bool fromSchema)
    {
      var viewRow = tables.c(view);
      string parentId = viewRow.BZ("other:parentsysid");
      string internalName = viewRow.BZ("other:internalname");

      bool found;

      if (this.viewTablesByView.ContainsKey(parentId))
      {
        found = false;

        using (fAV<gsp> viewTableIt = this.viewTablesByView.d(parentId).s())
        {
          while (viewTableIt.MoveNext())
          {
            gsp viewTable = viewTableIt.Current;

            if (!UO.Ow(viewTable.N))
            {
              if (fromSchema)
              {
                found = this.AddViewColumnsFromSchema(view, viewTable, internalName);
              }
              else
              {
                found = this.AddViewColumnsFromCache(view, viewTable, internalName);
              }
            }

            if (!found &&
                dag.XS() != null)
            {
              dag.XS().NA(
                1,
                "META",
                UO.rI("Unable to list all columns for view that matches {0}. Please check whether you have configured the right scopes to access this view or any of the composing tables. Additionally, make sure this Database View contains at least one source table.", view));
            }
          }
        }
      }
    }

    /// <summary>
    /// Reuses GetTableColumns, so these columns include inherited ones and sys_tags, and an empty
    /// table also logs that method's META warning. found becomes true once any column passes
    /// IsFieldExcluded.
    /// </summary>
    private bool AddViewColumnsFromCache(
      string view,
      gsp viewTable,
      string internalName)
    {
      qIg<ColumnInfo> columns = GetTableColumns(viewTable.N);

      string prefix = UO.Ow(viewTable.m) ?
          "" :
          viewTable.m + "_";

      bool found = false;

      using (fAV<ColumnInfo> columnIt = columns.s())
      {
        while (columnIt.MoveNext())
        {
          ColumnInfo column = columnIt.Current;

          if (!IsFieldExcluded(column.N, column.v, viewTable.H))
          {
            if (!found)
            {
              found = true;
            }

            EmitViewColumn(column, view, prefix, internalName);
          }
        }
      }

      return found;
    }

    /// <summary>
    /// Loads the live schema through mU.mH; an Xc there is logged as META and the method returns
    /// false. Each schema column is rebuilt with ToColumn before filtering.
    /// </summary>
    private bool AddViewColumnsFromSchema(
      string view,
      gsp viewTable,
      string internalName)
    {
      eN schema = null;

      try
      {
        schema = mU.mH(
          dah,
          viewTable.N);
      }
      catch (Xc ex)
      {
        if (dag.XS() != null)
        {
          dag.XS().NA(
            1,
            "META",
            ex.w());
        }
      }

      bool found = false;

      if (schema != null)
      {
        string prefix = UO.Ow(viewTable.m) ?
          "" :
          viewTable.m + "_";

        foreach (qNg schemaColumn in schema.q())
        {
          ColumnInfo column = ToColumn(schemaColumn);

          if (!IsFieldExcluded(column.N, column.v, viewTable.H))
          {
            if (!found)
            {
              found = true;
            }

            EmitViewColumn(column, view, prefix, internalName);
          }
        }
      }

      return found;
    }

    /// <summary>
    /// Changes the column in place. For example, prefix "inc_" turns number into inc_number and a
    /// projection caller_id into inc_caller_id. The key flag is cleared, and labels are looked up
    /// only under the view's internal name.
    /// </summary>
    private void EmitViewColumn(
      ColumnInfo column,
      string view,
      string prefix,
      string internalName)
    {
      column.N = prefix + column.N;
      column.v = !UO.Ow(column.v) ? prefix + column.v : column.v;
      column.M = false;

      var names = new qIg<string>();

      names.Add(
        internalName);

      if (useColumnLabels)
      {

        P(
          column,
          names);
      }

      EmitColumn(
        column,
        view);
    }

    /// <summary>
    /// A view table with no field entry excludes nothing. Otherwise a column stays only when its
    /// name or its projection is listed, so a _link or _display_value column survives when its
    /// source field is listed.
    /// </summary>
    private bool IsFieldExcluded(
      string name,
      string projection,
      string viewTableId)
    {
      bool excluded;

      if (!fieldsByViewTable.ContainsKey(viewTableId))
      {
        excluded = false;
      }
      else
      {
        var fields = fieldsByViewTable.d(viewTableId);

        excluded = !(
          fields.Contains(name) ||
          fields.Contains(projection));
      }

      return excluded;
    }

    /// <summary>
    /// Scans the table list and returns the first TABLE row whose internal name matches per UO.Jn,
    /// or null when none does.
    /// </summary>
    private string FindTableName(string internalName)
    {
      foreach (qpY tableRow in tables.c())
      {
        if (UO.Jn(
          tableRow.kV(),
          "TABLE") &&
            UO.Jn(
              tableRow.BZ("other:internalname"),
              internalName))
        {
          var tableName = tableRow.kH();

          return tableName;
        }
      }

      return null;
    }


    /// <summary>
    /// translated_html and task.description get a fixed 65536. Other string-mapped types get null,
    /// so EmitColumn writes no ColumnSize for them, and every remaining type keeps max_length as
    /// given.
    /// </summary>
    private string GetColumnSize(
      string maxLength,
      string tableName,
      string element,
      string internalType,
      string dataType)
    {
      var normalizedType = UO.wm(
        UO.Jf(internalType, ""));

      string size;

      if (normalizedType.Equals(
        "translated_html"))
      {
        size = "65536";
      }
      else
      {
        tableName = UO.Jf(tableName, "");
        element = UO.Jf(element, "");

        var qualifiedName = UO.wm(tableName + "." + element);

        if (qualifiedName.Equals(
          "task.description"))
        {
          size = "65536";
        }
        else if (qhO.d(dataType) == (int)DbType.String)
        {
          size = null;
        }
        else
        {
          size = maxLength;
        }
      }

      return size;
    }


    /// <summary>
    /// Writes one metadata row for the column under tableName, which for view columns is the view's
    /// name rather than column.B.
    /// </summary>
    private void EmitColumn(
      ColumnInfo column,
      string tableName)
    {
      dah.uf().pL("*");
      dah.uf().po(true);

      dah.yA(
        "ColumnName",
        column.N);

      dah.yA(
        "DataTypeName",
        column.daq);

      dah.yA(
        "TableName",
        tableName);

      // Only one description source applies, with labels taking precedence over comments.
      if (useColumnLabels)
      {
        dah.yA(
          "Description",
          column.m);
      }
      else if (useColumnComments)
      {
        dah.yA(
          "Description",
          column.c);
      }

      // Decimal columns get scale 4 and precision 20 first; a non-null size then overwrites
      // NumericPrecision, since IsNumericType also counts decimal.
      if (UO.Jn(
        column.daq,
        "decimal"))
      {
        dah.yA(
          "NumericScale",
          "4");

        dah.yA(
          "NumericPrecision",
          "20");
      }

      // IsNumericType excludes bigint and float, so sized bigint, float, datetime and time columns
      // get neither NumericPrecision nor ColumnSize.
      if (column.S != null)
      {
        if (IsNumericType(column.daq))
        {
          dah.yA(
            "NumericPrecision",
            column.S);
        }
        else if (!(UO.Jn(column.daq, "datetime") ||
                   UO.Jn(column.daq, "bigint") ||
                   UO.Jn(column.daq, "float") ||
                   UO.Jn(column.daq, "time")))
        {
          dah.yA(
            "ColumnSize",
            column.S);
        }
      }

      // Projection falls back to the column name when UO.Ow flags v.
      if (!UO.Ow(column.v))
      {
        dah.yA(
          "other:projection",
          column.v);
      }
      else
      {
        dah.yA(
          "other:projection",
          column.N);
      }

      dah.yA(
        "References",
        column.E);

      dah.yA(
        "BaseCatalogName",
        catalogName);

      dah.yA(
        "BaseSchemaName",
        schemaName);

      dah.yA(
        "IsKey",
        column.M ?
          "true" :
          "false");

      dah.yA(
        "IsPseudoColumn",
        column.dar ?
          "true" :
          "false");

      dah.yA(
        "other:internaldatatype",
        column.j);

      dah.yA(
        "other:internalname",
        column.N);

      if (column.V)
      {
        dah.yA(
          "other:domainid",
          "true");
      }

      dah.yA("other:isResourceId", column.L ? "true" : "false");

      dah.EV();
    }

    /// <summary>
    /// Matches these five type names only; bigint and float are not among them.
    /// </summary>
    private bool IsNumericType(string dataType)
    {
      bool numeric = UO.Jn(
        dataType,
        "double") ||
          UO.Jn(
            dataType,
            "integer") ||
        UO.Jn(
          dataType,
            "int") ||
          UO.Jn(
            dataType,
            "decimal") ||
          UO.Jn(
            dataType,
            "long");

      return numeric;
    }

    /// <summary>
    /// Size comes from t() for numeric types and from Y() otherwise, and appending "" turns it into
    /// a string, with null becoming empty. cW() fills both label and comments.
    /// </summary>
    private ColumnInfo ToColumn(qNg schemaColumn)
    {
      string dataType = qhO.M(
        schemaColumn.e());


      var column = new ColumnInfo(
        schemaColumn.BZ(
          "other:internalname"),
        dataType,
        schemaColumn.K(),
        false,
        schemaColumn.BZ(
          "other:internaldatatype"),
        schemaColumn.BZ(
          "References"),
        UO.Jd(
          schemaColumn.BZ(
            "IsPseudoColumn"),
          false),
        UO.Jd(
          schemaColumn.BZ(
            "other:domainid"),
          false),
        ((IsNumericType(dataType) == true) ? schemaColumn.t() : schemaColumn.Y()) + "",
        schemaColumn.cW(),
        schemaColumn.cW(),
        schemaColumn.BZ(
          "other:projection"),
        UO.Jh(
          schemaColumn.BZ(
            "other:isResourceId"),
          false));

      return column;

    }

    /// <summary>
    /// Lowercases the internal type for the lookup. For example, glide_date_time gives datetime,
    /// while an unmapped type, or any type when base.V equals fT.IL, gives string.
    /// </summary>
    private string MapDataType(string internalType)
    {
      string dataType;

      if (base.V == fT.IL ||
          !(typeMap.ContainsKey(internalType.ToLower())))
      {
        dataType = "string";
      }
      else
      {
        dataType = typeMap.d(internalType.ToLower());
      }

      return dataType;
    }

    private static fYq<
      string,
      string> CreateTypeMap()
    {
      var map = new fYq<
        string,
        string>();

      map.SC(
        "integer",
        "integer");

      map.SC(
        "float",
        "float");

      map.SC(
        "double",
        "double");

      map.SC(
        "decimal",
        "decimal");

      // number, longint and glide_duration all map to bigint.
      map.SC(
        "number",
        "bigint");

      map.SC(
        "longint",
        "bigint");

      map.SC(
        "date",
        "date");

      map.SC(
        "glide_date",
        "date");

      map.SC(
        "glide_date_time",
        "datetime");

      map.SC(
        "date_time",
        "datetime");

      map.SC(
        "due_date",
        "datetime");

      map.SC(
        "glide_time",
        "time");

      map.SC(
        "glide_duration",
        "bigint");

      map.SC(
        "price",
        "decimal");

      map.SC(
        "currency",
        "decimal");

      map.SC(
        "boolean",
        "boolean");

      map.SC(
        "percent_complete",
        "decimal");

      var result = map;

      return result;
    }


    /// <summary>
    /// Fetches every page of one table. The first URL is BaseUrl, then the table, then
    /// sysparm_limit set to PageSize, then parameters, and each later URL is whatever reader.q()
    /// returns. The loop ends when UO.Ow flags that value, and a qfq during a page is logged as
    /// META before the next URL is read.
    /// </summary>
    public void U(
      string table,
      string parameters)
    {
      bool more = true;

      string url = daf.pE("BaseUrl") +
                         table +
                         "?sysparm_limit=" +
                         daf.pE("PageSize");

      url += parameters;

      while (more)
      {
        daf.Gy(
          "url",
          url);

        var reader = new gtc();

        try
        {
          dah.XN((
            eW)reader,
            daf,
            (Ak)this);
        }
        catch (qfq ex)
        {
          if (dag.XS() != null)
          {
            dag.XS().NA(
              1,
              "META",
              UO.kV(ex));
          }
        }

        string nextUrl = reader.q();

        if (UO.Ow(nextUrl))
        {
          more = false;
        }

        url = nextUrl;
      }
    }

    /// <summary>
    /// Sets column.m from the first label whose element matches column.N, searching tableNames in
    /// order so that earlier tables win; with no match, m is left unchanged.
    /// </summary>
    public void P(ColumnInfo column, qIg<string> tableNames)
    {
      using (fAV<string> nameIt = tableNames.s())
      {
        while (nameIt.MoveNext())
        {
          string tableName = nameIt.Current;

          if (labelsByTable.ContainsKey(
            UO.wm(
              tableName)))
          {
            qIg<
              gsd> labels = labelsByTable.d(UO.wm(tableName));

            using (fAV<gsd> labelIt = labels.s())
            {
              while (labelIt.MoveNext())
              {
                gsd label = labelIt.Current;

                if (UO.Jn(
                  label.J,
                  column.N))
                {
                  column.m = label.O;
                  return;
                }
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// A table counts as unknown when UO.Ow flags its internal name from the table list.
    /// </summary>
    private bool IsUnknownTable(string tableName)
    {
      bool unknown = UO.Ow(
        tables.Nr(
          tableName,
          "other:internalname"));

      return unknown;
    }

    public string ir()
    {
      string result = null;

      return result;
    }
  }
}
