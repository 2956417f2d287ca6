/*
 * Builds the column schema of an OData service as rows of base.Results' schema table, one row per
 * column, each committed by ApplyColumnMetadata. LoadSchema drives the whole run. It reads
 * connection settings into fields and installs the ordinal map. It then runs a MetadataCommand
 * through the request context to obtain an EdmModel and fills the href and real-name lookup maps.
 * Last, it writes entity-set columns (all sets, one type or one set), optional procedure views and
 * navigation views. The write methods walk base types first and derived types after, send every
 * property through AddPropertyColumns and CreateColumn, and order keys with InsertColumn. They
 * share the scratch buffer, the per-table usedColumnNames set, the derivedPass flag and
 * lastEntitySet.
 */
using SharePointConnector;

namespace SharePointConnector {
  /// <summary>
  /// hrefToTable and realNameToTable are filled but never cleared by this class, while
  /// usedColumnNames is cleared after each table or view is written.
  /// </summary>
  class ODataSchemaProvider : FeedReaderBase, ICommand {

    public string GetText() {
      string text = "";

      return text;
    }

    /// <summary>
    /// Base request setup runs first; LoadSchema then reads base.Connection, feedOptions and
    /// base.Results and commits every schema row before returning.
    /// </summary>
    public void Configure(IRequestContext context) {
      this.InitializeRequest(context);
      LoadSchema(context);
    }

    /// <summary>
    /// The order of steps matters. Flags are read before the model is fetched. The lookup maps
    /// hrefToTable and realNameToTable are filled before any column is written, because
    /// ResolveTableName and ApplyColumnMetadata consult them. The MetadataCommand must have
    /// executed before its model is read, and it is closed last.
    /// </summary>
    public void LoadSchema(IRequestContext context) {

      // hasFeedUrl selects the first of the three branches below; with a FeedURL set, both the
      // navigation-view table lookup and the navigation-key check are skipped.
      hasFeedUrl = !ODataHelper.IsNullOrEmpty(base.Connection.GetString("FeedURL"));

      this.supportNativeDataType = base.Connection.GetBool("SupportNativeDataType", false);

      this.useSimpleNames = base.Connection.GetBool("UseSimpleNames", false);

      this.decodeXmlNames = base.Connection.GetBool("DecodeXMLNames", false);

      // Floor that GetColumnSize applies to string column sizes; 0 leaves every size unchanged.
      this.minimumColumnSize = base.Connection.GetInt("MinimumColumnSize", 0);

      // The request's "tablename" parameter and the "tablename" feed option are combined with
      // Coalesce, request parameter first; the same expression is rebuilt for the table lookups
      // further down.
      tableName = ODataHelper.Coalesce(context.GetParameter("tablename"), this.feedOptions.Get("tablename"));

      // With no entity set name already held, entitySetName takes the table name, so the
      // comparison before the metadata call finds them equal and does not set the "entityset" feed
      // option.
      if (ODataHelper.IsNullOrEmpty(entitySetName)) {
        entitySetName = tableName;
      }

      pendingItems.Clear();

      // The ordinal map must be filled before SetOrdinals hands it to the schema table; SetValue's
      // ordinals 0 to 38 follow the same numbering, and case-insensitive lookup matches the
      // lowercased keys.
      InitializeColumnOrdinals();

      base.Results.GetSchemaTable().SetIgnoreCase(true);
      base.Results.GetSchemaTable().SetOrdinals(columnOrdinals);

      // Each of these settings defaults to the field's current value, so an absent setting keeps
      // the initializer's default: true for navigation parent columns, false for derived columns.
      this.includeNavigationParentColumns = base.Connection.GetBool("IncludeNavigationparentColumns", this.includeNavigationParentColumns);

      this.includeDerivedColumns = base.Connection.GetBool("IncludeDerivedColumns", this.includeDerivedColumns);

      // The setting is only read while the flag is still true; once false it cannot be turned back
      // on here.
      if (includeLinkedColumns) {
        includeLinkedColumns = base.Connection.GetBool("IncludeLinkedColumns", this.includeLinkedColumns);
      }

      // Read now but used only after the metadata call, where true adds procedure-backed views
      // through AddProcedureViews.
      bool proceduresAsViews = base.Connection.GetBool("StoredProceduresAsViews", false);

      // Stays null unless the navigation-view branch resolves the requested table; a non-null
      // value is later checked for a navigation table kind.
      BatchRequest table = null;

      this.navigationPropertiesAsViews = base.Connection.GetBool("NavigationPropertiesAsViews", this.navigationPropertiesAsViews);
      this.supportsExpand = base.Connection.GetBool("SupportsExpand", this.supportsExpand);

      // When the first key leaves the flag false, the key "NavigationProperitesAsViews" is read
      // with default false, so either key can enable the views.
      if (!navigationPropertiesAsViews) {
        this.navigationPropertiesAsViews = base.Connection.GetBool("NavigationProperitesAsViews", false);
      }

      // Three exclusive branches. With a FeedURL, the first feed table's potential XPath is stored
      // in the feed options. Otherwise a named table with navigation views is resolved and may
      // turn navigation keys on for JSON responses. Otherwise navigation keys come from settings
      // and are checked against the first table's response format.
      if (hasFeedUrl) {
        // Any exception here, including one from indexing an empty feed table array, leaves
        // feedOptions without the FeedPotentialXpath entry and the load goes on.
        try {
          string feedUrl = ResultSetFactory.NormalizeUrl(base.Connection.GetString("FeedURL"));

          BatchRequest[] feedTables = base.Connection.GetFeedTables(FeedReaderBase.GetCatalog(base.Connection, this.feedOptions), FeedReaderBase.GetSchemaName(base.Connection, this.feedOptions), feedUrl);
          feedOptions.Set("FeedPotentialXpath", feedTables[0].GetAttribute("other:feedpotentialxpath"));

        } catch (System.Exception ex) {
        }
      }else if (!ODataHelper.IsNullOrEmpty(tableName) && navigationPropertiesAsViews) {

          // With a schema name available the table is fetched by catalog, schema and name; without
          // one ResolveTable is called with empty catalog and schema strings.
          if (!ODataHelper.IsNullOrEmpty(FeedReaderBase.GetSchemaName(base.Connection, this.feedOptions))) {
            table = Capabilities.GetTable(base.Connection, FeedReaderBase.GetCatalog(base.Connection, this.feedOptions), FeedReaderBase.GetSchemaName(base.Connection, this.feedOptions), ODataHelper.Coalesce(context.GetParameter("tablename"), this.feedOptions.Get("tablename")), true, false);
          }else {
            table = FeedReaderBase.ResolveTable(base.Connection, context, this.feedOptions, "", "", ODataHelper.Coalesce(context.GetParameter("tablename"), this.feedOptions.Get("tablename")), true);
          }

          // Only a JSON response format turns navigation keys on; any other format leaves the flag
          // at its current value, true by default.
          if (supportsExpand) {
            string format = GetResponseFormat(table, (IDataContext)base.Connection);

            if (ODataHelper.EqualsIgnoreCase(format, "JSON")) {
              this.includeNavigationKeys = true;
            }
          }
        } else {

          // Example: IncludeNavigationKeys=true with expand support keeps the keys only when the
          // first table reports JSON; an empty table list or any exception in the lookup turns
          // them off.
          includeNavigationKeys = base.Connection.GetBool("IncludeNavigationKeys", this.includeNavigationKeys);

          if (supportsExpand && includeNavigationKeys) {

            try {
              BatchRequest[] tables = base.Connection.GetTables(FeedReaderBase.GetCatalog(base.Connection, this.feedOptions), FeedReaderBase.GetSchemaName(base.Connection, this.feedOptions), null);

              if (tables.Length > 0) {
                this.includeNavigationKeys = ODataHelper.EqualsIgnoreCase(GetResponseFormat(tables[0], (IDataContext)base.Connection), "JSON");
              } else {
                this.includeNavigationKeys = false;
              }
            } catch (System.Exception ex) {

              this.includeNavigationKeys = false;
            }
          }
      }

      // The command is filled by context.Execute with the feed options and holds the EdmModel that
      // is read after the lookup maps are built.
      MetadataCommand command = new MetadataCommand();

      // A configured HTTPTestFile adds the sortFeedURLColumns option before the metadata call, so
      // the command sees it.
      if (!ODataHelper.IsNullOrEmpty(base.Connection.GetString("HTTPTestFile"))) {
        feedOptions.Set("sortFeedURLColumns", "true");
      }

      // Set for tables whose TableKind attribute is navigation_set or navigation_single. Such a
      // table blocks the filtered type and set writes further down, leaving only the all-sets and
      // navigation-view paths.
      bool isNavigationTable = false;

      if (table != null && (ODataHelper.EqualsIgnoreCase(table.GetAttribute("other:TableKind"), "navigation_set") || ODataHelper.EqualsIgnoreCase(table.GetAttribute("other:TableKind"), "navigation_single"))) {
        isNavigationTable = true;
        string href = table.GetAttribute("other:TableHref");
        string parent = StringUtil.SubstringRange(href, 0, href.LastIndexOf('/'));
        parent = StringUtil.SubstringFrom(parent, parent.LastIndexOf('/') + 1);
        context.Execute(command, feedOptions);
      }else {
        // The "entityset" option is added only when a table name exists and differs from
        // entitySetName; e.g. tableName "Orders" with entitySetName "OrderSet" sends
        // entityset=OrderSet.
        if (tableName != null && !tableName.Equals(entitySetName)) {
          this.feedOptions.Set("entityset", this.entitySetName);
        }

        context.Execute(command, feedOptions);
      }

      // Read before any column is built; GetColumnSize prefers ColumnSize over a numeric MaxLength
      // and falls back to DefaultColumnSize.
      columnSize = base.Connection.GetString("ColumnSize");
      defaultColumnSize = base.Connection.GetString("DefaultColumnSize");

      // Table hrefs are mapped only when a table was requested; a failure there is rethrown as
      // ClientException and ends the load.
      if (!ODataHelper.IsNullOrEmpty(tableName)) {
        MapTableHrefs();
      }

      // Catalog and schema come from the result parameters when present, else from the connection
      // defaults. Only tables whose TableRealName differs, ignoring case, from their name are
      // recorded, as real name to table name. ApplyColumnMetadata and ResolveLinkedReference use
      // this map. A failure leaves the map as far as it got.
      try {
        BatchRequest[] tables = base.Connection.GetTables(ODataHelper.Coalesce(base.Results.GetParameter("CatalogName"), FeedReaderBase.GetCatalog(base.Connection, this.feedOptions)), ODataHelper.Coalesce(base.Results.GetParameter("SchemaName"), FeedReaderBase.GetSchemaName(base.Connection, this.feedOptions)), null);

        foreach (BatchRequest candidate in tables)
        {
          if (!ODataHelper.IsNullOrEmpty(candidate.GetAttribute("other:TableRealName")) && !ODataHelper.EqualsIgnoreCase(candidate.GetAttribute("other:TableRealName"), candidate.GetName())) {
            this.realNameToTable.Set(candidate.GetAttribute("other:TableRealName"), candidate.GetName());
          }
        }
      } catch (System.Exception ex) {
      }

      // Procedure views are written before the entity-set columns, so their rows come first in the
      // schema table.
      if (proceduresAsViews) {
        AddProcedureViews();
      }

      EdmModel model = command.GetModel();

      // Filter combinations: both empty writes every entity set; both set, and not a navigation
      // table, writes one type with no entity set; only the set filter writes that set. A type
      // filter alone writes no entity-set columns.
      if (ODataHelper.IsNullOrEmpty(entityTypeFilter) && ODataHelper.IsNullOrEmpty(entitySetFilter)) {
        this.WriteAllEntitySets(model, context);
      } else if (!isNavigationTable && !ODataHelper.IsNullOrEmpty(entityTypeFilter) && !ODataHelper.IsNullOrEmpty(entitySetFilter)) {
        this.WriteEntityType(model, context, entityTypeFilter, entitySetFilter, null);
      }else if (!isNavigationTable && !ODataHelper.IsNullOrEmpty(entitySetFilter)) {
        WriteEntitySet(model, context, entitySetFilter);
      }

      // Navigation views are written after the entity-set rows, from the same model.
      if (navigationPropertiesAsViews) {
        this.WriteNavigationViews(model, context);
      }

      // The detected version is recorded only when none is stored yet; string.Concat turns
      // model.Version into its string form.
      if (ODataHelper.IsNullOrEmpty(base.Connection.GetString("_DetectedODataVersion"))) {
        base.Connection.SetString("_DetectedODataVersion", string.Concat(model.Version));
      }

      command.Close();
    }

