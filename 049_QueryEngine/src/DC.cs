/*
 * Declares an empty descriptor type, capability bit flags paired with text tags, and an abstract
 * schema-cache provider. The provider's generation methods read the connection's
 * GenerateSchemaFiles setting. OnUse builds a file for the table in use, and OnStart lists tables
 * and views for one or every schema. Each file passes through GenerateSchemaFile, which skips
 * sources that already exist and otherwise runs the CreateSchema.rsb script through a lazily
 * created session. Failures are logged on the connection, and the generating flag stops nested
 * passes.
 */
using System;

namespace QueryEngine
{
  internal class EmptyDescriptor
  {
    public EmptyDescriptor()
    {
    }
  }

  /// <summary>
  /// Contains all mapped values for Capabilities.
  /// </summary>
  internal class CacheOperationFlags 
  {
    public CacheOperationFlags()
    {}

    /// <summary>
    /// Every bit is set, so this value covers each single-bit flag below as well as the unused high
    /// bits.
    /// </summary>
    public static readonly uint AllFlags = 0xffffffff;

    /// <summary>
    /// Driver is capable of discovering DDL for tables.
    /// </summary>
    public static readonly uint DdlFlag = 0x00000001;

    /// <summary>
    /// Driver is capable of Inserting into tables/Views.
    /// </summary>
    public static readonly uint InsertFlag = 0x00000002;

    /// <summary>
    /// Driver is capable of updating tables/Views.
    /// </summary>
    public static readonly uint UpdateFlag = 0x00000004;

    /// <summary>
    /// Driver is capable of upserting into tables/Views.
    /// </summary>
    public static readonly uint UpsertFlag = 0x00000008;

    /// <summary>
    /// Driver is capable of deleting rows from tables/Views.
    /// </summary>
    public static readonly uint DeleteFlag = 0x00000010;

    /// <summary>
    /// Driver is capable of executing a query without returning a resultset.
    /// </summary>
    public static readonly uint ExecuteFlag = 0x00000020;

    /// <summary>
    /// Driver is capable of replicating.
    /// </summary>
    public static readonly uint ReplicateFlag = 0x00000040;

    /// <summary>
    /// Driver is capable of caching.
    /// </summary>
    public static readonly uint CacheFlag = 0x00000080;

    /// <summary>
    /// Driver is capable of connection properties on connection.
    /// </summary>
    public static readonly uint SysConnectionPropsFlag = 0x00000100;

    /// <summary>
    /// Driver is capable of using query to select into new table/view.
    /// </summary>
    public static readonly uint SelectIntoFlag = 0x00000200;

    /// <summary>
    /// Driver is capable of logging to a file.
    /// </summary>
    public static readonly uint LoggingToFileFlag = 0x00000400;

    /// <summary>
    /// Driver is capable of creating a schema.
    /// </summary>
    public static readonly uint CreateSchemaFlag = 0x00000800;

    /// <summary>
    /// Driver is capable of building a local view to the resource.
    /// </summary>
    public static readonly uint LocalViewDdlFlag = 0x00001000;

    /// <summary>
    /// Driver is capable of disk IO through reading /writing.
    /// </summary>
    public static readonly uint DiskIoFlag = 0x00002000;

    /// <summary>
    /// Each tag is the lowercase name of the flag above without 'Flag'.
    /// </summary>
    public static readonly string AllTag = "all";

    public static readonly string DdlTag = "ddl";

    public static readonly string InsertTag = "insert";

    public static readonly string UpdateTag = "update";

    public static readonly string UpsertTag = "upsert";

    public static readonly string DeleteTag = "delete";

    public static readonly string ExecuteTag = "execute";

    public static readonly string ReplicateTag = "replicate";

    public static readonly string CacheTag = "cache";

    public static readonly string SysConnectionPropsTag = "sysconnectionprops";
    public static readonly string SelectIntoTag = "selectinto";

    public static readonly string LoggingToFileTag = "loggingtofile";

    public static readonly string CreateSchemaTag = "createschema";

    public static readonly string LocalViewDdlTag = "localviewddl";

    public static readonly string DiskIoTag = "diskio";
  }

  /// <summary>
  /// Subclasses supply the catalog queries and the open, close and clone lifecycle; this base
  /// builds schema-file generation on GetTables and GetObjectsByType.
  /// </summary>
  internal abstract class SchemaCacheProvider : BaseProvider
  {
    public abstract TypeNameKey[] GetDatabases();

    public abstract NamedDescriptor[] GetTables(String catalog);

    public abstract CacheKey[] GetObjectsByType(String catalog, String schema, String tableName, String[] types);

    public abstract ModuleDescriptor[] GetProcedures(String catalog, String schema, String table);

    public abstract ScanSettings[] GetColumns(String catalog, String schema, String table);

    public abstract ConnectionHandle GetQueryPlan(SessionContext context);

    public abstract FunctionSignature GetStatement(ConnectionHandle handle);

