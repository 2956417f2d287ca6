/*
 * Answers metadata requests for functions, function parameters, columns and schemas by fetching
 * rows from a token reader and narrowing them with RestrictionValue filters. Each public-facing
 * query picks one of up to three modes from connection options: it hands the raw arguments
 * straight to the reader, fetches a full collection and filters it locally, or fetches by concrete
 * names and filters only the remaining restrictions. GetCatalogSchemas turns options, connection
 * properties and view definitions into catalog/schema pairs for per-schema fetching. Readers come
 * from one lazily built ConnectionLifecycle that the connection keeps. The nested
 * TracedSchemaQuery wraps catalog, schema, table and column queries with timed log entries and
 * rewrites names and ordinals to match the connection's settings.
 */
namespace ConnectionProperties {
  using System;
  using System.IO;
  using System.Collections.Generic;
  using System.Threading;
  using System.Data;

  /// <summary>
  ///Provider API for database metadata query and schema management.
  ///</summary>
  internal partial class DataConnection : BaseConnection, ConnectionHandle, IIndexWriter {
    public static object Instance = new object();
    /// <summary>
    /// Shared by all connections and changed only through Interlocked in NextId.
    /// </summary>
    private static long nextIdCounter = 0;
    /// <summary>
    /// GetCatalogSchemas reads SupportsCatalogs from this, and TracedSchemaQuery.QueryCatalogs
    /// refreshes it before reading.
    /// </summary>
    protected internal DataConnection.ConnectionSettings ConnectionInfo;

    /// <summary>
    /// Reader rows are gathered first and all filters are applied once at the end. Example in the
    /// name-based mode with PatternSearch: a catalog "c" whose value has State 1 goes to the reader
    /// as "c" and is not filtered again. A schema value in states 2–6 goes to the reader as null
    /// and is then applied by ApplyFilters.
    /// </summary>
    internal ProcedureInfo[] GetFunctions(string catalog, string schema, string function, FunctionQueryOptions options) {
      ITokenReader reader = GetSessionContext();
      RestrictionValue catalogValue = RestrictionValue.Create(catalog, "CatalogName", options.PatternSearch);
      RestrictionValue schemaValue = RestrictionValue.Create(schema, "SchemaName", options.PatternSearch);
      RestrictionValue functionValue = RestrictionValue.Create(function, "FunctionName", options.PatternSearch);
      RowReader rows = new RowReader();
      ElementList<RestrictionValue> filters = new ElementList<RestrictionValue>();
      // Default mode: the caller's strings go to the reader unchanged and no restriction filters
      // are added, so only the IncludeAll restriction below can remove rows.
      if (!this.GetBoolOptionOrDefault(ConfigOption.FilterMetadataLocally, false)) {
        rows.AddRange(reader.GetTokensAlt(catalog, schema, function));
      } else if (IndexOfName((string[])GetOption(ConfigOption.FullMetadataCollections), "Functions") > -1) {
        rows.AddRange(reader.GetTokensAlt((string)null, (string)null, (string)null));
        if (catalogValue.State != 0) {
          filters.Add(catalogValue);
        }
        if (schemaValue.State != 0) {
          filters.Add(schemaValue);
        }
        if (functionValue.State != 0) {
          filters.Add(functionValue);
        }
      } else {
        // Only State 1 values narrow the reader call. Any other state becomes null, which widens
        // the fetch so that local filtering can finish the job.
        string catalogName = (catalogValue.State == 1) ? catalogValue.Value : null;
        string schemaName = (schemaValue.State == 1) ? schemaValue.Value : null;
        // No function name is ever passed here. The function restriction is always applied
        // afterwards as a filter.
        string functionName = null; // all

        if (options.PerSchema) {
          // Per-schema fetching passes the caller's raw catalog and schema to GetCatalogSchemas,
          // which resolves them into concrete pairs. The reader is then called once for each pair,
          // and the rows from all calls accumulate in one reader.
          SchemaInfo[] schemas = GetCatalogSchemas(catalog, schema);
          foreach (SchemaInfo schemaInfo in schemas) {
            rows.AddRange(reader.GetTokensAlt(schemaInfo.GetCatalog(), schemaInfo.GetSchema(), functionName));
          }
        } else {
          rows.AddRange(reader.GetTokensAlt(catalogName, schemaName, functionName));
        }
        // State 1 is excluded because the reader already received that value. States 2–6 still
        // need local filtering.
        if (HasRestrictionValue(catalogValue)) {
          filters.Add(catalogValue);
        }
        if (HasRestrictionValue(schemaValue)) {
          filters.Add(schemaValue);
        }
        // Added whatever its State, because the reader was given no function name.
        filters.Add(functionValue);
      }
      // Applies in every mode, so IncludeAll is the only way to skip this fixed FunctionName
      // restriction.
      if (!options.IncludeAll) {
        filters.Add(new RestrictionValue(1001, null, null, "FunctionName"));
      }

      rows.ApplyFilters(filters);
      // Sorting is optional. GetFunctionParameters turns it off for its inner call, whose results
      // only drive a loop.
      if (options.SortResults) {
        ((ComparerBase<ProcedureInfo>)rows).Sort();
      }
      ProcedureInfo[] result = rows.ToArray();
      return result;
    }

