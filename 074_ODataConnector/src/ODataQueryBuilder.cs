using ODataConnector;
using System;

namespace ODataConnector {
  /// <summary>
  /// ODataQueryBuilder is used to get the table, column and procedure metadata. 
  /// </summary>
  internal class ODataQueryBuilder
  {
    // Represents the metadata tables that have been already added to the cache. 
    protected internal ObjectList EntityRecords = new ObjectList();
    protected internal ObjectList UsedNames = new ObjectList();

    // The connection and cache settings. 
    protected internal ActionContext Engine = null;
    protected internal ConnectionInfo QueryParams = null;
    protected internal ConnectionInfo Connection = null;
    protected internal string BaseUrl = "";
    protected internal bool PrefixNextLink = false;
    protected internal bool UseIdUrl = true;
    private TextDecoder decoder = new TextDecoder();

    public static string DateFormat = "yyyy-MM-dd";
    public static string DateTimeFormat = "yyyy-MM-dd'T'HH:mm:sszzz";
    public static string TimeFormat = "HH:mm:ss";
    public static string ODataNamespace = "http://docs.oasis-open.org/odata/ns";
    public static string ODataV4Namespace = "http://schemas.microsoft.com/ado/2007/08/dataservices";

    protected internal void Initialize(ActionContext context)
    {
      Engine = context;
      QueryParams = context.TW();
      PayloadUtil.UA(context.Tk(), QueryParams, false);
      ConnectionSettingsMapper.ApplyConnectionSettings(context, QueryParams);

      ConnectionService service = (ConnectionService)Engine.Wn("language.service");
      ConnectionInfo connection = service.TL("_connection");

      //pub so we can access in other methods
      BaseUrl = connection.WZ("url");
      // BaseUrl is kept with a trailing slash so that table names can be appended directly.
      if (BaseUrl != null && BaseUrl.LastIndexOf("/") != BaseUrl.Length - 1)
      {
        BaseUrl += "/";
      }

      Connection = service.TL("_connection");

      // A non-empty connection setting replaces the static default. Because these fields are
      // static, the replacement affects every instance.
      if (!PayloadUtil.IB(Connection.WZ("DateTimeFormat")))
      {
        DateTimeFormat = Connection.WZ("DateTimeFormat");
      }

      if (!PayloadUtil.IB(Connection.WZ("DateFormat")))
      {
        DateFormat = Connection.WZ("DateFormat");
      }

      UseIdUrl = PayloadUtil.G(Connection.WZ("useidurl"), true);
    }

    /// <summary>
    /// Runs a column lookup for the current table only to pick up the detected OData version. The
    /// caller's table and connectionobject values are restored afterwards, and EntityRecords is
    /// cleared first.
    /// </summary>
    protected internal void DetectODataVersion(ConnectionInfo query)
    {
      ConnectionService service = (ConnectionService)Engine.Wn("language.service");
      ConnectionInfo currentQuery = service.TL("_query");
      string savedTable = query.WZ("query:table");
      string savedConnection = query.WZ("connectionobject");
      query.kg("query:table", currentQuery.WZ("table"));
      query.kg("connectionobject", ConnectionSettingsMapper.GetConnectionObject(Engine));
      EntityRecords.Clear();
      ConnectionInfo[] columns = Engine.Ms(new GetColumnsOperation2(), query);

      //see if the odataversion was set for this table
      if (columns.Length > 0 && !PayloadUtil.IB(columns[0].WZ("other:detected_odata_version")))
      {
        QueryParams.kg("odataversion", columns[0].WZ("other:detected_odata_version"));
      }

      query.kg("query:table", savedTable);
      query.kg("connectionobject", savedConnection);
    }

