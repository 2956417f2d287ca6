/*
 * Reports one output row per column of a table, using the table's describe endpoint.
 * ExecuteOperation finds the table in the connection's column map and reads its href and
 * key-column annotations. From the href it derives the element path to repeat on and a describe
 * URL without placeholders. GetRepeatElementPath adds a string column for each href placeholder,
 * and HandleResponse, the handler passed to Context.Ne, adds one column per value set it receives.
 * WriteColumns then orders the columns by name, puts the key column first and emits one row each.
 */
using System;

namespace App.Keyed
{
    internal class DescribeTableOperation : OperationBase, IOperation, IResultHandler
    {
        public void ExecuteOperation(RequestContext connection)
        {
            this.Initialize(connection);
            string tableName = RequestParams.KQ("tablename");
            ColumnCollection map = Connection.a(null, null, null);

            // The table is checked before any request is sent, so an unknown name fails at once
            // with an error naming it.
            if (!map.Go(tableName)) throw ErrorMessages.CreateException("ListTables", "Unable to find a table that matches {0}.", tableName);

            string keyColumnName = map.LJ(tableName, KeyColumnAnnotation);
            string href = map.LJ(tableName, HrefAnnotation);

            // Must run while the href still holds its placeholders, because GetRepeatElementPath
            // both strips them from the path and turns each one into a path-parameter column.
            RequestParams.Pf("repeatElementXpath", GetRepeatElementPath(href));
            
            
            // For an href with a placeholder, TextComparer.Y receives 0 and the index just before
            // the first '{'. If that '{' is at index 40, the arguments are 0 and 39, and the
            // result becomes the href used for the describe URL.
            if (href.IndexOf("{") != -1)
            {
                href = TextComparer.Y(href, 0, (href.IndexOf("{") - 1));
            }

            
            tableEntry = new OperationBase.TableEntry(tableName, href, keyColumnName);
           
            // The describe URL is the host URL, then the href, then "/describe".
            string url = RequestParams.KQ("HOSTURL") + tableEntry.Href + "/describe";

            RequestParams.Pf("url", url);
            RequestParams.Pf("requesttype", "GET");

            Context.Ne(new PagedRestReader(), RequestParams, this);

            // Runs after Context.Ne returns, so it sees the columns added by both
            // GetRepeatElementPath and HandleResponse.
            WriteColumns();
        }
 
        private string GetRepeatElementPath(string href)
        {
            // The 8 added to the index of "/latest/" is the length of that marker, so the href
            // text taken starts right after it and is placed under "/json/Resources/".
            string substring = "/json/Resources/" + TextComparer.Y(href, (href.IndexOf("/latest/") + 8), href.Length);
            // Each pass takes the name between the first '{' and '}' and removes "/{name}" from
            // the path. It then adds a string column flagged queryable and path parameter; for
            // example "/{PartyNumber}" yields a PartyNumber column.
            while (substring.IndexOf('{') != -1)
            {
                String param = TextComparer.Y(substring, substring.IndexOf('{') + 1, substring.IndexOf('}'));
                substring = substring.Replace("/{" + param + "}", "");
                ColumnInfo column = new DescribeTableOperation.ColumnInfo(param, "string", "", false, true, true);
                columns.Add(column);
            }
            // Every "child" is replaced by "children" and "/attributes" is appended to the path.
            return substring.Replace("child", "children") + "/attributes";

        }

        public void HandleResponse(FilterItem values)
        {
            // handle a column
            ColumnInfo column = new ColumnInfo();
            column.Name = values.KQ("name");
            // The key is decided by comparing the column name with the key column recorded in
            // tableEntry by ExecuteOperation.
            column.IsKey = StringSplitter.WS(column.Name, tableEntry.KeyColumn);
            column.DataType = GetDataType(values);
            column.Description = values.KQ("annotations_description");
            // A key column is always queryable and always a path parameter; any other column takes
            // its queryable flag from the response's "queryable" value.
            column.IsQueryable = column.IsKey ? true : StringSplitter.R(values.KQ("queryable"), false);
            column.IsPathParameter = column.IsKey;

            columns.Add(column);
            // When more than one column matches, keyColumn keeps the last one; WriteColumns uses
            // it to move that column to the front.
            if (column.IsKey) keyColumn = column;
        }

