/*
 * Produces one metadata row per column for ServiceNow tables and database views, or only for the
 * object named by the request's tableName. Initialize2 reads connection settings and then calls
 * SetDictionaryQueryConditions, which runs every step: it lists the table catalog, pages through
 * the dictionary, view-table, view-field and documentation endpoints, and finally emits rows. Each
 * page's records return through DispatchRecord, which routes them by queryType, so that field must
 * be set before each QueryPagedRecords call. The records fill dictionaries of columns, labels and
 * view sources, which SetPseudoColumns combines, cloning and labelling columns before AddColumn
 * pushes each row.
 */
using System;
using System.Collections.Generic;

namespace QueryRewriting {
  internal class TableSchemaReader : CommandBase, IRestTask, IRecordProcessor {
    private string catalog;
    private string schema;
    private bool dictionary_column_comments;
    private bool useColumnLabels;
    private bool useNativeDataTypes;
    private bool includeSystemTables;
    private QueryType queryType;

    /// <summary>
    /// Dictionary columns grouped by lower-cased table name, as filled by PushColumn and read by
    /// GetTableColumns.
    /// </summary>
    private readonly ContextVariableDictionary<string, ItemList<ColumnDefinition>> column_list = new ContextVariableDictionary<string, ItemList<ColumnDefinition>>();
    /// <summary>
    /// Labels from sys_documentation, keyed by the lower-cased normalized table name.
    /// </summary>
    private readonly ContextVariableDictionary<string, ItemList<ColumnLabel>> table_labels = new ContextVariableDictionary<string, ItemList<ColumnLabel>>();
    /// <summary>
    /// View sources are keyed by each record's view_value and later looked up with a view's
    /// parentsysid attribute.
    /// </summary>
    private readonly ContextVariableDictionary<string, ItemList<ViewTableSource>> view_tables = new ContextVariableDictionary<string, ItemList<ViewTableSource>>();
    /// <summary>
    /// Fields that each view source selects, keyed by the view_table_value of
    /// sys_db_view_table_field records. CheckNameSpaceMatch reads this with a source's sysId.
    /// </summary>
    private readonly ContextVariableDictionary<string, ItemList<string>> view_columns = new ContextVariableDictionary<string, ItemList<string>>();
    /// <summary>
    /// Display-named view columns grouped by column name; FixDuplicateColumnNames reads them and
    /// then empties this dictionary.
    /// </summary>
    private ContextVariableDictionary<string, ItemList<ColumnDefinition>> view_display_columns = new ContextVariableDictionary<string, ItemList<ColumnDefinition>>();
    private TableCatalog sys_db_object = new TableCatalog();
    /// <summary>
    /// This map is replaced in SetDictionaryQueryConditions before any dictionary record is read,
    /// so GetType never looks up the empty initial map.
    /// </summary>
    private ContextVariableDictionary<string, string> dataTypesMap = new ContextVariableDictionary<string, string>();

    private enum QueryType {
      Dictionary,
      Labels,
      DatabaseViewColumns,
      DatabaseViewSourceTables
    }

    //Metadata
    public void Initialize2(ImportRequest request) {
      // Initialize2 is the entry point: it runs every query and emits all rows, so nothing else
      // needs to be called afterwards.
      Initialize(request);

      this.includeSystemTables = Connection.GetBoolean("IncludeSystemTables", true);

      useNativeDataTypes = Connection.GetBoolean("SupportNativeDataType", false);

      this.schema = Connection.GetSchema();
      this.catalog = Connection.GetCatalog();

      //Setting the Dictionary Query Conditions
      SetDictionaryQueryConditions();
    }