    public void BuildColumnMetadata()
    {
      ConnectionService service = (ConnectionService)Engine.Wn("language.service");
      ConnectionInfo connection = service.TL("_connection");
      string columnSize = connection.WZ("columnsize");
      string defaultColumnSize = connection.WZ("defaultcolumnsize");
      bool useEtags = PayloadUtil.G(connection.WZ("useetags"), false);
      if (EntityRecords.m() <= 0)
      {
        return;
      }

      DataRecord record = (DataRecord)EntityRecords.B(0);

      string navEntitySets = "";
      for (int i = 0; i < record.r("navigationproperty_entityset"); i++)
      {
        if (navEntitySets.Length > 0)
        {
          navEntitySets += ",";
        }
        navEntitySets += record.w("navigationproperty_entityset", i + 1);
      }

      string navNames = "";
      for (int i = 0; i < record.r("navigationproperty_name"); i++)
      {
        if (navNames.Length > 0)
        {
          navNames += ",";
        }
        navNames += record.w("navigationproperty_name", i + 1);
      }

      string navIsCollection = "";
      for (int i = 0; i < record.r("navigationproperty_iscollection"); i++)
      {
        if (navIsCollection.Length > 0)
        {
          navIsCollection += ",";
        }
        navIsCollection += record.w("navigationproperty_iscollection", i + 1);
      }

      string constraintKey = "navigationproperty_constraintproperties";
      string referencedKey = "navigationproperty_constraintreferencedproperties";

      // Association constraints from the metadata take precedence over navigation-property
      // constraints when any are present.
      if (record.r("association_constraintreferencedproperties") > 0)
      {
        constraintKey = "association_constraintproperties";
        referencedKey = "association_constraintreferencedproperties";
      }

      NameList references = new NameList();
      for (int i = 0; i < record.r(constraintKey); i++)
      {
        if (PayloadUtil.IB(record.w(constraintKey, i + 1)) || PayloadUtil.IB(record.w(referencedKey, i + 1)))
        {
          continue;
        }

        //setup the column names and stuff for the referential constraint if common
        string[] properties = PayloadUtil.Xo(record.w(constraintKey, i + 1), ",");
        string[] referenced = PayloadUtil.Xo(record.w(referencedKey, i + 1), ",");
        // Each constraint is a comma list that pairs local properties with referenced properties
        // by position, so both lists must have the same length.
        if (properties.Length != referenced.Length)
        {
          throw LocalizedMessages.CreateException("ADO Core", "An error occurred while reading the metadata. There is a mismatch in the number of ReferentialConstraint properties for the table.", new object[0]);
        }
        for (int j = 0; j < referenced.Length; j++)
        {
          references.Y(properties[j], referenced[j]);
        }
      }

      string version = record.P("odataversion");
      // An explicit odataversion on the connection overrides the detected one. "AUTO", in any
      // case, keeps the detected value.
      if (!PayloadUtil.IB(connection.WZ("odataversion")) && !connection.WZ("odataversion").ToUpper().Equals("AUTO"))
      {
        version = connection.WZ("odataversion");
      }
      string entityName = record.P("entityname");
      string schemaNamespace = record.P("schemanamespace");

      if (UseIdUrl)
      {
        ColumnDefinition column = new ColumnDefinition();
        column.Format = "MelmeTro.Id";
        column.IsNavigation = false;
        column.ColumnName = "Id";
        column.IsKey = true;
        column.SystemType = "string";
        column.DataSourceType = "Edm.String";
        column.IsReadOnly = true;
        column.Description = "The Id of the Entity.";
        column.Category = entityName;
        column.SchemaNamespace = schemaNamespace;
        column.Initialize(navNames, navEntitySets, navIsCollection);
        column.Source = version;
        AddColumn(column);
      }
      if (useEtags)
      {
        ColumnDefinition column = new ColumnDefinition();
        column.Format = "MelmeTro.Etag";
        column.ColumnName = "Etag";
        column.SystemType = "string";
        column.DataSourceType = "Edm.String";
        column.IsReadOnly = true;
        column.Description = "The Etag of the Entity.";
        column.Category = entityName;
        column.SchemaNamespace = schemaNamespace;
        column.Initialize(navNames, navEntitySets, navIsCollection);
        column.Source = version;
        AddColumn(column);
      }

      // The record's repeated attributes are 1-based, so i runs from 1 to the count inclusive.
      for (int i = 1; i < record.r("property_name") + 1; i++)
      {
        ColumnDefinition column = new ColumnDefinition();
        column.Format = record.w("property_name", i);
        column.ColumnName = column.Format;
        column.ColumnName = PayloadUtil.S(column.ColumnName, ".", "_");
        // IsNavigation holds the nullable flag and is published as "IsNullable". A missing
        // property_nullable attribute counts as nullable.
        column.IsNavigation = PayloadUtil.IB(record.w("property_nullable", i)) || PayloadUtil.G(record.w("property_nullable", i), true);
        // The name is made unique only after dots are replaced with underscores. Two server names
        // such as "A.B" and "A_B" therefore end up as "A_B" and "A_B2".
        column.ColumnName = MakeUniqueName(column.ColumnName);
        column.DataSourceType = record.w("property_type", i);
        // Types outside Edm are kept only if they contain ".Edm.". Such a type is trimmed to its
        // Edm part, so "Ns.Edm.String" becomes "Edm.String". Any other non-Edm property is left
        // out of the columns.
        if (!column.DataSourceType.StartsWith("Edm."))
        {
          if (!column.DataSourceType.Contains(".Edm."))
          {
            continue;
          }
          string type = column.DataSourceType;
          column.DataSourceType = StringUtil.H(type, column.DataSourceType.IndexOf(".Edm.") + 1, column.DataSourceType.Length);
        }

        if (column.DataSourceType.Equals("Edm.Boolean"))
        {
          column.SystemType = "boolean";
        }
        else if (column.DataSourceType.Equals("Edm.DateTime") || column.DataSourceType.Equals("Edm.DateTimeOffset"))
        {
          column.SystemType = "datetime";
        }
        else if (column.DataSourceType.Equals("Edm.Time") || column.DataSourceType.Equals("Edm.TimeOfDay"))
        {
          column.SystemType = "time";
        }
        else if (column.DataSourceType.Equals("Edm.Double") || column.DataSourceType.Equals("Edm.Single"))
        {
          column.SystemType = "double";
        }
        else if (column.DataSourceType.Equals("Edm.Decimal"))
        {
          column.SystemType = "decimal";
        }
        else if (column.DataSourceType.Equals("Edm.Byte") || column.DataSourceType.Equals("Edm.SByte") || column.DataSourceType.Equals("Edm.Int16") || column.DataSourceType.Equals("Edm.Int32"))
        {
          column.SystemType = "int";
        }
        else if (column.DataSourceType.Equals("Edm.Int64"))
        {
          column.SystemType = "long";
        }
        else
        {
          column.SystemType = "string";
        }

        // IsNullable holds the property_iskey flag here, not nullability. AddColumn publishes it
        // as "other:internalkey", and BuildKeyClause reads that value to decide which columns form
        // the key.
        column.IsNullable = PayloadUtil.G(record.w("property_iskey", i), false);

        // When Id URLs are in use, the synthetic Id column is the only key, so no real property is
        // marked IsKey.
        if (UseIdUrl)
        {
          column.IsKey = false;
        }
        else
        {
          column.IsKey = column.IsNullable;
        }

        column.Description = "This field is dynamic and maps to the OData column with the same name.";
        column.IsHidden = PayloadUtil.G(record.w("property_required", i), false);
        column.Category = record.P("entityname");
        column.SchemaNamespace = record.P("schemanamespace");
        column.IsCollection = PayloadUtil.G(record.w("property_iscollection", i), false);
        column.Comment = record.w("property_members", i);
        column.Initialize(navNames, navEntitySets, navIsCollection);
        column.Source = version;
        column.Precision = record.w("property_otherattrnames", i);
        column.Scale = record.w("property_otherattrvalues", i);
        if (references.ContainsKey(record.w("property_name", i)))
        {
          column.Flags = (string)references.r(record.w("property_name", i));
        }

        // The size priority is: the connection columnsize override, then a numeric MaxLength, then
        // defaultcolumnsize, then fixed widths for time (60) and guid (36). If none of these
        // applies, DisplayName stays null and AddColumn writes "".
        if (columnSize != null && !columnSize.Equals(""))
        {
          column.DisplayName = columnSize;
        }
        else if (!PayloadUtil.IB(record.w("property_maxlength", i)) && PayloadUtil.IO(record.w("property_maxlength", i)))
        {
          column.DisplayName = record.w("property_maxlength", i);
        }
        else if (defaultColumnSize != null && !defaultColumnSize.Equals(""))
        {
          column.DisplayName = defaultColumnSize ?? "";
        }
        else if (column.DataSourceType.Equals("Edm.Time") || column.DataSourceType.Equals("Edm.TimeOfDay"))
        {
          column.DisplayName = "60";
        }
        else if (column.DataSourceType.Equals("Edm.Guid"))
        {
          column.DisplayName = "36";
        }
        AddColumn(column);
      }

      // Navigation columns are prefixed with "Linked" so they cannot collide with plain property
      // names. The entity set and collection flag are carried in Prefix and Label so that
      // LoadEntityMetadata can rebuild the link target.
      for (int i = 1; i < record.r("navigationproperty_entityset") + 1; i++)
      {
        ColumnDefinition column = new ColumnDefinition();
        column.Format = record.w("navigationproperty_name", i);
        column.ColumnName = column.Format;
        column.ColumnName = "Linked" + PayloadUtil.S(column.ColumnName, ".", "_");
        column.ColumnName = MakeUniqueName(column.ColumnName);
        column.DataSourceType = record.w("navigationproperty_type", i);
        column.SystemType = "string";
        column.Description = "This field is dynamic and maps to the OData column with the same name.";
        column.Category = record.P("entityname");
        column.SchemaNamespace = record.P("schemanamespace");
        column.IsGenerated = true;
        column.Source = version;
        column.DisplayName = "10000";
        column.Prefix = record.w("navigationproperty_entityset", i);
        column.Label = record.w("navigationproperty_iscollection", i);
        AddColumn(column);
      }

      if (!PayloadUtil.IB(connection.WZ("pseudocolumns")))
      {
        // "*=*" adds the fixed set of pseudo-columns. A pseudo-column is skipped when a real
        // column already uses its lowercase name.
        if (connection.WZ("pseudocolumns").Equals("*=*"))
        {
          ColumnDefinition pseudoColumn;
          if (!UsedNames.Contains("filter"))
          {
            pseudoColumn = CreatePseudoColumn("MelmeTro.Filter", record.P("entityname"), record.P("schemanamespace"), version, navNames, navEntitySets, navIsCollection);
            pseudoColumn.Description = "An optional custom filter that can be used instead of the one generated from the Query. Only used when selecting data.";
            AddColumn(pseudoColumn);
          }
          if (!UsedNames.Contains("directurl"))
          {
            pseudoColumn = CreatePseudoColumn("MelmeTro.DirectURL", record.P("entityname"), record.P("schemanamespace"), version, navNames, navEntitySets, navIsCollection);
            pseudoColumn.Description = "A direct URL to get data from. Overrides all other inputs other than InlineData and gets data from this URL during a SELECT.";
            AddColumn(pseudoColumn);
          }
          if (!UsedNames.Contains("httpmethod"))
          {
            pseudoColumn = CreatePseudoColumn("HTTPMethod", record.P("entityname"), record.P("schemanamespace"), version, navNames, navEntitySets, navIsCollection);
            pseudoColumn.Description = "The http method to use when executing this request. It is an override for unique circumstances and should not normally need to be set.";
            AddColumn(pseudoColumn);
          }
          if (!UsedNames.Contains("urltype"))
          {
            pseudoColumn = CreatePseudoColumn("URLType", record.P("entityname"), record.P("schemanamespace"), version, navNames, navEntitySets, navIsCollection);
            pseudoColumn.Description = "The type of url being submitted when specifying the directurl. In general this should never be specified.";
            AddColumn(pseudoColumn);
          }
        }
        else
        {
          string[] pseudoColumns = PayloadUtil.Xo(connection.WZ("pseudocolumns"), ",");
          foreach (string pseudoName in pseudoColumns)
          {
            if (UsedNames.Contains(pseudoName.ToLower()))
            {
              continue;
            }
            ColumnDefinition pseudoColumn = CreatePseudoColumn(pseudoName, record.P("entityname"), record.P("schemanamespace"), version, navNames, navEntitySets, navIsCollection);
            pseudoColumn.Description = "The pseudo-column " + pseudoName + " available for inputs only.";
            AddColumn(pseudoColumn);
          }
        }
      }
    }