    public abstract DbConnection2 Execute(ConnectionHandle handle, DataValueCollection values, int offset);

    public abstract void Open();

    public abstract void Close();

    public abstract BaseProvider Clone();

    /// <summary>
    /// Only a DataConnection is stored, and any other options leave connection as it was; the
    /// generation methods dereference connection, so one must be set first.
    /// </summary>
    public virtual void SetConnection(AdapterOptions options)
    {
      if (options is DataConnection)
      {
        this.connection = (DataConnection)options;
      }
    }

    public virtual ColumnMetadata[] GenerateSchemaFilesOnUse(string catalog, string schema, string tableName)
    {
      // While a pass runs on this instance, a nested call skips generation.
      if (!this.generating)
      {
        bool locked = false;
        try
        {
          this.generating = true;
          string mode = this.connection.Hb("GenerateSchemaFiles");
          // The _ignore_generateschemafiles option, false by default, disables generation even
          // when the mode is OnUse.
          bool ignore = this.connection.Vz("_ignore_generateschemafiles", false);
          if (StringUtil.Ql("OnUse", mode) && !ignore)
          {
            // locked records whether k was called, so the finally block makes the matching J call
            // only then, even when generation throws.
            if (CredentialManagerBase.ess.C() != null)
            {
              CredentialManagerBase.ess.k();
              locked = true;
            }
            this.GenerateSchemaFile(catalog, schema, tableName, "UNKNOWN");
          }
        }
        finally
        {
          if (locked)
          {
            CredentialManagerBase.ess.J();
          }
          this.generating = false;
        }
      }
      // Always returns an empty array, whether or not a file was written.
      return new ColumnMetadata[0];
    }

    /// <summary>
    /// Returns null rather than an empty array, as GetIndexes also does; GetForeignKeys returns an
    /// empty array.
    /// </summary>
    public virtual IndexDefinition[] GetStoredProcedures(string catalog, string schema, string table)
    {
      IndexDefinition[] result = null;
      return result;
    }

    public virtual FieldDefinition[] GetIndexes(string catalog, string schema, string tableName, int resultType)
    {
      FieldDefinition[] result = null;
      return result;
    }

    public virtual ColumnSpec[] GetForeignKeys(string catalog, string schema, string tableName)
    {
      ColumnSpec[] result = new ColumnSpec[0];
      return result;
    }

    public virtual void GenerateSchemaFilesOnStart()
    {
      if (!this.generating)
      {
        bool locked = false;
        try
        {
          this.generating = true;
          string mode = this.connection.Hb("GenerateSchemaFiles");
          string ignoreValue = this.connection.Hb("_ignore_generateschemafiles");
          // This path reads the ignore option as text and parses it with a false default, unlike
          // the OnUse path.
          bool ignore = StringUtil.QX(ignoreValue, false);
          if (StringUtil.Ql("OnStart", mode) && !ignore)
          {
            if (CredentialManagerBase.ess.C() != null)
            {
              CredentialManagerBase.ess.k();
              locked = true;
            }
            // With IncludeAllSchemas set, each descriptor from GetTables supplies a catalog (its
            // name) and a schema (its description) to scan; otherwise only the connection's own
            // pair is scanned.
            if (this.connection.Gy(SettingKey.IncludeAllSchemas, false))
            {
              NamedDescriptor[] schemas = this.GetTables(this.connection.Hb());
              foreach (NamedDescriptor descriptor in schemas)
              {
                this.GenerateSchemaFiles(descriptor.GetName(), descriptor.GetDescription());
              }
            }
            else
            {
              this.GenerateSchemaFiles(this.connection.Hb(), this.connection.Hw());
            }
          }
        }
        finally
        {
          if (locked)
          {
            CredentialManagerBase.ess.J();
          }
          this.generating = false;
        }
      }
    }

    /// <summary>
    /// Nothing is ever pending, and the timeout always reads 0, whatever SetCommandTimeout
    /// receives.
    /// </summary>
    public bool HasPendingChanges()
    {
      bool result = false;
      return result;
    }

    public void SetEnlisted(bool enlisted)
    {
    }

    public void Reset()
    {
    }

    public void Release()
    {
    }

    public void Flush()
    {
    }

    public int GetCommandTimeout()
    {
      int result = 0;
      return result;
    }

    public void SetCommandTimeout(int timeout)
    {
    }

    public void MarkReturned()
    {
    }

    public void ClearStatement(ConnectionHandle handle)
    {
    }

