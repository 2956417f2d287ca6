/*
 * Creates entities either one at a time or in bulk through an OData multipart batch. With no
 * INSERTSELECT text, it reads the table schema, turns each supplied input into a property name,
 * value and type, posts the entry with EntryFetch and processes the returned entries. Otherwise it
 * resolves the target table and schema, runs INSERTSELECT for the source rows, and writes one Atom
 * or JSON POST part per row. It then sends the changeset with BatchCommand, logs each response in
 * LastResultInfo#TEMP and drops the temp table. CollectRow feeds Entries, which is cleared before
 * each WQ call.
 */
using System;

namespace ODataConnector
{
    internal class InsertSelectCommand : ODataQueryBuilder, ICommand, IResultSink
    {
        public void Execute(ReaderContext context)
        {
            Initialize(context);
            ServiceHost service = (ServiceHost)context.rh("language.service");
            EntityRecord connectionItem = service.VN("_connection");
            EntityRecord queryItem = service.VN("_query");
            // useIdUrl and useEtags both default to true. They decide whether id and etag inputs
            // are sent and how results are logged.
            bool useIdUrl = DelimitedListParser.z(connectionItem.re("useidurl"), true);
            bool useEtags = DelimitedListParser.z(connectionItem.re("useetags"), true);
            string company = Query.re("company");
            string insertSelect = queryItem.re("INSERTSELECT");
            // An empty INSERTSELECT selects the single-entry path.
            if (DelimitedListParser.yA(insertSelect))
            {
                Query.Ao("query:table", queryItem.re("table"));
                Query.Ao("connectionobject", connectionItem.re("connectionobject"));
                Entries.Clear();
                context.WQ(new EntitySchemaQuery(), Query, this);
                for (int index = 0; index < Entries.I(); index++)
                {
                    DataRow row = (DataRow)Entries.G(index);
                    // Only the first schema row may set entityname and schemanamespace, and only
                    // when both are non-empty.
                    if (index == 0 && !DelimitedListParser.yA(row.P("entityname")) && !DelimitedListParser.yA(row.P("schemanamespace")))
                    {
                        Query.Ao("entityname", row.P("entityname"));
                        Query.Ao("schemanamespace", row.P("schemanamespace"));
                    }
                    // The type comes from the data source type, falling back to ToEdmType on
                    // systemdatatype. A collection wraps it, so a type T becomes #Collection(T).
                    string propertyType = row.P("other:datasourcedatatype");
                    if (DelimitedListParser.yA(propertyType))
                    {
                        propertyType = ODataQueryBuilder.ToEdmType(row.P("systemdatatype"));
                    }
                    string propertyName = row.P("other:int_columnname");
                    bool isCollection = false;
                    if (!DelimitedListParser.yA(row.P("other:iscollection")))
                    {
                        isCollection = DelimitedListParser.z(row.P("other:iscollection"), false);
                    }
                    if (isCollection)
                    {
                        propertyType = "#Collection(" + propertyType + ")";
                    }
                    if (!DelimitedListParser.yA(propertyName) && propertyName.StartsWith("MelmeTro."))
                    {
                        continue;
                    }
                    // A column with no internal name uses its column name. Id is then left out
                    // when useIdUrl is on, and etag when useEtags is on, matched
                    // case-insensitively.
                    if (DelimitedListParser.yA(propertyName))
                    {
                        propertyName = row.P("columnname");
                        if (propertyName.ToLower().Equals("id") && useIdUrl)
                        {
                            continue;
                        }
                        if (propertyName.ToLower().Equals("etag") && useEtags)
                        {
                            continue;
                        }
                    }
                    // Columns with no input value are skipped, so only the inputs that were
                    // supplied are sent.
                    if (DelimitedListParser.yA(Host.Vi(row.P("columnname"))))
                    {
                        continue;
                    }
                    // Each kept column adds a propertyname#, propertyvalue# and propertytype#
                    // entry, all taken from the same row.
                    Query.Ao("propertyname#", propertyName);
                    Query.Ao("propertyvalue#", Host.Vi(row.P("columnname")));
                    Query.Ao("propertytype#", propertyType);
                }
                if (!DelimitedListParser.yA(company))
                {
                    // company adds a Company('...') segment after the url with spaces as %20, so
                    // 'My Co' gives Company('My%20Co').
                    Query.Ao("url", Query.re("url") + "Company('" + company.Replace(" ", "%20") + "')");
                }
                Query.Ao("entityset", queryItem.re("table"));
                DetectODataVersion(Query);
                Entries.Clear();
                context.WQ(new EntryFetch(), Query, this);
                // When the service returns no entry:id, an id is rebuilt with BuildKeyFilter from
                // the first returned row so ProcessAllEntries still has one. Only the first row is
                // patched this way.
                if (useIdUrl && Entries.I() > 0)
                {
                    DataRow row = (DataRow)Entries.G(0);
                    if (DelimitedListParser.yA(row.P("entry:id")))
                    {
                        EntityRecordAccessor accessor = new EntityRecordAccessor(row);
                        string id = BuildKeyFilter(true, accessor);
                        row.ui("entry:id", id);
                    }
                }
                ProcessAllEntries();
            }
            else
            {
                // The batch and changeset boundaries use fresh GUIDs and are closed after the last
                // POST part.
                string batchId = Guid.NewGuid().ToString();
                TextBuilder body = new TextBuilder();
                body.rQ("--batch_" + batchId + "\r\n");
                string changesetId = Guid.NewGuid().ToString();
                body.rQ("Content-Type: multipart/mixed; boundary=changeset_" + changesetId + "\r\n\r\n");
                string tempTable = "";
                // As in the bulk delete, tempTable starts 6 characters past ' FROM ', and a
                // statement with no usable match throws below.
                if (insertSelect.IndexOf(" FROM ") > 0)
                {
                    tempTable = StringHelper.k(insertSelect, insertSelect.IndexOf(" FROM ") + 6);
                }
                if (tempTable.Equals(""))
                {
                    throw ErrorFactory.J("Insert", "Unable to determine the name of the temporary table used to perform the bulk operation.", new object[0]);
                }
                string tableName = StringHelper.n(tempTable, 1, tempTable.Length - 1);
                tableName = StringHelper.n(tableName, 0, tableName.IndexOf("#"));
                string url = connectionItem.re("url");
                string path = "/";
                if (url.IndexOf("/") > 0)
                {
                    path = StringHelper.k(url, url.IndexOf("/"));
                    url = StringHelper.n(url, 0, url.IndexOf("/") - 1);
                }
                // The version defaults to 4.0 and keeps that value when odataversion is empty or
                // AUTO. Other values are parsed, with 4.0 as the fallback.
                double odataVersion = 4.0;
                if (!DelimitedListParser.yA(connectionItem.re("odataversion")) && !connectionItem.re("odataversion").Equals("AUTO"))
                {
                    odataVersion = DelimitedListParser.L(connectionItem.re("odataversion"), 4.0);
                }
                string contentType = "application/atom+xml";
                // JSON is used only when dataformat is JSON, in any letter case, and the version
                // is at least 4.0. So dataformat JSON with version 3.0 still sends Atom.
                if (!DelimitedListParser.yA(connectionItem.re("dataformat")) && connectionItem.re("dataformat").ToUpper().Equals("JSON") && odataVersion >= 4.0)
                {
                    contentType = "application/json";
                }
                Query.Ao("tablename", tableName);
                Query.Ao("connectionobject", ConnectionSettings.GetConnectionObject(context));
                Entries.Clear();
                context.WQ(new TableListQuery(), Query, this);
                // If TableListQuery finds nothing, the insert stops before any batch is built.
                // Otherwise only the first match supplies the table name and href.
                if (Entries.I() == 0)
                {
                    throw ErrorFactory.J("Insert", "Unable to find a table that matches {0}.", new object[] { context.Vi("tablename") });
                }
                tableName = ((DataRow)Entries.G(0)).P("tablename");
                string tableHref = ((DataRow)Entries.G(0)).P("tablehref");
                // The host for the parts is taken from 3 characters past '://' up to the next '/'.
                string hostName = StringHelper.k(tableHref, tableHref.IndexOf("://") + 3);
                if (hostName.IndexOf("/") > -1)
                {
                    hostName = StringHelper.n(hostName, 0, hostName.IndexOf("/"));
                }
                NameValueList columns = new NameValueList();
                NameValueList keyColumns = new NameValueList();
                Query.Ao("query:table", tableName);
                Query.Ao("connectionobject", ConnectionSettings.GetConnectionObject(context));
                Entries.Clear();
                context.WQ(new EntitySchemaQuery(), Query, this);
                // The schema namespace and entity name from the first schema row are passed to the
                // Atom or JSON builder for every entity.
                string schemaNamespace = ((DataRow)Entries.G(0)).P("schemanamespace");
                string entityName = ((DataRow)Entries.G(0)).P("entityname");
                if (!DelimitedListParser.yA(company))
                {
                    Query.Ao("customurlparams", "company=" + company.Replace(" ", "%20"));
                }
                for (int index = 0; index < Entries.I(); index++)
                {
                    DataRow row = (DataRow)Entries.G(index);
                    SessionSettings column = new SessionSettings();
                    column.Name = row.P("columnname");
                    column.Description = row.P("other:int_ColumnName");
                    if (DelimitedListParser.yA(column.Description))
                    {
                        column.Description = column.Name;
                    }
                    if (column.Description.StartsWith("MelmeTro."))
                    {
                        continue;
                    }
                    column.Path = row.P("SystemDataType");
                    column.Url = row.P("other:DataSourceDataType");
                    column.Token = row.P("SchemaNamespace");
                    // IsVisible carries the iscollection flag, and is set only when that flag is
                    // present.
                    if (!DelimitedListParser.yA(row.P("other:iscollection")))
                    {
                        column.IsVisible = DelimitedListParser.z(row.P("other:iscollection"), false);
                    }
                    bool isKey = DelimitedListParser.z(row.P("iskey"), false);
                    if (isKey)
                    {
                        // keyColumns maps internal name to column name. Its keys also name the
                        // properties:<key> values read from the batch responses later.
                        keyColumns.O(column.Description, column.Name);
                    }
                    columns.O(column.Name.ToLower(), column);
                }
                // INSERTSELECT runs with this as the sink, and the rows it returns are the
                // entities to create.
                ExecuteQuery(insertSelect, true, this, true);
                if (Entries.I() > 0)
                {
                    ObjectList rowColumns = ((DataRow)Entries.k(0)).q("*");
                    for (int index = 0; index < Entries.I(); index++)
                    {
                        DataRow row = (DataRow)Entries.G(index);
                        body.rQ("--changeset_" + changesetId + "\r\n");
                        body.rQ("Content-Type: application/http\r\nContent-Transfer-Encoding: binary\r\n\r\n");
                        // Each part posts to tableHref with a trailing '/', carries a 1-based
                        // Content-ID, and sends an accept header that matches the chosen format.
                        body.rQ("POST " + tableHref + "/ HTTP/1.1\r\nHost: " + hostName + "\r\nAccept-Encoding: gzip, deflate\r\nContent-Type: " + contentType + "\r\nContent-ID: " + (index + 1) + "\r\n");
                        if (contentType.Equals("application/atom+xml"))
                        {
                            body.rQ("accept: application/atom+xml,application/atomsvc+xml,application/xml\r\n\r\n");
                        }
                        else
                        {
                            body.rQ("accept: application/json\r\n\r\n");
                        }
                        ObjectList entryValues = new ObjectList();
                        NameValueList entryNames = new NameValueList();
                        // ApplyEntryValues fills entryValues and entryNames from the row, using
                        // the first row's column list and the column map. The builder that matches
                        // contentType then renders the entity body.
                        ApplyEntryValues(entryValues, entryNames, row, rowColumns, columns);
                        string entity = "";
                        if (contentType.Equals("application/atom+xml"))
                        {
                            entity = BuildXmlEntity(entryValues, entryNames, odataVersion, schemaNamespace, entityName);
                        }
                        else
                        {
                            entity = BuildJsonEntity(entryValues, entryNames, odataVersion, schemaNamespace, entityName);
                        }
                        body.rQ(entity + "\r\n\r\n");
                    }
                }
                body.rQ("--changeset_" + changesetId + "--\r\n\r\n");
                body.rQ("--batch_" + batchId + "--\r\n");
                Query.Ao("batchid", batchId);
                Query.Ao("postdata", body.ToString());
                Query.Ao("continueonerror", connectionItem.re("continueonerror"));
                DetectODataVersion(Query);
                Entries.Clear();
                // After this call, Entries holds the batch response rows that are logged below.
                context.WQ(new BatchCommand(), Query, this);
                // LastResultInfo#TEMP is dropped and recreated. It holds Id when useIdUrl is on,
                // otherwise one VARCHAR(255) per key column, followed by Success, ErrorStatusCode
                // and ErrorMessage.
                ExecuteQuery("DROP TABLE LastResultInfo#TEMP", false, null, false);
                string statement = "";
                if (useIdUrl)
                {
                    statement = "CREATE TABLE IF NOT EXISTS LastResultInfo#TEMP (Id VARCHAR(2000), Success Boolean, ErrorStatusCode Integer, ErrorMessage VARCHAR(2000))";
                }
                else
                {
                    KeyEnumerator keys = keyColumns.k();
                    string definition = "";
                    while (keys.VQ())
                    {
                        if (definition.Length > 0)
                        {
                            definition += ", ";
                        }
                        string key = (string)keys.VK();
                        string columnName = (string)keyColumns.C(key);
                        definition += columnName + " VARCHAR(255)";
                    }
                    definition += ", Success Boolean, ErrorStatusCode Integer, ErrorMessage VARCHAR(2000)";
                    statement = "CREATE TABLE LastResultInfo#TEMP (" + definition + ")";
                }
                ExecuteQuery(statement, false, null, false);
                // Every response row is logged, and Success is true exactly when its error_message
                // is empty.
                for (int index = 0; index < Entries.I(); index++)
                {
                    statement = "";
                    DataRow row = (DataRow)Entries.k(index);
                    if (useIdUrl)
                    {
                        string id = EscapeQuotes(row.P("entry:id"));
                        string errorMessage = EscapeQuotes(row.P("error_message"));
                        bool success = DelimitedListParser.yA(errorMessage);
                        statement = "INSERT INTO LastResultInfo#TEMP (Id, Success, ErrorMessage) VALUES ('" + id + "', '" + success + "', '" + errorMessage + "')";
                    }
                    else
                    {
                        TextBuilder insertValues = new TextBuilder();
                        TextBuilder insertColumns = new TextBuilder();
                        insertColumns.rQ("Success, ErrorMessage");
                        insertValues.rQ("'" + DelimitedListParser.yA(row.P("error_message")) + "', '" + EscapeQuotes(row.P("error_message")) + "'");
                        KeyEnumerator keys = keyColumns.k();
                        while (keys.VQ())
                        {
                            insertValues.rQ(", ");
                            insertColumns.rQ(", ");
                            string key = (string)keys.VK();
                            string columnName = (string)keyColumns.C(key);
                            // Key values come from the response's properties:<internal name> field
                            // but are stored under the column name. A key mapped OrderNo to
                            // Order_No reads properties:OrderNo into Order_No.
                            insertValues.rQ("'" + EscapeQuotes(row.P("properties:" + key)) + "'");
                            insertColumns.rQ(columnName);
                        }
                        statement = "INSERT INTO LastResultInfo#TEMP (" + insertColumns.ToString() + ") VALUES (" + insertValues.ToString() + ")";
                    }
                    ExecuteQuery(statement, true, null, false);
                }
                // Dropping the temp table named in INSERTSELECT is the last step.
                ExecuteQuery("DROP TABLE " + tempTable, false, this, false);
            }
        }

        public string GetDescription()
        {
            TextBuilder description = new TextBuilder();
            description.rQ("<rsb:info                     desc='Searches for an entity in QuickBooks given an object type and entity name.'>");
            description.rQ("<input name='*'               desc='Inputs may vary for various operations.' />");
            description.rQ("<output name='id'             desc='Id of the returned entity.' />");
            description.rQ("<output name='*'              desc='Entities may be returned with many values.' />");
            description.rQ("</rsb:info>");
            return description.ToString();
        }

        public void CollectRow(EntityRecord record)
        {
            DataRow row = ((EntityRecordAccessor)record).X();
            Entries.Add(row);
        }
    }
}