    private ColumnDefinition CreatePseudoColumn(string name, string entityName, string schemaNamespace, string version, string navNames, string navEntitySets, string navIsCollection)
    {
      ColumnDefinition column = new ColumnDefinition();
      column.Format = "MelmeTro." + name;
      column.ColumnName = name;
      column.DataSourceType = "String";
      column.SystemType = "string";
      column.IsReadOnly = true;
      column.Category = entityName;
      column.SchemaNamespace = schemaNamespace;
      column.Source = version;
      column.DisplayName = "";
      column.Initialize(navNames, navEntitySets, navIsCollection);
      return column;
    }

    private void AddColumn(ColumnDefinition column)
    {
      Engine.ML("ColumnName", column.ColumnName);
      Engine.ML("other:int_ColumnName", column.Format);

      Engine.ML("other:DataSourceDataType", column.DataSourceType);
      Engine.ML("SystemDataType", column.SystemType);
      Engine.ML("IsKey", string.Concat(column.IsKey));
      // The "IsNullable" output is filled from IsNavigation, and "other:internalkey" is filled
      // from IsNullable. BuildColumnMetadata loads these fields in that crossed way: IsNavigation
      // holds the nullable flag and IsNullable holds the property_iskey flag. The two assignments
      // must change together.
      Engine.ML("IsNullable", string.Concat(column.IsNavigation));
      Engine.ML("other:internalkey", string.Concat(column.IsNullable));
      // "other:isnavigation" comes from IsGenerated, which is set only for columns built from
      // navigation properties. LoadEntityMetadata reads this value back into IsGenerated.
      Engine.ML("other:isnavigation", string.Concat(column.IsGenerated));
      Engine.ML("other:navigationentityset", column.Prefix ?? "");
      Engine.ML("IsReadOnly", string.Concat(column.IsReadOnly));
      Engine.ML("Description", column.Description);
      Engine.ML("References", column.Flags ?? "");
      Engine.ML("Required", string.Concat(column.IsHidden));
      Engine.ML("EntityName", column.Category);
      Engine.ML("SchemaNamespace", column.SchemaNamespace);
      Engine.ML("navtables", column.EntitySet);
      Engine.ML("navtargets", column.EntityName);
      Engine.ML("naviscollection", column.Label);
      Engine.ML("other:detected_odata_version", column.Source);
      Engine.ML("values", column.Comment);
      Engine.ML("ColumnSize", column.DisplayName ?? "");

      // Precision and Scale hold parallel comma lists of extra attribute names and values. Each
      // pair is written as an "x:"-prefixed output.
      if (!PayloadUtil.IB(column.Precision))
      {
        string[] attrNames = PayloadUtil.Xo(column.Precision, ",");
        string[] attrValues = PayloadUtil.Xo(column.Scale, ",");
        for (int i = 0; i < attrNames.Length; i++)
        {
          Engine.ML("x:" + attrNames[i], attrValues[i]);
        }
      }
      // Tg ends the current output row. The lowercase name is recorded afterwards so that later
      // columns in the metadata pass get distinct names.
      Engine.Tg();
      UsedNames.Add(column.ColumnName.ToLower());
    }

    /// <summary>
    /// Names are compared case-insensitively. The first repeat gets suffix 2: "Name", "name"
    /// becomes "Name", "name2".
    /// </summary>
    private string MakeUniqueName(string name)
    {
      if (UsedNames.Contains(name.ToLower()))
      {
        int suffix = 2;
        while (UsedNames.Contains(name.ToLower() + suffix))
        {
          suffix++;
        }
        name += suffix;
      }
      return name;
    }

    /// <summary>
    /// Gets a direct url that contains a value based on the passed in parameters.
    /// </summary>
    /// <param name="dataType">The OData data type of the value.</param>
    /// <param name="value">The value used to construct the id url.</param>
    /// <param name="version">The detected OData version of the source.</param>
    /// <param name="hrefString">The table whose url the value is appended to.</param>
    protected internal string BuildEntityUrl(string dataType, string value, double version, string hrefString)
    {
      // BuildEntityUrl indexes rows[0] without checking the length, so the table lookup must
      // return at least one row.
      value = FormatLiteral(dataType, value, version);

      ConnectionInfo[] rows = QueryColumnDefinitions(Connection, hrefString, QueryParams);
      string idurl = rows[0].WZ("tablehref");

      idurl = idurl + "(" + value + ")";

      string directurl = idurl;

      return directurl;
    }

    /// <summary>
    /// Creates the value for any of the columns with UseDataNameAsId or MergeToExistingId.
    /// </summary>
    /// <param name="columns">Descriptions about columns in the table.</param>
    /// <param name="row">The row that contains data about the entity.</param>
    /// <param name="tableUrl">The tableurl will be appended if this is the first parameter.</param>
    /// <param name="version">The detected version of OData.</param>
    protected internal string BuildEntityKey(NameList columns, object row, string tableUrl, double version)
    {
      DataRecord dr = null;
      if (row is DataRecord)
      {
        dr = (DataRecord)row;
      }
      else
      {
        dr = ((EntityWrapper)row).t();
      }

      //relative url to create.

      string url = "";

      ConnectionService service = (ConnectionService)Engine.Wn("language.service");
      ConnectionInfo connection = service.TL("_connection");

      ConnectionInfo query = service.TL("_query");

      // With Id URLs, the key is the entity's stored id. Otherwise it is built from the key
      // columns as tableUrl(k1=v1,k2=v2).
      if (UseIdUrl)
      {
        url = dr.P("id");
      }
      else
      {
        KeyEnumerator ids = columns.q();
        while (ids.WJ())
        {
          ColumnDefinition c = (ColumnDefinition)ids.Wy();
          if (!c.IsKey)
          {
            continue;
          }

          string colname = c.ServerColumnName;

          if (PayloadUtil.IB(colname))
          {
            colname = c.ColumnName;
          }

          string datatype = c.DataSourceType;

          if (PayloadUtil.IB(datatype))
          {
            datatype = ToEdmTypeName(c.SystemType);
          }

          string value = dr.P(colname);

          // Synthetic "MelmeTro." columns and empty values never take part in the key.
          if (colname.StartsWith("MelmeTro.") || PayloadUtil.IB(value))
          {
            continue;
          }

          //handle single quote characters with 2 single quotes
          value = FormatLiteral(datatype, value, version);

          if (url.Equals(""))
          {
            url = tableUrl;
            // The first key column opens the parenthesis after the table URL, and later columns
            // are joined with commas. For example, two keys give People(A=1,B='x').
            url = url + "(" + PayloadUtil.IW(colname) + "=" + value;
          }
          else
          {
            url = url + "," + PayloadUtil.IW(colname) + "=" + value;
          }
        }

        // The closing parenthesis is added only if at least one key part was written. With no
        // usable keys the result stays empty.
        if (!PayloadUtil.IB(url))
        {
          url += ")";
        }
      }
      return url;
    }

    /// <summary>
    /// Gets a direct url that contains a value based on the passed in parameters.
    /// </summary>
    /// <param name="wantsJson">Should we generate the url based on Json rules.</param>
    /// <param name="query">The query that we should look for Id in.</param>
    /// <returns></returns>
    protected internal string ResolveRecordId(bool wantsJson, ConnectionInfo query)
    {
      string id = "";

      ConnectionService service = (ConnectionService)Engine.Wn("language.service");
      ConnectionInfo connection = service.TL("_connection");
      ConnectionInfo currentQuery = service.TL("_query");

      //figure out what table we're referencing, if it's the current table, use id else try to find a primary key that we can use.
      if (currentQuery != null && !currentQuery.WZ("table").StartsWith("sys_"))
      {
        string table = currentQuery.WZ("table");
        //if this is a PostStream then the ids are the relative url, otherwise use the id column.
        if (UseIdUrl && !wantsJson)
        {
          id = Engine.TJ("id");
        }
        else if (!PayloadUtil.IB(table))
        {
          id = BuildKeyClause(wantsJson, query, table);
        }
      }

      return id;
    }