    private void SetDictionaryQueryConditions() {
      //Get column comments from SERVICENOW
      this.dictionary_column_comments = ImportHelpers.EqualsIgnoreCase("ColumnComments", this.ShowDescriptions);

      // Labels are only considered when ShowDescriptions is not "ColumnComments", so at most one
      // of the two description sources is active.
      if (!this.dictionary_column_comments)
        this.useColumnLabels = ImportHelpers.MatchesAny(new string[] { "ColumnLabels", "TableAndColumnLabels" }, this.ShowDescriptions, true);

      //Get All Tables and their metadata call
      try {
        // A ListTables failure is rethrown as an ImportException named ListTables, so no query
        // runs without a catalog.
        sys_db_object = Connection.ListTables(null, null, null, includeSystemTables);
      } catch (Exception e) {
        throw new ImportException("ListTables", ImportHelpers.GetMessage(e), e);
      }

      //Setting table name filter
      string _viewSysId = "";
      string var_dbTables = "";
      string _tableNameParam = Request.Get("tableName");
      bool makeDictionaryCall = true;
      bool makeDatabaseViewCall = true;

      //When tableName is specified
      if (!ImportHelpers.IsNullOrEmpty(_tableNameParam)) {
        // An unknown tableName ends the method here, so no query runs and no row is emitted.
        if (!this.SysDBObjectExists(_tableNameParam)) return;

        ItemList<string> _tables = new ItemList<string>();
        //If the table is a table
        if (ImportHelpers.EqualsIgnoreCase(sys_db_object.GetTableType(_tableNameParam), "TABLE")) {
          // A plain table needs only the dictionary columns of itself and its ancestors. A view
          // skips the dictionary call and uses its parentsysid to narrow the view queries.
          makeDatabaseViewCall = false;
          //Add table and its parent tables to dictionary list
          AddParentTable(_tableNameParam, _tables);
        } else {
          // If the table is a database view
          makeDictionaryCall = false;

          IndexInfo _tableItem = sys_db_object.GetTable(_tableNameParam);
          _viewSysId = _tableItem.GetAttribute("other:parentsysid");

          _tables.Add(_tableItem.GetAttribute("other:internalname"));
        }

        // The filter is a comma list of normalized names, for example "incident,task" for a child
        // table and its parent.
        var_dbTables = ComposeWhereClause(_tables);
      }

      //Set query conditions to fetch the metadata
      Request.Set("jsonPath", "/json/result");
      Request.Set("requesttype", "GET");
      Request.Set("metadatacall", "true");
      // Get data types map
      this.dataTypesMap = GetDataTypesMap();

      if (makeDictionaryCall) {
        BuildGetColumnData(var_dbTables);
      }
      //get the Database views and query the view composition (sys_db_view_table)
      if (makeDatabaseViewCall && IncludeDatabaseViews) {
        BuildGetViewTable(_viewSysId);
      }
      //Fetch the UI labels of the columns
      if (useColumnLabels || UseDisplayColumnNames) {
        queryType = QueryType.Labels;
        // Without a table filter, the label query is unfiltered and fetches sys_documentation rows
        // for every table.
        string _labelQuery = ImportHelpers.Coalesce(var_dbTables, "");
        if (!ImportHelpers.IsNullOrEmpty(_labelQuery)) {
          _labelQuery = "&sysparm_query=nameIN" + ImportHelpers.UrlEncode(_labelQuery);
        }
        QueryPagedRecords("sys_documentation", "&sysparm_fields=label,element,name" + _labelQuery);
      }

      // This runs after all queries so every dictionary is complete. With a tableName it emits
      // rows for that object only.
      this.SetPseudoColumns(_tableNameParam);
    }

    private void BuildGetViewTable(string viewSysId) {
      queryType = QueryType.DatabaseViewColumns;
      // This first query fills view_tables, which the code below needs to build the field filter.
      // For a single view it is restricted to view equal to that view's sys id.
      QueryPagedRecords("sys_db_view_table", "&sysparm_fields=sys_id,view,table,variable_prefix" + (ImportHelpers.IsNullOrEmpty(viewSysId) ? "" : "&sysparm_query=" + ImportHelpers.UrlEncode("view=" + viewSysId)));

      string _urlQueryCondition = "";
      if (!ImportHelpers.IsNullOrEmpty(viewSysId)) {
        // When the requested view has no recorded sources, the field query is skipped and
        // BuildDatabaseView later finds nothing to emit.
        if (!(view_tables.ContainsKey(viewSysId) && view_tables.Get(viewSysId).Size() > 0)) {
          return;
        }

        CharBuffer _sb = new CharBuffer();
        foreach (ViewTableSource vt in view_tables.Get(viewSysId)) {
          if (_sb.Length() > 0) {
            _sb.Append(",");
          }

          _sb.Append(vt.sysId);
        }

        // For example, sources "s1" and "s2" produce "&sysparm_query=view_tableIN" followed by the
        // encoded "s1,s2".
        _urlQueryCondition = "&sysparm_query=view_tableIN" + ImportHelpers.UrlEncode(_sb.ToString());
      }

      queryType = QueryType.DatabaseViewSourceTables;
      QueryPagedRecords("sys_db_view_table_field", "&sysparm_fields=view_table,field" + _urlQueryCondition);
    }

    private void BuildGetColumnData(string tableFilter) {
      // An empty filter fetches the whole dictionary. Comments are requested only when they serve
      // as column descriptions.
      tableFilter = ImportHelpers.IsNullOrEmpty(tableFilter) ? "" : "&sysparm_query=nameIN" + ImportHelpers.UrlEncode(tableFilter);
      queryType = QueryType.Dictionary;
      QueryPagedRecords("sys_dictionary", "&sysparm_fields=name,sys_id,internal_type,element,reference,max_length" + (dictionary_column_comments ? ",comments" : "") + tableFilter);
    }

