/*
 * Runs deletes, inserts and association operations against an OData service. The delete and insert
 * commands each have two paths: one record at a time from the engine's inputs, or a bulk path that
 * reads rows from a temporary table and sends them as one multipart batch request. Every command
 * clears the shared EntityRecords list before each e.Invoke call and reads it right after;
 * AddRecord, which appends to that list, is how results come back. After a bulk batch, each result
 * is written as a row of a LastResultInfo table, with key columns and Success/Error columns, and
 * then the temporary table is dropped.
 */
using System;

namespace ODataConnector
{
    /// <summary>
    /// Holds link data passed from LoadEntityMetadata to BuildEntryPayload during a bulk insert;
    /// one instance is made per bulk run.
    /// </summary>
    internal sealed class EntityLinkCache
    {
        /// <summary>
        /// Static, so any value stored here is shared by every instance rather than being kept per
        /// bulk run.
        /// </summary>
        internal static int[] ColumnIndexes;
        public string Alias = "";
        public string Target = "";

        public EntityLinkCache()
        {
        }

    }

    /// <summary>
    /// Describes one entity column in this namespace; it is a different type from
    /// global::ColumnDefinition, which the bulk paths use to build the LastResultInfo table.
    /// </summary>
    internal sealed class ColumnDefinition
    {
        /// <summary>
        /// Sets only the three naming fields and leaves every other field at its default.
        /// </summary>
        public void Initialize(string entityName, string entitySet, string label)
        {
            Label = label;
            EntityName = entityName;
            EntitySet = entitySet;
        }

        /// <summary>
        /// Copies every scalar field onto target field by field; Properties is not copied, so
        /// target keeps its own list.
        /// </summary>
        public void CopyTo(ColumnDefinition target)
        {
            target.ColumnName = ColumnName;
            target.DisplayName = DisplayName;
            target.Category = Category;
            target.SystemType = SystemType;
            target.DataSourceType = DataSourceType;
            target.Description = Description;
            target.Source = Source;
            target.Format = Format;
            target.ServerColumnName = ServerColumnName;
            target.Prefix = Prefix;
            target.Label = Label;
            target.EntitySet = EntitySet;
            target.EntityName = EntityName;
            target.Precision = Precision;
            target.Scale = Scale;
            target.Flags = Flags;
            target.SchemaNamespace = SchemaNamespace;
            target.Path = Path;
            target.Owner = Owner;
            target.Comment = Comment;
            target.IsKey = IsKey;
            target.IsNavigation = IsNavigation;
            target.IsNullable = IsNullable;
            target.IsReadOnly = IsReadOnly;
            target.IsGenerated = IsGenerated;
            target.IsCollection = IsCollection;
            target.IsHidden = IsHidden;
        }

        internal string ColumnName = "";
        internal string DisplayName="";
        internal string SystemType="";
        internal string DataSourceType = "";
        /// <summary>
        /// Default text for a column that has no description of its own.
        /// </summary>
        internal string Description = "This field is dynamic and maps to the OData column with the same name.";
        internal string Source="";
        internal string Category="";
        internal string Format = "";
        internal string ServerColumnName="";
        internal string Label="";
        internal string Prefix = "";
        internal string EntityName="";
        internal string EntitySet="";
        internal string Precision="";
        internal string Scale="";
        internal string Flags="";
        internal string SchemaNamespace="";
        internal string Path="";
        internal string Owner="";
        internal string Comment="";
        internal bool IsNullable = false;
        internal bool IsReadOnly = false;
        internal bool IsKey = false;
        internal bool IsCollection = false;
        internal bool IsNavigation = false;
        internal bool IsGenerated = false;
        internal bool IsHidden = false;
        /// <summary>
        /// Each instance gets its own fresh list.
        /// </summary>
        internal NameList Properties = new NameList();
    }


