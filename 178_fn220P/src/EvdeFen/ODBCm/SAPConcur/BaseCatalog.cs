/*
 * Holds one catalog's configuration: version, connection, name, default schema, schemas,
 * categories, data procedures and a string-keyed map of route definitions, each filled by a setter
 * with no checks, so they stay null until set. GetResponseTypeName reads an operation's "200"
 * response and returns the referenced type name, either directly or from an array's item schema.
 * Two virtual hooks give the default table matching and table-name cleanup that subclasses can
 * replace. ApiRoute is a value object whose equality and hash both cover the same eight private
 * members.
 */
using System;

namespace EvdeFen.ODBCm.SAPConcur { 
  internal class BaseCatalog {
    #region Variables/Attributes

  private ItemSet<ApiRoute> _routes = new ItemSet<ApiRoute>();
    /// <summary>
    /// Starts as "2.0" and is replaced only through SetVersion.
    /// </summary>
    protected internal string version = "2.0";
    protected internal AdoConnection Connection;
    protected internal string DefaultSchema;
    protected internal string Name;
    protected internal ItemList<BaseSchema> Schemas;
    protected internal ItemList<CatalogCategory> CatalogCategories;
    protected internal ItemMap<string, BaseDataProcedure> DataProcedures;
    protected internal ItemMap<string, RouteDefinition> ApiRoutes;
    private ItemSet<string> _tableParts = new ItemSet<string>();
    #endregion

    #region Setters
    public void SetVersion(string ver) {
      version = ver;
    }

    public void SetConnection(AdoConnection conn) {
      Connection = conn;
    }

    public void SetName(string name) {
      Name = name;
    }

    public void SetDefaultSchema(string defaultSchema) {
      DefaultSchema = defaultSchema;
    }

    public void SetCatalogCategories(ItemList<CatalogCategory> pCategories) {
      CatalogCategories = pCategories;
    }

    public void SetSchemas(ItemList<BaseSchema> pSchemas) {
      Schemas = pSchemas;
    }

    public ItemMap<string, RouteDefinition> GetApiRoutes() {
      return ApiRoutes;
    }

    public void SetApiRoutes(ItemMap<string, RouteDefinition> apiRoutes) {
      ApiRoutes = apiRoutes;
    }

    public ItemMap<string, BaseDataProcedure> GetDataProcedures() {
      return DataProcedures;
    }

    public void SetDataProcedures(ItemMap<string, BaseDataProcedure> pDataProcedures) {
      DataProcedures = pDataProcedures;
    }

    #endregion


    #region Response type lookup

    /// <summary>
    /// Returns "" when there is no "200" response, or when its schema is neither a reference nor an
    /// array whose items are a reference. A nested array such as an array of arrays also yields "".
    /// For example, an array schema whose items reference a type returns that type's reference
    /// name.
    /// </summary>
    public string GetResponseTypeName(ApiOperation operation) {
      string typeName = "";
      ApiResponse okResponse = operation.GetResponses().GetResponse("200");
      if (okResponse != null) {
        SchemaNode schema = okResponse.GetSchema();
        if (schema is SchemaReference) {
          typeName = ((SchemaReference) schema).GetReferenceName();
        } else if (schema is ArraySchema) {
          SchemaNode items = ((ArraySchema) schema).GetItems();
          if (items is SchemaReference)
            typeName = ((SchemaReference) items).GetReferenceName();
        }
      }
      return typeName;
    }

    #endregion


    #region Extended/overrideable functions

    /// <summary>
    /// The base version returns true for every table and schema pair, so no table is filtered out
    /// unless a subclass overrides this.
    /// </summary>
    protected internal virtual bool IsSchemaParameterMatch(string tableName, string effSchema) {
      bool boolean = true;
      return boolean;
    }

    /// <summary>
    /// Removes only space characters and leaves tabs and other whitespace in place, so "Expense
    /// Entry" becomes "ExpenseEntry". A null argument throws NullReferenceException.
    /// </summary>
    protected internal virtual string GetTableName(string tableCombinedName) {
      string effTableNameOnly = tableCombinedName.Replace(" ", "");
      return effTableNameOnly;
    } 
    #endregion
  }

  /// <summary>
  /// The public fields routePrefix, tables and responseSchema are not part of Equals or
  /// GetHashCode, so two routes that differ only in these compare equal.
  /// </summary>
  internal class ApiRoute {
    public string routePrefix = "/";
    public string tables = "";
    public SchemaNode responseSchema = null;
    private string _description;
    private string _name;
    private string _schemaName;
    private string _routeID;
    private string _displayName;
    private bool readable;
    private bool updatable;
    private bool deletable;

    public string RouteID() {
      string routeIDReturn = _routeID;
      return routeIDReturn;
    }

    public string DisplayName() {
      string displayNameReturn = _displayName;
      return displayNameReturn;
    }

    public string SchemaName() {
      string schemaNameReturn = _schemaName;
      return schemaNameReturn;
    }

    public string Description() {
      string descriptionReturn = _description;
      return descriptionReturn;
    }

    public string Name() {
      string nameReturn = _name;
      return nameReturn;
    }

    /// <summary>
    /// A reference to the same object returns true without any field checks. Null or any
    /// non-ApiRoute object returns false. After that, the checks stop at the first member that
    /// differs.
    /// </summary>
    public override bool Equals(object obj) {
      if (this != obj) {
        if (!(obj is ApiRoute))
          return false;

        ApiRoute anotherRoute = (ApiRoute) obj;
        // Null-safe comparison: two nulls count as equal, and exactly one null counts as
        // different. The same pattern repeats for the other four strings.
        if (Name() == null ? anotherRoute.Name() != null : !Name().Equals(anotherRoute.Name()))
          return false;

        if (SchemaName() == null ? anotherRoute.SchemaName() != null : !SchemaName().Equals(anotherRoute.SchemaName()))
          return false;

        if (Description() == null ? anotherRoute.Description() != null : !Description().Equals(anotherRoute.Description()))
          return false;

        if (RouteID() == null ? anotherRoute.RouteID() != null : !RouteID().Equals(anotherRoute.RouteID()))
          return false;

        if (DisplayName() == null ? anotherRoute.DisplayName() != null : !DisplayName().Equals(anotherRoute.DisplayName()))
          return false;

        if (!readable.Equals(anotherRoute.readable))
          return false;

        if (!updatable.Equals(anotherRoute.updatable))
          return false;

        if (!deletable.Equals(anotherRoute.deletable))
          return false;
      }

      return true;
    }

    /// <summary>
    /// Folds the same eight members that Equals compares, multiplying by 31 at each step, so equal
    /// routes always hash alike. Null strings add 0, and a bool adds 0 for false or 1 for true. For
    /// example, all strings null with only updatable true gives 31, and with only deletable true
    /// gives 1.
    /// </summary>
    public override int GetHashCode() {
      int result = Name() != null ? Name().GetHashCode() : 0;
      result = 31 * result + (SchemaName() != null ? SchemaName().GetHashCode() : 0);
      result = 31 * result + (Description() != null ? Description().GetHashCode() : 0);
      result = 31 * result + (RouteID() != null ? RouteID().GetHashCode() : 0);
      result = 31 * result + (DisplayName() != null ? DisplayName().GetHashCode() : 0);
      result = 31 * result + readable.GetHashCode();
      result = 31 * result + updatable.GetHashCode();
      result = 31 * result + deletable.GetHashCode();

      return result;
    }
  }
}
