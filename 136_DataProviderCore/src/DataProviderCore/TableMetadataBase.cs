/*
 * Initialize must run first. It stores the settings, fetches the connection and a clone of the
 * query, copies every setting into connectionProps and completes them through
 * ConnectionConfigurator.BuildConnection. GetTableMetadata then builds a map from table name to a
 * list of column property rows. In REST mode it runs a TableSource visitor for the requested
 * table; otherwise it reads the OData service model, where entity sets whose properties end in
 * Item supply tables. GetRangeMap and GetDefinedTables turn connection table ranges and the
 * defineTables property into maps from name to range.
 */
using System.Windows.Forms;
namespace DataProviderCore {
    using System;
    using System.IO;
    using System.Text;
    using System.Security.Cryptography;
    using System.Security.Cryptography.X509Certificates;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Data;
    
    /// <summary>
    /// Base class for the table and column metadata readers.
    /// </summary>

    internal  class TableMetadataBase {
        
        /// <summary>
        /// Holds the clone made in Initialize, or null when the settings carry no query.
        /// </summary>
        protected internal SqlParser activeQuery;
        
        /// <summary>
        /// The settings given to Initialize; readers write their result rows into this object.
        /// </summary>
        protected internal ConnectionSettings settings = null;
        
        /// <summary>
        /// A copy of every setting plus what BuildConnection adds. It also serves as the input
        /// properties for nested visitors, so changes made here reach them.
        /// </summary>
        protected internal XmlNodeBuilder connectionProps = null;
        
        protected internal IStreamSource connection = null;
        
        /// <summary>
        /// Returns the table name of the first match FindTables reports, or the path unchanged when
        /// nothing matches. Lookup errors are rethrown as MetadataException.
        /// </summary>
        protected internal string ResolveTableName(string tablepath)  {
            if (StringUtil.IsNullOrEmpty(tablepath)) {
                throw ErrorFactory.Create("Core", "The table name is required", new object[0]);
            }
            try {
                ColumnInfo[] drivers = connection.FindTables(connection.GetCatalogName(), connection.GetSchemaName(), tablepath);
                if (drivers != null && drivers.Length > 0) {
                    return drivers[0].GetTableName();
                }
            } catch (Exception e) {
                throw new MetadataException("ConnectionException", ErrorFormatter.GetMessage(e));
            }
            
            return tablepath;
        }
        
        /// <summary>
        /// Chooses the REST parser or the OData reader from useRESTAPI. The false default here
        /// never applies after Initialize, because BuildConnection always writes the flag.
        /// </summary>
        protected internal ContextVariableMap<string,ValueList> GetTableMetadata(ConnectionSettings attribs) {
            ContextVariableMap<string,ValueList> mymap = new ContextVariableMap<string,ValueList>();
            
            if (StringUtil.ToBool(connectionProps.Get("useRESTAPI"), false)) {
                mymap = ParseRestTables(attribs);
            }else {
                mymap = GetODataTables(attribs);
            }
            return mymap;
        }
        