    /// <summary>
    /// Follows the same three modes as GetFunctions but reads with GetTokensAltLast. Here a State 1
    /// function name does reach the reader. Without a concrete function name, the parameters can be
    /// gathered function by function. A fixed ColumnType restriction is added in every mode.
    /// </summary>
    internal ProcedureParameterInfo[] GetFunctionParameters(string catalog, string schema, string function, FunctionParameterQueryOptions options) {
      ITokenReader reader = GetSessionContext();
      RestrictionValue catalogValue = RestrictionValue.Create(catalog, "CatalogName", options.PatternSearch);
      RestrictionValue schemaValue = RestrictionValue.Create(schema, "SchemaName", options.PatternSearch);
      RestrictionValue functionValue = RestrictionValue.Create(function, "FunctionName", options.PatternSearch);
      ProcedureParameterSet rows = new ProcedureParameterSet();
      ElementList<RestrictionValue> filters = new ElementList<RestrictionValue>();
      if (!this.GetBoolOptionOrDefault(ConfigOption.FilterMetadataLocally, false)) {
        rows.AddRange(reader.GetTokensAltLast(catalog, schema, function));
      } else if (IndexOfName((string[])GetOption(ConfigOption.FullMetadataCollections), "FunctionParameters") > -1) {
        rows.AddRange(reader.GetTokensAltLast((string)null, (string)null, (string)null));
        if (catalogValue.State != 0) {
          filters.Add(catalogValue);
        }
        if (schemaValue.State != 0) {
          filters.Add(schemaValue);
        }
        if (functionValue.State != 0) {
          filters.Add(functionValue);
        }
      } else {
        // As in GetFunctions, values in any state other than 1 are replaced by null so the reader
        // returns a wider set.
        string catalogName = (catalogValue.State == 1) ? catalogValue.Value : null;
        string schemaName = (schemaValue.State == 1) ? schemaValue.Value : null;
        string functionName = (functionValue.State == 1) ? functionValue.Value : null;

        // QueryPerSchema defaults to true. Because this condition requires it to be true, the
        // PerSchema flag set just below is always true as well.
        if ((functionName == null) && options.ExpandFunctions && this.GetBoolOptionOrDefault(ConfigOption.QueryPerSchema, true)) {
          FunctionQueryOptions functionOptions = new FunctionQueryOptions();
          functionOptions.PerSchema = this.GetBoolOptionOrDefault(ConfigOption.QueryPerSchema, true);
          functionOptions.IncludeAll = options.IncludeAll;
          functionOptions.SortResults = false;
          // Lists every function in the State 1 catalog and schema scope, nulls meaning
          // unrestricted. The nested call applies the IncludeAll restriction itself, so excluded
          // functions contribute no parameters.
          ProcedureInfo[] functions = GetFunctions(catalogName, schemaName, functionName, functionOptions);
          if (functions != null) {
            foreach (ProcedureInfo functionInfo in functions) {
              // One reader call per function, using the function's own catalog, schema and name.
              rows.AddRange(reader.GetTokensAltLast(functionInfo.GetCatalog(), functionInfo.GetSchema(), functionInfo.GetName()));
            }
          }
        } else {
          rows.AddRange(reader.GetTokensAltLast(catalogName, schemaName, functionName));
        }
        if (HasRestrictionValue(catalogValue)) {
          filters.Add(catalogValue);
        }
        if (HasRestrictionValue(schemaValue)) {
          filters.Add(schemaValue);
        }
        // Unlike GetFunctions, the function restriction is added only for states 2–6, because a
        // State 1 name was already sent to the reader.
        if (HasRestrictionValue(functionValue)) {
          filters.Add(functionValue);
        }
      }
      // Appended after all name filters in every mode, including the default one, so parameter
      // rows are always narrowed on ColumnType.
      RestrictionValue columnType = new RestrictionValue(6, "3", null, "ColumnType");
      filters.Add(columnType);
      rows.ApplyFilters(filters);

      ProcedureParameterInfo[] result = rows.ToArray();
      return result;
    }

