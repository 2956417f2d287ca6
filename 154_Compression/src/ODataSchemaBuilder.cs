/*
 * Builds the column-schema rows for an OData table. LoadMetadata first copies connection settings
 * into fields and resolves the target table. It then hands a ConnectionTransactionProcedure to the
 * context, reads the schema back from it, and walks its entity sets, entity types, base and
 * derived types, complex properties and navigation bindings. Each column is first described as an
 * EdmPropertyInfo, which is either written at once or gathered in a list ordered by InsertColumn,
 * and WriteColumnRow then flattens it into a row whose slot numbers are fixed by
 * InitializeColumnMap. Shared state links the steps: ReservedNames keeps display names unique
 * within one set or view and is cleared after each one, nameBuilder is a reused scratch buffer,
 * IsWritingLinked switches columns to hidden, and lastTable limits entity names to the first row
 * of each set.
 */
namespace Compression {
  internal class ODataSchemaBuilder : ODataRequestWriter, IRequestPart {
    /// <summary>
    /// Returns the empty string literal on every call and touches no state.
    /// </summary>
    public string GetEmptyValue() {
      string value = "";
      return value;
    }

    /// <summary>
    /// Calls ConfigureRequest and then LoadMetadata with the same context. Keep this order when
    /// overriding, so the inherited request setup is done before any column row is produced.
    /// </summary>
    public void ApplyMetadata(IRequestContext context) {
      this.ConfigureRequest(context);
      this.LoadMetadata(context);
    }

    /// <summary>
    /// Drives the whole schema load. It caches options in fields, picks the table and entity set,
    /// decides whether navigation key columns are wanted, and obtains the metadata. It builds the
    /// href and real-name maps used by GetTableName and WriteColumnRow. Finally it chooses one of
    /// three walks (all entity sets, one parent set, one navigation set) and then adds the optional
    /// navigation views. The procedure created here is disconnected at the end.
    /// </summary>
    public void LoadMetadata(IRequestContext context) {
      // These fields are read later by GetColumnSize, MakeUniqueName and WriteColumnRow, so they
      // must be set before any column is built. hasFeedUrl also selects the first of the three
      // branches below.
      hasFeedUrl = !StringUtil.Ts(Connection.FI("FeedURL"));
      supportNativeDataType = Connection.VO("SupportNativeDataType", false);
      useSimpleNames = Connection.VO("UseSimpleNames", false);
      decodeXmlNames = Connection.VO("DecodeXMLNames", false);
      minimumColumnSize = Connection.Vq("MinimumColumnSize", 0);
      this.TableName = StringUtil.Hn(context.xx("tablename"), Parameters.dI("tablename"));
      // EntitySetName falls back to the table name, so the entityset parameter further down is
      // only added when the two names differ.
      if (StringUtil.Ts(EntitySetName)) {
        EntitySetName = this.TableName;
      }
      // EntityTypes and the slot map are reset on every load, so a reused builder starts clean.
      // ColumnMapping is passed to the context only after InitializeColumnMap has filled it.
      EntityTypes.Clear();
      InitializeColumnMap();
      Context.MV().dp(true);
      Context.MV().db(ColumnMapping);
      IncludeNavigationParents = Connection.VO("IncludeNavigationparentColumns", IncludeNavigationParents);
      IncludeDerivedColumns = Connection.VO("IncludeDerivedColumns", IncludeDerivedColumns);
      // When IncludeLinkedColumns is already false, the connection is not consulted and the field
      // stays false. Only a true value is passed to Connection.VO.
      if (IncludeLinkedColumns) {
        IncludeLinkedColumns = Connection.VO("IncludeLinkedColumns", IncludeLinkedColumns);
      }
      bool proceduresAsViews = Connection.VO("StoredProceduresAsViews", false);
      ODataRequest table = null;
      UseNavigationViews = Connection.VO("NavigationPropertiesAsViews", UseNavigationViews);
      SupportsExpand = Connection.VO("SupportsExpand", SupportsExpand);
      // A second key, NavigationProperitesAsViews, is consulted only when the first lookup left
      // UseNavigationViews false.
      if (!UseNavigationViews) {
        UseNavigationViews = Connection.VO("NavigationProperitesAsViews", false);
      }
      // Exactly one branch sets the navigation state. With a feed URL, only the FeedPotentialXpath
      // parameter is recorded. With a table name and navigation views, the table is resolved into
      // table, and a JSON format forces IncludeNavigationKeys on. Otherwise IncludeNavigationKeys
      // comes from the connection and may then be narrowed by the format of the first listed
      // table.
      if (hasFeedUrl) {
        try {
          // The last URI segment of the feed URL is the table to look up. An empty result makes
          // feedTables[0] throw, and the empty catch swallows that and any other failure, leaving
          // the parameter unset.
          string feedSegment = ODataFormatter.GetLastUriSegment(Connection.FI("FeedURL"));
          ODataRequest[] feedTables = Connection.KW(ODataRequestWriter.GetCatalogName(Connection, Parameters), ODataRequestWriter.GetSchemaName(Connection, Parameters), feedSegment);
          Parameters.pL("FeedPotentialXpath", feedTables[0].WY("other:feedpotentialxpath"));
        } catch (System.Exception) {
        }
      } else if (!StringUtil.Ts(this.TableName) && UseNavigationViews) {
        // With a schema name, the table is resolved through UriFormatter.E using catalog and
        // schema. Without one, ResolveTableInfo is called with empty catalog and schema strings.
        // table stays null in the other two branches, so isNavigationTable below can only become
        // true from this branch.
        if (!StringUtil.Ts(ODataRequestWriter.GetSchemaName(Connection, Parameters))) {
          table = UriFormatter.E(Connection, ODataRequestWriter.GetCatalogName(Connection, Parameters), ODataRequestWriter.GetSchemaName(Connection, Parameters), StringUtil.Hn(context.xx("tablename"), Parameters.dI("tablename")), true, false);
        } else {
          table = ODataRequestWriter.ResolveTableInfo(Connection, context, Parameters, "", "", StringUtil.Hn(context.xx("tablename"), Parameters.dI("tablename")), true);
        }
        if (SupportsExpand) {
          string format = this.ResolveDataFormat(table, (ServiceContext)Connection);
          if (StringUtil.HV(format, "JSON")) {
            IncludeNavigationKeys = true;
          }
        }
      } else {
        IncludeNavigationKeys = Connection.VO("IncludeNavigationKeys", IncludeNavigationKeys);
        // The check runs only when both expand support and navigation keys are on. Zero tables or
        // any exception turn navigation keys off. Otherwise they stay on only when the first
        // table's data format matches JSON under StringUtil.HV.
        if (SupportsExpand && IncludeNavigationKeys) {
          try {
            ODataRequest[] tables = Connection.Kb(ODataRequestWriter.GetCatalogName(Connection, Parameters), ODataRequestWriter.GetSchemaName(Connection, Parameters), null);
            if (tables.Length > 0) {
              IncludeNavigationKeys = StringUtil.HV(this.ResolveDataFormat(tables[0], (ServiceContext)Connection), "JSON");
            } else {
              IncludeNavigationKeys = false;
            }
          } catch (System.Exception) {
            IncludeNavigationKeys = false;
          }
        }
      }
      ConnectionTransactionProcedure procedure = new ConnectionTransactionProcedure();
      // When an HTTPTestFile setting is present, sortFeedURLColumns is set to true before the
      // metadata request is made.
      if (!StringUtil.Ts(Connection.FI("HTTPTestFile"))) {
        Parameters.pL("sortFeedURLColumns", "true");
      }
      bool isNavigationTable = false;
      // A resolved table whose other:TableKind is navigation_set or navigation_single counts as a
      // navigation table. Such a table skips the entityset parameter and is kept out of the
      // parent-set and navigation-set walks below.
      if (table != null && (StringUtil.HV(table.WY("other:TableKind"), "navigation_set") || StringUtil.HV(table.WY("other:TableKind"), "navigation_single"))) {
        isNavigationTable = true;
        context.pK((IRequestPart)procedure, Parameters);
      } else {
        // For other tables, entityset is added only when it differs from the table name, for
        // example table Orders with entity set OrdersSet.
        if (this.TableName != null && !this.TableName.Equals(EntitySetName)) {
          Parameters.pL("entityset", EntitySetName);
        }
        context.pK((IRequestPart)procedure, Parameters);
      }
      // The size settings are read before any column is built. They reach GetColumnSize as
      // arguments, not through the connection.
      columnSize = Connection.FI("ColumnSize");
      defaultColumnSize = Connection.FI("DefaultColumnSize");
      // The href map is built only when a table name is known. GetTableName passes names through
      // unchanged when the map has no entry.
      if (!StringUtil.Ts(this.TableName)) {
        LoadTableHrefNames();
      }
      try {
        // TableRealNames maps each listed table's other:TableRealName to that table's i() value,
        // but only when the two differ. WriteColumnRow and ResolveLinkedColumnType use it to
        // substitute names. A failure leaves the map partly filled or empty and does not stop the
        // load.
        ODataRequest[] allTables = Connection.Kb(StringUtil.Hn(Context.xx("CatalogName"), ODataRequestWriter.GetCatalogName(Connection, Parameters)), StringUtil.Hn(Context.xx("SchemaName"), ODataRequestWriter.GetSchemaName(Connection, Parameters)), null);
        foreach (ODataRequest entry in allTables) {
          if (!StringUtil.Ts(entry.WY("other:TableRealName")) && !StringUtil.HV(entry.WY("other:TableRealName"), entry.i())) {
            TableRealNames.T(entry.WY("other:TableRealName"), entry.i());
          }
        }
      } catch (System.Exception) {
      }
      // Procedure parameter columns are written at once, ahead of every entity-set column.
      if (proceduresAsViews) {
        AddProcedureColumns();
      }
      RecordEntry schema = procedure.GetCurrentConnection();
      // With neither parent name set, every entity set is written. With both set on a
      // non-navigation table, only that parent type is written. With only ParentSetName set, only
      // that set is written. A ParentTableName without ParentSetName, or a navigation table with a
      // parent set, writes no entity columns here. Each walk returns at once when schema is null.
      if (StringUtil.Ts(ParentTableName) && StringUtil.Ts(ParentSetName)) {
        ProcessEntitySet(schema, context);
      } else if (!isNavigationTable && !StringUtil.Ts(ParentTableName) && !StringUtil.Ts(ParentSetName)) {
        ProcessParentSet(schema, context, ParentTableName, ParentSetName, null);
      } else if (!isNavigationTable && !StringUtil.Ts(ParentSetName)) {
        this.ProcessNavigationSet(schema, context, ParentSetName);
      }
      // Navigation views are appended after the entity-set columns, with their own ReservedNames
      // per view.
      if (UseNavigationViews) {
        this.AddNavigationViewColumns(schema, context);
      }
      if (StringUtil.Ts(Connection.FI("_DetectedODataVersion"))) {
        Connection.KZ("_DetectedODataVersion", string.Concat(schema.Weight));
      }
      procedure.Disconnect();
    }

