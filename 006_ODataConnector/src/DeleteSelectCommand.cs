/*
 * Deletes entities either one at a time or in bulk through an OData multipart batch. With no
 * DELETESELECT text, it builds a key filter, runs SelectQuery on the entity set and outputs the
 * id. Otherwise it resolves the target table and its key columns and runs DELETESELECT to get the
 * rows to remove. It writes one DELETE part per row into a single changeset, sends it with
 * BatchCommand, and records each outcome in LastResultInfo#TEMP. CollectRow fills Entries, which
 * is cleared before each WQ call.
 */
using System;

namespace ODataConnector
{
    internal class DeleteSelectCommand : ODataQueryBuilder, ICommand, IResultSink
    {
        public void Execute(ReaderContext context)
        {
            Initialize(context);
            ServiceHost service = (ServiceHost)context.rh("language.service");
            EntityRecord queryItem = service.VN("_query");
            EntityRecord connectionItem = service.VN("_connection");
            // ETags default to on. When they are on, each DELETE part carries If-Match with the
            // row's etag, or * when the row has none.
            bool useEtags = DelimitedListParser.z(connectionItem.re("useetags"), true);
            string company = Query.re("company");
            string deleteSelect = queryItem.re("DELETESELECT");
            // An empty DELETESELECT selects the single-entity path.
            if (DelimitedListParser.yA(deleteSelect))
            {
                // The key filter is computed once and used twice: for the select and as the id
                // output afterwards.
                string id = BuildKeyFilter(false, Query);
                Query.Ao("id", id);
                Query.Ao("entityset", queryItem.re("table"));
                DetectODataVersion(Query);
                Entries.Clear();
                context.WQ(new SelectQuery(), Query, this);
                context.uT("id", id);
                context.Ve();
            }
            else
            {
                bool useIdUrl = DelimitedListParser.z(connectionItem.re("useidurl"), true);
                // Fresh GUIDs form the batch and changeset boundaries. The opening batch boundary
                // and the changeset content type start the body, and the matching closing
                // boundaries end it after the last part.
                string batchId = Guid.NewGuid().ToString();
                TextBuilder body = new TextBuilder();
                body.rQ("--batch_" + batchId + "\r\n");
                string changesetId = Guid.NewGuid().ToString();
                body.rQ("Content-Type: multipart/mixed; boundary=changeset_" + changesetId + "\r\n\r\n");
                string tempTable = "";
                // tempTable starts just past ' FROM ', at its IndexOf plus its 6 characters. In
                // 'SELECT * FROM [X#TEMP]' the match is at 8, so the offset is 14. A statement
                // without ' FROM ', or one starting with it, fails the > 0 test, leaves tempTable
                // empty and throws below.
                if (deleteSelect.IndexOf(" FROM ") > 0)
                {
                    tempTable = StringHelper.k(deleteSelect, deleteSelect.IndexOf(" FROM ") + 6);
                }
                if (tempTable.Equals(""))
                {
                    throw ErrorFactory.J("Delete", "Unable to determine the name of the temporary table used to perform the bulk operation.", new object[0]);
                }
                // tableName is derived from tempTable and the position of its '#', and is what
                // TableListQuery is asked to match. tempTable itself is kept for the final DROP.
                string tableName = StringHelper.n(tempTable, 1, tempTable.Length - 1);
                tableName = StringHelper.n(tableName, 0, tableName.IndexOf("#"));
                string url = connectionItem.re("url");
                string path = "/";
                if (url.IndexOf("/") > 0)
                {
                    path = StringHelper.k(url, url.IndexOf("/"));
                    url = StringHelper.n(url, 0, url.IndexOf("/") - 1);
                }
                Query.Ao("tablename", tableName);
                Query.Ao("connectionobject", ConnectionSettings.GetConnectionObject(context));
                Entries.Clear();
                context.WQ(new TableListQuery(), Query, this);
                // If TableListQuery finds nothing, the delete stops before any batch is built.
                // Otherwise only the first match supplies the table name and href.
                if (Entries.I() == 0)
                {
                    throw ErrorFactory.J("Delete", "Unable to find a table that matches {0}.", new object[] { context.Vi("tablename") });
                }
                tableName = ((DataRow)Entries.G(0)).P("tablename");
                string tableHref = ((DataRow)Entries.G(0)).P("tablehref");
                string hostName = StringHelper.k(tableHref, tableHref.IndexOf("://") + 3);
                if (hostName.IndexOf("/") > -1)
                {
                    hostName = StringHelper.n(hostName, 0, hostName.IndexOf("/"));
                }
                // columns maps each lower-cased column name to its settings for BuildEntityKey.
                // keyColumns maps a key's internal name to its column name, and drives both the
                // per-row results and the LastResultInfo#TEMP layout.
                NameValueList columns = new NameValueList();
                NameValueList keyColumns = new NameValueList();
                Query.Ao("query:table", tableName);
                Query.Ao("connectionobject", ConnectionSettings.GetConnectionObject(context));
                Entries.Clear();
                context.WQ(new EntitySchemaQuery(), Query, this);
                string schemaNamespace = ((DataRow)Entries.G(0)).P("schemanamespace");
                string entityName = ((DataRow)Entries.G(0)).P("entityname");
                // The version starts at 3.0. It may be set from the connection's odataversion when
                // that is non-empty and passes yB. It is then replaced by the first schema row's
                // detected_odata_version, but only when that row is not skipped.
                double odataVersion = 3.0;
                if (!DelimitedListParser.yA(connectionItem.re("odataversion")) && DelimitedListParser.yB(connectionItem.re("odataversion")))
                {
                    odataVersion = DelimitedListParser.L(connectionItem.re("odataversion"), 3.0);
                }
                if (!DelimitedListParser.yA(company))
                {
                    // company becomes a customurlparams value with spaces encoded as %20, so 'My
                    // Co' gives company=My%20Co.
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
                    // Columns whose internal name starts with "MelmeTro." are left out of the
                    // column map and key list, so they never appear in keys or results.
                    if (column.Description.StartsWith("MelmeTro."))
                    {
                        continue;
                    }
                    column.Path = row.P("SystemDataType");
                    column.Url = row.P("other:DataSourceDataType");
                    column.Token = row.P("SchemaNamespace");
                    // IsEnabled mirrors the iskey flag, and a missing iskey counts as not a key.
                    bool isKey = DelimitedListParser.z(row.P("iskey"), false);
                    column.IsEnabled = isKey;
                    if (isKey)
                    {
                        keyColumns.O(column.Description, column.Name);
                    }
                    columns.O(column.Name.ToLower(), column);
                    if (index == 0)
                    {
                        odataVersion = DelimitedListParser.L(row.P("detected_odata_version"), 3.0);
                    }
                }
                ObjectList results = new ObjectList();
                // DELETESELECT runs with this as the sink, and the rows it returns are the
                // entities to delete.
                ExecuteQuery(deleteSelect, true, this, true);
                if (Entries.I() > 0)
                {
                    ((DataRow)Entries.k(0)).q("*");
                    for (int index = 0; index < Entries.I(); index++)
                    {
                        DataRow row = (DataRow)Entries.G(index);
                        string etag = row.P("etag");
                        // Each row's key URL comes from BuildEntityKey, using the column map, the
                        // table href and the chosen version.
                        string entityKey = BuildEntityKey(columns, row, tableHref, odataVersion);
                        body.rQ("--changeset_" + changesetId + "\r\n");
                        body.rQ("Content-Type: application/http\r\nContent-Transfer-Encoding: binary\r\n\r\n");
                        // Content-ID is 1-based, so the third row's part has Content-ID: 3.
                        body.rQ("DELETE " + entityKey + " HTTP/1.1\r\nHost: " + hostName + "\r\nAccept-Encoding: gzip, deflate\r\nContent-Type: application/http\r\nContent-ID: " + (index + 1) + "\r\n");
                        if (useEtags)
                        {
                            body.rQ(!DelimitedListParser.yA(etag) ? "If-Match: " + etag + "\r\n" : "If-Match: *\r\n");
                        }
                        body.rQ("x-http-method: DELETE\r\n\r\n");
                        // results gets one entry per row, in the same order as the parts, holding
                        // either the entity URL as Id or the row's key column values. The response
                        // rows are later paired with these entries by position.
                        if (useIdUrl)
                        {
                            NameValueList result = new NameValueList();
                            result.O("Id", entityKey);
                            results.Add(result);
                        }
                        else
                        {
                            NameValueList result = new NameValueList();
                            KeyEnumerator keys = keyColumns.k();
                            while (keys.VQ())
                            {
                                string key = (string)keys.VK();
                                string columnName = (string)keyColumns.C(key);
                                result.O(columnName, row.P(columnName));
                            }
                            results.Add(result);
                        }
                        body.rQ("\r\n\r\n");
                    }
                }
                body.rQ("--changeset_" + changesetId + "--\r\n\r\n");
                body.rQ("--batch_" + batchId + "--\r\n");
                Query.Ao("batchid", batchId);
                Query.Ao("postdata", body.ToString());
                Query.Ao("continueonerror", connectionItem.re("continueonerror"));
                DetectODataVersion(Query);
                Entries.Clear();
                // After BatchCommand runs, Entries holds its response rows, which are read below
                // for error_message.
                context.WQ(new BatchCommand(), Query, this);
                // Any earlier LastResultInfo#TEMP is dropped so it can be recreated with the
                // columns this run needs: Id when useIdUrl is on, otherwise one VARCHAR(255) per
                // key column, e.g. 'OrderNo VARCHAR(255), Success Boolean, ...'.
                ExecuteQuery("DROP TABLE LastResultInfo#TEMP", false, null, false);
                string statement = "";
                if (useIdUrl)
                {
                    statement = "CREATE TABLE LastResultInfo#TEMP (Id VARCHAR(2000), Success Boolean, ErrorStatusCode INTEGER, ErrorMessage VARCHAR(2000))";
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
                    definition += ", Success Boolean, ErrorStatusCode INTEGER, ErrorMessage VARCHAR(2000)";
                    statement = "CREATE TABLE LastResultInfo#TEMP (" + definition + ")";
                }
                ExecuteQuery(statement, false, null, false);
                // Only as many rows as both lists hold are written. With 5 response rows and 4
                // results, 4 rows are logged.
                int count = Entries.I() > results.I() ? results.I() : Entries.I();
                for (int index = 0; index < count; index++)
                {
                    statement = "";
                    NameValueList result = (NameValueList)results.G(index);
                    DataRow row = (DataRow)Entries.k(index);
                    if (useIdUrl)
                    {
                        string id = EscapeQuotes((string)result.C("Id"));
                        string errorMessage = EscapeQuotes(row.P("error_message"));
                        // Success is true exactly when the escaped error_message is empty, and it
                        // is written as its string form inside quotes.
                        bool success = DelimitedListParser.yA(errorMessage);
                        statement = "INSERT INTO LastResultInfo#TEMP (Id, Success, ErrorMessage) VALUES ('" + id + "', '" + success + "', '" + errorMessage + "')";
                    }
                    else
                    {
                        TextBuilder values = new TextBuilder();
                        TextBuilder names = new TextBuilder();
                        names.rQ("Success, ErrorMessage");
                        values.rQ("'" + DelimitedListParser.yA(row.P("error_message")) + "', '" + EscapeQuotes(row.P("error_message")) + "'");
                        KeyEnumerator keys = keyColumns.k();
                        while (keys.VQ())
                        {
                            values.rQ(", ");
                            names.rQ(", ");
                            string key = (string)keys.VK();
                            string columnName = (string)keyColumns.C(key);
                            values.rQ("'" + EscapeQuotes((string)result.C(columnName)) + "'");
                            names.rQ(columnName);
                        }
                        statement = "INSERT INTO LastResultInfo#TEMP (" + names.ToString() + ") VALUES (" + values.ToString() + ")";
                    }
                    ExecuteQuery(statement, false, null, false);
                }
                // Dropping the temp table named in DELETESELECT is the last step, after every
                // result has been logged.
                ExecuteQuery("DROP TABLE " + tempTable, false, this, false);
            }
        }

        public string GetDescription()
        {
            TextBuilder description = new TextBuilder();
            description.rQ("<rsb:info                     desc='Searches for an entity given an object type and entity name.'>");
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