    /// <summary>
    /// Unlike the other queries, this one has no full-collection branch and no IncludeAll filter.
    /// Every fetch falls back to ConfigReader.ReadColumns when the reader returns null.
    /// </summary>
    internal ColumnInfo2[] GetColumns(string catalog, string schema, string table, ColumnQueryOptions options) {
      RestrictionValue catalogValue = RestrictionValue.Create(catalog, "CatalogName", options.PatternSearch);
      RestrictionValue schemaValue = RestrictionValue.Create(schema, "SchemaName", options.PatternSearch);
      RestrictionValue tableValue = RestrictionValue.Create(table, "TableName", options.PatternSearch);

      string catalogName = (catalogValue.State == 1) ? catalogValue.Value : null;
      string schemaName = (schemaValue.State == 1) ? schemaValue.Value : null;
      string tableName = (tableValue.State == 1) ? tableValue.Value : null;
      ColumnRowsBuilder rows = new ColumnRowsBuilder();
      ElementList<RestrictionValue> filters = new ElementList<RestrictionValue>();
      ITokenReader reader = GetSessionContext();
      if (!this.GetBoolOptionOrDefault(ConfigOption.FilterMetadataLocally, false)) {
        // Default mode sends the raw arguments and adds no filters, so the list passed to
        // ApplyFilters stays empty.
        ColumnInfo2[] columns = reader.GetTokensQuad(catalog, schema, table);
        if (columns == null) {
          columns = ConfigReader.ReadColumns(this, catalog, schema, table);
        }
        rows.AddRange(columns);
      } else {
        // A null tableName means the table value was not State 1. With ExpandTables, columns are
        // then read table by table across both tables and views.
        if (tableName == null && options.ExpandTables) {
          // Enumerate both tables and views
          ConnectionOptions tableOptions = new ConnectionOptions();
          tableOptions.PerSchema = this.GetBoolOptionOrDefault(ConfigOption.QueryPerSchema, true);
          tableOptions.IncludeAll = options.IncludeAll;
          tableOptions.SortResults = false;
          tableOptions.ExcludeTemporary = true;
          // Both lists are fetched with the caller's raw arguments and the same options, with
          // temporary tables excluded.
          TableInfo[] tables = /* tables */ this.GetTables(catalog, schema, table, tableOptions);
          TableInfo[] views = /* views */ this.GetViews(catalog, schema, table, tableOptions);
          // A null array counts as zero entries, so either list may be missing.
          int tableCount = (tables == null) ? 0 : tables.Length;
          int viewCount = (views == null) ? 0 : views.Length;
          ColumnInfo2[] columns;
          // One loop walks tables first and then views. With 3 tables and 2 views, index 3 reads
          // views[0] and index 4 reads views[1].
          for (int index = 0, total = tableCount + viewCount; index < total; ++index) {
            TableInfo tableInfo = (index < tableCount) ? tables[index] : views[index - tableCount];
            // Each table's own catalog, schema and name are used, with the same ConfigReader
            // fallback when the reader returns null.
            columns = reader.GetTokensQuad(tableInfo.GetCatalog(), tableInfo.GetSchema(), tableInfo.GetName());
            if (columns == null) {
              columns = ConfigReader.ReadColumns(this, tableInfo.GetCatalog(), tableInfo.GetSchema(), tableInfo.GetName());
            }
            rows.AddRange(columns);
          }
        } else {
          ColumnInfo2[] columns = reader.GetTokensQuad(catalogName, schemaName, tableName);
          if (columns == null) {
            columns = ConfigReader.ReadColumns(this, catalogName, schemaName, tableName);
          }
          rows.AddRange(columns);
        }
        // Only states 2–6 are filtered locally. State 1 values already restricted the reader call.
        if (HasRestrictionValue(catalogValue)) {
          filters.Add(catalogValue);
        }
        if (HasRestrictionValue(schemaValue)) {
          filters.Add(schemaValue);
        }
        if (HasRestrictionValue(tableValue)) {
          filters.Add(tableValue);
        }
      }
      rows.ApplyFilters(filters);
      if (options.SortResults) {
        rows.Sort();
      }
      ColumnInfo2[] result = rows.ToArray();
      return result;
    }