        /// <summary>
        /// Resolves the requested table, taken from table or else the required tablename setting,
        /// to a range and runs TableSource with that range as TableName. Each returned row's
        /// indexed columnname and columnType pairs become column property rows, stored under the
        /// row's table name.
        /// </summary>
        private ContextVariableMap<string,ValueList> ParseRestTables(ConnectionSettings attribs) {
            XmlNodeBuilder attr = null;
            ValueList row = null;
            string thatTable = null;
            
            string table = attribs.Get("table");
            ContextVariableMap<string,ValueList> mymap = new ContextVariableMap<string,ValueList>();
            // if the name of the of the table isn't supplied, get it from the connection's config
            if (StringUtil.IsNullOrEmpty(table)) {
                // RequireSetting throws when neither table nor tablename is set.
                RequiredSettings.RequireSetting("tablename", attribs);
                table = attribs.Get("tablename");
            }
            
            if (TableNameHelper.IsRangeReference(table)) {
                string[] parts = TableNameHelper.SplitSheetName(table); 
                table =  parts[0] + "!" + parts[1];
            }
            
            // Maps each connection table name to its range, so a friendly name can be turned into
            // the range TableSource queries.
            NameMap tableMap = GetRangeMap();
            
            string thetable = table;
            // try and guess
            if (!StringUtil.IsNullOrEmpty(thetable) ) {
                if (tableMap != null && tableMap.Size() > 0) {
                    JsonIterator e = tableMap.Iterator();
                    while (e.MoveNext()) {
                        string tn = e.CurrentKey().ToString();
                        // The first name match wins. Without a match the requested name is queried
                        // as given, for example Sheet1!A1:C10.
                        if (StringUtil.NamesEqual(tn, thetable)) {
                            thetable = tableMap.GetValue(tn).ToString();
                            break;
                        }
                    }
                }
                
                // connectionProps is shared, so this TableName stays set for any later visitor
                // that receives it.
                connectionProps.PutRaw("TableName", thetable);
                
                // responses
                XmlNodeBuilder[] vals = attribs.RunCollect((IBatchVisitor)new TableSource(), connectionProps);
                
                foreach (XmlNodeBuilder p in vals) {
                    row = new ValueList();
                    // RequireCount is called on each result row before its columns are read.
                    RequiredSettings.RequireCount("columnname", p);
                    int count = p.Count("columnname");
                    for (int i = 0; i < count; i++) {
                        attr = attribs.CreateProps();
                        RequiredSettings.RequireElement("tablename", p);
                        thatTable = p.Get("tablename");
                        // The key is renamed back to the requested name so it equals what callers
                        // search for. For example, Sales resolving to range Sheet1!A1:C10 is
                        // stored under Sales.
                        if (thatTable.Equals(thetable)) {
                            thatTable = table;
                        }
                        attr.PutRaw("EntityName", thatTable);
                        attr.PutRaw("ColumnName", p.GetAt("columnname", i));
                        attr.PutRaw("ColumnType", p.GetAt("columnType", i));
                        attr.PutRaw("other:internaldatatype", p.GetAt("columnType", i));
                        // REST results carry no key or required information, so these flags are
                        // always false here.
                        attr.PutRaw("ColumnIsKey", "false");
                        attr.PutRaw("ColumnRequied", "false");
                        attr.PutRaw("SchemaNamespace", "ExcelService");
                        attr.PutRaw("ColumnMultiselect", "false");
                        attr.PutRaw("ColumnIscollection", "false");
                        row.Add(attr);
                    }
                    if (!StringUtil.IsNullOrEmpty(thatTable)) {
                        mymap.Put(thatTable, row);
                    }
                }
            }
            
            return mymap;
        }
        
        /// <summary>
        /// Copies the value of an SPOIDCRL cookie, when present, into cookiename and cookievalue.
        /// It then runs ODataMetadataReader to load the service model and flattens the model with
        /// ParseODataModel before closing the reader.
        /// </summary>
        private ContextVariableMap<string,ValueList> GetODataTables(ConnectionSettings attribs) {
            ContextVariableMap<string,ValueList> mymap = new ContextVariableMap<string,ValueList>();
            ODataMetadataReader getcookie = new ODataMetadataReader();
    
            string cookies = connectionProps.Get("cookies");
            if (!StringUtil.IsNullOrEmpty(cookies)) {
                int index = cookies.IndexOf("SPOIDCRL=");
                if (index > -1) {
                    connectionProps.PutRaw("cookiename", "SPOIDCRL");
                    // The offset 9 is the length of "SPOIDCRL=", so the value starts just after
                    // the equals sign and takes the rest of the string. For example, "a=1;
                    // SPOIDCRL=xyz" gives xyz.
                    connectionProps.PutRaw("cookievalue", StringSlicer.SubstringFrom(cookies, index + 9));
                }
            }
            
            attribs.Run((IBatchVisitor)getcookie, connectionProps);
            mymap = ParseODataModel(getcookie.GetModel(), attribs);
            
            getcookie.Close();

            return mymap;
        }
        