    /// <summary>
    /// Turns each procedure that returns a collection and takes no complex-type input into a view
    /// whose columns are its parameters, one committed row per parameter under the procedure's
    /// name. Input parameters (direction 1) become filterable and reflect their value. Any
    /// exception is logged at level 3 and stops the remaining procedures, while rows already
    /// committed stay.
    /// </summary>
    private void AddProcedureViews() {
      try {
        ProcedureInfo[] procedures = base.Connection.GetProcedures(FeedReaderBase.GetCatalog(base.Connection, this.feedOptions), FeedReaderBase.GetSchemaName(base.Connection, this.feedOptions), null);

        foreach (ProcedureInfo procedure in procedures)
        {
          bool returnsRows = ODataHelper.ParseBool(procedure.GetAttribute("other:returnscollection"), false) && !ODataHelper.ParseBool(procedure.GetAttribute("other:containsComplexTypeInput"), false);

          if (returnsRows) {
            ProcedureParameter[] parameters = Capabilities.GetParameters(base.Connection, procedure.GetName());

            foreach (ProcedureParameter parameter in parameters)
            {
              KeyValueEntry column = new KeyValueEntry();
              column.ColumnName = parameter.GetName();
              column.TableName = procedure.GetName();
              column.Description = parameter.GetDescription();
              column.DataType = parameter.GetDataType();

              // The OData parameter type, when present, becomes the internal data type; otherwise
              // it stays unset on these columns.
              if (!ODataHelper.IsNullOrEmpty(parameter.GetAttribute("other:odataparamtype"))) {
                column.InternalDataType = parameter.GetAttribute("other:odataparamtype");
              }

              // Only data type code 16 copies the parameter size into ColumnSize; other types
              // leave it unset.
              if (parameter.GetDataType() == 16) {
                column.ColumnSize = string.Concat(parameter.GetSize());
              }

              column.IsNullable = parameter.IsNullable();
              column.IsRequired = parameter.IsRequired();
              column.Attributes = new MessageTable<string, string>();

              // Every parameter attribute is copied, so "other:opentype", "other:truenullable" and
              // "AlternateKeyGroups" reach their ordinals through ApplyAttributes.
              foreach (string key in parameter.GetAttributeNames())
              {
                column.Attributes.Set(key, parameter.GetAttribute(key));
              }

              if (parameter.GetDirection() == 1) {
                column.SupportsFilter = true;
                column.ReflectValue = true;
              }

              ApplyColumnMetadata(column);
            }
          }
        }

      }catch (System.Exception ex) {
        if (base.Connection.GetLogger() != null) {
          base.Connection.GetLogger().Log(3, ErrorCategory.General, ODataHelper.GetMessage(ex));
        }
      }
    }

    /// <summary>
    /// Maps the last path segment of each table's TableHref to the table name, for
    /// ResolveTableName. Example: "api/Orders/" loses its trailing slash to become "api/Orders",
    /// then keeps what follows the last slash, "Orders", which maps to the table's name. An href
    /// with no slash is mapped as it is, and tables with empty hrefs are skipped.
    /// </summary>
    private void MapTableHrefs() {

      try {
        BatchRequest[] tables = base.Connection.GetTables(FeedReaderBase.GetCatalog(base.Connection, this.feedOptions), FeedReaderBase.GetSchemaName(base.Connection, this.feedOptions), null);

        foreach (BatchRequest candidate in tables)
        {
          string href = candidate.GetAttribute("other:TableHref");

          if (!ODataHelper.IsNullOrEmpty(href)) {
            if (href.LastIndexOf('/') == href.Length - 1) {
              href = StringUtil.SubstringRange(href, 0, href.Length - 1);
            }

            if (href.LastIndexOf('/') > -1 && href.LastIndexOf('/') != href.Length - 1) {
              href = StringUtil.SubstringFrom(href, href.LastIndexOf('/') + 1);
            }

            hrefToTable.Set(href, candidate.GetName());
          }
        }

      }catch (System.Exception ex) {
        throw new ClientException(ex);
      }
    }

    /// <summary>
    /// Writes each entity set of each schema as one table. Synthetic Id, Etag and ParentReference
    /// columns come first when enabled, then the type's columns with its base types, then
    /// derived-type columns under derivedPass. Sets without an entity type, and a null model, write
    /// nothing.
    /// </summary>
    protected internal virtual void WriteAllEntitySets(EdmModel model, IRequestContext context) {

      if (model == null) {
        return;
      }

      foreach (EdmSchema schema in model.Schemas){

        foreach (EntitySet set in schema.EntitySets){

          if (set.EntityType != null) {
            // AddIdColumn reserves "id", so an entity property named Id is renamed by
            // NormalizeFieldName to Id2 in the same table; CreateColumn also stops marking real
            // keys as IsKey when the Id column is on.
            if (this.includeIdColumn) {
              AddIdColumn(set.EntityType.FullName, set.Name, set.EntityType.Namespace);
            }

            if (this.includeEtagColumn) {
              this.AddEtagColumn(set.EntityType.FullName, set.Name, set.EntityType.Namespace);
            }

            if (base.includeParentReference) {
              AddParentReferenceColumn(set.EntityType.FullName, set.Name, set.EntityType.Namespace);
            }

            this.WriteAssociation(model, context, set.Name, set.EntityType, schema, set, set.EntityType.FullName);

            // derivedPass makes CreateColumn mark derived columns read-only and unselectable and
            // keeps pseudo columns from being added again; it is reset before the next set.
            this.derivedPass=true;

            this.WriteDerivedTypes(model, context, set.Name, set.EntityType, schema, set, set.EntityType.FullName);

            this.derivedPass=false;

            // Cleared per set so names from one table do not force suffixes on columns of the
            // next.
            this.usedColumnNames.Clear();
          }
        }
      }
    }

    /// <summary>
    /// Writes the columns of one entity type under the given set name, from the first schema whose
    /// EntityTypes holds the name as given or qualified with the schema namespace ("Order" in
    /// namespace "NS" is also tried as "NS.Order"). No ParentReference column is added here. The
    /// null set means linked columns get no navigation bindings and ResolveLinkedReference skips
    /// the parent-key match.
    /// </summary>
    private void WriteEntityType(EdmModel model, IRequestContext context, string typeName, string setName, EntitySet set) {

      if (model == null) {
        return;
      }

      foreach (EdmSchema schema in model.Schemas){
        EntityType type=null;

        // The qualified name is built in the shared buffer and copied out with ToString before the
        // lookups below.
        this.buffer.SetLength(0);
        this.buffer.Append(schema.Namespace).Append('.').Append(typeName);

        string qualifiedName=this.buffer.ToString();

        if (schema.EntityTypes.ContainsKey(typeName)) {
          type=schema.EntityTypes.Get(typeName);
        }else if (schema.EntityTypes.ContainsKey(qualifiedName)) {
          type=schema.EntityTypes.Get(qualifiedName);
        }

        if (type != null) {
          if (this.includeIdColumn) {
            this.AddIdColumn(typeName, setName, type.Namespace);
          }

          if (this.includeEtagColumn) {
            this.AddEtagColumn(typeName, setName, type.Namespace);
          }

          this.WriteAssociation(model, context, setName, type, schema, set, type.FullName);

          this.derivedPass=true;

          this.WriteDerivedTypes(model, context, setName, type, schema, set, type.FullName);

          this.derivedPass=false;

          this.usedColumnNames.Clear();
          break;
        }
      }
    }