    /// <summary>
    /// Gets a direct url that contains a value based on the passed in parameters.
    /// </summary>
    /// <param name="wantsJson">Should we generate the url based on json rules.</param>
    /// <param name="query">the query that we should look for Id in.</param>
    /// <param name="table">the table that we are looking for pk columns in.</param>
    /// <returns></returns>
    protected internal string BuildKeyClause(bool wantsJson, ConnectionInfo query, string table)
    {
      //create who string
      string key = "";

      // Version 3 is the default until the first column row reports a detected version.
      double version = 3;

      ConnectionService service = (ConnectionService)Engine.Wn("language.service");
      ConnectionInfo connection = service.TL("_connection");

      //if this is a lookup we just return ID, otherwise we search target data
      if (UseIdUrl && !wantsJson)
      {
        key = query.WZ("id");
      }
      else
      {
        //this will be what is in the FROM clause for the odata request. If mergetoprimarykey is set it will simply be the table name, otherwise it will be the collection
        string tableUrl = "";
        //first get the full path to the post based on the path passed in
        ConnectionInfo[] tables = QueryColumnDefinitions(connection, table, QueryParams);
        if (tables.Length > 0)
        {
          ConnectionInfo tableRow = tables[0];
          tableUrl = tableRow.WZ("tablehref");
          // If the metadata has no href, the table name is appended to BaseUrl instead.
          if (PayloadUtil.IB(tableUrl))
          {
            //we'll use the table name from the metadata
            tableUrl = this.BaseUrl + tableRow.WZ("TableName");
          }
        }

        ConnectionInfo[] columns = QueryTableDefinitions(connection, table, QueryParams);

        for (int i = 0; i < columns.Length; i++)
        {
          ConnectionInfo column = columns[i];

          if (i == 0)
          {
            version = PayloadUtil.t(column.WZ("other:detected_odata_version"), 3);
          }

          //use the datatype to determine if we need quotes, datetime formats, etc
          bool isKey = PayloadUtil.G(column.WZ("other:internalkey"), false);
          string columnName = column.WZ("other:int_ColumnName");
          if (PayloadUtil.IB(columnName))
          {
            columnName = column.WZ("columnname");
          }

          string dataType = column.WZ("other:DataSourceDataType");
          if (PayloadUtil.IB(dataType))
          {
            dataType = ToEdmTypeName(column.WZ("systemdatatype"));
          }

          //get the value for the column
          string value = query.WZ(columnName);
          // JSON rows hold their values under "properties:"-prefixed names.
          if (wantsJson)
          {
            value = query.WZ("properties:" + columnName);
          }

          if (isKey && !PayloadUtil.IB(value))
          {
            value = FormatLiteral(dataType, value, version);

            if (key.Equals(""))
            {
              key = tableUrl;
              key = key + "(" + PayloadUtil.IW(columnName) + "=" + value;
            }
            else
            {
              key = key + "," + PayloadUtil.IW(columnName) + "=" + value;
            }
          }
        }

        if (!PayloadUtil.IB(key))
        {
          key += ")";
        }
      }
      return key;
    }

    /// <summary>
    /// Takes a Literal Value and returns whether or not it needs SQL formatting or not.
    /// </summary>
    /// <param name="dataType">The column type from the returned table</param>
    /// <param name="value">the value that needs evaluation</param>
    /// <param name="version">detected_odata version</param>
    /// <returns>String value ready to be added to a query</returns>
    protected internal string FormatLiteral(string dataType, string value, double version)
    {
      // The dataType is matched in lower case, whatever case the caller passes.
      dataType = dataType.ToLower();
      if (version >= 4)
      {
        if (dataType.Equals("edm.date"))
        {
          if (!PayloadUtil.IB(value))
          {
            value = decoder.l(value).Iw(DateFormat);
          }
        }
        else if (dataType.Equals("edm.datetimeoffset"))
        {
          if (!PayloadUtil.IB(value))
          {
            value = decoder.l(value).Iw(DateTimeFormat);
          }
        }
        else if (dataType.Equals("edm.timeofday"))
        {
          if (!PayloadUtil.IB(value))
          {
            value = decoder.l(value).Iw(TimeFormat);
          }
        }
        else if (dataType.Equals("edm.binary"))
        {
          value = "binary'" + value + "'";
        }
        else if (dataType.Equals("edm.duration"))
        {
          value = "duration'" + value + "'";
        }
        else if (dataType.Equals("edm.string"))
        {
          value = "'" + PayloadUtil.IW(value) + "'";
        }
      }
      else
      {
        // Below version 4, literals carry type prefixes or suffixes. For example, 5 as edm.int64
        // becomes "5l", and a string becomes 'x' with IW applied.
        if (dataType.Equals("edm.datetime"))
        {
          if (!PayloadUtil.IB(value))
          {
            value = "datetime'" + decoder.l(value).Iw(DateTimeFormat) + "'";
          }
        }
        else if (dataType.Equals("edm.datetimeoffset"))
        {
          if (!PayloadUtil.IB(value))
          {
            value = "datetimeoffset'" + decoder.l(value).Iw(DateTimeFormat) + "'";
          }
        }
        else if (dataType.Equals("edm.time"))
        {
          if (!PayloadUtil.IB(value))
          {
            value = "time'" + decoder.l(value).Iw(TimeFormat) + "'";
          }
        }
        else if (dataType.Equals("edm.guid"))
        {
          value = "guid'" + value + "'";
        }
        else if (dataType.Equals("edm.int64"))
        {
          value += "l";
        }
        else if (dataType.Equals("edm.decimal"))
        {
          value += "m";
        }
        else if (dataType.Equals("edm.double"))
        {
          value += "d";
        }
        else if (dataType.Equals("edm.single") || dataType.Equals("edm.float"))
        {
          value += "f";
        }
        else if (dataType.Equals("edm.binary"))
        {
          value = "X'" + PayloadUtil.IW(value) + "'";
        }
        else if (dataType.StartsWith("edm.geography"))
        {
          value = "geography'" + PayloadUtil.IW(value) + "'";
        }
        else if (dataType.Equals("edm.string"))
        {
          value = "'" + PayloadUtil.IW(value) + "'";
        }
      }
      return value;
    }

    /// <summary>
    /// Goes through the parent ODataGetResponse and adds columns and rows to the Rows Array.
    /// </summary>
    public void ProcessAllRecords()
    {
      ProcessRecordsPage(0, 0);
    }
    /// <summary>
    /// Goes through the parent ODataGetResponse and adds columns and rows to the Rows Array.
    /// </summary>
    /// <param name="count">How many rows have we iterated.</param>
    /// <param name="limit">If we pass a limit to handle the iteration here.</param>
    public void ProcessRecordsPage(int count, int limit)
    {
      ConnectionService service = (ConnectionService)Engine.Wn("language.service");
      ConnectionInfo connection = service.TL("_connection");
      //Go through each of the nodes in the feeds
      for (int k = 0; k < this.EntityRecords.m(); k++)
      {
        DataRecord dr = (DataRecord)this.EntityRecords.B(k);

        ObjectList pc = dr.X("entry:*");

        for (int i = 0; i < pc.m(); i++)
        {
          string name = (string)pc.o(i);
          // Only the entry id (when Id URLs are in use), inline entries, and the etag become
          // columns out of the entry fields.
          if (!name.StartsWith("entry:"))
          {
            continue;
          }
          //if the field starts with entry:inline. we add a _ to the columnname to make it easier to work with the data.
          if (UseIdUrl && name.Equals("entry:id") || name.StartsWith("entry:inline"))
          {
            string columnname = PayloadUtil.S(name, "entry:", "");
            AddUniqueColumn(columnname, dr.w(name, 1));
          }
          //if we're using etags add them as a column
          else if (name.Equals("entry:entry_etag"))
          {
            // "entry:entry_etag" is output as the column "etag".
            string columnname = PayloadUtil.S(name, "entry:entry_", "");
            AddUniqueColumn(columnname, dr.w(name, 1));
          }
        }

        //now go through all of the properties that define the data
        pc = dr.X("properties:*");

        for (int i = 0; i < pc.m(); i++)
        {
          string name = (string)pc.o(i);
          if (name.StartsWith("properties:"))
          {
            string columnname = PayloadUtil.S(name, "properties:", "");
            AddUniqueColumn(columnname, dr.w(name, 1));
          }
        }

        //now go through all of the odata columns to see if we find any special columns
        pc = dr.X("odata:*");
        for (int i = 0; i < pc.m(); i++)
        {
          string name = (string)pc.o(i);
          string columnname = PayloadUtil.S(name, "odata:", "");

          AddUniqueColumn(columnname, dr.w(name, 1));
        }

        //now go through all of the unknown columns
        pc = dr.X("x:*");
        for (int i = 0; i < pc.m(); i++)
        {
          string name = (string)pc.o(i);
          string columnname = PayloadUtil.S(name, "x:", "");

          AddUniqueColumn(columnname, dr.w(name, 1));
        }

        //now go through all of the oauth columns
        ObjectList oa = dr.X("oauth:*");
        for (int i = 0; i < oa.m(); i++)
        {
          string name = (string)oa.o(i);
          string columnname = PayloadUtil.S(name, "oauth:", "");

          AddUniqueColumn(columnname, dr.w(name, 1));
        }

        //check to see if the opendata feed has a count of the rows matching the query
        string wf = dr.P("odata:count");
        if (!PayloadUtil.IB(wf))
        {
          AddUniqueColumn("count", wf);
        }

        //add the count now an increment
        count++;
        //if there's a nextpage add it
        if (!(PayloadUtil.IB(dr.w("meta:nextpage", 1)) || count >= limit && limit > 0))
        {
          AddUniqueColumn("rows@next", PrefixNextLink ? count + "|" + dr.w("meta:nextpage", 1) : dr.w("meta:nextpage", 1));
        }

        //if we've hit the limit, break
        if (!(count > limit && limit > 0))
        {
          Engine.Tg();
          UsedNames.Clear();
        }
      }
    }