    /// <summary>
    /// Turns the parameters of each procedure into columns. Only procedures flagged
    /// other:returnscollection and not flagged other:containsComplexTypeInput qualify. The table of
    /// each column (keyText) is the procedure's D() value. Columns go straight to WriteColumnRow,
    /// bypassing MakeUniqueName and InsertColumn, so parameter names are neither checked against
    /// nor added to ReservedNames. Any failure ends the loop and is logged at level 3 when
    /// Connection.FV() is not null.
    /// </summary>
    private void AddProcedureColumns() {
      try {
        ProcedureInfo[] procedures = Connection.KJ(ODataRequestWriter.GetCatalogName(Connection, Parameters), ODataRequestWriter.GetSchemaName(Connection, Parameters), null);
        foreach (ProcedureInfo procedure in procedures) {
          bool returnsCollection = StringUtil.HL(procedure.WY("other:returnscollection"), false) && !StringUtil.HL(procedure.WY("other:containsComplexTypeInput"), false);
          if (returnsCollection) {
            ParameterInfo[] parameters = UriFormatter.m(Connection, procedure.D());
            foreach (ParameterInfo parameter in parameters) {
              EdmPropertyInfo column = new EdmPropertyInfo();
              column.name = parameter.l();
              column.keyText = procedure.D();
              column.defaultValue = parameter.tt();
              column.scale = parameter.r();
              // other:odataparamtype replaces internalDataType only when present. Otherwise the
              // field keeps its default from the EdmPropertyInfo constructor.
              if (!StringUtil.Ts(parameter.WY("other:odataparamtype"))) {
                column.internalDataType = parameter.WY("other:odataparamtype");
              }
              // Only parameters whose r() code is 16 get a typeText. AddLinkedColumn and the
              // pseudo columns store that same code in scale. WriteColumnRow emits typeText only
              // for string or binary types.
              if (parameter.r() == 16) {
                column.typeText = string.Concat(parameter.c());
              }
              column.isNullable = parameter.i();
              column.isRequired = parameter.z();
              column.extraAttributes = new LookupTable<string, string>();
              string[] attributeNames = parameter.JV();
              foreach (string attributeName in attributeNames) {
                column.extraAttributes.T(attributeName, parameter.WY(attributeName));
              }
              // A B() value of 1 makes the column selectable and sets flagM, which WriteColumnRow
              // writes as true into slot 27 (other:reflectvalue).
              if (parameter.B() == 1) {
                column.isSelectable = true;
                column.flagM = true;
              }
              WriteColumnRow(column);
            }
          }
        }
      } catch (System.Exception ex) {
        if (Connection.FV() != null) {
          Connection.FV().b(3, LogCategory.QI, StringUtil.yF(ex), new object[0]);
        }
      }
    }

    /// <summary>
    /// Maps the last path segment of each table's other:TableHref to that table's i() value, for
    /// use by GetTableName. Example: href svc/Orders/ loses its trailing slash to become
    /// svc/Orders, and then keeps only Orders. An href with no slash is kept whole. Unlike the
    /// other metadata lookups, a failure here is rethrown as BatchException and stops LoadMetadata.
    /// </summary>
    private void LoadTableHrefNames() {
      try {
        ODataRequest[] tables = Connection.Kb(ODataRequestWriter.GetCatalogName(Connection, Parameters), ODataRequestWriter.GetSchemaName(Connection, Parameters), null);
        foreach (ODataRequest table in tables) {
          string href = table.WY("other:TableHref");
          if (!StringUtil.Ts(href)) {
            if (href.LastIndexOf('/') == href.Length - 1) {
              href = StringHelper2.G(href, 0, href.Length - 1);
            }
            // Only one trailing slash is trimmed. An href ending in two slashes, such as a//,
            // becomes a/, still ends with a slash, and is then kept as a/.
            if (href.LastIndexOf('/') > -1 && href.LastIndexOf('/') != href.Length - 1) {
              href = StringHelper2.l(href, href.LastIndexOf('/') + 1);
            }
            TableHrefNames.T(href, table.i());
          }
        }
      } catch (System.Exception ex) {
        throw new BatchException(ex);
      }
    }

    /// <summary>
    /// Writes every entity set that has an entity type (Parent). For each set, the Id, Etag and
    /// ParentReference columns come first, each gated by its flag, so their names are reserved
    /// before property names pass through MakeUniqueName. Then the type hierarchy is written, and
    /// then derived types as hidden columns. ReservedNames is cleared after each set, so names only
    /// need to be unique within one set.
    /// </summary>
    protected internal virtual void ProcessEntitySet(RecordEntry schema, IRequestContext context) {
      if (schema == null) {
        return;
      }
      foreach (SchemaCatalog2 catalog in schema.Entries) {
        foreach (CaseInsensitiveNameComparer entitySet in catalog.Parameters) {
          if (entitySet.Parent != null) {
            if (UseIdUrl) {
              this.AddIdColumn(entitySet.Parent.Alias, entitySet.Name, entitySet.Parent.BaseType);
            }
            if (UseETags) {
              AddEtagColumn(entitySet.Parent.Alias, entitySet.Name, entitySet.Parent.BaseType);
            }
            if (IncludeReferenceColumn) {
              this.AddParentReferenceColumn(entitySet.Parent.Alias, entitySet.Name, entitySet.Parent.BaseType);
            }
            WriteColumnTree(schema, context, entitySet.Name, entitySet.Parent, catalog, entitySet, entitySet.Parent.Alias);
            // IsWritingLinked is true only around the derived-type walk. During it, CreateColumn
            // hides columns and WriteEntityColumns adds no pseudo columns.
            IsWritingLinked = true;
            this.WriteDerivedColumns(schema, context, entitySet.Name, entitySet.Parent, catalog, entitySet, entitySet.Parent.Alias);
            IsWritingLinked = false;
            ReservedNames.Clear();
          }
        }
      }
    }

    /// <summary>
    /// Writes columns for the single entity type named parentTable, labelled with parentSet. The
    /// type is looked up by its plain name and then as Namespace.parentTable, e.g. Sales.Orders.
    /// The first catalog with a match is used, and the loop stops there. LoadMetadata passes null
    /// for entitySet, so linked columns find their target set only through FindEntitySet. No
    /// ParentReference column is written on this path.
    /// </summary>
    private void ProcessParentSet(RecordEntry schema, IRequestContext context, string parentTable, string parentSet, CaseInsensitiveNameComparer entitySet) {
      if (schema == null) {
        return;
      }
      foreach (SchemaCatalog2 catalog in schema.Entries) {
        SchemaElement entityType = null;
        nameBuilder.y(0);
        nameBuilder.dt(catalog.Namespace).dt('.').dt(parentTable);
        string qualifiedName = nameBuilder.ToString();
        if (catalog.EntityTypes.ContainsKey(parentTable)) {
          entityType = catalog.EntityTypes.X(parentTable);
        } else if (catalog.EntityTypes.ContainsKey(qualifiedName)) {
          entityType = catalog.EntityTypes.X(qualifiedName);
        }
        if (entityType != null) {
          if (UseIdUrl) {
            this.AddIdColumn(parentTable, parentSet, entityType.BaseType);
          }
          if (UseETags) {
            AddEtagColumn(parentTable, parentSet, entityType.BaseType);
          }
          WriteColumnTree(schema, context, parentSet, entityType, catalog, entitySet, entityType.Alias);
          IsWritingLinked = true;
          this.WriteDerivedColumns(schema, context, parentSet, entityType, catalog, entitySet, entityType.Alias);
          IsWritingLinked = false;
          ReservedNames.Clear();
          break;
        }
      }
    }

    /// <summary>
    /// Takes the first entity set whose name matches setName under StringUtil.HV and writes its
    /// entity type's columns. Unlike ProcessEntitySet, it passes match.Namespace as the type name
    /// for the Id, Etag and property columns, and it writes no ParentReference column. Only the
    /// first catalog holding a match is used.
    /// </summary>
    private void ProcessNavigationSet(RecordEntry schema, IRequestContext context, string setName) {
      if (schema == null) {
        return;
      }
      foreach (SchemaCatalog2 catalog in schema.Entries) {
        CaseInsensitiveNameComparer match = null;
        foreach (CaseInsensitiveNameComparer entitySet in catalog.Parameters) {
          if (StringUtil.HV(entitySet.Name, setName)) {
            match = entitySet;
            break;
          }
        }
        if (match != null) {
          if (UseIdUrl) {
            this.AddIdColumn(match.Namespace, setName, match.Parent.BaseType);
          }
          if (UseETags) {
            AddEtagColumn(match.Namespace, setName, match.Parent.BaseType);
          }
          WriteColumnTree(schema, context, setName, match.Parent, catalog, match, match.Namespace);
          IsWritingLinked = true;
          this.WriteDerivedColumns(schema, context, setName, match.Parent, catalog, match, match.Namespace);
          IsWritingLinked = false;
          ReservedNames.Clear();
          break;
        }
      }
    }

    /// <summary>
    /// Recurses to the root base type first, so inherited columns are written before the type's
    /// own. For A derived from B derived from C, the order is C, B, A. The identity check stops a
    /// type that names itself as its Parent.
    /// </summary>
    protected internal virtual void WriteColumnTree(RecordEntry schema, IRequestContext context, string setName, SchemaElement entityType, SchemaCatalog2 catalog, CaseInsensitiveNameComparer entitySet, string typeName) {
      if (entityType.Parent != null && (object)entityType != (object)entityType.Parent) {
        WriteColumnTree(schema, context, setName, entityType.Parent, catalog, entitySet, typeName);
      }
      WriteEntityColumns(schema, setName, entityType, catalog, entitySet, typeName);
    }