    /// <summary>
    /// Finds the first set whose name matches ignoring case, in schema order, and writes it like
    /// WriteAllEntitySets but without the ParentReference column; the caller's setName spelling
    /// becomes the table name.
    /// </summary>
    private void WriteEntitySet(EdmModel model, IRequestContext context, string setName) {

      if (model == null) {
        return;
      }

      foreach (EdmSchema schema in model.Schemas) {
        EntitySet match=null;

        foreach (EntitySet set in schema.EntitySets){
          if (ODataHelper.EqualsIgnoreCase(set.Name, setName)) {
            match=set;
            break;
          }
        }

        if (match != null) {

          if (this.includeIdColumn) {
            this.AddIdColumn(match.EntityTypeName, setName, match.EntityType.Namespace);
          }

          if (this.includeEtagColumn) {
            this.AddEtagColumn(match.EntityTypeName, setName, match.EntityType.Namespace);
          }

          this.WriteAssociation(model, context, setName, match.EntityType, schema, match, match.EntityTypeName);

          this.derivedPass=true;

          this.WriteDerivedTypes(model, context, setName, match.EntityType, schema, match, match.EntityTypeName);

          this.derivedPass=false;

          this.usedColumnNames.Clear();
          break;
        }
      }
    }

    /// <summary>
    /// Recurses to the base type before writing the type itself, so inherited columns are committed
    /// first. Example: Manager : Employee : Person commits Person's columns, then Employee's, then
    /// Manager's, each level in its own WriteNavigationAssociation call. typeName stays the
    /// requested type's name at every level, so every row carries the same entity name. The
    /// identity check stops a type that names itself as its base.
    /// </summary>
    protected internal virtual void WriteAssociation(EdmModel model, IRequestContext context, string setName, EntityType type, EdmSchema schema, EntitySet set, string typeName) {

      if (type.BaseType != null && (object)type != (object)type.BaseType) {
        this.WriteAssociation(model, context, setName, type.BaseType, schema, set, typeName);
      }

      WriteNavigationAssociation(model, setName, type, schema, set, typeName);
    }
    /// <summary>
    /// Walks derived types depth-first, writing each one's properties and navigations into the same
    /// table as the base set; these columns are built while derivedPass is true. Nothing is written
    /// unless IncludeDerivedColumns enabled it.
    /// </summary>
    protected internal virtual void WriteDerivedTypes(EdmModel model, IRequestContext context, string setName, EntityType type, EdmSchema schema, EntitySet set, string typeName) {
      if (!includeDerivedColumns) {
        return;
      }

      if (type.DerivedTypes != null) {
        foreach (EntityType derived in type.DerivedTypes){
          WriteNavigationAssociation(model, setName, derived, schema, set, typeName);
          WriteDerivedTypes(model, context, setName, derived, schema, set, typeName);
        }
      }
    }
    /// <summary>
    /// Builds the columns of one type level into a local list, then commits them in list order, so
    /// InsertColumn's key-first ordering holds within a level but not across levels. Each top-level
    /// property gets a fresh visited map, so complex-type cycles are cut only along one property's
    /// path. Pseudo columns are requested at each non-derived level; usedColumnNames keeps them to
    /// one set per table.
    /// </summary>
    protected internal virtual void WriteNavigationAssociation(EdmModel model, string setName, EntityType type, EdmSchema schema, EntitySet set, string typeName) {
      ColumnList<KeyValueEntry> columns = new ColumnList<KeyValueEntry>();

      foreach (EdmProperty property in type.Properties) {
        // The table name is the formatted set name mapped through hrefToTable.
        AddPropertyColumns(columns, model, setName, type, property, "", "", true, this.ResolveTableName(this.FormatName(setName)), new MessageTable<string, bool>(), typeName);
      }

      if (this.includeNavigationKeys) {
        this.AddNavigationKeys(columns, model, setName, type, schema, typeName);
      }

      if (includeLinkedColumns) {
        foreach (NavigationProperty navigation in type.NavigationProperties) {
          AddLinkedColumn(columns, model, navigation, setName, type, set);
        }
      }

      foreach (KeyValueEntry column in columns) {
        ApplyColumnMetadata(column);
      }

      if (!derivedPass) {
        this.AddPseudoColumns(StripNamespace(typeName), schema.Namespace, setName);
      }
    }

    /// <summary>
    /// Writes one view per navigation property of each entity set, named from the resolved set name
    /// and the navigation name. Example: set "Orders" with navigation "Items" gives "Orders_Items",
    /// simplified when UseSimpleNames is on and then formatted. Columns are the target type's
    /// inherited and own properties, then the parent set's columns. Navigations whose target type
    /// is not found are skipped.
    /// </summary>
    protected internal virtual void WriteNavigationViews(EdmModel model, IRequestContext context) {

      // schemaName is set here, so ApplyColumnMetadata uses it for the view rows; it holds the
      // same value ApplyColumnMetadata would compute when the field is empty.
      schemaName=FeedReaderBase.GetSchemaName(base.Connection, feedOptions);

      foreach (EdmSchema schema in model.Schemas){
        foreach (EntitySet set in schema.EntitySets){

          if (set.EntityType == null) {
            continue;
          }
          foreach (NavigationProperty navigation in set.EntityType.NavigationProperties){
            this.buffer.SetLength(0);
            this.buffer.Append(this.ResolveTableName(set.Name)).Append("_").Append(navigation.Name);

            string viewName=this.Intern(this.buffer);

            viewName=this.FormatName(useSimpleNames ? ODataHelper.ToSimpleName(viewName) : viewName);

            ColumnList<KeyValueEntry> columns=new ColumnList<KeyValueEntry>();

            // The navigation's own namespace is preferred; the set's type namespace is used when
            // it has none.
            EntityType target=this.FindEntityType(model, navigation, !ODataHelper.IsNullOrEmpty(navigation.TypeNamespace) ? navigation.TypeNamespace : set.EntityType.Namespace);

            if (target == null) {
              continue;
            }

            this.AddBaseTypeColumns(columns, model, set.Name, target, null, "", "", true, viewName, new MessageTable<string, bool>(), target.FullName);

            foreach (EdmProperty property in target.Properties) {
              AddPropertyColumns(columns, model, set.Name, target, property, "", "", true, viewName, new MessageTable<string, bool>(), target.FullName);
            }

            // Singleton sets add no parent columns to their views.
            if (!set.IsSingleton) {
              AddParentColumns(model, set.Name, target, viewName, columns, set.EntityType);
            }

            foreach (KeyValueEntry column in columns) {
              ApplyColumnMetadata(column);
            }

            // Names are reset per view, so columns in different views may share a name.
            this.usedColumnNames.Clear();
          }
        }
      }
    }

    /// <summary>
    /// Adds the parent entity's key properties, base types first, to a navigation view as keys
    /// prefixed with the parent set name. Example: set "Orders" with key "OrderID" gives column
    /// "Orders_OrderID" referencing "[Orders].[OrderID]". Non-key parent properties are added as
    /// NAVIGATIONPARENTCOLUMN columns only when expand is supported and
    /// IncludeNavigationparentColumns is on.
    /// </summary>
    protected internal virtual void AddParentColumns(EdmModel model, string setName, EntityType target, string viewName, ColumnList<KeyValueEntry> columns, EntityType parentType) {

      if (parentType.BaseType != null && (object)parentType != (object)parentType.BaseType) {
        this.AddParentColumns(model, setName, target, viewName, columns, parentType.BaseType);
      }

      foreach (EdmProperty property in parentType.Properties) {
        // The column is built against the target type, so it carries the target's entity name.
        // CreateColumn has already passed the bare property name through NormalizeFieldName,
        // reserving it in usedColumnNames even though the column is renamed below or dropped; a
        // later column with that bare name gets a numeric suffix.
        KeyValueEntry column=this.CreateColumn(model, setName, target, property, "", "", viewName, target.FullName);

        if (column.InternalKey) {
          column.IsKey=true;
          column.ParentEntitySet=setName;

          this.buffer.SetLength(0);
          this.buffer.Append(setName).Append('_').Append(column.InternalName);
          column.ColumnName=this.NormalizeFieldName(this.Intern(this.buffer));

          this.buffer.SetLength(0);
          this.buffer.Append('[').Append(setName).Append(']').Append('.').Append('[').Append(column.InternalName).Append(']');
          column.References=this.Intern(this.buffer);

          this.CopyAttributes(column, property.Annotations);

          // InsertColumn places parent keys ahead of the view's own keys.
          this.InsertColumn(column, columns);

        }else {
          if (this.supportsExpand && this.includeNavigationParentColumns) {
            column.IsKey=false;
            column.ODataColumnType="NAVIGATIONPARENTCOLUMN";
            column.ParentEntitySet=setName;

            this.buffer.SetLength(0);
            this.buffer.Append(setName).Append('_').Append(column.InternalName);
            column.ColumnName=this.NormalizeFieldName(this.Intern(this.buffer));

            this.CopyAttributes(column, property.Annotations);

            this.InsertColumn(column, columns);
          }
        }
      }
    }

    /// <summary>
    /// Copies every annotation into the column's attributes, creating the attribute map only when
    /// there is at least one key to copy.
    /// </summary>
    private void CopyAttributes(KeyValueEntry column, MessageTable<string, string> attributes) {
      PropertyEnumerator keys=attributes.Keys();

      while (keys.MoveNext()) {
        if (column.Attributes == null) {
          column.Attributes=new MessageTable<string, string>();
        }

        string key=(string)keys.GetCurrent();
        column.Attributes.Set(key, attributes.Get(key));
      }
    }

    /// <summary>
    /// For each single-valued navigation, finds the target type, namespace-qualified name first and
    /// then the bare name, and adds a read-only column per key property of the target. Collection
    /// navigations add nothing, and neither does a navigation whose target type is not found.
    /// </summary>
    protected internal void AddNavigationKeys(ColumnList<KeyValueEntry> columns, EdmModel model, string setName, EntityType type, EdmSchema schema, string typeName) {
      TextBuffer keyBuffer=new TextBuffer();

      foreach (NavigationProperty navigation in type.NavigationProperties){
        EntityType target=null;

        if (!navigation.IsCollection) {
          if (target == null) {
            if (!ODataHelper.IsNullOrEmpty(navigation.TypeNamespace)) {
              target=FeedReaderBase.FindType(model.Schemas, navigation.TypeNamespace + '.' + navigation.TargetType);
            }

            if (target == null) {
              target=FeedReaderBase.FindType(model.Schemas, navigation.TargetType);
            }
          }

          if (target != null) {
            // The target set is looked up with the source type's namespace; a missing set still
            // yields key columns, only without References or a navigation entity set.
            EntitySet targetSet=this.FindEntitySet(model, navigation, type.Namespace);

            this.AddNavigationKeyColumns(columns, target, navigation, targetSet, keyBuffer, setName);
          }
        }
      }
    }