    protected internal void AddPrefixedColumn(string prefix, string name, string value)
    {
      if (!PayloadUtil.IB(prefix))
      {
        AddUniqueColumn(prefix + "_" + name, value);
      }
      else
      {
        AddUniqueColumn(name, value);
      }
    }

    /// <summary>
    /// Adds a column to metadata
    /// </summary>
    /// <param name="name">The name of the column</param>
    /// <param name="value">The value of the column</param>
    protected internal void AddUniqueColumn(string name, string value)
    {
      // Uses the same case-insensitive suffixing as MakeUniqueName, so a second "id" becomes
      // "id2".
      if (UsedNames.Contains(name.ToLower()))
      {
        int suffix = 2;
        while (UsedNames.Contains(name.ToLower() + suffix))
        {
          suffix++;
        }
        name += suffix;
      }
      UsedNames.Add(name.ToLower());
      Engine.ML(name, value);
    }

    public ObjectList CopyList(ObjectList source)
    {
      ObjectList copy = new ObjectList();

      for (int i = 0; i < source.m(); i++)
      {
        copy.Add(source.o(i));
      }

      return copy;
    }

    /// <summary>
    /// Takes the Dataname and Converts it to an OData Edm Data Type.
    /// </summary>
    /// <param name="dataType">The ADO .NET data type name</param>
    /// <returns>The OData Edm Type</returns>
    /// <remarks>dataname should be from the following list:
    /// String
    /// Double
    /// Decimal
    /// Boolean
    /// Date
    /// Time
    /// DateTime
    /// Integer
    /// Long
    /// </remarks>
    public static string ToEdmTypeName(string dataType)
    {
      // Null or empty input is returned as is. Any unrecognised name maps to Edm.String.
      if (!PayloadUtil.IB(dataType))
      {
        dataType = dataType.ToLower();

        if (dataType.Equals("double"))
        {
          dataType = "Edm.Double";
        }
        else if (dataType.Equals("decimal"))
        {
          dataType = "Edm.Decimal";
        }
        else if (dataType.Equals("boolean"))
        {
          dataType = "Edm.Boolean";
        }
        else if (dataType.Equals("time"))
        {
          dataType = "Edm.Time";
        }
        else if (dataType.Equals("datetime") || dataType.Equals("date"))
        {
          dataType = "Edm.DateTime";
        }
        else if (dataType.Equals("integer") || dataType.Equals("int"))
        {
          dataType = "Edm.Int32";
        }
        else if (dataType.Equals("long"))
        {
          dataType = "Edm.Int64";
        }
        else
        {
          dataType = "Edm.String";
        }
      }

      return dataType;
    }

    protected internal string BuildJsonEntry(ObjectList values, NameList complexTypes, double version, string schemaNamespace, string entityName, string id, string indent)
    {
      DescriptionBuilder builder = new DescriptionBuilder();
      builder.gL(indent + "  \"@odata.type\": " + PayloadUtil.IL("#" + schemaNamespace + "." + entityName));

      if (!PayloadUtil.IB(id))
      {
        builder.gL(",\r\n" + indent + "  \"@odata.id\": " + PayloadUtil.IL(id));
      }

      ObjectList links = new ObjectList();
      for (int i = 0; i < values.m(); i++)
      {
        ColumnDefinition column = (ColumnDefinition)values.o(i);
        // Navigation columns become link payloads, not properties, and only when they carry a
        // value in Owner.
        if (column.IsGenerated)
        {
          if (!PayloadUtil.IB(column.Owner))
          {
            links.Add(column);
          }
        }
        else if (column.IsCollection)
        {
          // Collection values are written raw, so Owner must already be valid JSON.
          builder.gL(",\r\n  " + indent + "\"" + column.ColumnName + "\": " + column.Owner);
        }
        else
        {
          //add the convert value
          string rowvalue = ToJsonProperty(column, "  ");

          //set the value in the node
          builder.gL(",\r\n" + indent + rowvalue);
        }
      }

      KeyEnumerator keys = complexTypes.i();
      while (keys.WJ())
      {
        string key = (string)keys.Wy();

        ColumnDefinition complexType = (ColumnDefinition)complexTypes.r(key);

        // A complex type with members becomes a nested object. Without members, its Owner value is
        // written raw as the property value.
        if (complexType.Properties.P() > 0)
        {
          KeyEnumerator members = complexType.Properties.i();
          builder.gL(",\r\n  " + indent + "\"" + complexType.ColumnName + "\": {\r\n");
          int position = 1;
          while (members.WJ())
          {
            if (position > 1)
            {
              builder.gL(",\r\n" + indent);
            }

            string member = (string)members.Wy();

            //get the odata column
            ColumnDefinition memberColumn = (ColumnDefinition)complexType.Properties.r(member);
            memberColumn.ServerColumnName = memberColumn.ColumnName;

            //add the convert value
            string rowvalue = ToJsonProperty(memberColumn, indent + "    ");

            //set the value in the node
            builder.gL(rowvalue);

            position++;
          }

          //set the value in the node
          builder.gL("\r\n" + indent + "  }\r\n");
        }
        else
        {
          //get the odata column
          ColumnDefinition valueColumn = (ColumnDefinition)complexTypes.r(key);

          //set the value in the node
          builder.gL(",\r\n  " + indent + "\"" + valueColumn.ColumnName + "\": " + valueColumn.Owner + "\r\n");
        }
      }

      string linkPayload = this.BuildPayloadBatch(links, "json", "  ");

      // Linked-entity JSON is appended after a comma only when there is any.
      string entry = indent + "{\r\n" + builder.ToString() + (PayloadUtil.IB(linkPayload) ? "" : ",\r\n" + linkPayload) + "\r\n" + indent + "}";

      return entry;
    }