    /// <summary>
    /// Walks Children depth-first. Each derived type's own properties are written, followed by
    /// those of its children. Base properties are not repeated, because only the derived type
    /// itself reaches WriteEntityColumns. The method does nothing unless IncludeDerivedColumns is
    /// true, and that field starts out false.
    /// </summary>
    protected internal virtual void WriteDerivedColumns(RecordEntry schema, IRequestContext context, string setName, SchemaElement entityType, SchemaCatalog2 catalog, CaseInsensitiveNameComparer entitySet, string typeName) {
      if (!IncludeDerivedColumns) {
        return;
      }
      if (entityType.Children != null) {
        foreach (SchemaElement derivedType in entityType.Children) {
          WriteEntityColumns(schema, setName, derivedType, catalog, entitySet, typeName);
          this.WriteDerivedColumns(schema, context, setName, derivedType, catalog, entitySet, typeName);
        }
      }
    }

    /// <summary>
    /// Collects one type's own columns in a list, letting InsertColumn move key columns ahead, and
    /// then writes them. The list holds property columns flattened by AddComplexTypeColumns,
    /// navigation key columns when IncludeNavigationKeys is on, and hidden linked columns when
    /// IncludeLinkedColumns is on. Property columns are assigned to the encoded set name, mapped
    /// through TableHrefNames.
    /// </summary>
    protected internal virtual void WriteEntityColumns(RecordEntry schema, string setName, SchemaElement entityType, SchemaCatalog2 catalog, CaseInsensitiveNameComparer entitySet, string typeName) {
      RowList<EdmPropertyInfo> columns = new RowList<EdmPropertyInfo>();
      foreach (SortableEntry property in entityType.Properties) {
        AddComplexTypeColumns(columns, schema, setName, entityType, property, "", "", true, this.GetTableName(this.EncodeString(setName)), new LookupTable<string, bool>(), typeName);
      }
      if (IncludeNavigationKeys) {
        AddPropertyColumns(columns, schema, setName, entityType, catalog, typeName);
      }
      if (IncludeLinkedColumns) {
        foreach (SortableEntry2 binding in entityType.Bindings) {
          AddLinkedColumn(columns, schema, binding, setName, entityType, entitySet);
        }
      }
      ItemEnumerator<EdmPropertyInfo> rows = columns.i();
      try {
        while (rows.MoveNext()) {
          WriteColumnRow(rows.Current);
        }
      } finally {
        if (rows != null) {
          ((System.IDisposable)rows).Dispose();
        }
      }
      // Pseudo columns are attempted after every type in a hierarchy. AddPseudoColumns skips names
      // already in ReservedNames, so within one set only the first attempt writes them.
      if (!IsWritingLinked) {
        this.AddPseudoColumns(StripNamespace(typeName), catalog.Namespace, setName);
      }
    }

    /// <summary>
    /// Emits one extra view for each navigation binding of each entity set. The view name joins the
    /// set's mapped table name and the binding key with an underscore; Orders and Customer give
    /// Orders_Customer. The name is then simplified when UseSimpleNames is on, and encoded. A view
    /// lists the target type's inherited and own columns. For sets that are not open, these are
    /// followed by columns built from the parent type by AddNavigationParentColumns.
    /// </summary>
    protected internal virtual void AddNavigationViewColumns(RecordEntry schema, IRequestContext context) {
      // CurrentCatalog stays set after this method returns. WriteColumnRow prefers it for the
      // schema slot of every row written from here on.
      CurrentCatalog = ODataRequestWriter.GetSchemaName(Connection, Parameters);
      foreach (SchemaCatalog2 catalog in schema.Entries) {
        foreach (CaseInsensitiveNameComparer entitySet in catalog.Parameters) {
          if (entitySet.Parent == null) {
            continue;
          }
          foreach (SortableEntry2 binding in entitySet.Parent.Bindings) {
            nameBuilder.y(0);
            nameBuilder.dt(this.GetTableName(entitySet.Name)).dt("_").dt(binding.Key);
            string viewName = BuildString(nameBuilder);
            viewName = this.EncodeString(useSimpleNames ? StringUtil.Tj(viewName) : viewName);
            RowList<EdmPropertyInfo> columns = new RowList<EdmPropertyInfo>();
            // The target type is resolved with binding.Kind as namespace when set, and with the
            // parent type's BaseType otherwise. A binding whose type is not found yields no view
            // and leaves ReservedNames untouched.
            SchemaElement targetType = ResolveEntityType(schema, binding, !StringUtil.Ts(binding.Kind) ? binding.Kind : entitySet.Parent.BaseType);
            if (targetType != null) {
              // AddEntityColumns only adds the target's base types, so the target's own properties
              // are added by the loop that follows.
              AddEntityColumns(columns, schema, entitySet.Name, targetType, null, "", "", true, viewName, new LookupTable<string, bool>(), targetType.Alias);
              foreach (SortableEntry property in targetType.Properties) {
                AddComplexTypeColumns(columns, schema, entitySet.Name, targetType, property, "", "", true, viewName, new LookupTable<string, bool>(), targetType.Alias);
              }
              if (!entitySet.IsOpen) {
                AddNavigationParentColumns(schema, entitySet.Name, targetType, viewName, columns, entitySet.Parent);
              }
              ItemEnumerator<EdmPropertyInfo> rows = columns.i();
              try {
                while (rows.MoveNext()) {
                  WriteColumnRow(rows.Current);
                }
              } finally {
                if (rows != null) {
                  ((System.IDisposable)rows).Dispose();
                }
              }
              // Each view starts from an empty ReservedNames, so a view may reuse names that were
              // used in its parent set.
              ReservedNames.Clear();
            }
          }
        }
      }
    }

    /// <summary>
    /// Adds the parent type's properties to a navigation view, base types first. A key property,
    /// such as OrderID of set Orders, becomes column Orders_OrderID with reference
    /// [Orders].[OrderID]. It also gets hasSubItems, so InsertColumn places it ahead of plain keys.
    /// A non-key property is added only when SupportsExpand and IncludeNavigationParents both hold,
    /// and is tagged NAVIGATIONPARENTCOLUMN; otherwise it is dropped.
    /// </summary>
    protected internal virtual void AddNavigationParentColumns(RecordEntry schema, string setName, SchemaElement targetType, string viewName, RowList<EdmPropertyInfo> columns, SchemaElement parentType) {
      if (parentType.Parent != null && (object)parentType != (object)parentType.Parent) {
        AddNavigationParentColumns(schema, setName, targetType, viewName, columns, parentType.Parent);
      }
      foreach (SortableEntry property in parentType.Properties) {
        // CreateColumn already passes the plain property name through MakeUniqueName. That name
        // stays reserved even when the column is renamed below or dropped, so a later target-type
        // property of the same name would get a suffix.
        EdmPropertyInfo column = this.CreateColumn(schema, setName, targetType, property, "", "", viewName, targetType.Alias);
        if (column.isInternalKey) {
          column.hasSubItems = true;
          column.parentEntitySet = setName;
          nameBuilder.y(0);
          nameBuilder.dt(setName).dt('_').dt(column.internalColumnName);
          column.name = MakeUniqueName(BuildString(nameBuilder));
          nameBuilder.y(0);
          nameBuilder.dt('[').dt(setName).dt(']').dt('.').dt('[').dt(column.internalColumnName).dt(']');
          column.schemaNamespace = BuildString(nameBuilder);
          this.CopyAttributes(column, property.Properties);
          InsertColumn(column, columns);
        } else if (SupportsExpand && IncludeNavigationParents) {
          column.hasSubItems = false;
          column.schemaSystem = "NAVIGATIONPARENTCOLUMN";
          column.parentEntitySet = setName;
          nameBuilder.y(0);
          nameBuilder.dt(setName).dt('_').dt(column.internalColumnName);
          column.name = MakeUniqueName(BuildString(nameBuilder));
          this.CopyAttributes(column, property.Properties);
          InsertColumn(column, columns);
        }
      }
    }

    /// <summary>
    /// Copies every key and value of the property's attribute table into extraAttributes. The table
    /// is created only when at least one key exists, so a column without attributes keeps null and
    /// WriteColumnRow skips WriteOpenTypeAttributes.
    /// </summary>
    private void CopyAttributes(EdmPropertyInfo column, LookupTable<string, string> attributes) {
      KeyEnumerator keys = attributes.B();
      while (keys.SO()) {
        if (column.extraAttributes == null) {
          column.extraAttributes = new LookupTable<string, string>();
        }
        string key = (string)keys.MZ();
        column.extraAttributes.T(key, attributes.X(key));
      }
    }

    /// <summary>
    /// Adds navigation key columns for each binding whose IsReadOnly is false. AddLinkedColumn
    /// records that same flag as isCollection, so only bindings with it false get key columns. The
    /// target type is looked up as Kind.Value first, then by Value alone. A binding whose type
    /// cannot be found adds nothing. One keyBuilder is shared by all the calls that build reference
    /// texts.
    /// </summary>
    protected internal void AddPropertyColumns(RowList<EdmPropertyInfo> columns, RecordEntry schema, string setName, SchemaElement entityType, SchemaCatalog2 catalog, string typeName) {
      DecimalBuilder keyBuilder = new DecimalBuilder();
      foreach (SortableEntry2 binding in entityType.Bindings) {
        if (!binding.IsReadOnly) {
          SchemaElement targetType = null;
          if (!StringUtil.Ts(binding.Kind)) {
            targetType = ODataRequestWriter.FindEntityType(schema.Entries, string.Concat(binding.Kind, '.', binding.Value));
          }
          if (targetType == null) {
            targetType = ODataRequestWriter.FindEntityType(schema.Entries, binding.Value);
          }
          if (targetType != null) {
            CaseInsensitiveNameComparer targetSet = FindEntitySet(schema, binding, entityType.BaseType);
            AddNavigationKeyColumns(columns, targetType, binding, targetSet, keyBuilder, setName);
          }
        }
      }
    }