    /// <summary>
    /// Emits the target's key properties, base types first, as columns named navigation_key.
    /// Example: navigation "Customer" with key "ID" gives "Customer_ID", referencing
    /// "[Customers].[ID]" when the target set is Customers. These names skip NormalizeFieldName, so
    /// they are neither made unique nor reserved in usedColumnNames, and the columns are appended
    /// rather than placed by InsertColumn.
    /// </summary>
    protected internal void AddNavigationKeyColumns(ColumnList<KeyValueEntry> columns, EntityType target, NavigationProperty navigation, EntitySet targetSet, TextBuffer keyBuffer, string setName) {

      if (target.BaseType != null && (object)target != (object)target.BaseType) {
        this.AddNavigationKeyColumns(columns, target.BaseType, navigation, targetSet, keyBuffer, setName);
      }

      int index=0;
      for (;target != null && index < target.Properties.Count();) {
        EdmProperty property=target.Properties.Get(index);

        if (property.IsKey) {
          KeyValueEntry column=new KeyValueEntry();
          column.InternalName=property.Name;
          column.ColumnName=string.Concat(navigation.Name, '_', property.Name);
          column.TableName=this.ResolveTableName(this.FormatName(setName));
          column.IsKey=false;
          column.InternalKey=false;
          column.IsNullable=true;
          column.EntitySetName=setName;
          column.IsCollection=false;
          column.IsReadOnly=true;
          column.InternalDataType=property.TypeName;
          column.DataType=TypeMapper.GetDataType(property.TypeName, strictTypeMapping);

          if (targetSet != null) {
            keyBuffer.SetLength(0);
            keyBuffer.Append("[").Append(targetSet.Name).Append("].[").Append(property.Name).Append("]");
            column.References=this.Intern(keyBuffer);
          }
          column.Description=null;
          column.ColumnSize=GetColumnSize(column.InternalDataType, columnSize, defaultColumnSize, property.MaxLength);
          column.IsRequired=false;
          column.Scale=property.Scale;
          column.Precision=property.Precision;
          column.EntityName=StripNamespace(target.FullName);
          column.SchemaNamespace=target.Namespace;
          column.PropertyKind=property.Kind;
          column.NavProperty=navigation.Name;
          column.IsNavigation=true;

          if (targetSet != null) {
            column.NavigationEntitySet=targetSet.Name;
          }

          // Copies the navigation entity set, which stays empty when no target set was found, so
          // ApplyColumnMetadata then writes no child table for the column.
          column.NavigationRefTable=column.NavigationEntitySet;

          column.NavIsCollection="false";

          column.SupportsSelect=true;
          column.SupportsOrderBy=true;
          column.SupportsFilter=true;

          column.ODataColumnType="NAVIGATIONKEY";

          columns.Add(column);
        }

        index++;
      }
    }

    /// <summary>
    /// Adds only inherited properties, deepest ancestor first; the caller adds the type's own.
    /// Example: for T : B : A, the call for T recurses to B, which recurses to A (no base, nothing
    /// added); then B's call adds A's properties and T's call adds B's.
    /// </summary>
    protected internal void AddBaseTypeColumns(ColumnList<KeyValueEntry> columns, EdmModel model, string setName, EntityType type, EdmProperty property, string prefix, string typePrefix, bool expand, string viewName, MessageTable<string, bool> visited, string typeName) {

      if (type.BaseType != null && (object)type != (object)type.BaseType) {
        AddBaseTypeColumns(columns, model, setName, type.BaseType, null, "", "", expand, viewName, visited, typeName);

        foreach (EdmProperty baseProperty in type.BaseType.Properties) {
          this.AddPropertyColumns(columns, model, setName, type.BaseType, baseProperty, "", "", expand, viewName, visited, typeName);
        }
      }
    }

    /// <summary>
    /// Expands a single-valued, non-enum complex property into one column per member, recursively,
    /// with dotted internal names and '|'-joined type prefixes; every other property becomes one
    /// column through CreateColumn. Example: property "Address" with member "City" yields internal
    /// name "Address.City", a column name built from "Address_" and "City", and an internal type of
    /// Address's type name, '|', then City's type.
    /// </summary>
    public virtual void AddPropertyColumns(ColumnList<KeyValueEntry> columns, EdmModel model, string setName, EntityType type, EdmProperty property, string prefix, string typePrefix, bool expand, string viewName, MessageTable<string, bool> visited, string typeName) {

      if (property.ComplexType != null && !property.IsCollection && !(property.ComplexType is EdmEnumType)) {
        this.buffer.SetLength(0);
        this.buffer.Append(property.ComplexType.Namespace).Append('.').Append(property.ComplexType.Name);

        string complexName=this.Intern(this.buffer);

        // The visited flag is held only during the expansion and cleared after it, so a complex
        // type that contains itself is cut off on the recursive path but may still expand under
        // sibling properties. When expand is false, or on such a cycle, the property adds no
        // column.
        if (expand && !(visited.ContainsKey(complexName) && visited.Get(complexName))) {
          visited.Set(complexName, true);

          if (property.ComplexType.Properties.Count() > 0) {
            foreach (EdmProperty member in property.ComplexType.Properties)
            {
              this.buffer.SetLength(0);
              this.buffer.Append(prefix).Append(property.Name).Append('.');

              string memberPrefix=this.Intern(this.buffer);

              this.buffer.SetLength(0);
              this.buffer.Append(typePrefix).Append(property.TypeName).Append('|');

              string memberTypePrefix=this.Intern(this.buffer);

              // A nullable parent makes every member nullable. This changes the model's member
              // objects themselves, and a member that was non-nullable keeps that fact in the
              // "other:truenullable" annotation, which reaches ordinal 36.
              if (property.Nullable) {
                if (!member.Nullable) {
                  member.Annotations.Set("other:truenullable", "false");
                }

                member.Nullable=true;
              }

              AddPropertyColumns(columns, model, setName, type, member, memberPrefix, memberTypePrefix, expand, viewName, visited, typeName);
            }

          }else {
            // An open complex type with no declared members becomes one collection-flagged column,
            // built from a new unnamed property with the property's own path as prefix.
            if (property.ComplexType.IsOpen) {
              this.buffer.SetLength(0);
              this.buffer.Append(prefix).Append(property.Name);

              string memberPrefix=this.Intern(this.buffer);

              this.buffer.SetLength(0);
              this.buffer.Append(typePrefix).Append(property.TypeName).Append('|');

              string memberTypePrefix=this.Intern(this.buffer);

              EdmProperty dynamicProperty=new EdmProperty();
              dynamicProperty.IsCollection=true;

              AddPropertyColumns(columns, model, setName, type, dynamicProperty, memberPrefix, memberTypePrefix, expand, viewName, visited, typeName);
            }
          }
          visited.Set(complexName, false);
        }

      }else {

        KeyValueEntry column=CreateColumn(model, setName, type, property, prefix, typePrefix, viewName, typeName);
        CopyAttributes(column, property.Annotations);

        // Subclass hook, called after attributes are copied and before the column is placed in the
        // list.
        this.OnColumnCreated(column);

        this.InsertColumn(column, columns);
      }
    }

    protected internal virtual void OnColumnCreated(KeyValueEntry column) {

    }

    /// <summary>
    /// Keeps keys ahead of non-keys and parent-set keys ahead of the view's own keys; non-keys are
    /// appended. Example: [K1, A] plus key K2 stops at A and gives [K1, K2, A]; [K1, A] plus parent
    /// key P stops at K1, which has no parent set, and gives [P, K1, A]. When the scan inserts
    /// nothing the size is unchanged and the key is appended.
    /// </summary>
    private void InsertColumn(KeyValueEntry column, ColumnList<KeyValueEntry> columns) {
      if (column.IsKey && columns.Size() > 0) {
        int count=columns.Size();

        for (int index=0;index < columns.Size();index++) {
          KeyValueEntry existing=columns.GetAt(index);

          if (!existing.IsKey) {
            columns.Insert(index, column);
            break;
          }

          if (!ODataHelper.IsNullOrEmpty(column.ParentEntitySet) && ODataHelper.IsNullOrEmpty(existing.ParentEntitySet)) {
            columns.Insert(index, column);
            break;
          }
        }

        if (count == columns.Size()) {
          columns.Add(column);
        }

      }else {
        columns.Add(column);
      }
    }

    private string Intern(TextBuffer text) {
      string value=this.nameCache.Intern(text);
      return value;
    }