        /// <summary>
        /// For each entity set, flattens its properties without expanding navigation or complex
        /// types and keeps only flattened properties whose name ends in Item. The table name is
        /// that name with the suffix dropped, for example OrdersItem gives Orders. A null model
        /// gives an empty map.
        /// </summary>
        private ContextVariableMap<string,ValueList> ParseODataModel(ServiceModel resp, ConnectionSettings attribs) {
            ContextVariableMap<string,ValueList> mymap = new ContextVariableMap<string,ValueList>();
            
            if (resp != null) {
                ModelFlattener flattener = new ModelFlattener();
                flattener.SetExpandNavigation(false);
                flattener.SetExpandComplex(false);
                foreach(FeedContext container in resp.Containers) {
                    foreach(AssociationDescriptor entity in container.Bindings) {
                        ValueList set = new ValueList();
                        string cname = "";
                        flattener.Reset();
                        NodeNameArgs<FlatProperty> columns = new NodeNameArgs<FlatProperty>();
                        foreach(PropertyInfo property in entity.EntityType.Properties) {
                            flattener.Collect(columns, resp, entity.Name, entity.EntityType, property, "", "", true, entity.Name, new ContextVariableMap<string,bool>(), (string)null);
                        }
                        using (ValueEnumerator<FlatProperty> e = columns.Enumerate()) {
                            while (e.MoveNext()) {
                                FlatProperty prop = e.Current;
                                XmlNodeBuilder attr = attribs.CreateProps();
                                string name = prop.Name;
                                // verify naming convention
                                if (StringUtil.IsNullOrEmpty(prop.Name) || !prop.Name.EndsWith("Item")) {
                                    continue;
                                }
                                // Drops the four characters of the Item suffix.
                                cname = StringSlicer.SubstringRange(name, 0, name.Length - 4);
                                attr.PutRaw("TableName", cname);
                                attr.PutRaw("EntityName", name);
                                attr.PutRaw("ColumnName", prop.ColumnName);
                                attr.PutRaw("ColumnType", prop.Type);
                                attr.PutRaw("other:internaldatatype", prop.Type);
                                attr.PutRaw("ColumnIsKey", "" + prop.IsKey);
                                attr.PutRaw("ColumnRequied", "" + prop.IsRequired);
                                attr.PutRaw("SchemaNamespace", prop.Namespace);
                                set.Add(attr);
                            }
                        }
                        
                        // check the naming convention
                        if (!StringUtil.IsNullOrEmpty(cname)) {
                            mymap.Put(cname, set);
                        }
                    }
                }
            }
            return mymap;
        }
        
        /// <summary>
        /// Must run before any other helper, because it sets settings, connection, activeQuery and
        /// connectionProps, which the rest of this class reads.
        /// </summary>
        protected internal void Initialize(ConnectionSettings attribs) {
            settings = attribs;
            connection = (IStreamSource)attribs.Fetch("connection");
            activeQuery = (SqlParser)attribs.Fetch("query");
            if (activeQuery != null) {
                activeQuery = (SqlParser)activeQuery.Clone();
            }
                        
            connectionProps = attribs.CreateProps();
            
            // Every setting is copied first so that BuildConnection's derived values are written
            // on top of them.
            StringUtil.CopyPairs(attribs.Pairs(), connectionProps, false);   // give us all the properties
            
            ConnectionConfigurator.BuildConnection(attribs, connection, connectionProps);
        }
        
        /// <summary>
        /// Accepts names that start with Edm. or contain .Edm; the latter are cut to start at Edm,
        /// so Model.Edm.Int32 becomes Edm.Int32 and maps to int. Any other name returns null, and
        /// an unlisted Edm type maps to String. The input must not be null.
        /// </summary>
        protected internal string MapEdmType(string odatatype) {
            string typeName = null;
            if (!odatatype.StartsWith("Edm.")) {
                if (odatatype.Contains(".Edm")) {
                    odatatype = StringSlicer.SubstringRange(odatatype, odatatype.IndexOf(".Edm") + 1, odatatype.Length);
                }else {
                    return null;
                }
            }
            if (odatatype.Equals("Edm.Boolean")) {
                typeName = "boolean";
            } else if (odatatype.Equals("Edm.DateTime") || odatatype.Equals("Edm.DateTimeOffset")) {
                typeName = "datetime";
            } else if (odatatype.Equals("Edm.Time") || odatatype.Equals("Edm.TimeOfDay")) {
                typeName = "time";
            } else if (odatatype.Equals("Edm.Double")) {
                typeName = "double";
            } else if (odatatype.Equals("Edm.Decimal")) {
                typeName = "decimal";
            } else if (odatatype.Equals("Edm.Byte") || odatatype.Equals("Edm.SByte") || odatatype.Equals("Edm.Int16") ||odatatype.Equals("Edm.Int32")) {
                typeName = "int";
            } else if (odatatype.Equals("Edm.Int64")) {
                typeName = "long";
            }else {
                typeName = "String";
            }
            return typeName;
        }
        