    /// <summary>
    /// Adds one column for each key property (IsSelected) of the target type, base types first.
    /// Example: binding Customer to a type keyed on CustomerID gives column Customer_CustomerID
    /// with navigation property Customer. When target set Customers is found, it also gets
    /// reference [Customers].[CustomerID]. These names bypass MakeUniqueName, so they are neither
    /// checked against nor added to ReservedNames. Without a target set, the reference, navigation
    /// entity set and ref table stay unset.
    /// </summary>
    protected internal void AddNavigationKeyColumns(RowList<EdmPropertyInfo> columns, SchemaElement entityType, SortableEntry2 binding, CaseInsensitiveNameComparer targetSet, DecimalBuilder keyBuilder, string setName) {
      if (entityType.Parent != null && (object)entityType != (object)entityType.Parent) {
        AddNavigationKeyColumns(columns, entityType.Parent, binding, targetSet, keyBuilder, setName);
      }
      for (int index = 0; entityType != null && index < entityType.Properties.l(); index++) {
        SortableEntry property = entityType.Properties.m(index);
        if (property.IsSelected) {
          EdmPropertyInfo column = new EdmPropertyInfo();
          column.internalColumnName = property.SortKey;
          column.name = string.Concat(binding.Key, '_', property.SortKey);
          column.keyText = this.GetTableName(this.EncodeString(setName));
          column.hasSubItems = false;
          column.isInternalKey = false;
          column.isNullable = true;
          column.sortOrder = setName;
          column.isCollection = false;
          column.isTopLevel = true;
          column.internalDataType = property.Label;
          column.scale = EdmTypeMapper.ParseTypeCode(property.Label, EnableUuidDataType);
          if (targetSet != null) {
            keyBuilder.y(0);
            keyBuilder.dt("[").dt(targetSet.Name).dt("].[").dt(property.SortKey).dt("]");
            column.schemaNamespace = BuildString(keyBuilder);
          }
          column.defaultValue = null;
          column.typeText = this.GetColumnSize(column.internalDataType, columnSize, defaultColumnSize, property.Description);
          column.isRequired = false;
          column.precision = property.SortIndex;
          column.maxLength = property.Depth;
          column.entityName = StripNamespace(entityType.Alias);
          column.schemaNamespaceText = entityType.BaseType;
          column.subProperties = property.Children;
          column.navigationProperty = binding.Key;
          column.isNavigation = true;
          if (targetSet != null) {
            column.navigationEntitySet = targetSet.Name;
          }
          column.navigationRefTable = column.navigationEntitySet;
          column.isCollectionText = "false";
          column.isVisible = true;
          column.isEditable = true;
          column.isSelectable = true;
          column.schemaSystem = "NAVIGATIONKEY";
          columns.Add(column);
        }
      }
    }

    /// <summary>
    /// Adds columns only for the ancestors of entityType, root first, each ancestor contributing
    /// its own properties. The type's own properties are left to the caller, and a type with no
    /// base adds nothing. The visitedTypes table is shared along the whole chain.
    /// </summary>
    protected internal void AddEntityColumns(RowList<EdmPropertyInfo> columns, RecordEntry schema, string setName, SchemaElement entityType, SortableEntry property, string namePrefix, string typePrefix, bool expandComplex, string tableName, LookupTable<string, bool> visitedTypes, string typeName) {
      if (entityType.Parent != null && (object)entityType != (object)entityType.Parent) {
        AddEntityColumns(columns, schema, setName, entityType.Parent, null, "", "", expandComplex, tableName, visitedTypes, typeName);
        foreach (SortableEntry parentProperty in entityType.Parent.Properties) {
          AddComplexTypeColumns(columns, schema, setName, entityType.Parent, parentProperty, "", "", expandComplex, tableName, visitedTypes, typeName);
        }
      }
    }

    /// <summary>
    /// Flattens a property into columns. A property whose ParentNode is set, is not an
    /// Int32PropertyInfo and is not IsExpanded counts as structured. Each of its members is
    /// recursed with the name prefix extended by SortKey and a dot, and the type prefix by Label
    /// and a bar. For example, Address with member City gives internal name Address.City, and
    /// display name Address_City once CreateColumn replaces the dots. Any other property becomes
    /// one column via CreateColumn, gets its attributes, passes OnColumnCreated and is placed by
    /// InsertColumn.
    /// </summary>
    public virtual void AddComplexTypeColumns(RowList<EdmPropertyInfo> columns, RecordEntry schema, string setName, SchemaElement entityType, SortableEntry property, string namePrefix, string typePrefix, bool expandComplex, string tableName, LookupTable<string, bool> visitedTypes, string typeName) {
      if (property.ParentNode != null && !property.IsExpanded && !(property.ParentNode is Int32PropertyInfo)) {
        nameBuilder.y(0);
        nameBuilder.dt(property.ParentNode.TypeName).dt('.').dt(property.ParentNode.Namespace);
        string complexTypeName = BuildString(nameBuilder);
        // visitedTypes stops recursion into a complex type already expanded on this path. A
        // self-referencing complex type is therefore expanded only once on a path; the entry is
        // cleared afterwards, so a second property of the same type still gets its columns.
        if (expandComplex && !(visitedTypes.ContainsKey(complexTypeName) && visitedTypes.X(complexTypeName))) {
          visitedTypes.T(complexTypeName, true);
          // Each prefix is read out of nameBuilder before the recursive call, because that call
          // reuses and overwrites the same buffer. When expandComplex is false, a structured
          // property writes no column at all.
          if (property.ParentNode.Members.l() > 0) {
            foreach (SortableEntry member in property.ParentNode.Members) {
              nameBuilder.y(0);
              nameBuilder.dt(namePrefix).dt(property.SortKey).dt('.');
              string memberPrefix = BuildString(nameBuilder);
              nameBuilder.y(0);
              nameBuilder.dt(typePrefix).dt(property.Label).dt('|');
              string memberTypePrefix = BuildString(nameBuilder);
              // Visibility flows downward. When the structured property is visible, each member is
              // made visible, and a member that was not gets other:truenullable set to false,
              // which WriteOpenTypeAttributes writes into slot 36. The changes are made on the
              // shared member objects, so later expansions of the same complex type find them
              // already set.
              if (property.IsVisible) {
                if (!member.IsVisible) {
                  member.Properties.T("other:truenullable", "false");
                }
                member.IsVisible = true;
              }
              AddComplexTypeColumns(columns, schema, setName, entityType, member, memberPrefix, memberTypePrefix, expandComplex, tableName, visitedTypes, typeName);
            }
          } else if (property.ParentNode.IsNullable) {
            nameBuilder.y(0);
            nameBuilder.dt(namePrefix).dt(property.SortKey);
            string memberPrefix = BuildString(nameBuilder);
            nameBuilder.y(0);
            nameBuilder.dt(typePrefix).dt(property.Label).dt('|');
            string memberTypePrefix = BuildString(nameBuilder);
            SortableEntry collectionEntry = new SortableEntry();
            collectionEntry.IsExpanded = true;
            AddComplexTypeColumns(columns, schema, setName, entityType, collectionEntry, memberPrefix, memberTypePrefix, expandComplex, tableName, visitedTypes, typeName);
          }
          visitedTypes.T(complexTypeName, false);
        }
      } else {
        EdmPropertyInfo column = this.CreateColumn(schema, setName, entityType, property, namePrefix, typePrefix, tableName, typeName);
        this.CopyAttributes(column, property.Properties);
        OnColumnCreated(column);
        InsertColumn(column, columns);
      }
    }

    /// <summary>
    /// Hook called for each property column built in AddComplexTypeColumns, after attributes are
    /// copied and before placement. It does nothing here. Navigation key, linked, Id and pseudo
    /// columns never pass through it.
    /// </summary>
    protected internal virtual void OnColumnCreated(EdmPropertyInfo column) {
    }

    /// <summary>
    /// Keeps key columns (hasSubItems) ahead of the rest. A new key goes to the first index holding
    /// a non-key column. If the new key has a parentEntitySet, it can also go to the first key
    /// column without one, which puts parent-set keys before plain keys. If the scan finds no slot,
    /// the count is unchanged and the column is appended. Non-key columns are always appended.
    /// Example: [K1, C1] plus key K2 gives [K1, K2, C1].
    /// </summary>
    private void InsertColumn(EdmPropertyInfo column, RowList<EdmPropertyInfo> columns) {
      if (column.hasSubItems && columns.bC() > 0) {
        int count = columns.bC();
        for (int index = 0; index < columns.bC(); index++) {
          EdmPropertyInfo existing = columns.pM(index);
          if (!existing.hasSubItems) {
            columns.X(index, column);
            break;
          }
          if (!StringUtil.Ts(column.parentEntitySet) && StringUtil.Ts(existing.parentEntitySet)) {
            columns.X(index, column);
            break;
          }
        }
        if (count == columns.bC()) {
          columns.Add(column);
        }
      } else {
        columns.Add(column);
      }
    }

    private string BuildString(DecimalBuilder builder) {
      string text = Encoder.m(builder);
      return text;
    }