    /// <summary>
    /// Produces the catalog/schema pairs that GetFunctions iterates in per-schema mode. Its
    /// restrictions are always built with pattern search on. Names that are missing are resolved
    /// from properties or the current catalog and schema, the UseCatalogs and UseSchemas pair picks
    /// how pairs are built, and any failure is rethrown wrapped in a ProviderException.
    /// </summary>
    private SchemaInfo[] GetCatalogSchemas(string catalog, string schema) {
      RestrictionValue catalogValue = RestrictionValue.Create(catalog, "CatalogName", true);
      RestrictionValue schemaValue = RestrictionValue.Create(schema, "SchemaName", true);

      string catalogName = (catalogValue.State == 1) ? catalogValue.Value : null;
      string schemaName = (schemaValue.State == 1) ? schemaValue.Value : null;
      CatalogInfo[] catalogs = null;
      CatalogCollection schemas = new CatalogCollection();

      bool useCatalogs = this.GetBoolOptionOrDefault(ConfigOption.UseCatalogs, false);
      bool useSchemas = this.GetBoolOptionOrDefault(ConfigOption.UseSchemas, false);
      // With UseCatalogs, the name comes from the property named by CatalogPropertyName, then from
      // "catalog", and can stay null. Without UseCatalogs it is the current catalog. Schemas
      // follow the same pattern below.
      if (catalogName == null) {
        if (useCatalogs) {
          if (!StringUtil2.IsNullOrEmpty(GetPropertyString(GetStringOption(ConfigOption.CatalogPropertyName))))
            catalogName = GetPropertyString(GetStringOption(ConfigOption.CatalogPropertyName));
          else if (!StringUtil2.IsNullOrEmpty(GetPropertyString("catalog")))
            catalogName = GetPropertyString("catalog");
        } else {
          catalogName = GetCurrentCatalog();
        }
      }
      if (schemaName == null) {
        if (useSchemas) {
          if (!StringUtil2.IsNullOrEmpty(GetPropertyString(GetStringOption(ConfigOption.SchemaPropertyName))))
            schemaName = GetPropertyString(GetStringOption(ConfigOption.SchemaPropertyName));
          else if (!StringUtil2.IsNullOrEmpty(GetPropertyString("schema")))
            schemaName = GetPropertyString("schema");
        } else {
          schemaName = GetCurrentSchema();
        }
      }

      try {
        if (useCatalogs && useSchemas) {
          // A resolved catalog name gives a single-entry list. Otherwise every catalog is queried.
          catalogs = (catalogName != null) ? new CatalogInfo[] { new CatalogInfo(catalogName, null) } : GetCatalogs();
          // A connection without catalog support that returns no catalogs gets one null-named
          // catalog instead, so schemas are still enumerated once with a null catalog.
          if (!ConnectionInfo.SupportsCatalogs && catalogs != null && catalogs.Length == 0) {
            catalogs = new CatalogInfo[] { new CatalogInfo(null, null) };
          }

          if (catalogs != null && catalogs.Length > 0) {
            // An unknown schema is enumerated inside each catalog. A known schema is paired with
            // every catalog without any query.
            if (schemaName == null) {
              foreach (CatalogInfo catalogInfo in catalogs) {
                SchemaInfo[] found = GetSchemas(catalogInfo.GetName());

                if (found != null) {
                  foreach (SchemaInfo schemaInfo in found)
                    schemas.Add(schemaInfo);
                }
              }
            } else {
              foreach (CatalogInfo catalogInfo in catalogs) {
                schemas.Add(new SchemaInfo(catalogInfo.GetName(), schemaName, null));
              }
            }
          }
        } else if (useCatalogs && !useSchemas) {
          // Catalogs only: one pair per catalog, each carrying the possibly null schemaName.
          if (catalogName == null) {
            catalogs = GetCatalogs();
            for (int index = 0; ((catalogs != null) && (index < catalogs.Length)); ++index) {
              schemas.Add(new SchemaInfo(catalogs[index].GetName(), schemaName, null));
            }
          } else {
            schemas.Add(new SchemaInfo(catalogName, schemaName, null));
          }
        } else if (!useCatalogs && useSchemas) {
          // Schemas only: schemas are enumerated with a null catalog unless a schema name was
          // resolved.
          if (schemaName == null) {
            SchemaInfo[] found = GetSchemas(null);

            if (found != null) {
              foreach (SchemaInfo schemaInfo in found)
                schemas.Add(schemaInfo);
            }
          } else {
            schemas.Add(new SchemaInfo(catalogName, schemaName, null));
          }
        } else {
          // Neither flag is set, so the single pair comes from GetCurrentCatalog and
          // GetCurrentSchema, unless the caller gave State 1 names.
          schemas.Add(new SchemaInfo(catalogName, schemaName, null));
        }

        // View-defined schemas are merged only when DatabaseFlags is non-empty and a user views
        // file is configured. A pair already present, per IndexOf, is not added twice.
        if (!DatabaseFlags.IsEmpty() && !StringUtil2.IsNullOrEmpty(GetUserViewsFile())) {
          DocumentSource source = new DocumentSource(this, null);
          // An in-memory store from the UserDefinedViewsStore property is added before the
          // file-based definitions, and only when that property is set.
          if (GetPropertyObject("UserDefinedViewsStore") != null) {
            object store = GetPropertyObject("UserDefinedViewsStore");
            source.AddSource(new UserDefinedViewsSource(this, store));
          }
          source.AddSource(ViewDefinitionLoader.Load(this, GetUserViewsFile()));

          if (source.HasItems()) {
            foreach (SchemaInfo viewSchema in source.GetSchemas()) {
              if (schemas.IndexOf(viewSchema.GetCatalog(), viewSchema.GetSchema()) == -1) {
                schemas.Add(viewSchema);
              }
            }
          }
        }

        // Filtering happens only when no schema name was resolved, that is, when schemas were
        // enumerated. Both restrictions are then filtered whenever their State is non-zero, State
        // 1 included.
        if (schemaName == null) {
          ElementList<RestrictionValue> filters = new ElementList<RestrictionValue>();
          if (catalogValue.State != 0) {
            filters.Add(catalogValue);
          }
          if (schemaValue.State != 0) {
            filters.Add(schemaValue);
          }
          if (filters.GetCount() > 0) {
            schemas.ApplyFilters(filters);
          }
        }
      } catch (System.Exception e) {
        // The original exception is kept as the inner exception, and its message becomes the
        // provider message.
        throw new ProviderException("ConnectionException", ExceptionHelper.GetMessage(e), e);
      }
      SchemaInfo[] result = schemas.ToArray();
      return result;
    }

    private static bool isInitialized = false;
    /// <summary>
    /// Nine flags are combined here. Indexes, which HasAnyFeature does check, is not among them.
    /// </summary>
    public static uint DefaultFeatures = ProviderFeatures.Catalogs | ProviderFeatures.Schemas | ProviderFeatures.Tables | ProviderFeatures.Views | ProviderFeatures.Columns | ProviderFeatures.Procedures | ProviderFeatures.ProcedureParameters | ProviderFeatures.PrimaryKeys | ProviderFeatures.ForeignKeys;
    private static object Sentinel = new object();
    private static object Lock = new object();
    /// <summary>
    /// Lazily created by GetResourceStore and reused for every .rsd lookup.
    /// </summary>
    protected internal MetadataReader Context;
    private string defaultCatalog;