        /// <summary>
        /// Returns the name of the FROM clause's table, or null when there is no FROM clause or it
        /// has no table. activeQuery must be non-null.
        /// </summary>
        protected internal string GetQueryTableName() {
            string table = null;
            QueryTemplate t = null;
            if (activeQuery.GetFromClause() != null) {
                t = activeQuery.GetFromClause().GetTable();
                if (t != null) {
                    table = t.GetName();
                }
            }
            return table;
        }
        
        protected internal static ColumnList GetConnectionInfo(ConnectionSettings task, string connectionId)  {
            return DbTypeConverter.GetColumnList(task, connectionId);
        }
        
        /// <summary>
        /// Adds a name-to-range pair for every resource GetTableRanges returns. Any failure,
        /// including a null result reaching the loop, is rethrown as MetadataException.
        /// </summary>
        protected internal NameMap GetRangeMap() {
            NameMap tableMap = new NameMap();
            ResourceInfo[] ranges = null;
            try {
                ranges = connection.GetTableRanges(connection.GetCatalogName(), connection.GetSchemaName(), null);
                foreach (ResourceInfo r in ranges) {
                    tableMap.Add(r.GetString("TableName"), r.GetString("TableRange"));
                }
                return tableMap;
            } catch (Exception e) {
                throw new MetadataException("ConnectionException", ErrorFormatter.GetMessage(e));
            }
        }
        
        /// <summary>
        /// Returns null when REST mode is off, unless sharepointversion is "sharepoint 2010" in any
        /// case, which forces REST mode on. Otherwise it starts from the comma-separated name=range
        /// entries in defineTables, then adds each table TableListSource reports under its own
        /// name. For example, Sales=Sheet1!A1:C9 maps Sales to Sheet1!A1:C9.
        /// </summary>
        protected internal NameMap GetDefinedTables() {
            NameMap menuItems = new NameMap();
            string useRestAPI = connection.GetProperty("sharepointedition");
            bool userest = StringUtil.ToBool(connection.GetProperty("useRESTAPI"), true);
            if (StringUtil.DefaultIfEmpty(connection.GetProperty("sharepointversion"), "").ToLower().Equals("sharepoint 2010")) {
                userest = true;
            }
            String tableMap = connection.GetProperty("defineTables");
            if (!userest) {
                return null;
            }
            if (!StringUtil.IsNullOrEmpty(tableMap)) {
                string[] defines = StringUtil.SplitTrim(tableMap, true, ",");
                if (defines != null && defines.Length > 0) {
                    for (int i = 0; i < defines.Length; i++) {
                        string[] kvp = StringUtil.SplitTrim(defines[i], true, "=");
                        // Entries without an equals sign are skipped.
                        if (kvp != null && kvp.Length > 1) {
                            string value = kvp[1];
                            string[] parsed = TableNameHelper.SplitSheetName(value);
                            // A value that SplitSheetName splits into sheet and range is rewritten
                            // to sheet!range, the form that ParseRestTables and ColumnSchemaReader
                            // compare against.
                            if (parsed[1] != null) {
                                value = parsed[0] + "!" + parsed[1];
                            }
                            menuItems.Add(kvp[0], value);
                        }
                    }
                }
            }
            XmlNodeBuilder[] vals = settings.RunCollect((IBatchVisitor)new TableListSource(), connectionProps);
            
            foreach (XmlNodeBuilder p in vals) {
                RequiredSettings.RequireElement("tablename", p);
                string possibleRange = p.Get("tablename");
                // Defined names take precedence; a reported table is added only when its name is
                // not already present.
                if (!menuItems.ContainsKey(possibleRange)) {
                    menuItems.Add(possibleRange, possibleRange);
                }
            }
            return menuItems;
        }
    }
}