    /// <summary>
    /// Deletes one record by id, or deletes every row of a temporary table in a single batch
    /// request and records per-row results in LastResultInfo.
    /// </summary>
    internal  class DeleteCommand:ODataQueryBuilder
        ,IAction
        ,IConfigurable
    {

        /// <summary>
        /// Initialize must run first because DeleteRows relies on QueryParams and Engine being set
        /// up.
        /// </summary>
        public void Run(ActionContext e)
        {
            Initialize(e);
            DeleteRows(e);
        }

        /// <summary>
        /// The mode read from the query picks the path: anything other than BulkDelete deletes one
        /// record and commits one output row holding its id.
        /// </summary>
        public void DeleteRows(ActionContext e)
        {
            ConnectionService service = (ConnectionService)e.Resolve("language.service");
            ConnectionInfo query = service.GetItem("_query");
            ConnectionInfo connection = service.GetItem("_connection");
            // ETags are used unless the connection turns them off, since the default is true.
            bool useEtags = PayloadUtil.ToBool(connection.Get("useetags"), true);

            DataSourceTable.ExecutionMode mode = DataSourceTable.GetMode(query);
            if (mode != DataSourceTable.ExecutionMode.BulkDelete)
            {

                // ResolveRecordId is called with false for the single delete, while InsertRows
                // calls it with true when it falls back to an id built from the returned entry.
                string id = ResolveRecordId(false, QueryParams);
                QueryParams.Set("id", id);
                QueryParams.Set("entityset", query.Get("table"));

                DetectODataVersion(QueryParams);

                // The list is cleared first so that, after Invoke, it holds only the records
                // AddRecord received from this call.
                base.EntityRecords.Clear();
                e.Invoke(new DeleteEntityCommand(), QueryParams, this);

                // The id that was resolved before the call is echoed as the output, not a value
                // read back from the service.
                e.SetOutput("id", id);
                e.CommitRow();
            }
            else
            {
                // Separate GUIDs give the batch boundary and the changeset boundary, so neither
                // can appear in the other or in the body.
                System.Guid guid = System.Guid.NewGuid();
                string batchId = guid.ToString();
                DescriptionBuilder body = new DescriptionBuilder();
                body.Append("--batch_" + batchId + "\r\n");
                guid = System.Guid.NewGuid();
                string changesetId = guid.ToString();
                body.Append("Content-Type: multipart/mixed; boundary=changeset_" + changesetId + "\r\n\r\n");
                // The temporary table is the only source of rows in bulk mode, so an empty name
                // stops the delete before any request is sent.
                string tempTable = query.Get("TempSelectTable");
                string tableName = query.Get("Table");
                if (tempTable.Equals(""))
                {
                    throw LocalizedMessages.CreateException("Delete", "Unable to determine the name of the temporary table used to perform the bulk operation.", new object[0]);
                }

                // The version starts at 3 and the connection value replaces it only when it is
                // present and numeric; the first column record below can replace it again.
                double version = 3d;
                if (!(PayloadUtil.IsEmpty(connection.Get("odataversion")) || !PayloadUtil.IsNumeric(connection.Get("odataversion"))))
                {
                    version = PayloadUtil.ToDouble(connection.Get("odataversion"), 3.0d);
                }

                QueryParams.Set("tablename", tableName);
                QueryParams.Set("connectionobject", ConnectionSettingsMapper.GetConnectionObject(e));

                base.EntityRecords.Clear();
                // Looks up the table by name; its first record supplies both the server table name
                // and the href that each delete URL is built from.
                e.Invoke(new GetTablesOperation(), QueryParams, this);

                if (base.EntityRecords.Size() == 0)
                    throw LocalizedMessages.CreateException("Delete", "Unable to find a table that matches {0}.", new object[] { e.GetInput("tablename") });

                tableName = ((DataRecord)base.EntityRecords.Get(0)).Get("tablename");
                string tableHref = ((DataRecord)base.EntityRecords.Get(0)).Get("tablehref");

                string host = StringUtil.SubstringFrom(tableHref, tableHref.IndexOf("://") + 3);

                if (host.IndexOf("/") > -1)
                {
                    host = StringUtil.SubstringRange(host, 0, host.IndexOf("/"));
                }

                string schemaNamespace = "";
                string entityName = "";
                NameList columns = new NameList();
                NameList keyColumns = new NameList();

                QueryParams.Set("query:table", tableName);
                QueryParams.Set("connectionobject", ConnectionSettingsMapper.GetConnectionObject(e));

                base.EntityRecords.Clear();
                // Reads column metadata for the resolved table name; the first record also carries
                // the schema namespace and entity name.
                e.Invoke(new GetColumnsOperation2(), QueryParams, this);

                schemaNamespace = ((DataRecord)base.EntityRecords.Get(0)).Get("schemanamespace");
                entityName = ((DataRecord)base.EntityRecords.Get(0)).Get("entityname");

                for (int l = 0; l < base.EntityRecords.Size(); l++)
                {
                    DataRecord record = (DataRecord)base.EntityRecords.Get(l);
                    ColumnDefinition column = new ColumnDefinition();
                    // ColumnName is the name the rows use, and ServerColumnName is the server-side
                    // name.
                    column.ColumnName = record.Get("columnname");
                    column.ServerColumnName = record.Get("other:int_ColumnName");

                    // Columns whose server name starts with "MelmeTro." are left out entirely. They
                    // are neither keys nor addressable columns.
                    if (column.ServerColumnName.StartsWith("MelmeTro."))
                    {
                        continue;
                    }

                    column.SystemType = record.Get("SystemDataType");
                    column.DataSourceType = record.Get("other:DataSourceDataType");
                    column.SchemaNamespace = record.Get("SchemaNamespace");
                    bool isKey = PayloadUtil.ToBool(record.Get("iskey"), false);
                    column.IsKey = isKey;
                    if (isKey)
                    {
                        // keyColumns maps each key's server name to its column name; the keys
                        // written to LastResultInfo come from this map.
                        keyColumns.Put(column.ServerColumnName, column.ColumnName);
                    }

                    // Stored under a lower-case name so BuildEntityKey can find a column without
                    // regard to case.
                    columns.Put(column.ColumnName.ToLower(), column);


                    // The version is taken from record 0 only, with 4.0 as the default, and it
                    // overrides the connection value; if record 0 was skipped by the prefix check,
                    // the earlier value stays.
                    if (l == 0)
                    {
                        version = PayloadUtil.ToDouble(record.Get("detected_odata_version"), 4.0d);
                    }

                }

                // Each element of rows is one row of the temporary table, to be deleted.
                DataSourceTable table = new DataSourceTable(Engine);
                ConnectionInfo[] rows = table.ReadRows(tempTable);

                // One key map per row, in row order, so keys[l] lines up with the l-th request in
                // the batch.
                ObjectList keys = new ObjectList();

                base.EntityRecords.Clear();

                if (rows.Length > 0)
                {
                    string[] names = rows[0].FindNames("*");
                    for (int l = 0; l < rows.Length; l++)
                    {
                        ConnectionInfo row = rows[l];

                        // Builds the entity URL for this row from its key columns, the table href
                        // and the version; it is both the DELETE target and, with UseIdUrl, the
                        // row's Id in the result table.
                        string url = BuildEntityKey(columns, row, tableHref, version);

                        string etag = row.Get("etag");

                        body.Append("--changeset_" + changesetId + "\r\n");
                        body.Append("Content-Type: application/http\r\nContent-Transfer-Encoding: binary\r\n\r\n");
                        // Each row becomes one inner HTTP request inside the changeset; Content-ID
                        // counts from 1, so the third row gets Content-ID 3.
                        body.Append("DELETE " + url + " HTTP/1.1\r\nHost: " + host + "\r\nAccept-Encoding: gzip, deflate\r\nContent-Type: application/http\r\nContent-ID: " + (l + 1) + "\r\n");
                        if (useEtags)
                        {
                            // With ETags on, a row that has an etag is deleted only if it still
                            // matches that etag; a row without one sends "If-Match: *", which
                            // matches any version.
                            body.Append(!PayloadUtil.IsEmpty(etag) ? "If-Match: " + etag + "\r\n" : "If-Match: *\r\n");
                        }

                        // With UseIdUrl, a row is identified by its URL; otherwise it is
                        // identified by the values of its key columns.
                        if (UseIdUrl)
                        {
                            var rowKeys = new NameList();
                            rowKeys.Put("Id", url);
                            keys.Add(rowKeys);
                        }
                        else
                        {
                            var rowKeys = new NameList();
                            var keyEnumerator = keyColumns.GetKeys();
                            while (keyEnumerator.HasNext())
                            {
                                var key = (string)keyEnumerator.Next();
                                var keyColumn = (string)keyColumns.Get(key);
                                // Values are read from the row by column name, the same name that
                                // later labels the result column.
                                rowKeys.Put(keyColumn, row.Get(keyColumn));
                            }
                            keys.Add(rowKeys);
                        }
                        body.Append("\r\n\r\n");
                    }
                }
                // The closing changeset boundary comes before the closing batch boundary, because
                // the changeset is nested inside the batch.
                body.Append("--changeset_" + changesetId + "--\r\n\r\n");
                body.Append("--batch_" + batchId + "--\r\n");

                QueryParams.Set("batchid", batchId);
                QueryParams.Set("postdata", body.ToString());
                // Passes the connection's continue-on-error setting on to the batch call.
                QueryParams.Set("continueonerror", connection.Get("continueonerror"));

                DetectODataVersion(QueryParams);
                base.EntityRecords.Clear();

                // The batch results come back through AddRecord into EntityRecords, which was
                // cleared just before the call.
                e.Invoke(new ExecuteBatchCommand(), QueryParams, this);

                // Any earlier LastResultInfo is dropped so that the new table holds only this run.
                table.DropTable("LastResultInfo");
                global::ColumnDefinition[] resultColumns = null;

                if (UseIdUrl)
                {
                    // With UseIdUrl, the only key column is Id, wide enough (2000) to hold a full
                    // entity URL.
                    resultColumns = new global::ColumnDefinition[1];
                    resultColumns[0] = new global::ColumnDefinition("Id", "VARCHAR", 2000);
                }
                else
                {
                    // Otherwise there is one VARCHAR(255) column per key, named by its column
                    // name, in the order of the keyColumns map.
                    resultColumns = new global::ColumnDefinition[keyColumns.Size()];
                    var keyEnumerator = keyColumns.GetKeys();
                    var index = 0;
                    while (keyEnumerator.HasNext())
                    {
                        var key = (string)keyEnumerator.Next();

                        resultColumns[index++] = new global::ColumnDefinition((string)keyColumns.Get(key), "VARCHAR", 255);
                    }
                }

                // The created columns are used for every insert below; the loop after this finds
                // the status columns in them by name.
                global::ColumnDefinition[] createdColumns = table.CreateTable(resultColumns);
                string[] sources = new string[createdColumns.Length];
                int successIndex = -1;
                int errorIndex = -1;

                // sources[l] names the rowKeys entry that fills column l; an empty entry means the
                // column is filled separately or left unset.
                for (int l = 0; l < createdColumns.Length; l++)
                {
                    if (createdColumns[l].GetName().Equals("Success"))
                    {
                        sources[l] = "";
                        successIndex = l;
                    }
                    else if (createdColumns[l].GetName().Equals("ErrorStatusCode"))
                    {
                        sources[l] = "";
                    }
                    else if (createdColumns[l].GetName().Equals("ErrorMessage"))
                    {
                        sources[l] = "";
                        errorIndex = l;
                    }
                    else if (createdColumns[l].GetName().Equals("ErrorDescription"))
                    {
                        sources[l] = "";
                    }
                    else if (UseIdUrl && createdColumns[l].GetName().Equals("Id"))
                    {
                        // The Id column takes the row URL stored under "Id" in rowKeys.
                        sources[l] = "Id";
                    }
                    else if (keyColumns.ContainsValue(createdColumns[l].GetName()))
                    {
                        // A key column takes the row value stored under that same column name in
                        // rowKeys.
                        var keyEnumerator = keyColumns.GetKeys();
                        while (keyEnumerator.HasNext())
                        {
                            var key = (string)keyEnumerator.Next();
                            var keyColumn = (string)keyColumns.Get(key);
                            if (keyColumn.Equals(createdColumns[l].GetName()))
                            {

                                sources[l] = keyColumn;
                                break;
                            }
                        }
                    }
                }

                // Results and rows are paired by position, and only as many as both lists have are
                // written; with 5 rows and 3 results, 3 result rows are written.
                int count = base.EntityRecords.Size() > keys.Size() ? keys.Size() : base.EntityRecords.Size();

                for (int l = 0; l < count; l++)
                {
                    NameList rowKeys = (NameList)keys.Get(l);
                    DataRecord result = (DataRecord)base.EntityRecords.ItemAt(l);
                    string[] values = new string[createdColumns.Length];
                    for (int im = 0; im < sources.Length; im++)
                    {
                        if (!PayloadUtil.IsEmpty(sources[im]))
                        {
                            // Looks up the value in this row's key map, not in the batch result.
                            values[im] = (string)rowKeys.Get(sources[im]);
                        }
                    }

                    // A result counts as a success exactly when its error_message is empty: no
                    // message gives "True", any message gives "False".
                    string error = result.Get("error_message");
                    if (successIndex > -1)
                    {
                        values[successIndex] = PayloadUtil.IsEmpty(error) ? "True" : "False";
                    }


                    if (errorIndex > -1)
                    {
                        // ErrorMessage has an empty source, so its value is set here from the
                        // result's error.
                        values[errorIndex] = error;
                    }

                    table.InsertRow("LastResultInfo", createdColumns, values);
                }

                // The temporary table is dropped after all results have been written.
                table.DropTable(tempTable);
            }
        }

        /// <summary>
        /// Returns the XML info block for this action: an info line, a wildcard input, and outputs
        /// for id and wildcards.
        /// </summary>
        public string GetDescription()
        {
            DescriptionBuilder builder = new DescriptionBuilder();

            builder.Append("<rsb:info                     desc='Searches for an entity given an object type and entity name.'>");
            builder.Append("<input name='*'               desc='Inputs may vary for various operations.' />");
            builder.Append("<output name='id'             desc='Id of the returned entity.' />");
            builder.Append("<output name='*'              desc='Entities may be returned with many values.' />");

            builder.Append("</rsb:info>");
            string description = builder.ToString();
            return description;

        }

        /// <summary>
        /// Callback used by the Invoke calls, which pass this object; each item is unwrapped to its
        /// DataRecord and appended to EntityRecords.
        /// </summary>
        public void AddRecord(ConnectionInfo e)
        {
            DataRecord record = ((EntityWrapper)(object)e).GetRecord();
            base.EntityRecords.Add(record);
        }

    }