    protected internal ConnectionProperties2<string, object> ConnectionProperties;
    private SessionSettings sessionSettings;
    private string cachedLocation;
    private string[] cachedNames;
    private MetadataSource resourceStore;
    /// <summary>
    /// Built on first use by GetContextFactory or GetDefaultContext and shared by every reader this
    /// connection creates afterwards.
    /// </summary>
    private DataConnection.ConnectionLifecycle contextFactory;
    private PseudoColumnSet context;
    /// <summary>
    /// GetCatalogSchemas merges view-defined schemas only while this is non-empty.
    /// </summary>
    protected internal RequestFactoryBase DatabaseFlags;
    private string profileName;
    private IStringListSource config;

    /// <summary>
    /// Interlocked.Increment returns the new value, so the first id is "1" and concurrent callers
    /// receive distinct ids.
    /// </summary>
    internal static string NextId() {
      string id = (Interlocked.Increment(ref nextIdCounter)).ToString();
      return id;
    }

    /// <summary>
    /// Case-insensitive linear search. It returns -1 for a null array or a missing name, and
    /// callers test for a result greater than -1 to check membership in FullMetadataCollections.
    /// </summary>
    private static int IndexOfName(string[] names, string name) {
      if (names != null) {
        for (int index = 0; index < names.Length; ++index) {
          if (StringUtil2.EqualsIgnoreCase(names[index], name)) {
            return index;
          }
        }
      }
      return -1;
    }

    /// <summary>
    /// True when any listed feature is set. The trailing false only ends the chain.
    /// </summary>
    private static bool HasAnyFeature(FeatureFlags features) {
      bool result = (features.Catalogs ||
                 features.Schemas ||
                 features.Tables ||
                 features.Views ||
                 features.Columns ||
                 features.Procedures ||
                 features.ProcedureParameters ||
                 features.PrimaryKeys ||
                 features.PrimaryKeys ||
                 features.ForeignKeys ||
                 features.Indexes ||
                 false);

      return result;
    }

    private MetadataSource GetResourceStore() {
      if (resourceStore == null) {
        resourceStore = new MetadataSource(this, null);
      }

      return resourceStore;
    }

    /// <summary>
    /// A parse failure of any kind yields an empty descriptor instead of propagating.
    /// </summary>
    public CacheDescriptor GetMetadataInfo() {
      CacheDescriptor descriptor;
      try {
        descriptor = CacheDescriptor.Parse(BuildRawString(), null, null);
      } catch (System.Exception) {
        descriptor = new CacheDescriptor();
      }
      return descriptor;
    }

    /// <summary>
    /// Looks up "&lt;name&gt;.rsd" and checks only the first entry of the document. A catalog or
    /// schema that is null on either side does not exclude the document. Example: for name "Orders"
    /// whose entry has other:schema "dbo", schema null matches and schema "sales" returns null.
    /// </summary>
    private RequestHandle FindSchemaDocument(string catalog, string schema, string name) {
      if (name == null) {
        return null;
      }
      MetadataSource store = GetResourceStore();
      RequestHandle document = store.FindDocument(name + ".rsd");
      if (document == null) {
        return null;
      }
      ElementList<IStringList> entries = store.GetEntries(document);
      if (entries.GetCount() <= 0) {
        return null;
      }
      IStringList entry = entries.ItemAt(0);
      string documentCatalog = entry.GetValue("other:catalog");
      if (catalog != null && documentCatalog != null && !StringUtil2.EqualsIgnoreCase(catalog, documentCatalog)) {
        return null;
      }
      string documentSchema = entry.GetValue("other:schema");
      if (schema != null && documentSchema != null && !StringUtil2.EqualsIgnoreCase(schema, documentSchema)) {
        return null;
      }
      string documentName = entry.GetValue("info:name");
      // The name stored in the document must also match the requested name, compared without
      // regard to case.
      if (!StringUtil2.EqualsIgnoreCase(name, documentName)) {
        return null;
      }
      return document;
    }

    /// <summary>
    /// Following the argument order QueryColumnSchemas also uses, each copy gets its list position
    /// as ordinal, size 0 and the read-only flag. Every other flag is cleared and the reference is
    /// null, so copies carry no key or reference information.
    /// </summary>
    private static ColumnMetadataSet CloneColumns(ColumnMetadataSet columns) {
      ElementList<ColumnInfo> copies = new ElementList<ColumnInfo>();
      if (columns != null) {
        for (int index = 0; (index < columns.Count()); ++index) {
          ColumnInfo column = columns.GetColumn(index);
          ColumnInfo copy = ColumnInfo.Create(column, index, column.GetCatalog(), column.GetSchema(), column.GetTable(), column.GetTableAlias(), column.GetName(), column.GetLabel(), column.GetDataType(), 0, column.GetPrecision(), column.GetScale(), column.IsNullable(), false, false, false, true, false, false, false, column.GetDescription(), null);
          copies.Add(copy);
        }
      }
      ColumnMetadataSet result = new ColumnMetadataSet(copies.ToArray());

      return result;
    }