    /// <summary>
    /// Builds a property column. The internal name keeps the dotted prefix (Address.City), while
    /// the display name turns dots into underscores and is encoded and made unique. When UseIdUrl
    /// is on, the Id column acts as the key, so key properties keep isInternalKey but lose
    /// hasSubItems. Navigation data is attached only to top-level properties, meaning those with an
    /// empty namePrefix. IsWritingLinked hides the column, and an OpenType attribute on the type is
    /// copied into extraAttributes.
    /// </summary>
    protected internal virtual EdmPropertyInfo CreateColumn(RecordEntry schema, string setName, SchemaElement entityType, SortableEntry property, string namePrefix, string typePrefix, string tableName, string typeName) {
      EdmPropertyInfo column = new EdmPropertyInfo();
      nameBuilder.y(0);
      nameBuilder.dt(namePrefix).dt(property.SortKey);
      column.internalColumnName = BuildString(nameBuilder);
      nameBuilder.y(0);
      nameBuilder.dt(this.EncodeString(namePrefix.IndexOf('.') > -1 ? namePrefix.Replace(".", "_") : namePrefix)).dt(property.SortKey);
      column.name = MakeUniqueName(BuildString(nameBuilder));
      column.keyText = tableName;
      column.hasSubItems = !UseIdUrl && property.IsSelected;
      column.isInternalKey = property.IsSelected;
      column.isNullable = property.IsVisible;
      column.sortOrder = setName;
      column.isCollection = property.IsExpanded;
      column.scale = EdmTypeMapper.ParseTypeCode(property.Label, EnableUuidDataType);
      if (property.ParentNode != null && property.ParentNode is Int32PropertyInfo) {
        nameBuilder.y(0);
        // Enumeration properties whose label lacks Edm. get .Edm.String appended. With an empty
        // prefix, NS.Color becomes NS.Color.Edm.String, while Edm.Int32 is left as it is.
        nameBuilder.dt(typePrefix).dt(property.Label).dt(property.Label.IndexOf("Edm.") == -1 ? ".Edm.String" : "");
        column.internalDataType = BuildString(nameBuilder);
      } else {
        nameBuilder.y(0);
        nameBuilder.dt(typePrefix).dt(property.Label);
        column.internalDataType = BuildString(nameBuilder);
      }
      // Expanded entries are typed as Edm.String whatever their label, matching the string type
      // WriteColumnRow uses for collections.
      if (property.IsExpanded) {
        column.scale = EdmTypeMapper.ParseTypeCode("Edm.String", false);
      }
      column.isNavigation = false;
      column.defaultValue = null;
      column.typeText = this.GetColumnSize(column.internalDataType, columnSize, defaultColumnSize, property.Description);
      column.isRequired = property.IsReadOnly;
      column.precision = property.SortIndex;
      column.maxLength = property.Depth;
      column.entityName = !StringUtil.Ts(typeName) ? StripNamespace(typeName) : StripNamespace(entityType.Alias);
      column.schemaNamespaceText = entityType.BaseType;
      column.subProperties = property.Children;
      if (property.ParentNode != null && property.ParentNode is Int32PropertyInfo) {
        column.isEnumeration = true;
      }
      // First pass, over mappings stored under internalName.displayName, e.g.
      // CustomerID.CustomerID. For each mapping with a Version, the Descriptor item whose Label
      // equals mapping.Namespace supplies a key. The first catalog association under that key
      // gives the target set. When that set differs from the column's own set, the column
      // references [set].[Prefix].
      if (StringUtil.Ts(namePrefix)) {
        nameBuilder.y(0);
        nameBuilder.dt(column.internalColumnName).dt(".").dt(column.name);
        string actionKey = BuildString(nameBuilder);
        EntryList<RequestSettings> mappings = entityType.ActionMap.X(actionKey);
        for (int index = 0; mappings != null && index < mappings.l(); index++) {
          RequestSettings mapping = mappings.m(index);
          SortableEntry2 binding = mapping.Provider;
          if (!StringUtil.Ts(mapping.Version)) {
            ContainerNode2 container = mapping.Descriptor;
            string targetSetName = null;
            string targetKey = null;
            foreach (NamedItem item in container.Items) {
              if (item.Label.Equals(mapping.Namespace)) {
                targetKey = item.Key;
                break;
              }
            }
            for (int entryIndex = 0; entryIndex < schema.Entries.l() && targetKey != null; entryIndex++) {
              SchemaCatalog2 catalog = schema.Entries.m(entryIndex);
              if (catalog.Associations.ContainsKey(targetKey)) {
                targetSetName = schema.Entries.m(entryIndex).Associations.X(targetKey).Name;
                break;
              }
            }
            if (targetSetName != null && !targetSetName.Equals(column.sortOrder)) {
              nameBuilder.y(0);
              nameBuilder.dt("[").dt(targetSetName).dt("].[").dt(mapping.Prefix).dt("]");
              column.schemaNamespace = BuildString(nameBuilder);
              // Once a first mapping has filled these fields, later ones are joined with commas.
              // For example, a second binding Supplier turns navigation property Customer into
              // Customer,Supplier, and the entity set list grows the same way.
              if (column.navigationProperty.Length > 0) {
                nameBuilder.y(0);
                nameBuilder.dt(column.navigationProperty).dt(',').dt(binding.Key);
                column.navigationProperty = BuildString(nameBuilder);
                nameBuilder.y(0);
                nameBuilder.dt(column.navigationEntitySet).dt(',').dt(targetSetName);
                column.navigationEntitySet = BuildString(nameBuilder);
                nameBuilder.y(0);
                nameBuilder.dt(column.isCollectionText).dt(',').dt(targetSetName);
                column.isCollectionText = BuildString(nameBuilder);
              } else {
                column.navigationProperty = binding.Key;
                column.navigationEntitySet = targetSetName;
                column.isCollectionText = targetSetName;
              }
            }
          }
        }
        // Second pass, over mappings keyed by the internal column name that carry a Culture. The
        // target set comes from FindEntitySet. The [set].[Flags] reference is written only when
        // exactly one mapping is stored under that key. With several mappings, the reference from
        // the first pass, if any, is kept, while the navigation lists still grow.
        mappings = entityType.ActionMap.X(column.internalColumnName);
        for (int index = 0; mappings != null && index < mappings.l(); index++) {
          RequestSettings mapping = mappings.m(index);
          if (!StringUtil.Ts(mapping.Culture)) {
            SortableEntry2 binding = mapping.Provider;
            CaseInsensitiveNameComparer targetSet = FindEntitySet(schema, binding, entityType.BaseType);
            if (targetSet != null) {
              if (mappings.l() == 1) {
                nameBuilder.y(0);
                nameBuilder.dt("[").dt(targetSet.Name).dt("].[").dt(mapping.Flags).dt("]");
                column.schemaNamespace = BuildString(nameBuilder);
              }
              if (column.navigationProperty.Length > 0) {
                nameBuilder.y(0);
                nameBuilder.dt(column.navigationProperty).dt(',').dt(binding.Key);
                column.navigationProperty = BuildString(nameBuilder);
                nameBuilder.y(0);
                nameBuilder.dt(column.navigationEntitySet).dt(',').dt(targetSet.Name);
                column.navigationEntitySet = BuildString(nameBuilder);
                nameBuilder.y(0);
                nameBuilder.dt(column.isCollectionText).dt(',').dt((object)binding.IsReadOnly);
                column.isCollectionText = BuildString(nameBuilder);
              } else {
                column.navigationProperty = binding.Key;
                column.navigationEntitySet = targetSet.Name;
                column.isCollectionText = binding.IsReadOnly ? "true" : "false";
              }
            }
          }
        }
      }
      // Derived-type columns are marked top level and made invisible, non-editable and
      // non-selectable. WriteColumnRow writes false for these into slots 30 to 32. An empty
      // extraAttributes table is also created, so WriteOpenTypeAttributes is called for them.
      if (IsWritingLinked) {
        column.isTopLevel = true;
        if (column.extraAttributes == null) {
          column.extraAttributes = new LookupTable<string, string>();
        }
        column.isVisible = false;
        column.isEditable = false;
        column.isSelectable = false;
      }
      if (!StringUtil.Ts(entityType.Attributes.X("OpenType"))) {
        if (column.extraAttributes == null) {
          column.extraAttributes = new LookupTable<string, string>();
        }
        column.extraAttributes.T("other:opentype", entityType.Attributes.X("OpenType"));
      }
      return column;
    }

    /// <summary>
    /// Adds a hidden column for the navigation binding itself, named LinkedPrefix plus the key;
    /// with the default prefix, binding Customer gives LinkedCustomer. It is typed by binding.Value
    /// with scale 16 and size 5000, and tagged LINKEDCOLUMN. Both isCollection and the collection
    /// text follow binding.IsReadOnly. The column is added to the list directly, not through
    /// InsertColumn.
    /// </summary>
    public void AddLinkedColumn(RowList<EdmPropertyInfo> columns, RecordEntry schema, SortableEntry2 binding, string setName, SchemaElement entityType, CaseInsensitiveNameComparer entitySet) {
      EdmPropertyInfo column = new EdmPropertyInfo();
      column.internalColumnName = binding.Key;
      column.keyText = this.GetTableName(this.EncodeString(setName));
      nameBuilder.y(0);
      nameBuilder.dt(LinkedPrefix).dt(binding.Key);
      column.name = MakeUniqueName(this.EncodeString(nameBuilder.ToString()));
      column.hasSubItems = false;
      column.isNullable = binding.IsEnabled;
      column.sortOrder = setName;
      column.isNavigation = true;
      column.isCollectionText = binding.IsReadOnly ? "true" : "false";
      column.internalDataType = binding.Value;
      column.scale = 16;
      column.defaultValue = null;
      column.typeText = "5000";
      column.navigationEntitySet = binding.Tag;
      column.schemaSystem = "LINKEDCOLUMN";
      // binding.Tag is tried first as the target set. Only when the Ts test holds for it is the
      // entity set's Properties entry for the key tried, and only that source sets resolved. While
      // resolved is false, FindEntitySet is tried and replaces a Tag value when it finds a set.
      bool resolved = false;
      if (StringUtil.Ts(column.navigationEntitySet) && entitySet != null && entitySet.Properties.ContainsKey(binding.Key)) {
        column.navigationEntitySet = entitySet.Properties.X(binding.Key);
        if (!StringUtil.Ts(column.navigationEntitySet)) {
          resolved = true;
        }
      }
      column.entityName = StripNamespace(entityType.Alias);
      column.schemaNamespaceText = entityType.BaseType;
      column.isCollection = binding.IsReadOnly;
      if (StringUtil.Ts(column.navigationEntitySet) || !resolved) {
        CaseInsensitiveNameComparer targetSet = FindEntitySet(schema, binding, column.schemaNamespaceText);
        if (targetSet != null) {
          column.navigationEntitySet = targetSet.Name;
          resolved = true;
        }
      }
      // navigationRefTable is copied only from a resolved set. A Tag value that FindEntitySet
      // cannot confirm therefore leaves an entity set without a ref table, and WriteColumnRow
      // writes NOTEXPOSED into slot 22 for it.
      if (!StringUtil.Ts(column.navigationEntitySet) && resolved) {
        column.navigationRefTable = column.navigationEntitySet;
      }
      column.isVisible = false;
      column.isEditable = false;
      column.isSelectable = false;
      ResolveLinkedColumnType(schema, binding, entitySet, column);
      if (IsWritingLinked) {
        column.isTopLevel = true;
      }
      columns.Add(column);
    }

