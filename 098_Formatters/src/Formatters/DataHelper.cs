/*
 * Static helpers between the connector's attribute-based input and output and the HubSpot query
 * engine. A connection is either found in the pool by hash code or built from a connection string;
 * parameters are gathered from input attributes; a query runs through ExecuteQuery or
 * ExecuteQueryWithColumns; and the cursor is streamed to the output by ExportDataTable or
 * ExportRows. Failures while parsing the connection string or running the query are rethrown as
 * ConfigException carrying only the message. No state is kept between calls.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;

namespace Formatters
{
    internal class DataHelper
    {
        /// <summary>
        /// Copies every attribute of source onto target. When a name has a colon after its first
        /// character, the text before that colon is cut off. Names without a colon, or starting
        /// with one, are kept as they are. Two names that shorten to the same target name overwrite
        /// each other, and the later one in ListAttrs order wins.
        /// </summary>
        internal static void CopyAttributes(ConnectorAttributes source, ConnectorAttributes target)
        {
            string[] names = source.ListAttrs();
            foreach (string name in names)
            {
                string targetName = name;
                int colon = name.IndexOf(':');
                if (colon > 0)
                {
                    targetName = StringUtil.SubstringFrom(name, colon);
                }
                target.SetAttr(targetName, source.GetAttr(name));
            }
        }

        /// <summary>
        /// The context's language.service object must be an IConnectionService whose _connection
        /// item carries a _hashcode, and that hash code is the key into the ConnectionPool
        /// singleton. If any link is missing, an error is raised that shows the hash code, which is
        /// empty if the lookup never reached it.
        /// </summary>
        internal static HubSpotConnection GetConnection(ConnectionHandle context)
        {
            object service = context.GetObject("language.service");
            HubSpotConnection connection = null;
            string hashCode = "";
            IConnectionService languageService = service as IConnectionService;
            if (languageService != null)
            {
                ConnectorAttributes info = languageService.GetItem("_connection");
                if (info != null)
                {
                    hashCode = info.GetAttr("_hashcode");
                    connection = ConnectionPool.Instance().Find(hashCode);
                }
            }
            if (connection == null)
            {
                throw ErrorFactory.Create("providercore", "Unable to open the connection [{0}].", new object[] { hashCode });
            }
            return connection;
        }

        /// <summary>
        /// Builds a new, unpooled connection. DbConnectionStringBuilder parses the Key=Value
        /// string, and each key is stored with its spaces removed, so Initiate OAuth becomes
        /// InitiateOAuth. Explicit values are set first and LoadDefaultSettings runs after them.
        /// The two normalization flags become true only if they are still empty.
        /// </summary>
        internal static HubSpotConnection ParseConnectionString(string connectionString)
        {
            HubSpotConnection connection = new HubSpotConnection();
            try
            {
                DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
                builder.ConnectionString = connectionString;
                foreach (string key in builder.Keys)
                {
                    string name = key.Replace(" ", "");
                    connection.SetProperty(name, (string)builder[key]);
                }
                connection.LoadDefaultSettings();
                if (HttpUtil.IsNullOrEmpty(connection.GetConnectionProperty("Normalizeschema")))
                {
                    connection.SetProperty("NormalizeSchema", "true");
                }
                if (HttpUtil.IsNullOrEmpty(connection.GetConnectionProperty("NormalizeQuery")))
                {
                    connection.SetProperty("NormalizeQuery", "true");
                }
            }
            catch (Exception ex)
            {
                throw new ConfigException("getconnection", ex.Message);
            }
            return connection;
        }

        /// <summary>
        /// Reads the parallel lists paramname, paramvalue and paramtype by index, so the i-th name
        /// pairs with the i-th value and type, and the type falls back to string. Attributes named
        /// param:something are then added with the prefix stripped and type string, so
        /// param:limit=10 gives a parameter limit with value 10. Indexed parameters come first, and
        /// duplicate names are all kept.
        /// </summary>
        public static ResultSet<NamedValue2> GetParameters(ConnectionHandle context)
        {
            ResultSet<NamedValue2> parameters = new ResultSet<NamedValue2>();
            int count = context.GetInput().GetAttrCount("paramname");
            int typeCount = context.GetInput().GetAttrCount("paramtype");
            for (int i = 0; i < count; i++)
            {
                string name = context.GetInputAt("paramname", i);
                string value = context.GetInputAt("paramvalue", i);
                NamedValue2 parameter = new NamedValue2(name, value);
                parameter.TypeName = "string";
                if (!(typeCount < i || HttpUtil.IsNullOrEmpty(context.GetInputAt("paramtype", i))))
                {
                    parameter.TypeName = context.GetInputAt("paramtype", i);
                }
                parameters.Add(parameter);
            }
            string[] extraNames = context.GetInput().ListAttrs("param:*");
            if (extraNames != null && extraNames.Length > 0)
            {
                for (int i = 0; i < extraNames.Length; i++)
                {
                    string name = extraNames[i].Substring("param:".Length);
                    string value = context.GetInputValue(extraNames[i]);
                    NamedValue2 parameter = new NamedValue2(name, value);
                    parameter.TypeName = "string";
                    parameters.Add(parameter);
                }
            }
            return parameters;
        }

        internal static void ExportDataTable(QueryCursor cursor, ConnectionHandle context, ObjectList hiddenColumns)
        {
            int rowCount = 0;
            ConnectorAttributes output = context.GetOutput();
            string columnNames = "";
            DataTable schema = cursor.GetScriptSchema();
            List<string> columns = new List<string>();
            foreach (DataRow row in schema.Rows)
            {
                string name = HttpUtil.NormalizeName((string)row["ColumnName"]);
                string typeName = ConfigReader.GetDataTypeName((Type)row["DataType"]);
                object baseTable = row["BaseTableName"];
                int ordinal = (int)row["ColumnOrdinal"];
                bool isKey = (bool)row["IsKey"];
                // The name here is already normalized, so hiddenColumns must hold normalized names
                // to match.
                bool hidden = hiddenColumns != null && hiddenColumns.Contains(name);
                columns.Add(name);
                if (columnNames.Length > 0)
                {
                    columnNames += ",";
                }
                columnNames += name;
                output.SetAttr("prov:" + name + "@type", typeName);
                output.SetAttr("prov:" + name + "@iskey", isKey.ToString());
                output.SetAttr("prov:" + name + "@hidden", hidden.ToString());
                output.SetAttr("prov:" + name + "@ordinal", ordinal.ToString());
                output.SetAttr("prov:" + name + "@basetable", baseTable == DBNull.Value ? "" : baseTable.ToString());
            }
            output.SetAttr("prov:columnnames", columnNames);
            while (cursor.MoveNext())
            {
                // Values are read by position, so the i-th schema row must describe the i-th
                // cursor value. Nulls stay null and everything else goes through HttpUtil.ToText.
                for (int i = 0; i < columns.Count; i++)
                {
                    object value = cursor.GetValue(i);
                    context.SetOutputValue(columns[i], value == null ? null : HttpUtil.ToText(value));
                }
                rowCount++;
                context.PushOutput();
            }
            output.SetAttr("prov:count", rowCount.ToString());
        }

        /// <summary>
        /// Writes only the data rows. Names come unnormalized from GetColumnList, no prov: metadata
        /// or count is written, and values are converted with plain ToString.
        /// </summary>
        internal static void ExportRows(QueryCursor cursor, ConnectionHandle context)
        {
            List<string> columns = new List<string>();
            foreach (ConnectorAttributes column in cursor.GetColumnList())
            {
                columns.Add(column.GetAttr("ColumnName"));
            }
            while (cursor.MoveNext())
            {
                for (int i = 0; i < columns.Count; i++)
                {
                    object value = cursor.GetValue(i);
                    context.SetOutputValue(columns[i], value == null ? null : value.ToString());
                }
                context.PushOutput();
            }
        }

        internal static QueryCursor ExecuteQuery(HubSpotConnection connection, string query, ResultSet<NamedValue2> parameters, int mode)
        {
            QueryCursor cursor = ExecuteQueryWithColumns(connection, query, parameters, mode, null);
            return cursor;
        }

        /// <summary>
        /// Sets up a QueryRunner from the connection, with parameters set and offset 0, then parses
        /// and executes the query. When columns is given and ValidateStarUsage rejects the select
        /// list, each key column of the table that is not already selected is added to columns.
        /// Every entry of columns is then appended to the select list. For SELECT Name FROM
        /// Contacts with key Id, Id is added, while SELECT id adds nothing because names are
        /// compared ignoring case.
        /// </summary>
        internal static QueryCursor ExecuteQueryWithColumns(HubSpotConnection connection, string query, ResultSet<NamedValue2> parameters, int mode, ObjectList columns)
        {
            QueryCursor cursor;
            try
            {
                QueryRunner runner = new QueryRunner();
                runner.Settings = new QuerySettings();
                runner.Connection = connection;
                runner.Settings.Initialize(connection);
                runner.SetParameters(parameters);
                runner.Mode = mode;
                runner.Offset = 0;
                // Only mode 4 is also copied into the settings; any other mode is set on the
                // runner alone.
                if (mode == 4)
                {
                    runner.Settings.SetMode(4);
                }
                ParsedQuery parsed = ParsedQuery.Parse(query);
                if (!(columns == null || SchemaHelper.ValidateStarUsage(parsed.GetSelectList())))
                {
                    ResultSet<ConnectorAttributes> tableColumns = connection.GetColumns(parsed.Statement.TableName);
                    Enumerator<ConnectorAttributes> columnEnumerator = tableColumns.Iterate();
                    try
                    {
                        while (columnEnumerator.MoveNext())
                        {
                            ConnectorAttributes column = columnEnumerator.Current;
                            bool isKey = ValueParser.ParseBool(column.GetAttr("IsKey"));
                            string name = column.GetAttr("ColumnName");
                            if (isKey)
                            {
                                bool selected = false;
                                Enumerator<FieldInfo> fieldEnumerator = parsed.Statement.Columns.Iterate();
                                try
                                {
                                    while (fieldEnumerator.MoveNext())
                                    {
                                        FieldInfo field = fieldEnumerator.Current;
                                        if (StringUtil.EqualsIgnoreCase(field.Name, name))
                                        {
                                            selected = true;
                                            break;
                                        }
                                    }
                                }
                                finally
                                {
                                    if (fieldEnumerator != null)
                                    {
                                        ((IDisposable)fieldEnumerator).Dispose();
                                    }
                                }
                                if (!selected)
                                {
                                    columns.Add(name);
                                }
                            }
                        }
                    }
                    finally
                    {
                        if (columnEnumerator != null)
                        {
                            ((IDisposable)columnEnumerator).Dispose();
                        }
                    }
                    // The caller's list is changed in place. Entries it held before the call are
                    // appended to the select list as well.
                    for (int i = 0; i < columns.Size(); i++)
                    {
                        string name = (string)columns.ItemAt(i);
                        parsed.Statement.Columns.Add(new FieldInfo(name, name));
                    }
                }
                cursor = runner.Execute(parsed);
            }
            catch (Exception ex)
            {
                // Only the message survives; the original exception type and stack are not kept.
                throw new ConfigException("executequery", ex.Message);
            }
            return cursor;
        }
    }
}