    /// <summary>
    /// Keys are stored in lower case, so "Schema" and "schema" refer to one entry. A null value
    /// removes the entry instead of storing null.
    /// </summary>
    private static void UpdateProperty(ParameterSet properties, string name, string value) {
      string key = name.ToLower();
      if (value == null) {
        if (properties.ContainsKey(key)) {
          properties.Remove(key);
        }
      } else {
        properties.SetValue(key, value);
      }
    }

    /// <summary>
    /// Returns only the primary-key columns from the loaded column set, which can be empty.
    /// </summary>
    private ColumnInfo[] GetColumnDescriptors(string catalog, string schema, string table) {
      ColumnMetadataSet columns = LoadColumns(catalog, schema, table, true);
      ColumnMetadataSet keys = new ColumnMetadataSet();

      foreach (ColumnInfo column in columns.ToArray()) {
        if (column.IsPrimaryKey()) {
          keys.Add(column);
        }
      }

      ColumnInfo[] result = keys.ToArray();
      return result;
    }

    /// <summary>
    /// Builds foreign keys from every column that has a reference. The ParameterSet cache is shared
    /// across all BuildForeignKeys calls. When no column has a reference, the shared
    /// EmptyForeignKeys value is returned instead of a new array.
    /// </summary>
    private ForeignKeyInfo[] GetReferences(string catalog, string schema, string table) {
      ColumnMetadataSet columns = new ColumnMetadataSet();
      try {
        columns = LoadColumns(catalog, schema, table, true);
      } catch (System.Exception e) {
        // The load error propagates only when HandleMetadataException asks for that. Otherwise the
        // empty set created above is used and no keys result.
        if (HandleMetadataException(this, e)) {
          throw;
        }
      }

      ResultListBuilder keys = null;
      ParameterSet cache = new ParameterSet();

      for (int index = 0; (index < columns.Count()); ++index) {
        ColumnInfo column = columns.ColumnAt(index);

        if (!StringUtil2.IsNullOrEmpty(column.GetReference())) {
          if (keys == null) {
            keys = new ResultListBuilder();
          }
          keys.AddRange(ConfigReader.BuildForeignKeys(column, cache));
        }
      }

      if (keys == null) {
        return ExtensionColumnFactory.EmptyForeignKeys;
      }
      return keys.ToArray();
    }

    private ITokenReader GetSessionContext() {
      ITokenReader reader = CreateSessionContext(true);
      return reader;
    }

    /// <summary>
    /// Uses the shared factory's Flags. Passing false toggles the TracingFlag bit, while
    /// GetSessionContext always passes true, so its readers use Flags as they are.
    /// </summary>
    private ITokenReader CreateSessionContext(bool traced) {
      DataConnection.ConnectionLifecycle lifecycle = GetContextFactory();
      long flags = lifecycle.Flags;
      if (traced == false) {
        flags ^= DataConnection.ConnectionLifecycle.TracingFlag;
      }
      ITokenReader reader = lifecycle.Create(flags);
      return reader;
    }

    /// <summary>
    /// Uses DefaultFlags rather than Flags, and shares the same lazily created factory.
    /// </summary>
    private ITokenReader GetDefaultContext() {
      if (contextFactory == null) {
        contextFactory = new DataConnection.ConnectionLifecycle(this);
      }
      return contextFactory.Create(contextFactory.DefaultFlags);
    }

    private DataConnection.ConnectionLifecycle GetContextFactory() {
      if (contextFactory == null) {
        contextFactory = new DataConnection.ConnectionLifecycle(this);
      }

      return contextFactory;
    }

    /// <summary>
    /// True only for states 2–6. States 0 and 1 are never filtered through this check, because
    /// state 1 values were already sent to the reader.
    /// </summary>
    private static bool HasRestrictionValue(RestrictionValue value) {
      return (value.State == 4 ||
                  value.State == 2 ||
                  value.State == 3 ||
                  value.State == 5 ||
                  value.State == 6
                  );
    }

    /// <summary>
    /// A true result tells the caller to rethrow: for any MetadataException, or for every error
    /// when ReportMetadataExceptions is set. Otherwise the message is logged at level 1 and the
    /// caller carries on.
    /// </summary>
    private static bool HandleMetadataException(DataConnection connection, System.Exception exception) {
      if (exception is MetadataException) {
        return true;
      }

      if (connection.GetBoolProperty("ReportMetadataExceptions", false)) {
        return true;
      }
      connection.Log(1, LogCategory.Metadata, ExceptionHelper.GetMessage(exception));
      return false;
    }

    internal sealed partial class TracedSchemaQuery : BaseSchemaQuery, IItemLookup {
      /// <summary>
      /// The same connection is also passed to the base class. This reference is used for logging
      /// and for reading settings.
      /// </summary>
      private DataConnection owner;

      public TracedSchemaQuery(ITokenReader reader, DataConnection connection) :
        base(connection, reader) {
        owner = connection;
      }