        private void WriteColumns()
        {
            // Columns are ordered with CompareByName. A key column found after index 0 is then
            // removed and handed to columns.R with index 0. An index of 0 needs no move, and -1,
            // which covers no key column, leaves the order as it is.
            columns.W(new Comparison<ColumnInfo>(CompareByName));
            int ix = columns.IndexOf(keyColumn);
            if (ix > 0)
            {
                columns.RemoveAt(ix);
                columns.R(0, keyColumn);
            }

            using (ItemEnumerator<ColumnInfo> e = columns.g())
            {
                while (e.MoveNext())
                {
                    ColumnInfo f = e.Current;
                    Context.cd("ColumnName", f.Name);
                    Context.cd("SystemDataType", f.DataType);
                    Context.cd("Description", f.Description);
                    Context.cd("TableName", tableEntry.Name);
                    // Flags are written as text through string.Concat, which gives "True" or
                    // "False".
                    Context.cd("IsKey", string.Concat(f.IsKey));
                    Context.cd(QueryableAnnotation, string.Concat(f.IsQueryable));
                    Context.cd(PathParameterAnnotation, string.Concat(f.IsPathParameter));
                    Context.KG();
                }
            }
        }

        /// <summary>
        /// One column description, built either from an href placeholder or from a describe
        /// response item.
        /// </summary>
        public sealed class ColumnInfo
        {
            public string Name = "";
            public string DataType = "";
            public string Description = "";
            public bool IsKey = false;
            public bool IsQueryable = false;
            public bool IsPathParameter = false;

            public ColumnInfo()
            { }

            public ColumnInfo(string name, string dataType, string description, bool isKey, bool isQueryable, bool isPathParameter)
            {
               Name = name; 
               DataType = dataType; 
               Description = description; 
               IsKey = isKey;
               IsQueryable = isQueryable;
               IsPathParameter = isPathParameter; 
            }
        }

        /// <summary>
        /// Set by ExecuteOperation before the request, so HandleResponse can compare names against
        /// its KeyColumn and WriteColumns can write its Name.
        /// </summary>
        private TableEntry tableEntry = null;
        private ParameterList<ColumnInfo> columns = new ParameterList<ColumnInfo>();

        private ColumnInfo keyColumn = null;

        /// <summary>
        /// Uses string.CompareTo, which orders by the current culture; both names must be non-null.
        /// </summary>
        private static int CompareByName(ColumnInfo first, ColumnInfo second)
        {
            return first.Name.CompareTo(second.Name);
        }

        /// <summary>
        /// Maps the response's type to the reported type: "integer" becomes "long" when
        /// StringSplitter.l on the precision, given 11, exceeds 10. A "string" whose name contains
        /// "Date" becomes "datetime", and "attachment" becomes "string". Any other type passes
        /// through unchanged.
        /// </summary>
        private string GetDataType(FilterItem props)
        {
            string type = props.KQ("type");
            string name = props.KQ("name");

            if (StringSplitter.WS(type, "integer") && StringSplitter.l(props.KQ("precision"), 11) > 10)
            {
                type = "long";
            }
            else if (StringSplitter.WS(type, "string") && name.Contains("Date"))
            {
                type = "datetime";
            }
            else if(StringSplitter.WS(type, "attachment"))
            {
                type = "string";
            }


            return type;
        }

        public string BuildInfoXml()
        {
            // Returns null, whereas the other operations return an info element or an empty
            // string.
            string returnXML = null;           
            return returnXML;
        }
    }
}