    /// <summary>
    /// Builds the column for one scalar, enum or collection property. It sets names, key flags,
    /// type and size, then, for top-level properties only, references and navigation lists from the
    /// type's referential constraints. derivedPass and an OpenType annotation adjust the result.
    /// Every call reserves the visible name in usedColumnNames through NormalizeFieldName.
    /// </summary>
    protected internal virtual KeyValueEntry CreateColumn(EdmModel model, string setName, EntityType type, EdmProperty property, string prefix, string typePrefix, string viewName, string typeName) {

      KeyValueEntry column=new KeyValueEntry();

      this.buffer.SetLength(0);
      this.buffer.Append(prefix).Append(property.Name);
      column.InternalName=this.Intern(this.buffer);

      this.buffer.SetLength(0);
      // Dots in the prefix become underscores for the visible name, so prefix "Address." gives
      // "Address_", which is formatted, followed by the property name, before the result is made
      // unique.
      this.buffer.Append(this.FormatName(prefix.IndexOf('.') > -1 ? prefix.Replace(".", "_") : prefix)).Append(property.Name);
      column.ColumnName=this.NormalizeFieldName(this.Intern(this.buffer));

      column.TableName=viewName;
      // With a synthetic Id column, property keys are not reported as keys, leaving Id the only
      // key; InternalKey keeps the real flag either way.
      column.IsKey=!this.includeIdColumn && property.IsKey;
      column.InternalKey=property.IsKey;
      column.IsNullable=property.Nullable;
      column.EntitySetName=setName;
      column.IsCollection=property.IsCollection;
      column.DataType=TypeMapper.GetDataType(property.TypeName, strictTypeMapping);

      // Enum types get ".Edm.String" appended unless their name already contains "Edm.", so
      // "NS.Color" becomes "NS.Color.Edm.String"; the suffix makes GetColumnSize and
      // ApplyColumnMetadata treat the column as a string.
      if (property.ComplexType != null && (object)property.ComplexType is EdmEnumType) {
        this.buffer.SetLength(0);
        this.buffer.Append(typePrefix).Append(property.TypeName).Append(property.TypeName.IndexOf("Edm.") == -1 ? ".Edm.String" : "");
        column.InternalDataType=this.Intern(this.buffer);

      }else {
        this.buffer.SetLength(0);
        this.buffer.Append(typePrefix).Append(property.TypeName);
        column.InternalDataType=this.Intern(this.buffer);
      }

      // Collections get the Edm.String data type whatever their element type.
      if (property.IsCollection) {
        column.DataType=TypeMapper.GetDataType("Edm.String", false);
      }

      column.IsNavigation=false;
      column.Description=null;
      column.ColumnSize=GetColumnSize(column.InternalDataType, columnSize, defaultColumnSize, property.MaxLength);

      column.IsRequired=property.Required;
      column.Scale=property.Scale;
      column.Precision=property.Precision;
      column.EntityName=!ODataHelper.IsNullOrEmpty(typeName) ? StripNamespace(typeName) : StripNamespace(type.FullName);
      column.SchemaNamespace=type.Namespace;
      column.PropertyKind=property.Kind;

      if (property.ComplexType != null && (object)property.ComplexType is EdmEnumType) {
        column.IsEnumeration=true;
      }

      // Constraint lookups run only for top-level properties, so members of expanded complex types
      // get no references. The first lookup key joins internal and visible name, e.g.
      // "CustomerID.CustomerID".
      if (ODataHelper.IsNullOrEmpty(prefix)) {
        this.buffer.SetLength(0);
        this.buffer.Append(column.InternalName).Append(".").Append(column.ColumnName);
        string constraintKey=this.Intern(this.buffer);

        NavigationProperty navigation=null;

        LookupTable<ReferentialConstraint> constraints=type.Constraints.Get(constraintKey);

        for (int index=0;constraints != null && index < constraints.Count();index++) {
          ReferentialConstraint constraint=constraints.Get(index);

          navigation=constraint.NavigationProperty;

          // Principal-side constraint: the association end whose role matches names the target,
          // the first schema whose EntitySetMap holds it gives the set, and a set equal to the
          // column's own set is skipped.
          if (!ODataHelper.IsNullOrEmpty(constraint.PrincipalProperty)) {
            Association association=constraint.Association;
            string targetSetName=null;
            string targetName=null;

            foreach (AssociationEnd end in association.Ends){
              if (end.Role.Equals(constraint.Role)) {
                targetName=end.Target;
                break;
              }
            }

            for (int schemaIndex=0;schemaIndex < model.Schemas.Count() && targetName != null;schemaIndex++) {
              if (model.Schemas.Get(schemaIndex).EntitySetMap.ContainsKey(targetName)) {
                targetSetName=model.Schemas.Get(schemaIndex).EntitySetMap.Get(targetName).Name;
                break;
              }
            }

            if (targetSetName != null && !targetSetName.Equals(column.EntitySetName)) {
              this.buffer.SetLength(0);
              this.buffer.Append("[").Append(targetSetName).Append("].[").Append(constraint.ReferencedProperty).Append("]");
              column.References=this.Intern(this.buffer);

              // A further matching navigation is appended with commas, keeping NavProperty,
              // NavigationEntitySet and NavIsCollection as parallel lists, e.g. "Customer,Buyer"
              // with "Customers,Customers".
              if (column.NavProperty.Length > 0) {
                this.buffer.SetLength(0);
                this.buffer.Append(column.NavProperty).Append(',').Append(navigation.Name);
                column.NavProperty=this.Intern(this.buffer);

                this.buffer.SetLength(0);
                this.buffer.Append(column.NavigationEntitySet).Append(',').Append(targetSetName);
                column.NavigationEntitySet=this.Intern(this.buffer);

                this.buffer.SetLength(0);
                this.buffer.Append(column.NavIsCollection).Append(',').Append(navigation.IsCollection ? "true" : "false");
                column.NavIsCollection=this.Intern(this.buffer);

              }else {
                column.NavProperty=navigation.Name;
                column.NavigationEntitySet=targetSetName;
                column.NavIsCollection=navigation.IsCollection ? "true" : "false";
              }
            }
          }
        }

        // Dependent-side constraints keyed by the internal name. References is set only when
        // exactly one constraint exists for the property, but every constraint whose target set is
        // found adds to the navigation lists.
        constraints=type.Constraints.Get(column.InternalName);

        for (int index=0;constraints != null && index < constraints.Count();index++) {
          ReferentialConstraint constraint=constraints.Get(index);

          if (!ODataHelper.IsNullOrEmpty(constraint.DependentRole)) {
            navigation=constraint.NavigationProperty;
            EntitySet targetSet=this.FindEntitySet(model, navigation, type.Namespace);

            if (targetSet!=null) {

              if (constraints.Count() == 1) {
                this.buffer.SetLength(0);
                this.buffer.Append("[").Append(targetSet.Name).Append("].[").Append(constraint.PrincipalKey).Append("]");
                column.References=this.Intern(this.buffer);
              }

              if (column.NavProperty.Length > 0) {
                this.buffer.SetLength(0);
                this.buffer.Append(column.NavProperty).Append(',').Append(navigation.Name);
                column.NavProperty=this.Intern(this.buffer);

                this.buffer.SetLength(0);
                this.buffer.Append(column.NavigationEntitySet).Append(',').Append(targetSet.Name);
                column.NavigationEntitySet=this.Intern(this.buffer);

                this.buffer.SetLength(0);
                this.buffer.Append(column.NavIsCollection).Append(',').Append(navigation.IsCollection);
                column.NavIsCollection=this.Intern(this.buffer);

              }else {
                column.NavProperty=navigation.Name;
                column.NavigationEntitySet=targetSet.Name;
                column.NavIsCollection=navigation.IsCollection ? "true" : "false";
              }
            }
          }
        }
      }

      // Columns from derived types are read-only and cannot be selected, sorted or filtered.
      if (derivedPass) {
        column.IsReadOnly=true;

        if (column.Attributes == null) {
          column.Attributes=new MessageTable<string, string>();
        }

        column.SupportsSelect=false;
        column.SupportsOrderBy=false;
        column.SupportsFilter=false;
      }

      // The OpenType annotation is copied to "other:opentype", which ApplyAttributes writes at
      // ordinal 35.
      if (!ODataHelper.IsNullOrEmpty(type.Annotations.Get("OpenType"))) {
        if (column.Attributes == null) {
          column.Attributes=new MessageTable<string, string>();
        }

        column.Attributes.Set("other:opentype", type.Annotations.Get("OpenType"));
      }

      return column;
    }

    /// <summary>
    /// Adds one column per navigation property, named with linkedColumnPrefix plus the navigation
    /// name ("LinkedItems" for "Items"), with data type code 16, size "5000" and no select, sort or
    /// filter support. NavigationRefTable is set only once the target entity set is resolved.
    /// </summary>
    public void AddLinkedColumn(ColumnList<KeyValueEntry> columns, EdmModel model, NavigationProperty navigation, string setName, EntityType type, EntitySet set) {

      KeyValueEntry column = new KeyValueEntry();
      column.InternalName=navigation.Name;
      column.TableName=this.ResolveTableName(this.FormatName(setName));
      this.buffer.SetLength(0);
      this.buffer.Append(linkedColumnPrefix).Append(navigation.Name);
      column.ColumnName=this.NormalizeFieldName(this.FormatName(this.buffer.ToString()));
      column.IsKey=false;
      column.IsNullable=navigation.Nullable;
      column.EntitySetName=setName;
      column.IsNavigation=true;
      column.NavIsCollection=navigation.IsCollection ? "true" : "false";
      column.InternalDataType=navigation.TargetType;
      column.DataType=16;
      column.Description=null;
      column.ColumnSize="5000";
      column.NavigationEntitySet=navigation.TargetEntitySet;
      column.ODataColumnType="LINKEDCOLUMN";

      bool resolved=false;
      // The set's navigation binding is read only when the navigation names no target set itself.
      if (ODataHelper.IsNullOrEmpty(column.NavigationEntitySet) && set != null && set.NavigationBindings.ContainsKey(navigation.Name)) {
        column.NavigationEntitySet=set.NavigationBindings.Get(navigation.Name);

        if (!ODataHelper.IsNullOrEmpty(column.NavigationEntitySet)) {
          resolved=true;
        }
      }

      column.EntityName=this.StripNamespace(type.FullName);
      column.SchemaNamespace=type.Namespace;
      column.IsCollection=navigation.IsCollection;

      // Unless a binding resolved the set, FindEntitySet is tried. It also runs when
      // TargetEntitySet was given directly, and replaces it when it finds a set. When it finds
      // none, NavigationEntitySet can stay filled without NavigationRefTable, and
      // ApplyColumnMetadata then writes "NOTEXPOSED" as the child table.
      if (!(ODataHelper.IsNullOrEmpty(column.NavigationEntitySet) ? false : resolved)) {
        EntitySet targetSet=this.FindEntitySet(model, navigation, column.SchemaNamespace);

        if (targetSet != null) {
          column.NavigationEntitySet=targetSet.Name;
          resolved=true;
        }
      }

      if (!(ODataHelper.IsNullOrEmpty(column.NavigationEntitySet) || !resolved)) {
        column.NavigationRefTable=column.NavigationEntitySet;
      }

      column.SupportsSelect=false;
      column.SupportsOrderBy=false;
      column.SupportsFilter=false;

      this.ResolveLinkedReference(model, navigation, set, column);

      if (derivedPass) {
        column.IsReadOnly=true;
      }

      columns.Add(column);
    }

