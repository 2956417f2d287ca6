/*
 * Base class for metadata readers that take their settings and session from a ConfigSource.
 * LoadSettings reads the three auto flags, fills the default catalog and schema when the matching
 * flag is off, and collects the table and view type names into KnownTypes. Subclasses provide
 * paired Get and Save methods for each kind of metadata, plus LoadObjects, which the LoadRoot,
 * LoadTable and LoadSchema helpers call with the filter "*". ResolveCatalog and ResolveSchema rely
 * on the defaults, so LoadSettings has to run before they are used.
 */
namespace QueryRewriting
{
abstract class SchemaReaderBase : IMetadataSource, IStatementSink
{

protected internal ConfigSource Provider;
protected internal CommandContext Session;
protected internal string DefaultCatalog;
protected internal string DefaultSchema;
protected internal bool HasCatalogs;
protected internal bool HasSchemas;
protected internal bool UseFilters;
protected internal string[] TableTypes;
protected internal string[] ViewTypes;
protected internal ValueList<string> KnownTypes;

protected internal SchemaReaderBase(ConfigSource source)
{
    Provider = source;
    // The session is read once here, before any settings are loaded.
    Session = source.UO();

    // init
    DefaultCatalog = null;
    DefaultSchema = null;
    HasCatalogs = false;
    HasSchemas = false;
    UseFilters = false;
    TableTypes = null;
    ViewTypes = null;
    KnownTypes = new ValueList<string>();
}

/// <summary>
/// Virtual, so overrides can extend it; until it runs, the flags are false and TableTypes and
/// ViewTypes are null.
/// </summary>
public virtual void LoadSettings()
{
    // extract filter values
    HasCatalogs = Provider.dy(ConnectionFlag.AutoCatalog, false);
    HasSchemas = Provider.dy(ConnectionFlag.AutoSchema, false);
    UseFilters = Provider.dy(ConnectionFlag.AutoTable, false);

    // set default values
    if (HasCatalogs == false)
    {
        DefaultCatalog = Provider.UT();
    }

    if (HasSchemas == false)
    {
        DefaultSchema = Provider.UV();
    }

    // A non-null result that is not an ISchemaSource makes this cast throw InvalidCastException.
    ISchemaSource obj = (ISchemaSource) Provider.lK(typeof (ISchemaSource));

    if (obj != null)
    {
        // These arrays must not be null, because the loops below iterate over them.
        TableTypes = obj.ld();
        ViewTypes = obj.lO();
    }
    else
    {
        // Without an ISchemaSource, only "TABLE" and "VIEW" become known types.
        this.TableTypes = new[]{"TABLE"};
        this.ViewTypes = new[]{"VIEW"};
    }

    // Table types are added before view types, so KnownTypes keeps that order.
    foreach (string type in TableTypes)
    {
        KnownTypes.Add(type);
    }

    foreach (var type in ViewTypes)
    {
        KnownTypes.Add(type);
    }
}

public abstract void Initialize();

public abstract void LoadObjects(string catalog, string schema, string table, string objectType, string filter);

public abstract NamedValues[] GetCatalogs();

public abstract SchemaInfo[] GetSchemas(string catalog);

public abstract TableInfo[] GetTables(string catalog, string schema, string table, string[] types);

public abstract ProcedureInfo[] GetTableColumns(string catalog, string schema, string table);

public abstract ProcedureInfo[] GetViewColumns(string catalog, string schema, string table);

public abstract ColumnDescriptor[] GetIndexes(string catalog, string schema, string table);

public abstract ParameterInfo2[] GetForeignKeys(string catalog, string schema, string table);

public abstract ParameterInfo2[] GetPrimaryKeys(string catalog, string schema, string table);

public abstract ConnectionSettings[] GetParameters(string catalog, string schema, string table);

public abstract FieldDescriptor[] GetFunctions(string catalog, string schema, string table);

public abstract ServerDetails[] GetDataTypes(string catalog, string schema, string table, int type);

public abstract void SaveCatalogs(NamedValues[] catalogs);

public abstract void SaveSchemas(string catalog, SchemaInfo[] schemas);

public abstract void SaveTables(string catalog, string schema, string table, string[] types, TableInfo[] tables);

public abstract void SaveTableColumns(string catalog, string schema, string table, ProcedureInfo[] columns);

public abstract void SaveViewColumns(string catalog, string schema, string table, ProcedureInfo[] columns);

public abstract void SaveIndexes(string catalog, string schema, string table, ColumnDescriptor[] indexes);

public abstract void SaveForeignKeys(string catalog, string schema, string table, ParameterInfo2[] keys);

public abstract void SavePrimaryKeys(string catalog, string schema, string table, ParameterInfo2[] keys);

public abstract void SaveParameters(string catalog, string schema, string table, ConnectionSettings[] parameters);

public abstract void SaveFunctions(string catalog, string schema, string table, FieldDescriptor[] functions);

public abstract void SaveDataTypes(string catalog, string schema, string table, int type, ServerDetails[] dataTypes);

public abstract void SaveTable(TableInfo table);

public abstract void SaveTableIndexes(MappingSpec table, ColumnDescriptor[] indexes);

public abstract void Commit();

public abstract object ExecuteQuery(string catalog, string schema, string table, string objectType);

public abstract object ExecuteScalar(string catalog, string schema, string table, string objectType);

public abstract long GetVersion();

/// <summary>
/// Passes null names, so the request has no catalog, schema or table limit.
/// </summary>
public void LoadRoot()
{
    LoadObjects(null, null, null, "ROOT", "*");
}

/// <summary>
/// Passes the results of j, L and M as the catalog, schema and table arguments.
/// </summary>
public void LoadTable(MappingSpec table)
{
    LoadObjects(table.j(), table.L(), table.M(), "TABLE", "*");
}

public void LoadSchema(SchemaInfo schema)
{
    LoadObjects(schema.v(), schema.t(), null, "SCHEMA", "*");
}

/// <summary>
/// When both HasSchemas and UseFilters are set, the catalog is always null, whatever the caller
/// passed.
/// </summary>
protected internal string ResolveCatalog(string catalog)
{
    string result;
    if (this.HasSchemas && this.UseFilters)
    {
        result = null;
    }
    else
    {
        // Example: HasCatalogs false, HasSchemas false and catalog null return DefaultCatalog; a
        // non-null catalog is returned unchanged.
        if (catalog == null && this.HasCatalogs == false)
        {
            result = DefaultCatalog;
        }
        else
        {
            result = catalog;
        }
    }
    return result;
}

/// <summary>
/// Mirrors ResolveCatalog with the flags swapped: HasCatalogs together with UseFilters gives null,
/// and a null schema becomes DefaultSchema only when HasSchemas is off.
/// </summary>
protected internal string ResolveSchema(string schema)
{
    string result;
    if (this.HasCatalogs && this.UseFilters)
    {
        result = null;
    }
    else
    {
        if (schema == null && this.HasSchemas == false)
        {
            result = DefaultSchema;
        }
        else
        {
            result = schema;
        }
    }
    return result;
}
}

}