    protected internal string BuildXmlEntry(ObjectList values, NameList complexTypes, double version, string schemaNamespace, string entityName, string id, string indent)
    {
      DescriptionBuilder builder = new DescriptionBuilder();

      ObjectList links = new ObjectList();
      for (int i = 0; i < values.m(); i++)
      {
        ColumnDefinition column = (ColumnDefinition)values.o(i);
        if (column.IsGenerated)
        {
          if (!PayloadUtil.IB(column.Owner))
          {
            links.Add(column);
          }
        }
        else if (column.IsCollection)
        {
          builder.gL(column.Owner + "\r\n");
        }
        else
        {
          //add the convert value
          string rowvalue = ToXmlProperty(column, indent + "      ");

          //set the value in the node
          builder.gL(rowvalue);
        }
      }

      KeyEnumerator keys = complexTypes.i();
      while (keys.WJ())
      {
        string key = (string)keys.Wy();

        ColumnDefinition complexType = (ColumnDefinition)complexTypes.r(key);

        if (complexType.Properties.P() > 0)
        {
          KeyEnumerator members = complexType.Properties.i();
          builder.gL(indent + "      <d:" + complexType.ColumnName + " m:type=\"" + (version >= 4 ? "#" : "") + complexType.DataSourceType + "\">\r\n");
          while (members.WJ())
          {
            string member = (string)members.Wy();

            //get the odata column
            ColumnDefinition memberColumn = (ColumnDefinition)complexType.Properties.r(member);
            memberColumn.ServerColumnName = memberColumn.ColumnName;

            //add the convert value
            string rowvalue = ToXmlProperty(memberColumn, "        ");

            //set the value in the node
            builder.gL(rowvalue);
          }

          //set the value in the node
          builder.gL(indent + "      </d:" + complexType.ColumnName + ">\r\n");
        }
        else
        {
          //get the odata column
          ColumnDefinition valueColumn = (ColumnDefinition)complexTypes.r(key);

          //set the value in the node
          builder.gL(indent + "      <d:" + valueColumn.ColumnName + " m:type=\"" + (version >= 4 ? "#" : "") + valueColumn.DataSourceType + "\">");
          builder.gL(valueColumn.Owner);
          builder.gL(indent + "</d:" + valueColumn.ColumnName + ">\r\n");
        }
      }

      string dataattr = ODataNamespace;

      // Below version 4, the other namespace constant is used for the d:, m: and scheme URIs.
      if (version < 4)
      {
        dataattr = ODataV4Namespace;
      }

      string linkr = this.BuildPayloadBatch(links, "application/atom+xml", "  ");

      // Returns a complete Atom entry. The data and metadata namespace prefixes come from
      // dataattr, and version 4 appends "/data" to the data namespace. The id element is written
      // only when id is non-empty. Link elements for linked entities go before the content
      // element, and the collected property elements go inside m:properties.
      return indent + "<entry xmlns:d=\"" + dataattr + (version >= 4 ? "/data" : "") + "\"\r\n" + indent + "  xmlns:m=\"" + dataattr + "/metadata\"\r\n" + indent + "  xmlns=\"http://www.w3.org/2005/Atom\">\r\n" + (PayloadUtil.IB(id) ? "" : indent + "  <id>" + id + "</id>\r\n") + indent + "  <category scheme=\"" + dataattr + "/scheme\" term=\"" + PayloadUtil.Is(schemaNamespace + "." + entityName) + "\"/>\r\n" + linkr + indent + "  <content type=\"application/xml\">\r\n" + indent + "    <m:properties>\r\n" + builder + indent + "    </m:properties>\r\n" + indent + "  </content>\r\n" + indent + "</entry>";
    }

    protected internal string BuildPayloadBatch(ObjectList links, string contentType, string indent)
    {
      DescriptionBuilder builder = new DescriptionBuilder();
      for (int i = 0; i < links.m(); i++)
      {
        ColumnDefinition link = (ColumnDefinition)links.o(i);
        DataSourceTable table = new DataSourceTable(Engine);
        ConnectionInfo[] rows = new ConnectionInfo[1];

        // A link value that starts with <, [ or {, or that contains "#temp" after its first
        // character, is read as inline data. Otherwise it is treated as a reference to an existing
        // entity.
        if (link.Owner.ToLower().IndexOf("#temp") > 0 || link.Owner.IndexOf('<') == 0 || link.Owner.IndexOf('[') == 0 || link.Owner.IndexOf('{') == 0)
        {
          rows = table.U(link.Owner, link.ColumnName, link.ServerColumnName, true, true);
          table.K(link.Owner);
        }
        else if (UseIdUrl)
        {
          //determine id of the to-many side based on the value specified
          ConnectionInfo linkrow = Engine.TW();
          rows[0] = linkrow;

          // A bare key value is turned into a full entity URL using the target entity set. A value
          // that is already an http or https URL is used as is.
          if (link.Owner.ToLower().IndexOf("http://") != 0 && link.Owner.ToLower().IndexOf("https://") != 0)
          {
            link.Owner = BuildEntityUrl(link.DataSourceType, link.Owner, PayloadUtil.t(link.Source, 3), link.Prefix);
          }

          //set the id value in the odata column
          linkrow.kg("id", link.Owner);
        }
        else
        {
          throw new InvalidLinkException("UseIdUrl must be set to true in order to link to an existing record on insert or update.");
        }

        string payload = BuildCollectionPayload(link.Prefix, Engine, rows, link.ServerColumnName, PayloadUtil.G(link.Label, false), contentType, indent);
        // JSON link payloads are separated by commas, and XML ones by newlines.
        if (builder.u() > 0 && contentType.Contains("json"))
        {
          builder.gL(",\r\n");
        }
        builder.gL(payload + (contentType.Contains("xml") ? "\r\n" : ""));
      }

      string forret = builder.ToString();

      return forret;
    }

    protected internal void CollectComplexTypes(ObjectList values, NameList complexTypes, ConnectionInfo row, NameList columns, string[] names)
    {
      foreach (string name in names)
      {
        // A name with a null value is skipped. An empty string is kept and later written as null.
        string value = row.kW(name, 0);
        if (value == null)
        {
          continue;
        }

        if (!columns.ContainsKey(name.ToLower()))
        {
          continue;
        }

        ColumnDefinition source = (ColumnDefinition)columns.r(name.ToLower());

        ColumnDefinition column = new ColumnDefinition();

        source.CopyTo(column);

        //set the new value
        column.Owner = value;

        //create the node
        string dataType = column.DataSourceType;
        string odataName = column.ServerColumnName;

        //if this is an array we're worried about
        if (column.IsCollection)
        {
          values.Add(column);
        }
        //if the data type doesn't start with the ado.net data type name AND there's a . in the name that means we need to create the name as a complex type
        else if (dataType.IndexOf("Edm.") != 0 && odataName.IndexOf(".") > 0)
        {
          string prefix = StringUtil.H(dataType, 0, dataType.IndexOf("Edm."));

          //create the complex type
          ColumnDefinition complexType = new ColumnDefinition();

          if (odataName.StartsWith(prefix))
          {
            string mvalue = StringUtil.o(odataName, prefix.Length);
            column.ColumnName = StringUtil.o(mvalue, mvalue.IndexOf(".") + 1);
            complexType.ColumnName = StringUtil.H(mvalue, 0, mvalue.IndexOf("."));
          }
          else
          {
            column.ColumnName = StringUtil.o(odataName, odataName.IndexOf(".") + 1);
            complexType.ColumnName = StringUtil.H(odataName, 0, odataName.IndexOf("."));
          }

          //setup the complex type data type
          column.DataSourceType = StringUtil.o(dataType, dataType.IndexOf("Edm."));

          //see if the column already exists before we add it again
          if (complexTypes.ContainsKey(complexType.ColumnName))
          {
            //make sure the key doesn't exist
            if (((ColumnDefinition)complexTypes.r(complexType.ColumnName)).Properties.ContainsKey(column.ColumnName))
            {
              throw LocalizedMessages.CreateException("ADO Core", "The Complex Type is invalid.", new object[0]);
            }
            ((ColumnDefinition)complexTypes.r(complexType.ColumnName)).Properties.Y(column.ColumnName, column);
          }
          else
          {
            //setup the complex column
            complexType.DataSourceType = StringUtil.H(dataType, 0, dataType.IndexOf("Edm.") - 1);

            complexType.Properties.Y(column.ColumnName, column);

            //add it to the complextype array
            complexTypes.Y(complexType.ColumnName, complexType);
          }
        }
        //make sure this is the aggregate object otherwise add it to the primitive object
        else if (dataType.IndexOf("Edm.") > 0)
        {
          //we know the odata name, we need to set the ado.net name.
          column.ColumnName = odataName;

          //setup the complex type data type
          column.DataSourceType = StringUtil.H(dataType, 0, dataType.IndexOf(".Edm."));

          complexTypes.Y(column.ColumnName, column);
        }
        else
        {
          values.Add(column);
        }
      }
    }