    /// <summary>
    /// Sets References to the target table's key for a linked column. The schema is the one whose
    /// namespace equals the navigation's type namespace, ignoring case. It must map the qualified
    /// target type to a set and hold the navigation's relationship; otherwise the column is left as
    /// it is.
    /// </summary>
    protected internal void ResolveLinkedReference(EdmModel model, NavigationProperty navigation, EntitySet set, KeyValueEntry column) {
      EdmSchema owner=null;

      foreach (EdmSchema schema in model.Schemas){
        if (ODataHelper.EqualsIgnoreCase(schema.Namespace, navigation.TypeNamespace)) {
          owner=schema;
          break;
        }
      }

      var qualifiedName=navigation.TypeNamespace+'.'+navigation.TargetType;

      if (owner == null || !owner.EntitySetMap.ContainsKey(qualifiedName) || !owner.Associations.ContainsKey(navigation.Relationship))
      {
        return;
      }

      var targetSet = owner.EntitySetMap.Get(qualifiedName);
      var association = owner.Associations.Get(navigation.Relationship);

      var keyName = association.Constraint.PrincipalProperty;

      // Without a principal property, a target with a single key uses it. With several keys, the
      // one parent key that is also a target key is used, and two or more such keys leave no
      // match. Example: target keys {OrderID, LineNo} and parent keys {OrderID} pick OrderID.
      if (ODataHelper.IsNullOrEmpty(keyName))
      {
        var keyNames = targetSet.EntityType.KeyNames;
        string match=null;

        if (keyNames.Count() == 1)
        {
          match=keyNames.Get(0);
        }
        else if (set != null && keyNames.Count() > 1)
        {
          var parentKeys=set.EntityType.KeyNames;
          for (var index = 0;index < parentKeys.Count();index++)
          {
            if (keyNames.Contains(parentKeys.Get(index)))
            {
              if (match == null)
              {
                match=parentKeys.Get(index);
              }
              else
              {
                match=null;
                break;
              }
            }
          }
        }

        if (!ODataHelper.IsNullOrEmpty(match))
        {
          // Only the part after the last dot is kept, so "Order.ID" gives "ID".
          keyName=StringUtil.SubstringFrom(match, match.LastIndexOf(".")+1);
        }
      }

      if (!ODataHelper.IsNullOrEmpty(keyName)) {

        BatchRequest table=null;
        try {
          // The lookup name prefers the realNameToTable entry for the set name, then the one for
          // the type name. A FeedState exception leaves References unset, while other exceptions
          // propagate.
          var lookupName = targetSet.Name;

          if (this.realNameToTable.ContainsKey(targetSet.Name)) {
            lookupName=this.realNameToTable.Get(targetSet.Name);
          }else if (this.realNameToTable.ContainsKey(targetSet.EntityTypeName)) {
            lookupName=this.realNameToTable.Get(targetSet.EntityTypeName);
          }
          table=Capabilities.GetTable(base.Connection, FeedReaderBase.GetCatalog(base.Connection, this.feedOptions), FeedReaderBase.GetSchemaName(base.Connection, this.feedOptions), lookupName, true, false);
        }catch (FeedState) {

        }
        if (table != null) {
          column.References="["+table.GetName()+"].["+keyName+"]";
        }
      }
    }

    /// <summary>
    /// Finds the entity set for a navigation's target type; a qualified target such as "NS.Order"
    /// replaces ns with "NS" and searches for "Order". Schemas whose namespace or alias equals ns
    /// are tried with the bare name, then namespace-qualified, then alias-qualified; other schemas
    /// are tried with the ns-qualified name. The first hit wins, and an empty target type returns
    /// null.
    /// </summary>
    private EntitySet FindEntitySet(EdmModel model, NavigationProperty navigation, string ns) {
      EntitySet result=null;

      if (result == null && !ODataHelper.IsNullOrEmpty(navigation.TargetType)) {
        string name=navigation.TargetType;
        if (navigation.TargetType.IndexOf('.') > 0) {
          ns=StringUtil.SubstringRange(name, 0, name.LastIndexOf('.'));
          name=StringUtil.SubstringFrom(name, name.LastIndexOf('.') + 1);
        }

        foreach (EdmSchema schema in model.Schemas){

          string key=null;

          if (schema.Namespace.Equals(ns) || schema.Alias.Equals(ns)) {
            this.buffer.SetLength(0);
            this.buffer.Append(schema.Namespace).Append('.').Append(name);
            if (schema.EntitySetMap.ContainsKey(name)) {
              result=schema.EntitySetMap.Get(name);
            }else if (schema.EntitySetMap.ContainsKey(key=this.Intern(this.buffer))) {
              result=schema.EntitySetMap.Get(key);
            }else {

              this.buffer.SetLength(0);
              this.buffer.Append(schema.Alias).Append('.').Append(name);

              if (schema.EntitySetMap.ContainsKey(key=this.Intern(this.buffer))) {
                result=schema.EntitySetMap.Get(key);
              }
            }

          }else {

            this.buffer.SetLength(0);
            this.buffer.Append(ns).Append('.').Append(name);
            var qualifiedName=this.Intern(this.buffer);
            if (schema.EntitySetMap.ContainsKey(qualifiedName)) {
              result=schema.EntitySetMap.Get(qualifiedName);
            }
          }

          if (result != null) {
            break;
          }
        }
      }

      return result;
    }

    /// <summary>
    /// Splits a qualified target type the same way as FindEntitySet but searches EntityTypes only
    /// in schemas whose namespace or alias equals ns. It tries the target type as given, ns plus
    /// the full target type, the schema namespace plus the bare name, then the alias plus the bare
    /// name, and returns null when none matches. altBuffer holds one candidate key while buffer
    /// holds another.
    /// </summary>
    private EntityType FindEntityType(EdmModel model, NavigationProperty navigation, string ns) {
      EntityType result=null;

      if (!ODataHelper.IsNullOrEmpty(navigation.TargetType)) {
        string name=navigation.TargetType;
        if (navigation.TargetType.IndexOf('.') > 0) {
          ns=StringUtil.SubstringRange(name, 0, name.LastIndexOf('.'));
          name=StringUtil.SubstringFrom(name, name.LastIndexOf('.') + 1);
        }

        foreach (EdmSchema schema in model.Schemas){
          if (schema.Namespace.Equals(ns) || schema.Alias.Equals(ns)) {
            this.buffer.SetLength(0);
            this.buffer.Append(ns).Append('.').Append(navigation.TargetType);

            string key=null;
            altBuffer.SetLength(0);
            altBuffer.Append(schema.Namespace).Append('.').Append(name);

            if (schema.EntityTypes.ContainsKey(navigation.TargetType)) {
              result=schema.EntityTypes.Get(navigation.TargetType);

              break;
            }else if (schema.EntityTypes.ContainsKey(key=this.Intern(this.buffer))) {
              result=schema.EntityTypes.Get(key);

              break;
            }else if (schema.EntityTypes.ContainsKey(key=this.Intern(altBuffer))) {
              result=schema.EntityTypes.Get(key);

              break;
            }else {

              this.buffer.SetLength(0);
              this.buffer.Append(schema.Alias).Append('.').Append(name);

              if (schema.EntityTypes.ContainsKey(key=this.Intern(this.buffer))) {
                result=schema.EntityTypes.Get(key);

                break;
              }
            }
          }
        }
      }

      return result;
    }

    /// <summary>
    /// Drops everything up to the first dot: "NS.Order" gives "Order", but "A.B.Order" gives
    /// "B.Order"; a name with no dot, or starting with a dot, is returned unchanged.
    /// </summary>
    private string StripNamespace(string name) {

      if (name.IndexOf('.') > 0) {
        return StringUtil.SubstringFrom(name, name.IndexOf('.') + 1);
      }
      return name;
    }

    protected internal virtual void AddItems(ColumnList<PropertyBag> items, string name) {

    }

    /// <summary>
    /// Commits a synthetic, non-nullable, read-only key column "Id" of internal type Edm.String. It
    /// reserves "id" directly in usedColumnNames rather than through NormalizeFieldName, so it has
    /// to run before the property columns for a property named Id to be renamed Id2.
    /// </summary>
    private void AddIdColumn(string typeName, string setName, string ns) {
      KeyValueEntry column = new KeyValueEntry();
      column.InternalName="EvdeFen.Id";
      column.IsNullable=false;
      column.ColumnName="Id";
      column.IsKey=true;
      column.DataType=16;
      column.InternalDataType="Edm.String";
      column.IsReadOnly=true;
      column.Description=Describe("The Id of the Entity.");
      column.EntityName=this.StripNamespace(typeName);
      // The set name is stored in EntitySetName and passed to ResolveTableName in one expression.
      column.TableName=this.ResolveTableName(column.EntitySetName=setName);
      column.SchemaNamespace=ns;

      this.usedColumnNames.Add("id");

      ApplyColumnMetadata(column);
    }

    /// <summary>
    /// Like the Id column but not a key and neither filterable nor sortable; it reserves "etag" in
    /// the same direct way.
    /// </summary>
    protected internal void AddEtagColumn(string typeName, string setName, string ns) {
      KeyValueEntry column = new KeyValueEntry();
      column.InternalName="EvdeFen.Etag";
      column.ColumnName="Etag";
      column.DataType=16;
      column.InternalDataType="Edm.String";
      column.IsReadOnly=true;
      column.SupportsFilter=false;
      column.Description=Describe("The Etag of the Entity.");
      column.SupportsOrderBy=false;
      column.EntityName=this.StripNamespace(typeName);
      column.TableName=this.ResolveTableName(column.EntitySetName=setName);
      column.SchemaNamespace=ns;

      this.usedColumnNames.Add("etag");
      ApplyColumnMetadata(column);
    }

    /// <summary>
    /// Typed REFERENCECOLUMN and not sortable; reserves "parentreference" so a property of that
    /// name gets a suffix.
    /// </summary>
    protected internal void AddParentReferenceColumn(string typeName, string setName, string ns) {
      KeyValueEntry column = new KeyValueEntry();
      column.InternalName="EvdeFen.ParentReference";
      column.ColumnName="ParentReference";
      column.DataType=16;
      column.InternalDataType="Edm.String";
      column.IsReadOnly=true;
      column.Description=Describe("Reference column (Input Only) for bulk inserts.");
      column.SupportsOrderBy=false;
      column.EntityName=this.StripNamespace(typeName);
      column.TableName=this.ResolveTableName(column.EntitySetName=setName);
      column.SchemaNamespace=ns;
      column.ODataColumnType="REFERENCECOLUMN";

      this.usedColumnNames.Add("parentreference");
      ApplyColumnMetadata(column);
    }