    private void AddParentTable(string tableName, ItemList<string> list) {
      IndexInfo _item = sys_db_object.GetTable(tableName);
      string _view = _item.GetAttribute("other:internalname");

      // Names are stored lower-cased so they match the keys of column_list and table_labels.
      list.Add(ImportHelpers.ToLower(_view));
      string _parentTableId = _item.GetAttribute("other:parenttableid");

      //If the table has a parent, get the metadata for the parent tables
      if (!ImportHelpers.IsNullOrEmpty(_parentTableId)) {
        // Each call climbs one level: the first catalog entry whose parentsysid equals this
        // table's parenttableid is treated as the parent. The list therefore runs child first,
        // e.g. [incident, task].
        IndexInfo[] var_items = sys_db_object.GetTables();
        for (int i = 0; i < var_items.Length; i++) {
          IndexInfo item = var_items[i];
          if (ImportHelpers.EqualsIgnoreCase(_parentTableId, item.GetAttribute("other:parentsysid"))) {
            AddParentTable(item.GetName(), list);
            break;
          }
        }
      }
    }

    private string ComposeWhereClause(ItemList<string> Lstr) {
      CharBuffer _sb = new CharBuffer();
      foreach (string str in Lstr) {
        if (_sb.Length() > 0) {
          _sb.Append(",");
        }

        // Names go through NormalizeSystemName with false here, while the record handlers pass
        // true.
        _sb.Append(CommandBase.NormalizeSystemName(str, false));
      }

      string _viewString = _sb.ToString();
      return _viewString;
    }

    public void DispatchRecord(ImportRecord r) {
      // The caller of QueryPagedRecords sets queryType beforehand, so every record of one query
      // lands in the same handler.
      switch (queryType) {
        case (QueryType.Dictionary):
          BuildTables(r);
          break;
        case (QueryType.Labels):
          BuildColumnLabels(r);
          break;
        case (QueryType.DatabaseViewColumns):
          BuildDatabaseViewColumns(r);
          break;
        case (QueryType.DatabaseViewSourceTables):
          BuildDatabaseViewSourceTables(r);
          break;
      }
    }

    private void BuildDatabaseViewColumns(ImportRecord result) {
      string _viewValue = result.GetValue("view_value");
      string _sysid = result.GetValue("sys_id");
      string _table = result.GetValue("table");
      string _prefix = ImportHelpers.Coalesce(result.GetValue("variable_prefix"), "");

      // Rows missing a view, sys id or table are dropped; the variable prefix may be empty.
      if (!(ImportHelpers.IsNullOrEmpty(_viewValue) || ImportHelpers.IsNullOrEmpty(_sysid) || ImportHelpers.IsNullOrEmpty(_table))) {
        if (!view_tables.ContainsKey(_viewValue)) {
          view_tables.Set(_viewValue, new ItemList<ViewTableSource>());
        }

        ItemList<ViewTableSource> listvt = view_tables.Get(_viewValue);
        string _tableName = CommandBase.NormalizeSystemName(_table, true);
        // sourceTableName is the catalog name of the TABLE whose internal name matches, or null
        // when none matches. BuildDatabaseView skips a source with an empty name.
        listvt.Add(new ViewTableSource(_sysid, _tableName, _prefix, GetInternalColumnName(_tableName)));
      }
    }

    private void BuildDatabaseViewSourceTables(ImportRecord result) {
      string view_table_value = result.GetValue("view_table_value");
      string field = result.GetValue("field");

      //verify that none of the values are null or empty
      if (!(ImportHelpers.IsNullOrEmpty(view_table_value) || ImportHelpers.IsNullOrEmpty(field))) {
        if (!view_columns.ContainsKey(view_table_value)) {
          view_columns.Set(view_table_value, new ItemList<string>());
        }

        ItemList<string> list = view_columns.Get(view_table_value);
        list.Add(field);
      }
    }

    private void BuildColumnLabels(ImportRecord result) {
      string _element = result.GetValue("element");
      string _name = CommandBase.NormalizeSystemName(result.GetValue("name"), true);
      string _label = result.GetValue("label");

      //verify that none of the values are null or empty
      if (!(ImportHelpers.IsNullOrEmpty(_name) || ImportHelpers.IsNullOrEmpty(_label) || ImportHelpers.IsNullOrEmpty(_element))) {
        _name = ImportHelpers.ToLower(_name);

        // A new list is created for a table's first label and stored by the Set call below.
        ItemList<ColumnLabel> labelList = table_labels.ContainsKey(_name) ? table_labels.Get(_name) : new ItemList<ColumnLabel>();

        labelList.Add(new ColumnLabel(_element, _label));

        table_labels.Set(_name, labelList);
      }
    }