    /// <summary>
    /// Converts the specified column to JSON.
    /// </summary>
    /// <param name="column">The column with its value.</param>
    /// <param name="indent">The indentation to prepend.</param>
    /// <returns></returns>
    private string ToJsonProperty(ColumnDefinition column, string indent)
    {
      DescriptionBuilder builder = new DescriptionBuilder();
      string type = column.DataSourceType;

      if (column.Owner.Equals(""))
      {
        builder.gL(indent + PayloadUtil.IL(column.ServerColumnName) + ": null");
      }
      else if (type.Equals("Edm.DateTime") || type.Equals("Edm.DateTimeOffset"))
      {
        builder.gL(indent + PayloadUtil.IL(column.ServerColumnName) + ": " + PayloadUtil.IL(FormatDateTimeValue(column.Owner)));
      }
      else if (type.Equals("Edm.String") || type.Equals("Edm.Binary") || type.Equals("Edm.Duration") || type.Equals("") || type.Equals("Edm.Decimal") || type.Equals("Edm.Double") || type.Equals("Edm.Single") || type.Equals("Edm.Guid") || type.Equals("Edm.Int16") || type.Equals("Edm.Int32") || type.Equals("Edm.Int64") || type.Equals("Edm.SByte") || type.Equals("Edm.Byte") || type.Equals("Edm.Boolean") || type.Equals("Edm.Date") || type.Equals("Edm.TimeOfDay"))
      {
        // Numbers and booleans are written bare. NaN, INF and -INF are quoted because JSON has no
        // literal for them.
        bool quoted = !type.Equals("Edm.Boolean") && !type.Equals("Edm.Byte") && !type.Equals("Edm.SByte") && !type.Equals("Edm.Int16") && !type.Equals("Edm.Int32") && !type.Equals("Edm.Int64") && !type.Equals("Edm.Single") && !type.Equals("Edm.Double") && !type.Equals("Edm.Decimal") || column.Owner.Equals("NaN") || column.Owner.Equals("INF") || column.Owner.Equals("-INF");

        builder.gL(indent + PayloadUtil.IL(column.ServerColumnName) + ": " + PayloadUtil.Xw(column.Owner, quoted));
      }
      else
      {
        throw LocalizedMessages.CreateException("ADO Core", "The type {0} is not a recognized type. Available types are listed on http://docs.oasis-open.org/odata/odata/v4.0/errata02/os/complete/part3-csdl/odata-v4.0-errata02-os-part3-csdl-complete.html#_Toc406397943", new object[] { type });
      }
      return builder.ToString();
    }

    /// <summary>
    /// Converts the specified column to an ATOM property element.
    /// </summary>
    /// <param name="column">The column with its value.</param>
    /// <param name="indent">The indentation to prepend.</param>
    /// <returns></returns>
    private string ToXmlProperty(ColumnDefinition column, string indent)
    {
      string xml = "";
      string type = column.DataSourceType;
      string name = column.ServerColumnName;

      // Strings, and columns with no type, are always written as elements even when empty. Other
      // types write an empty value as m:null.
      if (type.Equals("Edm.String") || type.Equals(""))
      {
        xml = indent + "<d:" + name + ">" + PayloadUtil.Is(column.Owner) + "</d:" + name + ">\r\n";
      }
      else if (column.Owner.Equals(""))
      {
        xml = indent + "<d:" + name + " m:null=\"true\"/>\r\n";
      }
      else if (type.Equals("Edm.Boolean"))
      {
        xml = indent + "<d:" + name + " m:type=\"Edm.Boolean\">" + PayloadUtil.Is(column.Owner.ToLower()) + "</d:" + name + ">\r\n";
      }
      else if (type.Equals("Edm.DateTime") || type.Equals("Edm.DateTimeOffset"))
      {
        // DateTimeOffset values are also tagged as Edm.DateTime in Atom.
        xml = indent + "<d:" + name + " m:type=\"Edm.DateTime\">" + PayloadUtil.Is(FormatDateTimeValue(column.Owner)) + "</d:" + name + ">\r\n";
      }
      else if (type.Equals("Edm.Binary") || type.Equals("Edm.Duration") || type.Equals("") || type.Equals("Edm.Decimal") || type.Equals("Edm.Double") || type.Equals("Edm.Single") || type.Equals("Edm.Guid") || type.Equals("Edm.Int16") || type.Equals("Edm.Int32") || type.Equals("Edm.Int64") || type.Equals("Edm.SByte") || type.Equals("Edm.Byte") || type.Equals("Edm.Time") || type.Equals("Edm.Date") || type.Equals("Edm.TimeOfDay"))
      {
        xml = indent + "<d:" + name + " m:type=\"" + type + "\">" + PayloadUtil.Is(column.Owner) + "</d:" + name + ">\r\n";
      }
      else
      {
        throw LocalizedMessages.CreateException("ADO Core", "The type {0} is not a recognized type. Available types are listed on http://docs.oasis-open.org/odata/odata/v4.0/errata02/os/complete/part3-csdl/odata-v4.0-errata02-os-part3-csdl-complete.html#_Toc406397943", new object[] { type });
      }
      return xml;
    }

    /// <summary>
    /// Formats a date time value with the configured date time format.
    /// </summary>
    /// <param name="value">The ADO.NET value</param>
    /// <returns>The string representation of the value</returns>
    protected internal string FormatDateTimeValue(string value)
    {
      string formatted = decoder.l(value).Iw(DateTimeFormat);
      return formatted;
    }

    /// <summary>
    /// Gets the table information for a specified table.
    /// </summary>
    /// <param name="connection">The connection information.</param>
    /// <param name="table">The name of the table to get the information for.</param>
    /// <param name="parameters">The parameters for the table.</param>
    protected internal ConnectionInfo[] QueryColumnDefinitions(ConnectionInfo connection, string table, ConnectionInfo parameters)
    {
      parameters.kg("tablename", table);
      parameters.kg("connectionobject", connection.WZ("connectionobject"));
      ConnectionInfo[] rows = Engine.Ms(new GetTablesOperation(), parameters);
      return rows;
    }

    protected internal ConnectionInfo[] QueryTableDefinitions(ConnectionInfo connection, string table, ConnectionInfo parameters)
    {
      parameters.kg("query:table", table);
      parameters.kg("connectionobject", connection.WZ("connectionobject"));
      ConnectionInfo[] rows = Engine.Ms(new GetColumnsOperation2(), parameters);

      return rows;
    }

    protected internal void LoadEntityMetadata(string table, ActionContext context, NameList columns, NameList keys, object link)
    {
      QueryParams.kg("query:table", table);
      QueryParams.kg("connectionobject", ConnectionSettingsMapper.GetConnectionObject(context));
      ConnectionInfo[] rows = context.Ms(new GetColumnsOperation2(), QueryParams);

      ((EntityLinkCache)link).Alias = rows[0].WZ("schemanamespace");
      ((EntityLinkCache)link).Target = rows[0].WZ("entityname");

      foreach (ConnectionInfo row in rows)
      {
        //create a new column
        ColumnDefinition column = new ColumnDefinition();
        column.ColumnName = row.WZ("columnname");
        column.ServerColumnName = row.WZ("other:int_ColumnName");
        // Synthetic "MelmeTro." columns are not real entity properties and are never sent.
        if (column.ServerColumnName.StartsWith("MelmeTro."))
        {
          continue;
        }
        column.SystemType = row.WZ("SystemDataType");
        column.DataSourceType = row.WZ("other:DataSourceDataType");
        column.SchemaNamespace = row.WZ("SchemaNamespace");

        if (!PayloadUtil.IB(row.WZ("other:iscollection")))
        {
          column.IsCollection = PayloadUtil.G(row.WZ("other:iscollection"), false);
        }

        column.IsKey = PayloadUtil.G(row.WZ("iskey"), false);
        if (column.IsKey)
        {
          keys.Y(column.ServerColumnName, column.ColumnName);
        }

        //Navigation properties have been shown as properties that are their full value and get added to the columns collection, these should be hidden from generic properties lists
        column.IsGenerated = PayloadUtil.G(row.WZ("other:isnavigation"), false);
        if (column.IsGenerated)
        {
          //if this is a navigation column then we'll have other navigation attributes that map to the navigationproperty_* values.
          column.Prefix = row.WZ("other:navigationentityset");
          column.Label = row.WZ("naviscollection");
        }

        // Columns are keyed by lowercase name, which CollectComplexTypes relies on for its lookup.
        columns.Y(column.ColumnName.ToLower(), column);
      }
    }