    /// <summary>
    /// Size precedence: the ColumnSize setting, then a numeric MaxLength, then "60" for Edm.Time
    /// and Edm.TimeOfDay and "36" for Edm.Guid, else DefaultColumnSize or "". For string types, a
    /// non-empty size below MinimumColumnSize is raised to it. Example: MaxLength "20" with
    /// MinimumColumnSize 255 gives "255"; MaxLength "max" is not numeric, so a string falls back to
    /// DefaultColumnSize.
    /// </summary>
    private string GetColumnSize(string dataType, string configuredSize, string defaultSize, string maxLength) {

      string size=ODataHelper.IsNullOrEmpty(defaultSize) ? "" : defaultSize;

      if (!ODataHelper.IsNullOrEmpty(configuredSize)) {
        size=configuredSize;
      }else if (!ODataHelper.IsNullOrEmpty(maxLength) && ODataHelper.IsNumeric(maxLength)) {
        size=maxLength;
      }else if (dataType.EndsWith("Edm.Time") || dataType.EndsWith("Edm.TimeOfDay")) {
        size="60";
      }else if (dataType.EndsWith("Edm.Guid")) {
        size="36";
      }

      if (dataType.EndsWith("Edm.String") && !ODataHelper.IsNullOrEmpty(size)) {
        try {
          // ParseInt is passed 0 as its fallback; an exception is logged at level 3 and leaves the
          // size unchanged.
          int length=ODataHelper.ParseInt(size, 0);

          if (length < minimumColumnSize) {
            size=string.Concat(minimumColumnSize);
          }
        }catch (System.Exception ex) {
          if (base.Connection.GetLogger() != null) {
            base.Connection.GetLogger().Log(3, ErrorCategory.General, "Could not configure minimum value for column size.");
          }
        }
      }

      string result=size;
      return result;
    }

    /// <summary>
    /// Adds the Filter, DirectURL, HTTPMethod and URLType pseudo columns only when the
    /// "pseudocolumns" setting contains "*"; any other value adds none. Each is skipped when its
    /// lowercased name is already in usedColumnNames, which also keeps calls for several type
    /// levels of one table from adding it twice.
    /// </summary>
    protected internal virtual void AddPseudoColumns(string entityName, string ns, string setName) {

      string pseudoColumns=base.Connection.GetString("pseudocolumns");

      if (!ODataHelper.IsNullOrEmpty(pseudoColumns)) {
        if (pseudoColumns.Contains("*")) {
          if (!this.usedColumnNames.Contains("filter")) {
            KeyValueEntry column=CreatePseudoColumn("Filter", entityName, ns);
            column.Description=Describe("An optional custom filter that can be used instead of the one generated from the Query. Only used when selecting data.");
            column.IsPseudoColumn=true;
            column.TableName=this.ResolveTableName(column.EntitySetName=setName);
            ApplyColumnMetadata(column);
            this.usedColumnNames.Add(column.ColumnName.ToLower());
          }

          if (!this.usedColumnNames.Contains("directurl")) {
            KeyValueEntry column=CreatePseudoColumn("DirectURL", entityName, ns);
            column.Description=Describe("A direct URL to get data from. Overrides all other inputs and gets data from this URL during a SELECT.");
            column.IsPseudoColumn=true;
            column.TableName=this.ResolveTableName(column.EntitySetName=setName);
            ApplyColumnMetadata(column);
            this.usedColumnNames.Add(column.ColumnName.ToLower());
          }

          if (!this.usedColumnNames.Contains("httpmethod")) {
            KeyValueEntry column=CreatePseudoColumn("HTTPMethod", entityName, ns);
            column.Description=Describe("The http method to use when executing this request. It is an override for unique circumstances and should not normally need to be set.");
            column.IsPseudoColumn=true;
            column.TableName=this.ResolveTableName(column.EntitySetName=setName);
            ApplyColumnMetadata(column);
            this.usedColumnNames.Add(column.ColumnName.ToLower());
          }

          if (!this.usedColumnNames.Contains("urltype")) {
            KeyValueEntry column=CreatePseudoColumn("URLType", entityName, ns);
            column.Description=Describe("The type of url being submitted when specifying the directurl. In general this should never be specified.");
            column.IsPseudoColumn=true;
            column.TableName=this.ResolveTableName(column.EntitySetName=setName);
            ApplyColumnMetadata(column);
            this.usedColumnNames.Add(column.ColumnName.ToLower());
          }
        }
      }
    }

    /// <summary>
    /// Decodes and simplifies the name as configured, then makes it unique within the current table
    /// ignoring case by appending the smallest free number from 2 up, and reserves the result.
    /// Example: with "name" and "name2" taken, "NAME" becomes "NAME3"; the original casing is kept.
    /// </summary>
    protected internal virtual string NormalizeFieldName(string name) {

      if (decodeXmlNames) {
        name=ODataHelper.DecodeXmlName(name);
      }
      if (this.useSimpleNames) {
        name=ODataHelper.ToSimpleName(name);
      }

      string lowerName = name.ToLower();

      if (this.usedColumnNames.Contains(lowerName)) {

        for (int suffix=2;true;suffix++) {
          if (!this.usedColumnNames.Contains(lowerName + suffix)) {
            name=name + suffix;
            lowerName=lowerName + suffix;
            break;
          }
        }

      }
      this.usedColumnNames.Add(lowerName);

      string result=name;
      return result;
    }

    /// <summary>
    /// Its internal type "String" has no "Edm." prefix, so the Edm.String checks on scale in
    /// ApplyColumnMetadata do not apply to pseudo columns.
    /// </summary>
    private KeyValueEntry CreatePseudoColumn(string name, string entityName, string ns) {
      KeyValueEntry column = new KeyValueEntry();
      column.InternalName="EvdeFen." + name;
      column.ColumnName=name;
      column.InternalDataType="String";
      column.DataType=16;
      column.IsReadOnly=true;
      column.EntityName=entityName;
      column.SchemaNamespace=ns;
      column.ColumnSize="";
      KeyValueEntry result=column;
      return result;
    }

    /// <summary>
    /// Maps a set or view name to the table name recorded by MapTableHrefs, or returns it unchanged
    /// when there is no entry.
    /// </summary>
    private string ResolveTableName(string name) {
      string result=hrefToTable.ContainsKey(name) ? hrefToTable.Get(name) : name;
      return result;
    }

    /// <summary>
    /// Turns one column into one schema-table row and commits it; ordinals match
    /// InitializeColumnOrdinals. SetValue skips empty values, so most flags are written only in
    /// their non-default form. IsNullable and the support flags are written only when false, and
    /// navigation, enumeration, collection and pseudo flags only when true.
    /// </summary>
    protected internal virtual void ApplyColumnMetadata(KeyValueEntry column) {
      ItemList row=(ItemList)(object)base.Results.GetSchemaTable().NewRow();

      // 39 slots cover ordinals 0 to 38.
      if (row.Capacity < 39) {
        row.Capacity=39;
      }

      // A table name found as a real name is replaced by its table name before it is written.
      if (this.realNameToTable.ContainsKey(column.TableName)) {
        column.TableName=this.realNameToTable.Get(column.TableName);
      }

      string schema=!ODataHelper.IsNullOrEmpty(this.schemaName) ? this.schemaName : FeedReaderBase.GetSchemaName(base.Connection, this.feedOptions);

      this.SetValue(0, FeedReaderBase.GetCatalog(base.Connection, this.feedOptions), row);
      this.SetValue(1, ODataHelper.Coalesce(schema, column.SchemaName), row);
      this.SetValue(2, this.FormatName(column.TableName), row);
      this.SetValue(3, this.FormatName(column.ColumnName), row);
      this.SetValue(4, column.IsKey ? "true" : "false", row);

      if (!column.IsNullable) {
        this.SetValue(5, "false", row);
      }

      // Collections are always typed "string", matching CreateColumn's Edm.String mapping; only
      // the string and binary type names get a ColumnSize.
      string typeName=null;

      if (!column.IsCollection) {
        typeName=FeedReaderBase.GetTypeName(column.DataType);
        this.SetValue(6, FeedReaderBase.GetTypeName(column.DataType), row);
      }else {
        typeName="string";
        this.SetValue(6, "string", row);
      }

      this.SetValue(7, column.IsReadOnly ? "true" : "false", row);
      if (ODataHelper.EqualsIgnoreCase(typeName, "string") || ODataHelper.EqualsIgnoreCase(typeName, "binary")) {
        this.SetValue(8, ODataHelper.ToSafeString(column.ColumnSize), row);
      }

      // Scale rules: a non-zero scale, an Edm.Decimal, or an internal type ending in Edm.String
      // writes a scale of -1 or more. An Edm.Decimal with scale -1 but a known precision writes
      // "0". Everything else writes "", which SetValue skips. Example: Edm.Decimal with precision
      // 18 and scale -1 gives scale "0" and precision "18".
      if (column.Scale != 0 || column.InternalDataType.Equals("Edm.Decimal") || column.InternalDataType.EndsWith("Edm.String")) {

        if (column.Scale > -1) {
          this.SetValue(9, ODataHelper.IntToString(column.Scale), row);
        } else if (column.InternalDataType.Equals("Edm.Decimal") && column.Precision > -1) {
          this.SetValue(9, "0", row);
        }
      }else {
        this.SetValue(9, "", row);
      }

      // An Edm.Decimal with unknown precision but a known scale takes the precision for its data
      // type from typeInfo.
      if (column.Precision > -1) {
        this.SetValue(10, ODataHelper.IntToString(column.Precision), row);
      }else if (column.InternalDataType.Equals("Edm.Decimal") && column.Precision == -1 && column.Scale > -1) {
        this.SetValue(10, string.Concat(typeInfo.GetPrecision(column.DataType)), row);
      }

      // A column still without a description gets the generic one, subject to Describe.
      if (column.Description == null) {
        column.Description=Describe("This field is dynamic and maps to the OData column with the same name.");
      }

      this.SetValue(11, column.Description, row);
      this.SetValue(12, column.References, row);
      this.SetValue(13, column.IsRequired ? "true" : "false", row);

      // Entity name and namespace are written only when the entity set differs from that of the
      // previous committed row, so in a run of rows for one set only the first carries them;
      // lastEntitySet persists across tables.
      if (!lastEntitySet.Equals(column.EntitySetName)) {
        this.SetValue(14, column.EntityName, row);

        this.SetValue(15, column.SchemaNamespace, row);
        this.lastEntitySet=column.EntitySetName;
      }

      this.SetValue(16, column.InternalName, row);
      this.SetValue(17, column.InternalDataType, row);

      if (supportNativeDataType && !ODataHelper.IsNullOrEmpty(column.InternalDataType)) {
        this.SetValue(34, column.InternalDataType, row);
      }

      if (column.InternalKey) {
        this.SetValue(18, "true", row);
      }

      if (column.IsNavigation) {
        this.SetValue(19, "true", row);
      }

      if (!ODataHelper.IsNullOrEmpty(column.NavigationEntitySet)) {
        this.SetValue(20, column.NavigationEntitySet, row);
      }

      // The child table ordinal gets the resolved reference table, or "NOTEXPOSED" when only the
      // navigation entity set is known.
      if (!ODataHelper.IsNullOrEmpty(column.NavigationRefTable)) {
        this.SetValue(21, column.NavigationRefTable, row);
        this.SetValue(22, column.NavigationRefTable, row);
      }else if (!ODataHelper.IsNullOrEmpty(column.NavigationEntitySet)) {
        this.SetValue(22, "NOTEXPOSED", row);
      }

      // NavIsCollection is written unless it is exactly "false" ignoring case, so comma lists such
      // as "false,true" are kept.
      if (!ODataHelper.EqualsIgnoreCase(column.NavIsCollection, "false")) {
        this.SetValue(23, column.NavIsCollection, row);
      }

      if (column.IsEnumeration) {
        this.SetValue(24, "true", row);
      }

      if (column.IsCollection) {
        this.SetValue(25, "true", row);
      }

      if (column.IsPseudoColumn) {
        this.SetValue(26, "true", row);
      }

      if (column.ReflectValue) {
        this.SetValue(27, "true", row);
      }

      if (!ODataHelper.IsNullOrEmpty(column.ParentEntitySet)) {
        this.SetValue(28, column.ParentEntitySet, row);
      }

      if (!ODataHelper.IsNullOrEmpty(column.NavProperty)) {
        this.SetValue(29, column.NavProperty, row);
      }

      if (!column.SupportsFilter) {
        this.SetValue(30, "false", row);
      }

      if (!column.SupportsOrderBy) {
        this.SetValue(31, "false", row);
      }

      if (!column.SupportsSelect) {
        this.SetValue(32, "false", row);
      }

      if (column.RequiredInSelect) {
        this.SetValue(33, "true", row);
      }

      if (column.Attributes != null) {
        ApplyAttributes(column, row);
      }

      // The column type is written last, then CommitRow is called for the filled row.
      this.SetValue(37, column.ODataColumnType, row);

      base.Results.CommitRow();
    }