    private void BuildTables(ImportRecord result) {
      string _internalType = result.GetValue("internal_type_value");
      string _element = result.GetValue("element");
      string _element_clean = result.GetValue("element");
      bool _isDomainId = ImportHelpers.EqualsIgnoreCase(_internalType, "domain_id");
      string _name = CommandBase.NormalizeSystemName(result.GetValue("name"), true);
      string _comments = result.GetValue("comments");
      string _reference_value = result.GetValue("reference_value");

      // Rows without a type, an element or a table name are skipped, and collection rows are
      // skipped as well.
      if (_internalType == null || ImportHelpers.IsNullOrEmpty(_element) || _name == null)
        return;
      if (ImportHelpers.EqualsIgnoreCase(_internalType, "collection") && !ImportHelpers.MatchesAny(new string[] { "reference", "document_id" }, _internalType, true))
        return;

      // The sys_id column becomes both the key and the resource id.
      bool isKey = ImportHelpers.EqualsIgnoreCase(_element, "sys_id");
      string newType = GetType(_internalType);
      string numericPrecision = GetNumericPrecision(result.GetValue("max_length"), _name, _element, _internalType, newType);
      // colSize is non-null only for type category 16, where GetNumericPrecision returns "65536"
      // or null. It sizes the derived link and display columns.
      string colSize = DateTimeConstants.GetTypeCategory(newType) == 16 ? numericPrecision : null;

      ColumnDefinition _col = new ColumnDefinition(_element,
        _element_clean,
        newType,
        _name,
        isKey,
        _internalType,
        "",
        false,
        _isDomainId,
        numericPrecision,
        isKey);

      if (!ImportHelpers.IsNullOrEmpty(_comments)) _col.comments = _comments;

      // A reference or document_id column with a target table gets "[target].[sys_id]" as its
      // reference. It also gets a companion string column "<column>_link" that projects the same
      // field, and the companion is pushed first.
      if (ImportHelpers.MatchesAny(new string[] { "reference", "document_id" }, _internalType, true)
        && !ImportHelpers.IsNullOrEmpty(_reference_value)) {
        string var_reference_value = CommandBase.NormalizeSystemName(_reference_value, true);

        _col.reference = "[" + var_reference_value + "].[sys_id]";

        ColumnDefinition _colLink = new ColumnDefinition(_col.columnName + "_link",
          _element_clean + "_link",
          "string",
          _col.tableName,
          _col.isKey,
          "string",
          "",
          false,
          false,
          colSize,
          false);
        _colLink.projection = _col.columnName;
        PushColumn(_colLink);
      }

      PushColumn(_col);

      // In All mode each column also gets a string display column. Its name is DisplayColumnName
      // formatted with the column name, its projection is the original column, and its
      // displayValuePath is "<column>_display_value".
      if (DisplayMode == DisplayValueMode.All) {
        ColumnDefinition _colDisplayValue = new ColumnDefinition(ImportHelpers.Format(DisplayColumnName, _col.columnName),
          ImportHelpers.Format(DisplayColumnName, _element_clean),
          "string",
          _col.tableName,
          _col.isKey,
          _col.internalType,
          "",
          _col.isPseudoColumn,
          false,
          colSize,
          false,
          _col.columnName + "_display_value");

        _colDisplayValue.comments = _col.comments;
        _colDisplayValue.projection = _col.columnName;

        PushColumn(_colDisplayValue);
      }
    }

    //Push columns into their table's list
    private void PushColumn(ColumnDefinition _col) {
      ItemList<ColumnDefinition> _tempList;

      // The lookup and the store key are both lower-cased, so every column of a table lands in
      // one list.
      if (column_list.ContainsKey(ImportHelpers.ToLower(_col.tableName))) {
        _tempList = column_list.Get(ImportHelpers.ToLower(_col.tableName));
      } else {
        _tempList = new ItemList<ColumnDefinition>();
      }

      _tempList.Add(_col);

      column_list.Set(ImportHelpers.ToLower(_col.tableName), _tempList);
    }

    //List the columns of every table and database view, or of the requested one
    private void SetPseudoColumns(string tableNameParam) {
      // Without a tableName every catalog entry is emitted, and views take their columns from the
      // dictionary data gathered earlier. With a tableName, a view instead reads its sources'
      // schemas through AddViewColumnsFromMetadata.
      if (ImportHelpers.IsNullOrEmpty(tableNameParam)) {
        IndexInfo[] _tableItems = sys_db_object.GetTables();
        foreach (IndexInfo _item in _tableItems) {
          if (!SysDBObjectExists(_item.GetName())) continue;

          if (ImportHelpers.EqualsIgnoreCase(_item.GetTableType(), "TABLE")) {
            BuildDatabaseTable(_item.GetName());
          } else {
            BuildDatabaseView(_item.GetName(), false);
          }
        }
      }
      else {
        if (ImportHelpers.EqualsIgnoreCase(sys_db_object.GetTableType(tableNameParam), "TABLE")) {
          BuildDatabaseTable(tableNameParam);
        } else {
          this.BuildDatabaseView(tableNameParam, true);
        }
      }
    }

    private void BuildDatabaseTable(string tableName) {
      //Get all the columns for a specific TABLE
      foreach (ColumnDefinition _col in GetTableColumns(tableName)) {
        AddColumn(_col, tableName);
      }
    }