    /// <summary>
    /// Tries to give a linked column a [table].[key] reference. The catalog must have namespace
    /// binding.Kind, an association Kind.Value and a container binding.Description; if any is
    /// missing, nothing changes. The key name comes from the container mapper's Version. If Version
    /// is not set, the name is inferred: the target type's only key, or, when it has several, the
    /// single key it shares with the source set's type. Zero or two shared keys give no name. A
    /// dotted name keeps only the part after its last dot, so NS.OrderID becomes OrderID.
    /// </summary>
    protected internal void ResolveLinkedColumnType(RecordEntry schema, SortableEntry2 binding, CaseInsensitiveNameComparer entitySet, EdmPropertyInfo column) {
      SchemaCatalog2 match = null;
      foreach (SchemaCatalog2 catalog in schema.Entries) {
        if (StringUtil.HV(catalog.Namespace, binding.Kind)) {
          match = catalog;
          break;
        }
      }
      string qualifiedName = string.Concat(binding.Kind, '.', binding.Value);
      if (match == null || !match.Associations.ContainsKey(qualifiedName) || !match.Containers.ContainsKey(binding.Description)) {
        return;
      }
      CaseInsensitiveNameComparer association = match.Associations.X(qualifiedName);
      ContainerNode2 container = match.Containers.X(binding.Description);
      RequestSettings mapping = container.Mapper;
      string keyName = mapping.Version;
      if (StringUtil.Ts(keyName)) {
        EntryList<string> keyNames = association.Parent.Names;
        string candidate = null;
        if (keyNames.l() == 1) {
          candidate = keyNames.m(0);
        } else if (entitySet != null && keyNames.l() > 1) {
          EntryList<string> setKeyNames = entitySet.Parent.Names;
          for (int index = 0; index < setKeyNames.l(); index++) {
            string name = setKeyNames.m(index);
            if (keyNames.Contains(name)) {
              if (candidate == null) {
                candidate = name;
              } else {
                candidate = null;
                break;
              }
            }
          }
        }
        if (!StringUtil.Ts(candidate)) {
          keyName = StringHelper2.l(candidate, candidate.LastIndexOf(".") + 1);
        }
      }
      // The table is looked up under the association name, mapped through TableRealNames by name
      // first and then by namespace. A CodedException leaves the reference unset; other exceptions
      // propagate to the caller.
      if (!StringUtil.Ts(keyName)) {
        ODataRequest table = null;
        try {
          string tableName = association.Name;
          if (TableRealNames.ContainsKey(association.Name)) {
            tableName = TableRealNames.X(association.Name);
          } else if (TableRealNames.ContainsKey(association.Namespace)) {
            tableName = TableRealNames.X(association.Namespace);
          }
          table = UriFormatter.E(Connection, ODataRequestWriter.GetCatalogName(Connection, Parameters), ODataRequestWriter.GetSchemaName(Connection, Parameters), tableName, true, false);
        } catch (CodedException) {
        }
        if (table != null) {
          string[] parts = new string[5];
          parts[0] = "[";
          parts[1] = table.i();
          parts[2] = "].[";
          parts[3] = keyName;
          parts[4] = "]";
          column.schemaNamespace = string.Concat(parts);
        }
      }
    }