      // Catalog enumeration query
      public override CatalogInfo[] QueryCatalogs() {
        // Timed with Clock.Now around a cloned query. Success is logged at level 2 and failure at
        // level 1, and the exception is then rethrown unchanged.
        owner.Log(2, LogCategory.Schema, Formatter.Localize("Executing catalog query"));
        long start = Clock.Now();
        CatalogInfo[] catalogs;
        DataConnection.ConnectionSettings settings;
        long end;
        CatalogInfo[] result;

        try {
          catalogs = Clone().GetAllTokens();
          if (catalogs != null) {
            // The settings are refreshed before SupportsCatalogs is read. A connection without
            // catalog support gets an empty array instead of the returned catalogs, but a null
            // result stays null.
            owner.ConnectionInfo.Refresh(owner);
            settings = owner.ConnectionInfo;
            if (!settings.SupportsCatalogs) {
              catalogs = new CatalogInfo[0];
            }
          }
          end = Clock.Now();
          owner.Log(2, LogCategory.Schema, StringUtil2.Format("{0}{1}{2}", new string[] { Formatter.Localize("Executed  catalog query"), " ", Formatter.Localize("Success: {0} results ({1} ms)", new object[] { (catalogs == null) ? 0 : catalogs.Length, end - start }) }));
          result = catalogs;
        } catch (System.Exception e) {
          owner.Log(1, LogCategory.Schema, StringUtil2.Format("{0}{1}{2}", new string[] { Formatter.Localize("Executed  catalog query"), " ", Formatter.Localize("Error: {0}", new object[] { StringUtil2.GetExceptionMessage(e) }) }));
          throw;
        }
        return result;
      }

      // Schema enumeration query
      public override SchemaInfo[] QuerySchemas(string catalog) {
        // Rewrites returned schemas only when names are normalized or catalogs or schemas are
        // unsupported. Unsupported parts become null, and an entry that did not change is reused
        // as is. Example: with SupportsSchemas false, (c1, s1) becomes (c1, null) through
        // WithNames.
        owner.Log(2, LogCategory.Schema, Formatter.Localize("Executing schema query: [{0}]", new object[] { (catalog == null) ? "<NULL>" : catalog }));
        long start = Clock.Now();
        SchemaInfo[] result;
        DataConnection.ConnectionSettings settings;
        SchemaInfo[] schemas, converted;
        int index;
        SchemaInfo schemaInfo;
        string catalogName, schemaName;
        bool changed;
        long end;

        try {
          schemas = Clone().GetTokensNamed(catalog);

          if (schemas != null) {
            settings = owner.GetSettings();

            if (settings.NormalizeNames ||
                 !settings.SupportsCatalogs ||
                 !settings.SupportsSchemas) {
              converted = new SchemaInfo[schemas.Length];
              for (index = 0; (index < schemas.Length); ++index) {
                schemaInfo = schemas[index];
                catalogName = schemaInfo.GetCatalog();
                schemaName = schemaInfo.GetSchema();
                changed = false;

                if (!settings.SupportsCatalogs &&
                     catalogName != null) {
                  catalogName = null;
                  changed = true;
                }
                if (!settings.SupportsSchemas &&
                     schemaName != null) {
                  schemaName = null;
                  changed = true;
                }
                // Normalization marks every entry as changed, so each one is rebuilt even when its
                // names stay the same.
                if (settings.NormalizeNames) {
                  catalogName = StringUtil2.Normalize(catalogName);
                  schemaName = StringUtil2.Normalize(schemaName);

                  changed = true;
                }
                if (changed) {
                  converted[index] = SchemaInfo.WithNames(schemaInfo, catalogName, schemaName);
                } else {
                  converted[index] = schemaInfo;
                }
              }
              schemas = converted;
            }
          }
          end = Clock.Now();
          owner.Log(1, LogCategory.Schema, StringUtil2.Format("{0}{1}{2}", new string[] { Formatter.Localize("Executed  schema query: [{0}]", new object[] { (catalog == null) ? "<NULL>" : catalog }), " ", Formatter.Localize("Success: {0} results ({1} ms)", new object[] { (schemas == null) ? 0 : schemas.Length, end - start }) }));
          result = schemas;
        } catch (System.Exception e) {
          owner.Log(1, LogCategory.Schema, StringUtil2.Format("{0}{1}{2}", new string[] { Formatter.Localize("Executed  schema query: [{0}]", new object[] { (catalog == null) ? "<NULL>" : catalog }), " ", Formatter.Localize("Error: {0}", new object[] { StringUtil2.GetExceptionMessage(e) }) }));
          throw;
        }
        return result;
      }