    private ItemList<ColumnDefinition> GetTableColumns(string tableName) {
      ItemList<ColumnDefinition> _columns = new ItemList<ColumnDefinition>();

      //Make sure the columns are unique
      HashSet<string> _resultColumns = new HashSet<string>();

      //list the table and its parent tables
      ItemList<string> _tables = new ItemList<string>();
      // The table's own columns come before its ancestors' columns, so a child column wins over a
      // parent column with the same internal name.
      AddParentTable(tableName, _tables);

      foreach (string _table in _tables) {
        if (column_list.ContainsKey(_table)) {
          foreach (ColumnDefinition _col in column_list.Get(_table)) {
            // Columns are cloned because labelling and view prefixes modify them, while
            // column_list is reused for other tables and views.
            ColumnDefinition _tempCol = _col.Clone();
            if (!_resultColumns.Contains(_tempCol.internalName)) {
              if (useColumnLabels || UseDisplayColumnNames) {
                ApplyColumnLabels(_tempCol, _tables);
              }
              _columns.Add(_tempCol);
              _resultColumns.Add(_tempCol.internalName);
            }
          }
        }
      }

      // An empty result is logged and returned without the sys_tags column, so a table whose
      // columns could not be read emits no rows.
      if (!(_columns.Size() > 0)) {
        if (Connection.GetLogger() != null) {
          Connection.GetLogger().Log(1, LogCategories.Metadata, ImportHelpers.Format("Unable to list columns for table that matches {0}. Please check whether you have configured the right scopes to access this table. ", tableName), new object[0]);
        }
        return _columns;
      }

      //Add System column named Sys Tags
      var _sysTagName = UseDisplayColumnNames ? "Sys Tags" : "sys_tags";
      // sys_tags is added to every table that has at least one column, and is named "Sys Tags"
      // when display names are in use.
      _columns.Add(new ColumnDefinition(_sysTagName, "sys_tags", "varchar", sys_db_object.GetAttribute(tableName, "other:internalname"), false, "varchar", "", false, false, null, "System Tags", "System Tags", null, false, ""));

      // The default comparer moves key columns toward the front and orders the rest by name,
      // ignoring case.
      ImportHelpers.Sort(_columns, new ColumnNameComparer());

      return _columns;
    }

    private void BuildDatabaseView(string viewName, bool useTableMetadata) {
      IndexInfo _item = sys_db_object.GetTable(viewName);
      string _viewSysId = _item.GetAttribute("other:parentsysid");
      string _internalName = _item.GetAttribute("other:internalname");

      // A view with no recorded sources produces no rows at all.
      if (view_tables.ContainsKey(_viewSysId)) {
        bool _found = false;
        foreach (ViewTableSource _source in view_tables.Get(_viewSysId)) {
          if (!ImportHelpers.IsNullOrEmpty(_source.sourceTableName)) {
            if (useTableMetadata) {
              _found = AddViewColumnsFromMetadata(viewName, _source, _internalName);
            } else {
              _found = AddViewColumnsFromDictionary(viewName, _source, _internalName);
            }
          }

          if (!_found && Connection.GetLogger() != null) {
            Connection.GetLogger().Log(1, LogCategories.Metadata, ImportHelpers.Format("Unable to list all columns for view that matches {0}. Please check whether you have configured the right scopes to access this view or any of the composing tables. Additionally, make sure this Database View contains at least one source table.", viewName), new object[0]);
          }
        }

        // Display-named view columns are held in view_display_columns and only emitted here, after
        // all sources of the view have been read.
        if (UseDisplayColumnNames) {
          FixDuplicateColumnNames(viewName);
        }
      }
    }

    private bool AddViewColumnsFromDictionary(string viewName, ViewTableSource source, string internalName) {
      ItemList<ColumnDefinition> _columns = this.GetTableColumns(source.sourceTableName);
      // A prefix such as "inc" becomes "inc_", so "number" turns into "inc_number".
      string _prefix = ImportHelpers.IsNullOrEmpty(source.variablePrefix) ? "" : source.variablePrefix + "_";
      bool _found = false;

      foreach (ColumnDefinition _col in _columns) {
        // A column is kept when the source has no field list, or when the list names the column or
        // its projection.
        if (!CheckNameSpaceMatch(_col.columnName, _col.projection, source.sysId)) {
          _found = true;
          AddViewColumn(_col, viewName, _prefix, internalName);
        }
      }

      return _found;
    }

    private bool AddViewColumnsFromMetadata(string viewName, ViewTableSource source, string internalName) {
      SettingValue _table = null;
      try {
        // A failure to fetch a source schema is logged, and that source contributes no columns.
        _table = DbTypeConverter.GetTableSchema(Context, source.sourceTableName);
      } catch (ImportException e) {
        if (Connection.GetLogger() != null) {
          Connection.GetLogger().LogError(1, LogCategories.Metadata, e);
        }
      }

      bool _found = false;
      if (_table != null) {
        string _prefix = ImportHelpers.IsNullOrEmpty(source.variablePrefix) ? "" : source.variablePrefix + "_";
        foreach (ProcedureInfo _info in _table.GetColumns()) {
          ColumnDefinition _col = GetData(_info);
          if (!CheckNameSpaceMatch(_col.columnName, _col.projection, source.sysId)) {
            _found = true;
            AddViewColumn(_col, viewName, _prefix, internalName);
          }
        }
      }

      return _found;
    }