    private void GenerateSchemaFile(String catalog, String schema, String table, String tableType)
    {
      if (this.dataSource == null)
      {
        this.dataSource = new DataSourceSession(this.connection, this);
      }
      string fileName = table + ".rsd";
      try
      {
        // If the schema source already exists, nothing is regenerated; a failed check is logged
        // and generation continues.
        SchemaStatus status = SchemaHelper.ResolveSchemaSource(this.connection.sm(), this.dataSource.GetProvider(), table);
        if (status == SchemaStatus.Exists)
        {
          return;
        }
      }
      catch (Exception ex)
      {
        this.connection.Tl(StringUtil.vb(ex), 0, "META", "Cache ");
      }
      HeaderCollection parameters = new HeaderCollection();
      string key = "FileName";
      parameters.C(key, StringUtil.R(this.connection.sm(), fileName));
      // FileName is always set; the name parts are added only when they are non-null.
      if (catalog != null)
      {
        parameters.C("CatalogName", catalog);
      }
      if (schema != null)
      {
        parameters.C("SchemaName", schema);
      }
      if (table != null)
      {
        parameters.C("TableName", table);
      }
      if (tableType != null)
      {
        parameters.C("TableType", tableType);
      }
      try
      {
        // Script errors are logged and swallowed, so one bad table does not stop the rest of a
        // pass.
        this.RunSchemaScript(CreateSchemaScript + ".rsb", parameters);
      }
      catch (Exception ex2)
      {
        this.connection.Tl(StringUtil.vb(ex2), 0, "META", "Cache ");
      }
    }

    private void GenerateSchemaFiles(string catName, string schemaName)
    {
      // Tables and views are fetched in separate calls; a failing call is logged and leaves its
      // list null, and the other list is still processed.
      CacheKey[] tables = null;
      try
      {
        tables = this.GetObjectsByType(catName, schemaName, null, new string[]
        {
          "TABLE"
        });
      }
      catch (Exception ex)
      {
        this.connection.Tl(StringUtil.vb(ex), 0, "META", "Cache ");
      }
      CacheKey[] views = null;
      try
      {
        views = this.GetObjectsByType(catName, schemaName, null, new string[]
        {
          "VIEW"
        });
      }
      catch (Exception ex2)
      {
        this.connection.Tl(StringUtil.vb(ex2), 0, "META", "Cache ");
      }
      for (int i = 0; tables != null && i < tables.Length; i++)
      {
        CacheKey tableKey = tables[i];
        // Only keys whose alias is TABLE (or VIEW below) are used; GetSchema, GetTable and
        // GetColumn fill the catalog, schema and table arguments, in that order.
        if (StringUtil.Ql("TABLE", tableKey.GetAlias()))
        {
          this.GenerateSchemaFile(tableKey.GetSchema(), tableKey.GetTable(), tableKey.GetColumn(), "TABLE");
        }
      }
      for (int j = 0; views != null && j < views.Length; j++)
      {
        CacheKey viewKey = views[j];
        if (StringUtil.Ql("VIEW", viewKey.GetAlias()))
        {
          this.GenerateSchemaFile(viewKey.GetSchema(), viewKey.GetTable(), viewKey.GetColumn(), "VIEW");
        }
      }
    }

    private TypedList<ColumnSpec2> RunSchemaScript(string filenameString, HeaderCollection collHash)
    {
      // The request carries only the script name and the parameters; results collects the script's
      // output and is what this method returns.
      CommandRequest request = new CommandRequest(null, null, null, 0, filenameString, 1, default(AccessMode), collHash);
      ItemCollection results = new ItemCollection();
      RequestContext2 context = this.dataSource.Execute(request, results);
      try
      {
        string str = StringUtil.Hj(this.connection.sm(), false);
        string location = StringUtil.u(context, filenameString);
        string objectName = StringUtil.g(context, filenameString);
        string resolved = this.dataSource.GetProvider().u(location);
        // When yv holds for the resolved location, the object is logged as invalid, prefixed with
        // the connection's sk value and a '.' when that is non-empty, and an empty list is
        // returned.
        if (StringUtil.yv(resolved))
        {
          string qualifiedName = objectName;
          string prefix = this.connection.sk();
          if (prefix != null && prefix.Length > 0)
          {
            qualifiedName = prefix + "." + qualifiedName;
          }
          this.connection.Tl(LogFormat.k("Invalid object name '{0}'", new object[]
          {
            qualifiedName
          }), 2, "META", "Cache ");
          return new TypedList<ColumnSpec2>();
        }
        // An InvalidCastException from this cast is not caught here; it reaches
        // GenerateSchemaFile's handler and is logged there.
        RequestContext3 queryContext = ((FeedQueryContext)(object)context).q();
        SchemaRowWriter writer = new SchemaRowWriter((string)null);
        queryContext.sd().fst = true;
        queryContext.sd().fsu = this.connection.sX();
        writer.n(str, location, resolved, (string)null, (string)null);
        writer.eH(queryContext);
      }
      catch (SinkException)
      {
      }
      // A SinkException from writing is ignored, and whatever results gathered is still returned.
      return results.GetItems();
    }

    private static readonly string CreateSchemaScript = "CreateSchema";

    private bool generating;

    private DataSourceSession dataSource;

    private DataConnection connection;
  }
}