      // Table enumeration query
      public override TableInfo[] QueryTableSchemas(string catalog, string schema, string table, string[] tableTypes) {
        // Only adds timing and logging around FetchTables. Unlike the other queries, it rewrites
        // no names.
        owner.Log(2, LogCategory.Schema, Formatter.Localize("Executing table schema query: [{0}]", new object[] { (table == null) ? "<NULL>" : table }));
        long start = Clock.Now();
        TableInfo[] tables, result;
        long end;
        try {
          tables = FetchTables(catalog, schema, table, tableTypes);
          end = Clock.Now();
          owner.Log(1, LogCategory.Schema, StringUtil2.Format("{0}{1}{2}", new string[] { Formatter.Localize("Executed  table schema query: Table: [{0}]", new object[] { (table == null) ? "<NULL>" : table }), " ", Formatter.Localize("Success: {0} results ({1} ms)", new object[] { (tables == null) ? 0 : tables.Length, end - start }) }));
          result = tables;
        } catch (System.Exception e) {
          owner.Log(1, LogCategory.Schema, StringUtil2.Format("{0}{1}{2}", new string[] { Formatter.Localize("Executed  table schema query: Table: [{0}]", new object[] { (table == null) ? "<NULL>" : table }), " ", Formatter.Localize("Error: {0}", new object[] { StringUtil2.GetExceptionMessage(e) }) }));
          throw;
        }

        return result;
      }

      // Column enumeration query
      public override ColumnInfo[] QueryColumnSchemas(string catalog, string schema, string table, string column) {
        owner.Log(2, LogCategory.Schema, Formatter.Localize("Executing column schema query: [{0}]", new object[] { (table == null) ? "<NULL>" : table }));
        long start = Clock.Now();
        ColumnInfo[] columns;
        long end;
        ColumnInfo[] result;
        try {
          columns = Clone().GetTokensPair(catalog, schema, table, column);
          DataConnection.ConnectionSettings settings = owner.GetSettings();
          // When renumbering is requested, it applies even if no names need converting.
          bool renumber = DataConnection.IndexOfName((string[])owner.GetOption(ConfigOption.FullMetadataCollections), "Columns") > -1;
          if (columns != null && (settings.NormalizeNames ||
               !settings.SupportsCatalogs ||
               !settings.SupportsSchemas ||
               renumber)) {
            int ordinal = 0;
            int index = 0;
            for (; (index < columns.Length); ++index) {
              ColumnInfo columnInfo = columns[index];
              string catalogName = columnInfo.GetCatalog();
              string schemaName = columnInfo.GetSchema();
              string tableName = columnInfo.GetTable();
              string columnName = columnInfo.GetName();
              int columnOrdinal = columnInfo.GetOrdinal();
              bool changed = false;

              if (!settings.SupportsCatalogs &&
                   catalogName != null) {
                catalogName = null;
                changed = true;
              }
              if (!settings.SupportsSchemas &&
                   schemaName != null) {
                schemaName = null;
                changed = true;
              }
              if (settings.NormalizeNames) {
                catalogName = StringUtil2.Normalize(catalogName);
                schemaName = StringUtil2.Normalize(schemaName);

                tableName = StringUtil2.Normalize(tableName);
                columnName = StringUtil2.Normalize(columnName);
                changed = true;
              }

              if (renumber) {
                if (index > 0) {
                  // The previous entry was already rewritten in place, so converted names are
                  // compared on both sides. Rows must arrive grouped by table for the counter
                  // reset to be correct.
                  ColumnInfo previous = columns[index - 1];
                  if (!(StringUtil2.EqualsIgnoreCase(tableName, previous.GetTable()) &&
                         StringUtil2.EqualsIgnoreCase(schemaName, previous.GetSchema()) &&
                         StringUtil2.EqualsIgnoreCase(catalogName, previous.GetCatalog()))) {
                    ordinal = 0;
                  }
                }
                // Only an ordinal that differs from the counter marks the row as changed. The
                // counter advances for every row either way.
                if (columnOrdinal != ordinal) {
                  columnOrdinal = ordinal;
                  changed = true;
                }

                ++ordinal;
              }
              if (changed) {
                // The table name fills both table slots and the column name both name slots, so
                // any earlier alias or label is replaced by the plain names.
                columns[index] = ColumnInfo.Create(columnInfo, columnOrdinal, catalogName, schemaName, tableName, tableName, columnName, columnName, columnInfo.GetDataType(), columnInfo.GetSize(), columnInfo.GetPrecision(), columnInfo.GetScale(), columnInfo.IsNullable(), columnInfo.IsAutoIncrement(), columnInfo.IsUnique(), columnInfo.IsKey(), columnInfo.IsReadOnly(), columnInfo.IsHidden(), columnInfo.IsPrimaryKey(), columnInfo.IsPseudoColumn(), columnInfo.GetDescription(), columnInfo.GetReference());
              }
            }
          }

          end = Clock.Now();
          owner.Log(1, LogCategory.Schema, StringUtil2.Format("{0}{1}{2}", new string[] { Formatter.Localize("Executed  column schema query: [{0}]", new object[] { (table == null) ? "<NULL>" : table }), " ", Formatter.Localize("Success: {0} results ({1} ms)", new object[] { (columns == null) ? 0 : columns.Length, end - start }) }));
          result = columns;
        } catch (System.Exception e) {
          owner.Log(1, LogCategory.Schema, StringUtil2.Format("{0}{1}{2}", new string[] { Formatter.Localize("Executed  column schema query: [{0}]", new object[] { (table == null) ? "<NULL>" : table }), " ", Formatter.Localize("Error: {0}", new object[] { StringUtil2.GetExceptionMessage(e) }) }));
          throw;
        }

        return result;
      }
    }
  }
}