    private void AddViewColumn(ColumnDefinition col, string viewName, string prefix, string tableName) {
      if (!UseDisplayColumnNames) {
        // Display names stay unprefixed and are made unique later by FixDuplicateColumnNames. The
        // internal name, projection and display-value path always get the prefix.
        col.columnName = prefix + col.columnName;
      }
      col.internalName = prefix + col.internalName;
      col.projection = !ImportHelpers.IsNullOrEmpty(col.projection) ? prefix + col.projection : col.projection;
      col.displayValuePath = !ImportHelpers.IsNullOrEmpty(col.displayValuePath) ? prefix + col.displayValuePath : col.displayValuePath;
      // View columns are never keys, even when they come from a source table's sys_id.
      col.isKey = false;

      ItemList<string> _tables = new ItemList<string>();
      // Labels are looked up under the view's internal name and matched against the already
      // prefixed internal name.
      _tables.Add(tableName);
      if (useColumnLabels) {
        ApplyColumnLabels(col, _tables);
      }

      if (UseDisplayColumnNames) {
        if (!view_display_columns.ContainsKey(col.columnName)) {
          view_display_columns.Set(col.columnName, new ItemList<ColumnDefinition>());
        }
        view_display_columns.Get(col.columnName).Add(col);
      } else {
        AddColumn(col, viewName);
      }
    }

    //Fix column names for duplicate column names following column label rules
    private void FixDuplicateColumnNames(string tableName) {
      ItemList<ColumnDefinition> _tempcols = new ItemList<ColumnDefinition>();

      // view_display_columns is emptied once read, so in a full listing each view emits only its
      // own columns.
      KeyEnumerator _varCols = view_display_columns.GetKeys();
      while (_varCols.MoveNext()) {
        ItemList<ColumnDefinition> _clist = view_display_columns.Get((string)_varCols.CurrentKey());
        // For example, two "Number" columns from prefixes inc and prb become "Number(inc_number)"
        // and "Number(prb_number)". A name used only once is kept as it is.
        if (_clist.Size() > 1) {
          foreach (ColumnDefinition _col in _clist) {
            _col.columnName = _col.columnName + "(" + _col.internalName + ")";
            _tempcols.Add(_col);
          }
        } else {
          _tempcols.Add(_clist.ItemAt(0));
        }
      }
      view_display_columns = new ContextVariableDictionary<string, ItemList<ColumnDefinition>>();

      // This comparer also moves names containing "Sys ID" toward the front, which matters here
      // because view columns are never keys.
      _tempcols.Sort(new ColumnNameComparer(true));
      foreach (ColumnDefinition col in _tempcols) {
        AddColumn(col, tableName);
      }
    }

    private bool CheckNameSpaceMatch(string _columns, string col, string _tableViewValue) {
      ItemList<string> _setvc;
      bool _truth;
      if (!view_columns.ContainsKey(_tableViewValue)) {
        _truth = false;
      } else {
        _setvc = view_columns.Get(_tableViewValue);
        // The result is true, meaning the column is excluded, only when the source has a field
        // list that names neither the column nor its projection.
        _truth = !_setvc.Contains(_columns) && !_setvc.Contains(col);
      }
      return _truth;
    }

    private string GetInternalColumnName(string tableName) {
      foreach (IndexInfo _item in sys_db_object.GetTables()) {
        if (ImportHelpers.EqualsIgnoreCase(_item.GetTableType(), "TABLE") &&
          ImportHelpers.EqualsIgnoreCase(_item.GetAttribute("other:internalname"), tableName)) {
          return _item.GetName();
        }
      }
      return null;
    }

    private string GetNumericPrecision(string maxLength, string name, string element, string internal_type, string newType) {
      string _name = ImportHelpers.ToLower(ImportHelpers.Coalesce(internal_type, ""));

      // Two cases get a fixed size of "65536" before any type check: translated_html columns and
      // the task.description column.
      if (_name.Equals("translated_html"))
        return "65536";

      name = ImportHelpers.Coalesce(name, "");
      element = ImportHelpers.Coalesce(element, "");
      string _tableIdentifier = ImportHelpers.ToLower(name + "." + element);
      if (_tableIdentifier.Equals("task.description"))
        return "65536";

      if (DateTimeConstants.GetTypeCategory(newType) == 16) {
        return null;
      }

      // For type category 7 the size is raised to MinimumDecimalPrecision, which defaults to "0".
      // For example, max_length "15" with a minimum of "20" gives "20".
      if (DateTimeConstants.GetTypeCategory(newType) == 7) {
        string minPrecision = ImportHelpers.Coalesce(Connection.GetProperty("MinimumDecimalPrecision"), "0");
        return ImportHelpers.ToInvariantString(Math.Max(ImportHelpers.ParseInt(maxLength), ImportHelpers.ParseInt(minPrecision)));
      }

      // All other types return max_length unchanged.
      return maxLength;
    }