    /// <summary>
    /// Only three attribute keys reach the row: "other:opentype" at 35, "other:truenullable" at 36
    /// and "AlternateKeyGroups" at 38; other attributes are not written here.
    /// </summary>
    protected internal virtual void ApplyAttributes(KeyValueEntry column, ItemList row) {

      if (column.Attributes.Get("other:opentype") != null) {
        this.SetValue(35, column.Attributes.Get("other:opentype"), row);
      }

      if (column.Attributes.Get("other:truenullable") != null) {
        this.SetValue(36, column.Attributes.Get("other:truenullable"), row);
      }

      if (column.Attributes.ContainsKey("AlternateKeyGroups")) {
        this.SetValue(38, column.Attributes.Get("AlternateKeyGroups"), row);
      }
    }

    /// <summary>
    /// Names are lowercased to match the case-insensitive schema table. The numbers must stay in
    /// step with the literal ordinals in ApplyColumnMetadata and ApplyAttributes and with the
    /// 39-slot row size; changing one without the others writes values under the wrong column.
    /// </summary>
    protected internal virtual void InitializeColumnOrdinals() {

      this.columnOrdinals.Set("BaseSchemaName".ToLower(), 1);
      this.columnOrdinals.Set("BaseCatalogName".ToLower(), 0);
      this.columnOrdinals.Set("TableName".ToLower(), 2);
      this.columnOrdinals.Set("ColumnName".ToLower(), 3);
      this.columnOrdinals.Set("IsKey".ToLower(), 4);
      this.columnOrdinals.Set("IsNullable".ToLower(), 5);
      this.columnOrdinals.Set("DataTypeName".ToLower(), 6);
      this.columnOrdinals.Set("IsReadOnly".ToLower(), 7);
      this.columnOrdinals.Set("ColumnSize".ToLower(), 8);
      this.columnOrdinals.Set("NumericScale".ToLower(), 9);
      this.columnOrdinals.Set("NumericPrecision".ToLower(), 10);
      this.columnOrdinals.Set("Description".ToLower(), 11);
      this.columnOrdinals.Set("References".ToLower(), 12);
      this.columnOrdinals.Set("required".ToLower(), 13);
      this.columnOrdinals.Set("other:entityname".ToLower(), 14);
      this.columnOrdinals.Set("other:schemanamespace".ToLower(), 15);
      this.columnOrdinals.Set("other:internalcolumnname".ToLower(), 16);
      this.columnOrdinals.Set("other:internaldatatype".ToLower(), 17);
      this.columnOrdinals.Set("other:internalkey".ToLower(), 18);
      this.columnOrdinals.Set("other:isnavigation".ToLower(), 19);
      this.columnOrdinals.Set("other:navigationentityset".ToLower(), 20);
      this.columnOrdinals.Set("other:navgationreftable".ToLower(), 21);
      this.columnOrdinals.Set("other:childtable".ToLower(), 22);
      this.columnOrdinals.Set("other:naviscollection".ToLower(), 23);
      this.columnOrdinals.Set("other:isenumeration".ToLower(), 24);
      this.columnOrdinals.Set("other:iscollection".ToLower(), 25);
      this.columnOrdinals.Set("ispseudocolumn".ToLower(), 26);
      this.columnOrdinals.Set("other:reflectvalue".ToLower(), 27);
      this.columnOrdinals.Set("other:parententityset".ToLower(), 28);
      this.columnOrdinals.Set("other:navproperty".ToLower(), 29);
      this.columnOrdinals.Set("other:supportsfilter".ToLower(), 30);
      this.columnOrdinals.Set("other:supportsorderby".ToLower(), 31);
      this.columnOrdinals.Set("other:supportsselect".ToLower(), 32);
      this.columnOrdinals.Set("other:requiredinselect".ToLower(), 33);
      this.columnOrdinals.Set("systemdatatype".ToLower(), 34);
      this.columnOrdinals.Set("other:opentype".ToLower(), 35);
      this.columnOrdinals.Set("other:truenullable".ToLower(), 36);
      this.columnOrdinals.Set("other:odatacolumntype".ToLower(), 37);
      this.columnOrdinals.Set("AlternateKeyGroups".ToLower(), 38);
    }

    /// <summary>
    /// Null or empty values are ignored, leaving the cell as it was. Past the end of the row, nulls
    /// pad each missing position and the value is appended at the requested index. Example: a row
    /// of size 3 and ordinal 6 gets nulls at 3, 4 and 5, then the value at 6. Within the row the
    /// cell is overwritten.
    /// </summary>
    protected internal void SetValue(int ordinal, string value, ItemList row) {

      if (ODataHelper.IsNullOrEmpty(value)) {
        return;
      }

      if (ordinal >= row.Size()) {
        for (;ordinal > row.Size();) {
          row.Add(null);
        }

        row.Add(value);
      }else {
        row.SetValue(value, ordinal);
      }
    }

    /// <summary>
    /// Returns the text only when descriptions are not omitted; omitDescriptions starts true, which
    /// gives null.
    /// </summary>
    private string Describe(string text) {
      string description=omitDescriptions ? null : text;
      return description;
    }

    /// <summary>
    /// Prefix of the column names built by AddLinkedColumn.
    /// </summary>
    protected internal string linkedColumnPrefix="Linked";
    /// <summary>
    /// The two filters choose among the write paths in LoadSchema; tableName also gates
    /// MapTableHrefs and the "entityset" option.
    /// </summary>
    protected internal string tableName="", entitySetName="", entitySetFilter="", entityTypeFilter="";
    protected internal ColumnList<PropertyBag> pendingItems=new ColumnList<PropertyBag>();
    /// <summary>
    /// Lowercased names already used in the current table; synthetic, pseudo and normalized columns
    /// add to it, and it is cleared after each table or view.
    /// </summary>
    protected internal ColumnList<string> usedColumnNames=new ColumnList<string>();

    /// <summary>
    /// Last href segment to table name, filled by MapTableHrefs and read by ResolveTableName.
    /// </summary>
    protected internal MessageTable<string, string> hrefToTable=new MessageTable<string, string>();
    /// <summary>
    /// Table real name to table name, filled in LoadSchema and applied in ApplyColumnMetadata and
    /// ResolveLinkedReference.
    /// </summary>
    protected internal MessageTable<string, string> realNameToTable=new MessageTable<string, string>();

    protected internal global::PropertyBag columnOrdinals=new global::PropertyBag();
    /// <summary>
    /// Shared scratch buffer: its users reset it and read it out through Intern or ToString before
    /// calling code that reuses it, as AddPropertyColumns does before it recurses.
    /// </summary>
    private TextBuffer buffer=new TextBuffer();
    /// <summary>
    /// Second scratch buffer, used only by FindEntityType.
    /// </summary>
    private TextBuffer altBuffer=new TextBuffer();

    /// <summary>
    /// Defaults that hold until LoadSchema reads the connection settings; derivedPass is toggled
    /// only around the WriteDerivedTypes calls.
    /// </summary>
    protected internal bool navigationPropertiesAsViews=true, supportsExpand=true, includeLinkedColumns=true, derivedPass=false, includeDerivedColumns=false, includeNavigationParentColumns=true, includeNavigationKeys=true;
    /// <summary>
    /// ColumnSize and DefaultColumnSize settings, read in LoadSchema for GetColumnSize.
    /// </summary>
    private string columnSize="", defaultColumnSize="";

    private bool omitDescriptions=true;
    /// <summary>
    /// Entity set of the last committed row; ApplyColumnMetadata writes entity name and namespace
    /// only when this changes.
    /// </summary>
    private string lastEntitySet="";
    private DataTypeInfo typeInfo=new DataTypeInfo(null);

    private bool useSimpleNames=false, decodeXmlNames=false, supportNativeDataType=false;

    private int minimumColumnSize=0;

    /// <summary>
    /// Set by WriteNavigationViews; while it is empty, ApplyColumnMetadata takes the schema name
    /// from the connection.
    /// </summary>
    protected internal string schemaName=null;

    private bool hasFeedUrl=false;
  }

}