    /// <summary>
    /// Creates one entity from the engine's inputs, or posts every row of a temporary table as a
    /// batch of inserts and records per-row results in LastResultInfo.
    /// </summary>
    internal class InsertCommand:ODataQueryBuilder
        ,IAction
        , IConfigurable
    {
        /// <summary>
        /// Cache of navigation target metadata, keyed by column name and filled by
        /// ResolveLinkedColumns; it lasts as long as the command object.
        /// </summary>
        internal MessageMap<string, ConnectionInfo> LinkedEntities = new MessageMap<string, ConnectionInfo>();

        public void Run(ActionContext e)
        {
            Initialize(e);
            InsertRows(e);
        }

        public void InsertRows(ActionContext e)
        {
            ConnectionService service = (ConnectionService)e.Resolve("language.service");
            ConnectionInfo connection = service.GetItem("_connection");
            ConnectionInfo query = service.GetItem("_query");

            bool useEtags = PayloadUtil.ToBool(connection.Get("useetags"), true);

            DataSourceTable.ExecutionMode mode = DataSourceTable.GetMode(query);
            // Any mode other than BulkInsert builds a single insert from the column metadata and
            // the current input values.
            if (mode != DataSourceTable.ExecutionMode.BulkInsert)
            {
                QueryParams.Set("query:table", query.Get("table"));
                QueryParams.Set("connectionobject", connection.Get("connectionobject"));

                base.EntityRecords.Clear();

                // The column records returned here decide which inputs are sent and what type and
                // name each one is sent with.
                e.Invoke(new GetColumnsOperation2(), QueryParams, this);

                for (int l = 0; l < base.EntityRecords.Size(); l++)
                {
                    DataRecord record = (DataRecord)base.EntityRecords.Get(l);

                    // The entity name and schema namespace come from the first column record, and
                    // only when both of them are present.
                    if (l == 0
                        && !PayloadUtil.IsEmpty(record.Get("entityname"))
                        && !PayloadUtil.IsEmpty(record.Get("schemanamespace")))
                    {
                        QueryParams.Set("entityname", record.Get("entityname"));
                        QueryParams.Set("schemanamespace", record.Get("schemanamespace"));
                    }

                    // The type reported by the data source is used first; if it is missing, an Edm
                    // type name is derived from the system type.
                    string dataType = record.Get("other:datasourcedatatype");
                    if (PayloadUtil.IsEmpty(dataType))
                    {
                        dataType = ODataQueryBuilder.ToEdmTypeName(record.Get("systemdatatype"));
                    }

                    string internalName = record.Get("other:int_columnname");
                    bool isCollection = false;
                    if (!PayloadUtil.IsEmpty(record.Get("other:iscollection")))
                    {
                        isCollection = PayloadUtil.ToBool(record.Get("other:iscollection"), false);
                    }
                    if (isCollection)
                    {
                        // A collection column wraps its type, so a type T is sent as
                        // "#Collection(T)".
                        dataType = "#Collection(" + dataType + ")";
                    }

                    string columnName = record.Get("columnname");
                    // Columns whose server name starts with "MelmeTro." are never sent.
                    if (!PayloadUtil.IsEmpty(internalName) && internalName.StartsWith("MelmeTro."))
                    {
                        continue;
                    }

                    // A column with no server name falls back to its own name, and only in that
                    // case are id (with UseIdUrl) and etag (with ETags on) held back from the
                    // payload.
                    if (PayloadUtil.IsEmpty(internalName))
                    {
                        internalName = columnName;
                        if (internalName.ToLower().Equals("id") && UseIdUrl)
                        {
                            continue;
                        }
                        if (internalName.ToLower().Equals("etag") && useEtags)
                        {
                            continue;
                        }
                    }

                    // Only columns that were given a non-empty input are sent, so a column left
                    // out of the input is left out of the entity.
                    if (PayloadUtil.IsEmpty(Engine.GetInput(record.Get("columnname"))))
                    {
                        continue;
                    }

                    // A navigation column becomes a link in the payload; any other column becomes
                    // a property entry.
                    bool isNavigation = PayloadUtil.ToBool(record.Get("other:isnavigation"), false);
                    if (isNavigation)
                    {
                        DataSourceTable linkTable = new DataSourceTable(Engine);
                        string value = Engine.GetInput(columnName);
                        ConnectionInfo[] links = new ConnectionInfo[1];
                        // A value containing "#temp" after its first character, or starting with
                        // '<', '[' or '{', names a set of links to read; those links are selected
                        // and the value is then released.
                        if (value.ToLower().IndexOf("#temp") > 0 || value.IndexOf('<') == 0 || value.IndexOf('[') == 0 || value.IndexOf('{') == 0)
                        {
                            links = linkTable.Select(value, columnName, internalName, true, true);
                            linkTable.Release(value);
                        }
                        else if (UseIdUrl)
                        {
                            // Otherwise, with UseIdUrl, the single value is one link whose id is
                            // the target's URL.
                            ConnectionInfo link = Engine.CreateItem();
                            links[0] = link;
                            if (!(value.ToLower().IndexOf("http://") == 0 || value.ToLower().IndexOf("https://") == 0))
                            {
                                // A value that is not an absolute http or https URL is treated as
                                // a key, and the target's URL is built from the navigation entity
                                // set's metadata.
                                ResolveLinkedColumns(LinkedEntities, columnName, record.Get("other:navigationentityset"), connection);
                                ConnectionInfo linked = LinkedEntities.Get(columnName);
                                value = BuildEntityUrl(linked.Get("other:datasourcedatatype"), value, GetODataVersion(connection), record.Get("other:navigationentityset"));
                            }
                            link.Set("id", value);
                        }
                        else
                        {
                            // Without UseIdUrl, a plain value cannot be turned into a link, so the
                            // insert stops here.
                            throw new InvalidLinkException("UseIdUrl must be set to true in order to link to an existing record on insert or update.");
                        }

                        bool isLinkCollection = PayloadUtil.ToBool(record.Get("naviscollection"), false);
                        string contentType = GetContentType(connection, GetODataVersion(connection));
                        // Builds the link payload in the connection's content type; an empty
                        // result adds no link# entry.
                        string payload = BuildCollectionPayload(record.Get("other:navigationentityset"), e, links, internalName, isLinkCollection, contentType, "  ");
                        if (!PayloadUtil.IsEmpty(payload))
                        {
                            QueryParams.Set("link#", payload);
                        }
                    }
                    else
                    {
                        // The name, value and type for each sent column are set together, one
                        // after another.
                        QueryParams.Set("propertyname#", internalName);
                        QueryParams.Set("propertyvalue#", Engine.GetInput(record.Get("columnname")));
                        QueryParams.Set("propertytype#", dataType);
                    }
                }

                QueryParams.Set("entityset", query.Get("table"));
                // The entity set and id are set after the column loop, just before the insert is
                // invoked.
                QueryParams.Set("id", ResolveRecordId(false, QueryParams));
                DetectODataVersion(QueryParams);

                base.EntityRecords.Clear();
                e.Invoke(new EntryInsertOperation(), QueryParams, this);

                // With UseIdUrl, a returned entry that has no entry:id gets one resolved from the
                // entry itself, so the output always has an id to show.
                if (UseIdUrl && base.EntityRecords.Size() > 0)
                {
                    DataRecord entry = (DataRecord)base.EntityRecords.Get(0);
                    if (PayloadUtil.IsEmpty(entry.Get("entry:id")))
                    {
                        EntityWrapper wrapper = new EntityWrapper(entry);
                        string entryId = ResolveRecordId(true, (ConnectionInfo)(object)wrapper);
                        entry.Set("entry:id", entryId);
                    }
                }

                // The returned records are passed on as the command's output rows.
                ProcessAllRecords();
            }
            else
            {
                System.Guid guid = System.Guid.NewGuid();
                string batchId = guid.ToString();
                DescriptionBuilder body = new DescriptionBuilder();
                body.Append("--batch_" + batchId + "\r\n");
                guid = System.Guid.NewGuid();
                string changesetId = guid.ToString();
                body.Append("Content-Type: multipart/mixed; boundary=changeset_" + changesetId + "\r\n\r\n");
                // The temporary table holds the rows to insert; without its name the bulk insert
                // stops before any request is sent.
                string tempTable = query.Get("TempSelectTable");
                string tableName = query.Get("Table");
                if (tempTable.Equals(""))
                {
                    throw LocalizedMessages.CreateException("Insert", "Unable to determine the name of the temporary table used to perform the bulk operation.", new object[0]);
                }

                // The version and content type are set once and used for every inner request and
                // every entry payload.
                double version = GetODataVersion(connection);
                string contentType = GetContentType(connection, version);

                QueryParams.Set("tablename", tableName);
                QueryParams.Set("connectionobject", ConnectionSettingsMapper.GetConnectionObject(e));

                base.EntityRecords.Clear();
                e.Invoke(new GetTablesOperation(), QueryParams, this);

                if (base.EntityRecords.Size() == 0)
                    throw LocalizedMessages.CreateException("Insert", "Unable to find a table that matches {0}.", new object[] { e.GetInput("tablename") });

                tableName = ((DataRecord)base.EntityRecords.Get(0)).Get("tablename");
                string tableHref = ((DataRecord)base.EntityRecords.Get(0)).Get("tablehref");

                string host = StringUtil.SubstringFrom(tableHref, tableHref.IndexOf("://") + 3);

                if (host.IndexOf("/") > -1)
                {
                    host = StringUtil.SubstringRange(host, 0, host.IndexOf("/"));
                }

                NameList columns = new NameList();
                NameList keyColumns = new NameList();
                EntityLinkCache linkCache = new EntityLinkCache();
                // Fills columns and keyColumns and the link cache from the table's metadata, in
                // place of the inline column loop that DeleteRows uses.
                LoadEntityMetadata(tableName, e, columns, keyColumns, linkCache);

                DataSourceTable table = new DataSourceTable(Engine);
                ConnectionInfo[] rows = table.ReadRows(tempTable);

                base.EntityRecords.Clear();

                if (rows.Length > 0)
                {
                    // names are the first row's column names, and are passed to BuildEntryPayload
                    // for every row.
                    string[] names = rows[0].GetNames();
                    for (int l = 0; l < rows.Length; l++)
                    {
                        body.Append("--changeset_" + changesetId + "\r\n");
                        body.Append("Content-Type: application/http\r\nContent-Transfer-Encoding: binary\r\n\r\n");
                        // Every row is posted to the table href with a trailing slash; Content-ID
                        // counts from 1 in row order.
                        body.Append("POST " + tableHref + "/ HTTP/1.1\r\nHost: " + host + "\r\nAccept-Encoding: gzip, deflate\r\nContent-Type: " + contentType + "\r\nContent-ID: " + (l + 1) + "\r\n");
                        // The Accept header follows the content type, with Atom media types for
                        // Atom and JSON for everything else.
                        if (contentType.Equals("application/atom+xml"))
                        {
                            body.Append("accept: application/atom+xml,application/atomsvc+xml,application/xml\r\n\r\n");
                        }
                        else
                        {
                            body.Append("accept: application/json\r\n\r\n");
                        }

                        string entry = BuildEntryPayload(rows[l], contentType, version, linkCache, columns, keyColumns, names, "");
                        // XML entries get an XML declaration in front of them; JSON entries are
                        // sent as they are.
                        if (!PayloadUtil.IsEmpty(entry) && contentType.Contains("xml"))
                        {
                            entry = "<?xml version=\"1.0\" encoding=\"utf-8\" standalone=\"yes\"?>\r\n" + entry;
                        }
                        body.Append(entry + "\r\n\r\n");
                    }
                }
                body.Append("--changeset_" + changesetId + "--\r\n\r\n");
                body.Append("--batch_" + batchId + "--\r\n");

                QueryParams.Set("batchid", batchId);
                QueryParams.Set("postdata", body.ToString());
                QueryParams.Set("continueonerror", connection.Get("continueonerror"));

                DetectODataVersion(QueryParams);
                base.EntityRecords.Clear();

                e.Invoke(new ExecuteBatchCommand(), QueryParams, this);

                // Any earlier LastResultInfo is dropped so that the new table holds only this run.
                table.DropTable("LastResultInfo");
                global::ColumnDefinition[] resultColumns = null;

                if (UseIdUrl)
                {
                    resultColumns = new global::ColumnDefinition[1];
                    resultColumns[0] = new global::ColumnDefinition("Id", "VARCHAR", 2000);
                }
                else
                {
                    resultColumns = new global::ColumnDefinition[keyColumns.Size()];
                    var keyEnumerator = keyColumns.GetKeys();
                    var index = 0;
                    while (keyEnumerator.HasNext())
                    {
                        var key = (string)keyEnumerator.Next();

                        resultColumns[index++] = new global::ColumnDefinition((string)keyColumns.Get(key), "VARCHAR", 255);
                    }
                }

                global::ColumnDefinition[] createdColumns = table.CreateTable(resultColumns);
                string[] sources = new string[createdColumns.Length];
                int successIndex = -1;
                int errorIndex = -1;

                for (int l = 0; l < createdColumns.Length; l++)
                {
                    if (createdColumns[l].GetName().Equals("Success"))
                    {
                        sources[l] = "";
                        successIndex = l;
                    }
                    else if (createdColumns[l].GetName().Equals("ErrorStatusCode"))
                    {
                        sources[l] = "";
                    }
                    else if (createdColumns[l].GetName().Equals("ErrorMessage"))
                    {
                        // Unlike the delete path, each source here names a field of the batch
                        // result record, because values are read from the results rather than from
                        // the input rows.
                        sources[l] = "error_message";
                        errorIndex = l;
                    }
                    else if (createdColumns[l].GetName().Equals("ErrorDescription"))
                    {
                        sources[l] = "";
                    }
                    else if (UseIdUrl && createdColumns[l].GetName().Equals("Id"))
                    {
                        // The Id column is filled from the entry id the service returned for the
                        // created entity.
                        sources[l] = "entry:id";
                    }
                    else if (keyColumns.ContainsValue(createdColumns[l].GetName()))
                    {
                        var keyEnumerator = keyColumns.GetKeys();
                        while (keyEnumerator.HasNext())
                        {
                            var key = (string)keyEnumerator.Next();
                            var keyColumn = (string)keyColumns.Get(key);
                            if (keyColumn.Equals(createdColumns[l].GetName()))
                            {
                                // Key values are read from the result's properties:<server name>
                                // field, so the keys assigned by the server are recorded.
                                sources[l] = "properties:" + key;
                                break;
                            }
                        }
                    }
                }

                // One LastResultInfo row is written for each batch result; no positional pairing
                // with input rows is needed.
                for (int l = 0; l < base.EntityRecords.Size(); l++)
                {
                    DataRecord result = (DataRecord)base.EntityRecords.ItemAt(l);
                    string[] values = new string[createdColumns.Length];
                    for (int im = 0; im < sources.Length; im++)
                    {
                        if (!PayloadUtil.IsEmpty(sources[im]))
                        {
                            values[im] = result.Get(sources[im]);
                        }
                    }

                    string error = result.Get("error_message");
                    if (successIndex > -1)
                    {
                        // A result counts as a success exactly when its error_message is empty.
                        values[successIndex] = PayloadUtil.IsEmpty(error) ? "True" : "False";
                    }

                    if (errorIndex > -1)
                    {
                        values[errorIndex] = error;
                    }

                    table.InsertRow("LastResultInfo", createdColumns, values);
                }

                // The temporary table is dropped after all results have been written.
                table.DropTable(tempTable);
            }
        }

        public string GetDescription()
        {
            DescriptionBuilder builder = new DescriptionBuilder();

            builder.Append("<rsb:info                     desc='Searches for an entity in QuickBooks given an object type and entity name.'>");
            builder.Append("<input name='*'               desc='Inputs may vary for various operations.' />");
            builder.Append("<output name='id'             desc='Id of the returned entity.' />");
            builder.Append("<output name='*'              desc='Entities may be returned with many values.' />");

            builder.Append("</rsb:info>");
            string description = builder.ToString();
            return description;

        }

        /// <summary>
        /// Callback used by the Invoke calls; each item is unwrapped to its DataRecord and appended
        /// to EntityRecords.
        /// </summary>
        public void AddRecord(ConnectionInfo e)
        {
            DataRecord record = ((EntityWrapper)(object)e).GetRecord();
            base.EntityRecords.Add(record);
        }
    }