    private void AddColumn(ColumnDefinition col, string tableName) {
      // Each call writes one metadata row: the output is switched to all columns in metadata mode,
      // the values are set, and PushRow commits them.
      Context.GetOutput().SelectColumns("*");
      Context.GetOutput().SetMetadataMode(true);
      Context.SetOutputValue("ColumnName", col.columnName);
      Context.SetOutputValue("other:internalname", col.internalName);
      Context.SetOutputValue("DataTypeName", col.dataType);
      Context.SetOutputValue("TableName", tableName);

      //Add columns descriptions
      if (useColumnLabels) {
        Context.SetOutputValue("Description", col.description);
      } else if (dictionary_column_comments) {
        Context.SetOutputValue("Description", col.comments);
      }

      if (useNativeDataTypes) {
        Context.SetOutputValue("SystemDataType", col.internalType.ToUpper());
      }

      //Precision and scale (decimal)
      if (ImportHelpers.EqualsIgnoreCase(col.dataType, "decimal")) {
        Context.SetOutputValue("NumericScale", "4");
        Context.SetOutputValue("NumericPrecision", "20");
      }

      if (col.columnSize != null) {
        // Numeric types report columnSize as their precision. Datetime, bigint, float and time
        // report no size, and every other type reports it as ColumnSize.
        if (GetTableTypes(col.dataType)) {
          Context.SetOutputValue("NumericPrecision", col.columnSize);
        }
        else if (!(ImportHelpers.EqualsIgnoreCase(col.dataType, "datetime") || ImportHelpers.EqualsIgnoreCase(col.dataType, "bigint") || ImportHelpers.EqualsIgnoreCase(col.dataType, "float") || ImportHelpers.EqualsIgnoreCase(col.dataType, "time"))) {
          Context.SetOutputValue("ColumnSize", col.columnSize);
        }
      }

      //Projections
      if (!ImportHelpers.IsNullOrEmpty(col.projection)) {
        Context.SetOutputValue("other:projection", col.projection);
      } else {
        // Without an explicit projection, a column projects its own internal name.
        Context.SetOutputValue("other:projection", col.internalName);
      }
      Context.SetOutputValue("References", col.reference);

      Context.SetOutputValue("BaseCatalogName", catalog);
      Context.SetOutputValue("BaseSchemaName", schema);

      Context.SetOutputValue("IsKey", col.isKey ? "true" : "false");
      Context.SetOutputValue("IsPseudoColumn", col.isPseudoColumn ? "true" : "false");

      //Set native data types
      Context.SetOutputValue("other:internaldatatype", col.internalType);

      if (col.isDomainId) {
        Context.SetOutputValue("other:domainid", "true");
      }
      Context.SetOutputValue("other:isResourceId", col.isResourceId ? "true" : "false");

      if (DisplayMode == DisplayValueMode.All) {
        Context.SetOutputValue("other:displayvaluepath", ImportHelpers.Coalesce(col.displayValuePath, ""));
      }

      Context.PushRow();
    }

    //Handle only the numeric types
    private bool GetTableTypes(string dataTypeName) {
      bool _truth = ImportHelpers.EqualsIgnoreCase(dataTypeName, "double") ||
        ImportHelpers.EqualsIgnoreCase(dataTypeName, "integer") ||
        ImportHelpers.EqualsIgnoreCase(dataTypeName, "int") ||
        ImportHelpers.EqualsIgnoreCase(dataTypeName, "decimal") ||
        ImportHelpers.EqualsIgnoreCase(dataTypeName, "long");
      return _truth;
    }

    //Create new instance of ColumnDefinition using the column metadata as a guide.
    private ColumnDefinition GetData(ProcedureInfo info) {
      // Schema columns carry public type names, which are resolved through
      // DateTimeConstants.ResolveTypeName. The stored size is the precision for numeric types and
      // the column size otherwise.
      string _newType = DateTimeConstants.ResolveTypeName(info.GetDataType());
      ColumnDefinition col = new ColumnDefinition(info.GetColumnName(),
        info.GetAttribute("other:internalname"),
        _newType,
        info.GetTableName(),
        false,
        info.GetAttribute("other:internaldatatype"),
        info.GetAttribute("References"),
        ImportHelpers.ToBoolean(info.GetAttribute("IsPseudoColumn"), false),
        ImportHelpers.ToBoolean(info.GetAttribute("other:domainid"), false),
        string.Concat(GetTableTypes(_newType) ? info.GetPrecision() : info.GetSize()),
        info.GetDescription(),
        info.GetDescription(),
        info.GetAttribute("other:projection"),
        ImportHelpers.ParseBoolean(info.GetAttribute("other:isResourceId"), false),
        ImportHelpers.Coalesce(info.GetAttribute("other:displayvaluepath"), ""));
      return col;
    }

    private string GetType(string internalType) {
      // Display mode treats every column as a string. Other modes map known internal types through
      // dataTypesMap, for example "glide_date_time" to "datetime", and anything unmapped also
      // becomes "string".
      if (DisplayMode != DisplayValueMode.Display && dataTypesMap.ContainsKey(internalType.ToLower())) {
        return dataTypesMap.Get(internalType.ToLower());
      }
      return "string";
    }