    /// <summary>
    /// Finds the entity set (association) for a binding's target type. A dotted Value such as
    /// Sales.Customer is split into namespace Sales and type Customer, replacing the namespace
    /// argument. A catalog whose Namespace or Revision equals that namespace is tried under
    /// Customer, then Namespace.Customer, then Revision.Customer. Other catalogs are tried only
    /// under Sales.Customer. The first catalog that yields a set wins. The Ts test on Value
    /// short-circuits the search and returns null.
    /// </summary>
    private CaseInsensitiveNameComparer FindEntitySet(RecordEntry schema, SortableEntry2 binding, string typeNamespace) {
      CaseInsensitiveNameComparer result = null;
      if (!StringUtil.Ts(binding.Value)) {
        string typeName = binding.Value;
        if (binding.Value.IndexOf('.') > 0) {
          typeNamespace = StringHelper2.G(typeName, 0, typeName.LastIndexOf('.'));
          typeName = StringHelper2.l(typeName, typeName.LastIndexOf('.') + 1);
        }
        foreach (SchemaCatalog2 catalog in schema.Entries) {
          string key;
          if (catalog.Namespace.Equals(typeNamespace) || catalog.Revision.Equals(typeNamespace)) {
            nameBuilder.y(0);
            nameBuilder.dt(catalog.Namespace).dt('.').dt(typeName);
            if (catalog.Associations.ContainsKey(typeName)) {
              result = catalog.Associations.X(typeName);
            } else if (catalog.Associations.ContainsKey(key = BuildString(nameBuilder))) {
              result = catalog.Associations.X(key);
            } else {
              nameBuilder.y(0);
              nameBuilder.dt(catalog.Revision).dt('.').dt(typeName);
              if (catalog.Associations.ContainsKey(key = BuildString(nameBuilder))) {
                result = catalog.Associations.X(key);
              }
            }
          } else {
            nameBuilder.y(0);
            nameBuilder.dt(typeNamespace).dt('.').dt(typeName);
            key = BuildString(nameBuilder);
            if (catalog.Associations.ContainsKey(key)) {
              result = catalog.Associations.X(key);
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
    /// Splits Value the same way as FindEntitySet, but searches only catalogs whose Namespace or
    /// Revision matches. It tries the full Value, then namespace plus full Value, then
    /// Namespace.type, then Revision.type. typeNameBuilder holds the third key while nameBuilder
    /// still holds the second, which is why two buffers are needed. Example: Value Customer with
    /// namespace Sales tries Customer, then Sales.Customer.
    /// </summary>
    private SchemaElement ResolveEntityType(RecordEntry schema, SortableEntry2 binding, string typeNamespace) {
      SchemaElement result = null;
      if (!StringUtil.Ts(binding.Value)) {
        string typeName = binding.Value;
        if (binding.Value.IndexOf('.') > 0) {
          typeNamespace = StringHelper2.G(typeName, 0, typeName.LastIndexOf('.'));
          typeName = StringHelper2.l(typeName, typeName.LastIndexOf('.') + 1);
        }
        foreach (SchemaCatalog2 catalog in schema.Entries) {
          if (catalog.Namespace.Equals(typeNamespace) || catalog.Revision.Equals(typeNamespace)) {
            nameBuilder.y(0);
            nameBuilder.dt(typeNamespace).dt('.').dt(binding.Value);
            string key;
            typeNameBuilder.y(0);
            typeNameBuilder.dt(catalog.Namespace).dt('.').dt(typeName);
            if (catalog.EntityTypes.ContainsKey(binding.Value)) {
              result = catalog.EntityTypes.X(binding.Value);
              break;
            }
            if (catalog.EntityTypes.ContainsKey(key = BuildString(nameBuilder))) {
              result = catalog.EntityTypes.X(key);
              break;
            }
            if (catalog.EntityTypes.ContainsKey(key = BuildString(typeNameBuilder))) {
              result = catalog.EntityTypes.X(key);
              break;
            }
            nameBuilder.y(0);
            nameBuilder.dt(catalog.Revision).dt('.').dt(typeName);
            if (catalog.EntityTypes.ContainsKey(key = BuildString(nameBuilder))) {
              result = catalog.EntityTypes.X(key);
              break;
            }
          }
        }
      }
      return result;
    }

    /// <summary>
    /// Drops everything up to and including the first dot, so NS.Sub.Type becomes Sub.Type, not
    /// Type. A name with no dot, or whose first dot is at index 0, is returned unchanged.
    /// </summary>
    private string StripNamespace(string name) {
      string result;
      if (name.IndexOf('.') > 0) {
        result = StringHelper2.l(name, name.IndexOf('.') + 1);
      } else {
        result = name;
      }
      return result;
    }

    /// <summary>
    /// Empty hook taking the entity list and the table name. It does nothing here.
    /// </summary>
    protected internal virtual void OnEntitiesLoaded(RowList<BatchResponse> entities, string tableName) {
    }

    /// <summary>
    /// Writes the Id key column at once, before the set's property columns, and reserves id so that
    /// MakeUniqueName renames a later property called Id to Id2. The name Id itself bypasses
    /// MakeUniqueName. The chained assignment gives setName to both sortOrder and, after mapping,
    /// keyText.
    /// </summary>
    private void AddIdColumn(string typeName, string setName, string typeNamespace) {
      EdmPropertyInfo column = new EdmPropertyInfo();
      column.internalColumnName = "EvdeFen.Id";
      column.isNullable = false;
      column.name = "Id";
      column.hasSubItems = true;
      column.scale = 16;
      column.internalDataType = "Edm.String";
      column.isTopLevel = true;
      column.defaultValue = this.GetDescription("The Id of the Entity.");
      column.entityName = StripNamespace(typeName);
      column.keyText = this.GetTableName(column.sortOrder = setName);
      column.schemaNamespaceText = typeNamespace;
      ReservedNames.Add("id");
      WriteColumnRow(column);
    }

    /// <summary>
    /// Works like AddIdColumn, but the column is not a key and is neither selectable nor editable.
    /// It reserves etag so a property of that name gets a suffix.
    /// </summary>
    protected internal void AddEtagColumn(string typeName, string setName, string typeNamespace) {
      EdmPropertyInfo column = new EdmPropertyInfo();
      column.internalColumnName = "EvdeFen.Etag";
      column.name = "Etag";
      column.scale = 16;
      column.internalDataType = "Edm.String";
      column.isTopLevel = true;
      column.isSelectable = false;
      column.defaultValue = this.GetDescription("The Etag of the Entity.");
      column.isEditable = false;
      column.entityName = StripNamespace(typeName);
      column.keyText = this.GetTableName(column.sortOrder = setName);
      column.schemaNamespaceText = typeNamespace;
      ReservedNames.Add("etag");
      WriteColumnRow(column);
    }

    /// <summary>
    /// Writes the input-only reference column, which is not editable and is tagged REFERENCECOLUMN
    /// in slot 37. It reserves parentreference. Only ProcessEntitySet calls it, and only while
    /// IncludeReferenceColumn is on.
    /// </summary>
    protected internal void AddParentReferenceColumn(string typeName, string setName, string typeNamespace) {
      EdmPropertyInfo column = new EdmPropertyInfo();
      column.internalColumnName = "EvdeFen.ParentReference";
      column.name = "ParentReference";
      column.scale = 16;
      column.internalDataType = "Edm.String";
      column.isTopLevel = true;
      column.defaultValue = this.GetDescription("Reference column (Input Only) for bulk inserts.");
      column.isEditable = false;
      column.entityName = StripNamespace(typeName);
      column.keyText = this.GetTableName(column.sortOrder = setName);
      column.schemaNamespaceText = typeNamespace;
      column.schemaSystem = "REFERENCECOLUMN";
      ReservedNames.Add("parentreference");
      WriteColumnRow(column);
    }

    /// <summary>
    /// Picks the size in order of precedence. The ColumnSize setting wins. Next comes a declared
    /// size that StringUtil.PQ accepts, then 60 for Edm.Time or Edm.TimeOfDay and 36 for Edm.Guid,
    /// and finally DefaultColumnSize. Example: with no setting and no declared size, an Edm.Guid
    /// column gets 36. String types are then raised to minimumColumnSize; with a minimum of 255, a
    /// size of 100 becomes 255.
    /// </summary>
    private string GetColumnSize(string dataType, string columnSizeSetting, string defaultSize, string declaredSize) {
      string size = StringUtil.Ts(defaultSize) ? "" : defaultSize;
      if (!StringUtil.Ts(columnSizeSetting)) {
        size = columnSizeSetting;
      } else if (!StringUtil.Ts(declaredSize) && StringUtil.PQ(declaredSize)) {
        size = declaredSize;
      } else if (dataType.EndsWith("Edm.Time") || dataType.EndsWith("Edm.TimeOfDay")) {
        size = "60";
      } else if (dataType.EndsWith("Edm.Guid")) {
        size = "36";
      }
      if (dataType.EndsWith("Edm.String") && !StringUtil.Ts(size)) {
        try {
          int value = StringUtil.Hi(size, 0);
          if (value < minimumColumnSize) {
            size = string.Concat(minimumColumnSize);
          }
        } catch (System.Exception) {
          if (Connection.FV() != null) {
            Connection.FV().b(3, LogCategory.QI, "Could not configure minimum value for column size.", new object[0]);
          }
        }
      }
      return size;
    }

    /// <summary>
    /// Adds the Filter, DirectURL, HTTPMethod and URLType pseudo columns, but only when the
    /// pseudocolumns setting contains an asterisk. Each one is skipped when its lower-cased name is
    /// already reserved. That prevents repeats across a type hierarchy and clashes with a property
    /// of the same name written earlier in the set.
    /// </summary>
    protected internal virtual void AddPseudoColumns(string entityName, string typeNamespace, string setName) {
      string pseudoColumns = Connection.FI("pseudocolumns");
      EdmPropertyInfo column;
      if (!StringUtil.Ts(pseudoColumns) && pseudoColumns.Contains("*")) {
        if (!ReservedNames.Contains("filter")) {
          column = CreatePseudoColumn("Filter", entityName, typeNamespace);
          column.defaultValue = this.GetDescription("An optional custom filter that can be used instead of the one generated from the Query. Only used when selecting data.");
          column.isPseudoColumn = true;
          column.keyText = this.GetTableName(column.sortOrder = setName);
          WriteColumnRow(column);
          ReservedNames.Add(column.name.ToLower());
        }
        if (!ReservedNames.Contains("directurl")) {
          column = CreatePseudoColumn("DirectURL", entityName, typeNamespace);
          column.defaultValue = this.GetDescription("A direct URL to get data from. Overrides all other inputs and gets data from this URL during a SELECT.");
          column.isPseudoColumn = true;
          column.keyText = this.GetTableName(column.sortOrder = setName);
          WriteColumnRow(column);
          ReservedNames.Add(column.name.ToLower());
        }
        if (!ReservedNames.Contains("httpmethod")) {
          column = CreatePseudoColumn("HTTPMethod", entityName, typeNamespace);
          column.defaultValue = this.GetDescription("The http method to use when executing this request. It is an override for unique circumstances and should not normally need to be set.");
          column.isPseudoColumn = true;
          column.keyText = this.GetTableName(column.sortOrder = setName);
          WriteColumnRow(column);
          ReservedNames.Add(column.name.ToLower());
        }
        if (!ReservedNames.Contains("urltype")) {
          column = CreatePseudoColumn("URLType", entityName, typeNamespace);
          column.defaultValue = this.GetDescription("The type of url being submitted when specifying the directurl. In general this should never be specified.");
          column.isPseudoColumn = true;
          column.keyText = this.GetTableName(column.sortOrder = setName);
          WriteColumnRow(column);
          ReservedNames.Add(column.name.ToLower());
        }
      }
    }

    /// <summary>
    /// Applies XML-name decoding and simplification when enabled, then appends the smallest suffix
    /// from 2 up whose lower-cased form is free. The original casing is kept. Example: with id
    /// reserved, ID becomes ID2 and id2 is reserved; one more ID becomes ID3. The returned name is
    /// always reserved, so every call claims a name even if the column is later dropped.
    /// </summary>
    protected internal virtual string MakeUniqueName(string name) {
      if (decodeXmlNames) {
        name = StringUtil.Ha(name);
      }
      if (useSimpleNames) {
        name = StringUtil.Tj(name);
      }
      string lowerName = name.ToLower();
      if (ReservedNames.Contains(lowerName)) {
        for (int suffix = 2; ; suffix++) {
          if (!ReservedNames.Contains(string.Concat(lowerName, suffix))) {
            name = string.Concat(name, suffix);
            lowerName = string.Concat(lowerName, suffix);
            break;
          }
        }
      }
      ReservedNames.Add(lowerName);
      return name;
    }

    /// <summary>
    /// The internal name gets the fixed prefix. The type is String, not Edm.String, with scale 16
    /// and an empty size, so no minimum size applies.
    /// </summary>
    private EdmPropertyInfo CreatePseudoColumn(string name, string entityName, string typeNamespace) {
      EdmPropertyInfo column = new EdmPropertyInfo();
      column.internalColumnName = "EvdeFen." + name;
      column.name = name;
      column.internalDataType = "String";
      column.scale = 16;
      column.isTopLevel = true;
      column.entityName = entityName;
      column.schemaNamespaceText = typeNamespace;
      column.typeText = "";
      return column;
    }

    /// <summary>
    /// Maps an href segment to its table through TableHrefNames. Unknown names pass through, so
    /// before LoadTableHrefNames runs every name is returned as given.
    /// </summary>
    private string GetTableName(string href) {
      string name = TableHrefNames.ContainsKey(href) ? TableHrefNames.X(href) : href;
      return name;
    }

    /// <summary>
    /// Flattens one column into a row taken from the context, using the slot numbers registered in
    /// InitializeColumnMap. Many slots are written only for non-default values, so an unset slot
    /// stands for that default. The row is finished by Context.MC() once all slots are set.
    /// </summary>
    protected internal virtual void WriteColumnRow(EdmPropertyInfo column) {
      BatchPartList row = (BatchPartList)(object)Context.MV().MY();
      // Capacity 39 covers slots 0 to 38. SetRowValue still adds the entries one by one.
      if (row.Capacity < 39) {
        row.Capacity = 39;
      }
      // A keyText recorded in TableRealNames is replaced before being encoded into slot 2.
      if (TableRealNames.ContainsKey(column.keyText)) {
        column.keyText = TableRealNames.X(column.keyText);
      }
      // CurrentCatalog, once set by AddNavigationViewColumns, takes precedence over the schema
      // name. The result is combined with column.additionalText through StringUtil.Hn.
      string schemaName = !StringUtil.Ts(CurrentCatalog) ? CurrentCatalog : ODataRequestWriter.GetSchemaName(Connection, Parameters);
      this.SetRowValue(0, ODataRequestWriter.GetCatalogName(Connection, Parameters), row);
      this.SetRowValue(1, StringUtil.Hn(schemaName, column.additionalText), row);
      this.SetRowValue(2, this.EncodeString(column.keyText), row);
      this.SetRowValue(3, this.EncodeString(column.name), row);
      this.SetRowValue(4, column.hasSubItems ? "true" : "false", row);
      if (!column.isNullable) {
        this.SetRowValue(5, "false", row);
      }
      string dataType = null;
      // Collection columns are always typed string. Other columns get the label GetEdmTypeLabel
      // gives their scale code, and that label decides whether the size goes into slot 8.
      if (!column.isCollection) {
        dataType = ODataRequestWriter.GetEdmTypeLabel(column.scale);
        this.SetRowValue(6, ODataRequestWriter.GetEdmTypeLabel(column.scale), row);
      } else {
        dataType = "string";
        this.SetRowValue(6, "string", row);
      }
      this.SetRowValue(7, column.isTopLevel ? "true" : "false", row);
      if (StringUtil.HV(dataType, "string") || StringUtil.HV(dataType, "binary")) {
        this.SetRowValue(8, StringUtil.PZ(column.typeText), row);
      }
      // Slot 9 (NumericScale) takes the precision field, and slot 10 (NumericPrecision) takes
      // maxLength. Example: for Edm.Int32 with precision 0, slot 9 gets an empty string. For
      // Edm.Decimal with precision -1 and maxLength 18, slot 9 gets 0 and slot 10 gets 18. For
      // Edm.Decimal with precision 2 and maxLength -1, slot 10 gets typeFormatter.CV(scale).
      if (column.precision == 0 && !column.internalDataType.Equals("Edm.Decimal") && !column.internalDataType.EndsWith("Edm.String")) {
        this.SetRowValue(9, "", row);
      } else if (column.precision > -1) {
        this.SetRowValue(9, StringUtil.Pk(column.precision), row);
      } else if (column.internalDataType.Equals("Edm.Decimal") && column.maxLength > -1) {
        this.SetRowValue(9, "0", row);
      }
      if (column.maxLength > -1) {
        this.SetRowValue(10, StringUtil.Pk(column.maxLength), row);
      } else if (column.internalDataType.Equals("Edm.Decimal") && column.maxLength == -1 && column.precision > -1) {
        this.SetRowValue(10, string.Concat(typeFormatter.CV(column.scale)), row);
      }
      // A column with no description gets the generic text through GetDescription. While
      // omitDescriptions is true, that still yields null.
      if (column.defaultValue == null) {
        column.defaultValue = this.GetDescription("This field is dynamic and maps to the OData column with the same name.");
      }
      this.SetRowValue(11, column.defaultValue, row);
      this.SetRowValue(12, column.schemaNamespace, row);
      this.SetRowValue(13, column.isRequired ? "true" : "false", row);
      // lastTable survives across calls and across sets. Entity name and namespace (slots 14 and
      // 15) are therefore written only on the first row after sortOrder changes, and later rows of
      // the same set leave them unset.
      if (!this.lastTable.Equals(column.sortOrder)) {
        this.SetRowValue(14, column.entityName, row);
        this.SetRowValue(15, column.schemaNamespaceText, row);
        this.lastTable = column.sortOrder;
      }
      this.SetRowValue(16, column.internalColumnName, row);
      this.SetRowValue(17, column.internalDataType, row);
      // Slot 34 repeats the internal type only when SupportNativeDataType was on at load time. It
      // is written before slot 18; SetRowValue has already padded the lower slots, so the later
      // writes overwrite them in place.
      if (supportNativeDataType && !StringUtil.Ts(column.internalDataType)) {
        this.SetRowValue(34, column.internalDataType, row);
      }
      if (column.isInternalKey) {
        this.SetRowValue(18, "true", row);
      }
      if (column.isNavigation) {
        this.SetRowValue(19, "true", row);
      }
      if (!StringUtil.Ts(column.navigationEntitySet)) {
        this.SetRowValue(20, column.navigationEntitySet, row);
      }
      // With a ref table, slots 21 and 22 both carry it. A navigation set without a ref table is
      // marked NOTEXPOSED in slot 22 instead.
      if (!StringUtil.Ts(column.navigationRefTable)) {
        this.SetRowValue(21, column.navigationRefTable, row);
        this.SetRowValue(22, column.navigationRefTable, row);
      } else if (!StringUtil.Ts(column.navigationEntitySet)) {
        this.SetRowValue(22, "NOTEXPOSED", row);
      }
      // Any collection text other than false is written under StringUtil.HV, including
      // comma-joined lists from CreateColumn.
      if (!StringUtil.HV(column.isCollectionText, "false")) {
        this.SetRowValue(23, column.isCollectionText, row);
      }
      if (column.isEnumeration) {
        this.SetRowValue(24, "true", row);
      }
      if (column.isCollection) {
        this.SetRowValue(25, "true", row);
      }
      if (column.isPseudoColumn) {
        this.SetRowValue(26, "true", row);
      }
      if (column.flagM) {
        this.SetRowValue(27, "true", row);
      }
      if (!StringUtil.Ts(column.parentEntitySet)) {
        this.SetRowValue(28, column.parentEntitySet, row);
      }
      if (!StringUtil.Ts(column.navigationProperty)) {
        this.SetRowValue(29, column.navigationProperty, row);
      }
      if (!column.isSelectable) {
        this.SetRowValue(30, "false", row);
      }
      if (!column.isEditable) {
        this.SetRowValue(31, "false", row);
      }
      if (!column.isVisible) {
        this.SetRowValue(32, "false", row);
      }
      if (column.flagO) {
        this.SetRowValue(33, "true", row);
      }
      if (column.extraAttributes != null) {
        WriteOpenTypeAttributes(column, row);
      }
      this.SetRowValue(37, column.schemaSystem, row);
      Context.MC();
    }

    /// <summary>
    /// Writes the open-type, true-nullable and alternate-key attributes into slots 35, 36 and 38
    /// when present. Only columns with a non-null extraAttributes reach this method.
    /// </summary>
    protected internal virtual void WriteOpenTypeAttributes(EdmPropertyInfo column, BatchPartList row) {
      if (column.extraAttributes.X("other:opentype") != null) {
        this.SetRowValue(35, column.extraAttributes.X("other:opentype"), row);
      }
      if (column.extraAttributes.X("other:truenullable") != null) {
        this.SetRowValue(36, column.extraAttributes.X("other:truenullable"), row);
      }
      if (column.extraAttributes.ContainsKey("AlternateKeyGroups")) {
        this.SetRowValue(38, column.extraAttributes.X("AlternateKeyGroups"), row);
      }
    }

    /// <summary>
    /// Registers lower-cased metadata names against the slot numbers that WriteColumnRow and
    /// WriteOpenTypeAttributes write to, so the three must change together. The 39 slots, 0 to 38,
    /// match the row capacity.
    /// </summary>
    protected internal virtual void InitializeColumnMap() {
      ColumnMapping.m("BaseSchemaName".ToLower(), 1);
      ColumnMapping.m("BaseCatalogName".ToLower(), 0);
      ColumnMapping.m("TableName".ToLower(), 2);
      ColumnMapping.m("ColumnName".ToLower(), 3);
      ColumnMapping.m("IsKey".ToLower(), 4);
      ColumnMapping.m("IsNullable".ToLower(), 5);
      ColumnMapping.m("DataTypeName".ToLower(), 6);
      ColumnMapping.m("IsReadOnly".ToLower(), 7);
      ColumnMapping.m("ColumnSize".ToLower(), 8);
      ColumnMapping.m("NumericScale".ToLower(), 9);
      ColumnMapping.m("NumericPrecision".ToLower(), 10);
      ColumnMapping.m("Description".ToLower(), 11);
      ColumnMapping.m("References".ToLower(), 12);
      ColumnMapping.m("required".ToLower(), 13);
      ColumnMapping.m("other:entityname".ToLower(), 14);
      ColumnMapping.m("other:schemanamespace".ToLower(), 15);
      ColumnMapping.m("other:internalcolumnname".ToLower(), 16);
      ColumnMapping.m("other:internaldatatype".ToLower(), 17);
      ColumnMapping.m("other:internalkey".ToLower(), 18);
      ColumnMapping.m("other:isnavigation".ToLower(), 19);
      ColumnMapping.m("other:navigationentityset".ToLower(), 20);
      ColumnMapping.m("other:navgationreftable".ToLower(), 21);
      ColumnMapping.m("other:childtable".ToLower(), 22);
      ColumnMapping.m("other:naviscollection".ToLower(), 23);
      ColumnMapping.m("other:isenumeration".ToLower(), 24);
      ColumnMapping.m("other:iscollection".ToLower(), 25);
      ColumnMapping.m("ispseudocolumn".ToLower(), 26);
      ColumnMapping.m("other:reflectvalue".ToLower(), 27);
      ColumnMapping.m("other:parententityset".ToLower(), 28);
      ColumnMapping.m("other:navproperty".ToLower(), 29);
      ColumnMapping.m("other:supportsfilter".ToLower(), 30);
      ColumnMapping.m("other:supportsorderby".ToLower(), 31);
      ColumnMapping.m("other:supportsselect".ToLower(), 32);
      ColumnMapping.m("other:requiredinselect".ToLower(), 33);
      ColumnMapping.m("systemdatatype".ToLower(), 34);
      ColumnMapping.m("other:opentype".ToLower(), 35);
      ColumnMapping.m("other:truenullable".ToLower(), 36);
      ColumnMapping.m("other:odatacolumntype".ToLower(), 37);
      ColumnMapping.m("AlternateKeyGroups".ToLower(), 38);
    }

    /// <summary>
    /// A value for which StringUtil.Ts is true is skipped, leaving the slot unset. A slot below the
    /// current count is written in place. Otherwise the row is padded with nulls up to the index
    /// and the value is appended. Example: a row with 3 entries and index 6 gets nulls at 3, 4 and
    /// 5 and the value at 6.
    /// </summary>
    protected internal void SetRowValue(int index, string value, BatchPartList row) {
      if (StringUtil.Ts(value)) {
        return;
      }
      if (index < row.G()) {
        row.s(value, index);
      } else {
        while (row.G() < index) {
          row.Add((object)null);
        }
        row.Add((object)value);
      }
    }

    /// <summary>
    /// Returns null while omitDescriptions is true, which is its initial value, so the fixed
    /// descriptions are then left out of slot 11.
    /// </summary>
    private string GetDescription(string text) {
      string description = omitDescriptions ? null : text;
      return description;
    }

    /// <summary>
    /// LinkedPrefix starts every linked column name, as in LinkedCustomer.
    /// </summary>
    protected internal string LinkedPrefix = "Linked";
    protected internal string TableName = "";
    protected internal string EntitySetName = "";
    protected internal string ParentSetName = "";
    protected internal string ParentTableName = "";
    protected internal RowList<BatchResponse> EntityTypes = new RowList<BatchResponse>();
    /// <summary>
    /// ReservedNames holds the lower-cased display names taken in the current set or view.
    /// MakeUniqueName, AddPseudoColumns and the Id, Etag and ParentReference writers fill it, and
    /// it is cleared after each set and each view.
    /// </summary>
    protected internal RowList<string> ReservedNames = new RowList<string>();
    /// <summary>
    /// TableHrefNames maps href segments to table names for GetTableName. LoadTableHrefNames fills
    /// it only when a table name is known.
    /// </summary>
    protected internal LookupTable<string, string> TableHrefNames = new LookupTable<string, string>();
    /// <summary>
    /// TableRealNames maps a table's real name to the value its entry reports. WriteColumnRow and
    /// ResolveLinkedColumnType use it to substitute names.
    /// </summary>
    protected internal LookupTable<string, string> TableRealNames = new LookupTable<string, string>();
    protected internal ColumnSchema ColumnMapping = new ColumnSchema();
    /// <summary>
    /// nameBuilder is a shared scratch buffer. Every use rebuilds it and reads the text out before
    /// the next use, so nested or recursive callers must take their string before calling on.
    /// </summary>
    private DecimalBuilder nameBuilder = new DecimalBuilder();
    /// <summary>
    /// typeNameBuilder lets ResolveEntityType hold a second key while nameBuilder still holds the
    /// first.
    /// </summary>
    private DecimalBuilder typeNameBuilder = new DecimalBuilder();
    protected internal bool UseNavigationViews = true;
    protected internal bool SupportsExpand = true;
    protected internal bool IncludeLinkedColumns = true;
    /// <summary>
    /// IsWritingLinked is true only during the derived-type walks. While it is set, columns are
    /// hidden and pseudo columns are skipped.
    /// </summary>
    protected internal bool IsWritingLinked = false;
    protected internal bool IncludeDerivedColumns = false;
    protected internal bool IncludeNavigationParents = true;
    protected internal bool IncludeNavigationKeys = true;
    private string columnSize = "";
    private string defaultColumnSize = "";
    private bool omitDescriptions = true;
    /// <summary>
    /// lastTable is the sortOrder of the last row that carried entity name and namespace. It is
    /// never reset between sets.
    /// </summary>
    private string lastTable = "";
    private TypeNameFormatter typeFormatter = new TypeNameFormatter(null);
    private bool useSimpleNames = false;
    private bool decodeXmlNames = false;
    private bool supportNativeDataType = false;
    private int minimumColumnSize = 0;
    /// <summary>
    /// CurrentCatalog stays null until AddNavigationViewColumns sets it. After that it is preferred
    /// by WriteColumnRow for the schema slot.
    /// </summary>
    protected internal string CurrentCatalog = null;
    private bool hasFeedUrl = false;
  }
}