    /// <summary>
    /// Builds the inline entries or entity links for a navigation property.
    /// </summary>
    protected internal string BuildCollectionPayload(string table, ActionContext context, ConnectionInfo[] rows, string navigationName, bool isCollection, string contentType, string indent)
    {
      ConnectionService service = (ConnectionService)context.Wn("language.service");
      ConnectionInfo connection = service.TL("_connection");
      double version = GetODataVersion(connection);

      DescriptionBuilder builder = new DescriptionBuilder();

      EntityLinkCache link = new EntityLinkCache();

      NameList columns = new NameList();

      NameList keys = new NameList();

      LoadEntityMetadata(table, context, columns, keys, link);

      EntryEnumerable<string> ids = new EntryEnumerable<string>();

      string linkNamespace = ODataNamespace;
      if (version < 4)
      {
        linkNamespace = ODataV4Namespace;
      }

      for (int i = 0; i < rows.Length; i++)
      {
        // Rows that already carry an id become bind links, not inline entries.
        if (UseIdUrl && !PayloadUtil.IB(rows[i].kW("id", 0)))
        {
          ids.Add(rows[i].kW("id", 0));
          continue;
        }

        string[] names = rows[i].Wv();

        string id = BuildKeyClause(false, rows[i], table);

        string entry = BuildRecordPayload(rows[i], contentType, version, link, columns, keys, names, id, contentType.Equals("application/atom+xml") ? indent + "      " : indent + "  ");

        if (builder.u() > 0 && !PayloadUtil.IB(entry))
        {
          if (contentType.Contains("json"))
          {
            builder.gL(",\r\n");
          }
          else
          {
            builder.gL("\r\n");
          }
        }
        builder.gL(entry);
      }

      bool hasEntries = false;

      if (!PayloadUtil.IB(builder.ToString()))
      {
        hasEntries = true;
        if (contentType.Equals("application/atom+xml"))
        {
          // The wrapper is inserted at position 0 only after the entries exist, so it is added
          // only when there is at least one entry.
          builder.d(0, indent + "<link rel=\"" + linkNamespace + "/related/" + navigationName + "\" type=\"application/atom+xml;type=" + (isCollection ? "feed" : "entry") + "\" title=\"" + navigationName + "\">\r\n" + indent + "  <m:inline>\r\n" + indent + "    <feed>\r\n");

          builder.gL("\r\n" + indent + "    </feed>\r\n" + indent + "  </m:inline>\r\n" + indent + "</link>");
        }
        else
        {
          builder.d(0, indent + "\"" + navigationName + "\": " + (isCollection ? "[" : "") + "\r\n");

          builder.gL(isCollection ? "\r\n" + indent + "]" : "");
        }
      }

      //now add each of the sub nodes as links
      for (int i = 0; i < ids.X(); i++)
      {
        if (contentType.Equals("application/atom+xml"))
        {
          if (i > 0 || hasEntries)
          {
            builder.gL("\r\n");
          }
          builder.gL(indent + "<link rel=\"" + linkNamespace + "/related/" + navigationName + "\" type=\"application/atom+xml;type=entry\" href=\"" + ids.m(i) + "\" title=\"" + navigationName + "\"/>");
        }
        else
        {
          if (i == 0)
          {
            if (hasEntries)
            {
              builder.gL(",\r\n");
            }
            builder.gL(indent + "\"" + navigationName + "@odata.bind\": " + (isCollection ? "[" : "") + "\r\n");
          }
          else
          {
            builder.gL(",\r\n");
          }
          builder.gL(indent + "  \"" + ids.m(i) + "\"");
          // The closing bracket of a bind array is written after the last id.
          if (i == ids.X() - 1 && isCollection)
          {
            builder.gL("\r\n  ]");
          }
        }
      }

      string forret = builder.ToString();

      return forret;
    }

    protected internal string BuildEntryPayload(ConnectionInfo row, string contentType, double version, object link, NameList columns, NameList keys, string[] names, string indent)
    {
      string payload = BuildRecordPayload(row, contentType, version, link, columns, keys, names, "", indent);

      return payload;
    }

    /// <summary>
    /// Creates an OData expanded linked to be used in tandem with the primary OData row.
    /// </summary>
    protected internal string BuildRecordPayload(ConnectionInfo row, string contentType, double version, object link, NameList columns, NameList keys, string[] names, string id, string indent)
    {
      string payload = "";
      ObjectList values = new ObjectList();
      NameList complexTypes = new NameList();

      CollectComplexTypes(values, complexTypes, row, columns, names);

      if (contentType.Equals("application/atom+xml"))
      {
        payload = BuildXmlEntry(values, complexTypes, version, ((EntityLinkCache)link).Alias, ((EntityLinkCache)link).Target, id, indent);
      }
      else
      {
        payload = BuildJsonEntry(values, complexTypes, version, ((EntityLinkCache)link).Alias, ((EntityLinkCache)link).Target, id, indent);
      }

      return payload;
    }

    protected internal double GetODataVersion(ConnectionInfo connection)
    {
      double version = 3;
      // A non-numeric setting such as "AUTO" leaves the default of 3.
      if (!PayloadUtil.IB(connection.WZ("odataversion")) && PayloadUtil.IO(connection.WZ("odataversion")))
      {
        version = PayloadUtil.t(connection.WZ("odataversion"), 3);
      }

      return version;
    }

    protected internal string GetContentType(ConnectionInfo connection, double version)
    {
      string ret = "application/atom+xml";
      // JSON is used only when requested and the version is 4 or higher. Everything else is sent
      // as Atom.
      if (!PayloadUtil.IB(connection.WZ("dataformat")) && connection.WZ("dataformat").ToUpper().Equals("JSON") && version >= 4)
      {
        ret = "application/json";
      }
      return ret;
    }

    protected internal void ResolveLinkedColumns(MessageMap<string, ConnectionInfo> links, string column, string table, ConnectionInfo connection)
    {
      //first check to see if we have the table in the metadata
      if (links.Contains(column))
      {
        return;
      }

      //determine whether we need to do PKey lookups or whether we could have multiple key columns
      QueryParams.kg("query:table", table);
      QueryParams.kg("connectionobject", connection.WZ("connectionobject"));

      ConnectionInfo dr = null;
      ConnectionInfo[] rows = QueryTableDefinitions(connection, table, QueryParams);
      // Unlike BuildColumnMetadata, useetags defaults to true here, so an "etag" column is skipped
      // unless the setting is turned off.
      bool useEtags = PayloadUtil.G(connection.WZ("useetags"), true);
      int keyCount = 0;
      bool checkedColumn = false;

      foreach (ConnectionInfo row in rows)
      {
        string targetdataname = row.WZ("other:int_columnname");

        //if dataname is id and we have UseIdUrl set, just skip
        if (targetdataname.ToLower().Equals("id") && UseIdUrl)
        {
          continue;
        }
        else if (targetdataname.ToLower().Equals("etag") && useEtags)
        {
          continue;
        }

        checkedColumn = true;

        //first check to see if the column is the primary key, if so we'll return it.  We don't need to worry about translation to native type because the lookup will be done on tbl, not a query
        bool ispkey = PayloadUtil.G(row.WZ("ISKEY"), false);
        if (ispkey)
        {
          ++keyCount;
          // A link can be resolved only through a single key column. Composite keys need Id URLs.
          if (keyCount > 1)
          {
            throw new InvalidLinkException("You must use ID Urls and specify the ID Url if you want to reference an entity with multiple primary keys.");
          }

          dr = row;
        }
      }

      // If every column was skipped, nothing is cached and no error is thrown.
      if (checkedColumn)
      {
        //throw an exception
        if (dr == null)
        {
          throw new InvalidLinkException("Unable to resolve a primary key for the column " + column + ". There may be a problem with the definition of the " + table + " table.");
        }

        links.w(column, dr);
      }
    }
  }
}