    private static ContextVariableDictionary<string, string> GetDataTypesMap() {
      ContextVariableDictionary<string, string> _functionMap = new ContextVariableDictionary<string, string>();
      _functionMap.Set("integer", "integer");
      _functionMap.Set("float", "float");
      _functionMap.Set("double", "double");
      _functionMap.Set("decimal", "decimal");
      _functionMap.Set("number", "bigint");
      _functionMap.Set("longint", "bigint");
      _functionMap.Set("date", "date");
      _functionMap.Set("glide_date", "date");
      _functionMap.Set("glide_date_time", "datetime");
      _functionMap.Set("calendar_date_time", "datetime");
      _functionMap.Set("date_time", "datetime");
      _functionMap.Set("due_date", "datetime");
      _functionMap.Set("glide_time", "time");
      _functionMap.Set("glide_duration", "bigint");
      _functionMap.Set("price", "decimal");
      _functionMap.Set("currency", "decimal");
      _functionMap.Set("boolean", "boolean");
      _functionMap.Set("percent_complete", "decimal");

      return _functionMap;
    }

    //Query a table page by page
    public void QueryPagedRecords(string table, string _urlQueryCondition) {
      QueryStringBuilder _urlBase = new QueryStringBuilder(
        Request.Get("BaseUrl") +
        table +
        "?sysparm_limit=" +
        PageSize +
        _urlQueryCondition);

      // Callers pass query conditions that are already URL-encoded, so the builder leaves values
      // as they are.
      _urlBase.SetEncodeValues(false);

      int _iOffSet = 0;
      ServiceNowRequest _restResult;

      do {
        //populate the url into the query being called
        Request.Set("url", _urlBase.ToString());
        _restResult = new ServiceNowRequest(Context);

        try {
          // Records of each page are passed to DispatchRecord, because this object is the record
          // processor.
          Context.ExecuteRequest(_restResult, Request, this);
        } catch (RestException e) {
          //Log diagnostic information about the error
          if (Connection.GetLogger() != null) {
            Connection.GetLogger().LogError(1, LogCategories.Network, e);
          }
        }

        _iOffSet += PageSize;
        string _strOffset = ImportHelpers.ToInvariantString(_iOffSet);

        //Adding the offset parameter in case its not specified
        if (_urlBase.HasParam("sysparm_offset")) {
          _urlBase.PrependParam("sysparm_offset", _strOffset);
        } else {
          _urlBase.AddParam("sysparm_offset", _strOffset);
        }
      } while (_iOffSet < _restResult.GetTotalCount());
    }

    public void ApplyColumnLabels(ColumnDefinition _col, ItemList<string> _tableNames) {
      foreach (string _table in _tableNames) {
        if (table_labels.ContainsKey(ImportHelpers.ToLower(_table))) {
          // Containment and the fetch both use the lower-cased name.
          ItemList<ColumnLabel> table_label = table_labels.Get(ImportHelpers.ToLower(_table));
          foreach (ColumnLabel colVitalData in table_label) {
            // A label renames the column when its element matches the internal name with
            // "_display_value" or "_link" removed. For example, label "Assigned to" turns
            // "assigned_to_link" into "Assigned to Link".
            if (UseDisplayColumnNames && ImportHelpers.EqualsIgnoreCase(colVitalData.element, GetToken(_col.internalName))) {
              if (DisplayMode == DisplayValueMode.All && ImportHelpers.ContainsText(_col.internalName, "_display_value", true)) {
                _col.columnName = colVitalData.label + " Display Value";
              } else if (ImportHelpers.ContainsText(_col.columnName, "_link", true)) {
                _col.columnName = colVitalData.label + " Link";
              } else {
                _col.columnName = colVitalData.label;
              }
            }

            // The first label matching the full internal name sets the description and ends the
            // search, so later tables in the list are not consulted.
            if (useColumnLabels && ImportHelpers.EqualsIgnoreCase(colVitalData.element, _col.internalName)) {
              _col.description = colVitalData.label;
              return;
            }
          }
        }
      }
    }

    //Get the element name
    private string GetToken(string projection) {
      string _name;
      // Only one suffix is removed, and "_display_value" is checked before "_link".
      if (ImportHelpers.ContainsText(projection, "_display_value", true)) {
        projection = ImportHelpers.ReplaceText(projection, "_display_value", "");
      } else if (ImportHelpers.ContainsText(projection, "_link", true)) {
        projection = ImportHelpers.ReplaceText(projection, "_link", "");
      }

      _name = projection;

      return _name;
    }

    //Check whether there exists a table or view with the specified name
    private bool SysDBObjectExists(string _tableName) {
      // A name counts as existing when its catalog entry has a non-empty internal name.
      bool _truth = !ImportHelpers.IsNullOrEmpty(sys_db_object.GetAttribute(_tableName, "other:internalname"));
      return _truth;
    }

    public string GetDefaultCatalog() {
      return null;
    }
  }
}