    /// <summary>
    /// Sends association and search requests to a sub-operation chosen by the operationname input,
    /// and passes its records on as output.
    /// </summary>
    internal class AssociationCommand:ODataQueryBuilder
        ,IAction
        , IConfigurable
    {
        public void Run(ActionContext e)
        {
            Initialize(e);
            ExecuteAssociation(e);
        }

        /// <summary>
        /// Picks the sub-operation by exact name, with odataSearch as the only name handled here
        /// that does not contain "Association".
        /// </summary>
        public void ExecuteAssociation(ActionContext e)
        {
            IAction operation = null;
            string operationName = Engine.GetInput("operationname");
            if (operationName.Equals("odataCreateAssociation"))
            {
                operation = new CreateAssociationOperation();
            }
            else if (operationName.Equals("odataListAssociations"))
            {
                operation = new ListAssociationsCommand();
            }
            else if (operationName.Equals("odataRemoveAssociation"))
            {
                operation = new RemoveAssociationCommand();
            }
            else if (operationName.Equals("odataSearch"))
            {
                operation = new SearchEntityCommand();
            }

            // The record id is resolved and set before the call, for whichever operation was
            // chosen.
            QueryParams.Set("id", ResolveRecordId(false, QueryParams));
            base.EntityRecords.Clear();
            e.Invoke(operation, QueryParams, this);

            // Association results are copied to the output as they are; search results go through
            // ProcessAllRecords.
            if (operationName.Contains("Association"))
            {
                CopyLinks();
            }
            else
            {
                ProcessAllRecords();
            }
        }

        /// <summary>
        /// Writes each collected record to the output as is: it copies all names and values onto a
        /// new output item and commits it as one row.
        /// </summary>
        public void CopyLinks()
        {
            ConnectionService service = (ConnectionService)Engine.Resolve("language.service");
            ConnectionInfo connection = service.GetItem("_connection");
            for (int l = 0; l < base.EntityRecords.Size(); l++)
            {
                DataRecord source = (DataRecord)base.EntityRecords.ItemAt(l);
                DataRecord target = ((EntityWrapper)(object)Engine.GetOutputItem()).GetRecord();
                target.SetNames(source.GetNames());
                target.SetValues(source.GetValues());
                Engine.CommitRow();
            }
        }

        /// <summary>
        /// Returns the XML info block, including the required operationname input that selects the
        /// operation.
        /// </summary>
        public string GetDescription()
        {
            DescriptionBuilder builder = new DescriptionBuilder();

            builder.Append("<rsb:info                     desc='Searches for an entity in QuickBooks given an object type and entity name.'>");
            builder.Append("<input name='operationname'   desc='The name of the operation being executed.' required='true' />");
            builder.Append("<input name='*'               desc='Inputs may vary for various operations.' />");
            builder.Append("<output name='id'             desc='Id of the returned entity.' />");
            builder.Append("<output name='*'              desc='Entities may be returned with many values.' />");

            builder.Append("</rsb:info>");
            string description = builder.ToString();
            return description;
        }

        /// <summary>
        /// Callback used by the Invoke call in ExecuteAssociation; each item is unwrapped to its
        /// DataRecord and appended to EntityRecords.
        /// </summary>
        public void AddRecord(ConnectionInfo e)
        {
            DataRecord record = ((EntityWrapper)(object)e).GetRecord();
            base.EntityRecords.Add(record);
        }
    }
}
