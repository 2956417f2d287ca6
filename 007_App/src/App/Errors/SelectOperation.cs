/*
 * Answers a select on one table by building request parameters, running a DynamoDB Scan or Query
 * with this object as sink, and writing schema rows and data rows back with a paging token.
 * Columns come either from the DynamoDBSelect projection inputs or, when no projection is given,
 * from QueryTableOperation. Both paths fill columnsByXPath, a map from lower-cased XPath to column
 * name that WriteRows relies on. rows is shared: it holds the column rows during the lookup and is
 * cleared before the main run, after which rows[0] is the metadata row and rows[1] onward are
 * data. limit and offset decide how many rows are emitted and whether a continuation token is
 * written.
 */
using System;

namespace App.Errors
{
    internal class SelectOperation : BaseOperation, IOperation, IResultSink
    {
        public void Execute(IOperationContext context)
        {
            this.u(context);
            this.disableTypeDetection = JsonHelper.G(this.M.xd("disableTypeDetection"), this.disableTypeDetection);
            this.tableName = base.s(context.iR("table"));
            // Scan is the default; only a DynamoDBWhere with DynamoDBFilterOnlyKeys true switches
            // to QueryOperation.
            IOperation operation = new ScanOperation();
            KeyedMap<string, string> columnsByXPath = new KeyedMap<string, string>();
            string text = this.ckm.xd("DynamoDBSelect");
            // A projection was given, so columns are taken from the comma-split
            // DynamoDBSelectColumns and DynamoDBSelectXPathList, paired by position. Each column's
            // type is pushed as UNKNOWN because this path does no schema lookup.
            if (!JsonHelper.nP(text))
            {
                text = "  \"ProjectionExpression\": " + JsonHelper.nA(text);
                this.L.dE("ProjectionExpression", text);
                string[] columns = JsonHelper.uu(this.ckm.xd("DynamoDBSelectColumns"), ',');
                string[] xpaths = JsonHelper.uu(this.ckm.xd("DynamoDBSelectXPathList"), ',');
                // The two lists must split into the same number of entries; a comma inside a
                // column name would split it into extra entries and break the pairing.
                if (columns.Length != xpaths.Length)
                {
                    throw new CommandException("The comma character is not currently supported in the column name.");
                }
                for (int i = 0; i < xpaths.Length; i++)
                {
                    columnsByXPath.X(xpaths[i].ToLower(), columns[i]);
                    this.L.dE("ColumnTypesToPush#", "UNKNOWN");
                    this.L.dE("ColumnXPathsToPush#", xpaths[i].ToLower());
                }
            }
            else
            {
                // No projection: the table's columns are fetched with QueryTableOperation into
                // rows, and keyColumns is filled here so WriteRows does not fetch them again.
                this.keyColumns = new ItemList<string>();
                this.L.dE("query:table", context.iR("table"));
                this.L.dE("connectionobject", this.M.xd("connectionobject"));
                this.rows.Clear();
                context.gA(new QueryTableOperation(), this.L, this);
                for (int i = 0; i < this.rows.y(); i++)
                {
                    IDataRow column = (IDataRow)this.rows.k(i);
                    if (JsonHelper.nP(column.xd(TableColumnsOperation.XPathKey)) || columnsByXPath.ContainsKey(column.xd(TableColumnsOperation.XPathKey)))
                    {
                        continue;
                    }
                    columnsByXPath.X(column.xd(TableColumnsOperation.XPathKey).ToLower(), column.xd("ColumnName"));
                    this.L.dE("ColumnTypesToPush#", column.xd(TableColumnsOperation.InternalTypeKey));
                    this.L.dE("ColumnXPathsToPush#", column.xd(TableColumnsOperation.XPathKey).ToLower());
                    // A column counts as a key only when IsKey is present and JsonHelper.G reads
                    // it as true; a missing IsKey means not a key.
                    if (!JsonHelper.nP(column.xd("IsKey")) && JsonHelper.G(column.xd("IsKey"), false))
                    {
                        this.keyColumns.Add(column.xd("ColumnName"));
                    }
                }
            }
            string where = this.ckm.xd("DynamoDBWhere");
            if (!JsonHelper.nP(where))
            {
                bool filterOnlyKeys = JsonHelper.G(this.ckm.xd("DynamoDBFilterOnlyKeys"), false);
                // Key-only filters go out as a KeyConditionExpression for a Query; any other
                // filter becomes a Scan FilterExpression.
                if (filterOnlyKeys)
                {
                    operation = new QueryOperation();
                    where = "  \"KeyConditionExpression\": " + JsonHelper.nA(where);
                    this.L.dE("KeyConditionExpression", where);
                }
                else
                {
                    operation = new ScanOperation();
                    where = "  \"FilterExpression\": " + JsonHelper.nA(where);
                    this.L.dE("FilterExpression", where);
                }
            }
            // These two inputs are wrapped in braces rather than passed through JsonHelper.nA, so
            // they must already be the comma-separated JSON members of the object.
            string attributeValues = this.ckm.xd("DynamoDBExpressionAttributeValues");
            if (!JsonHelper.nP(attributeValues))
            {
                attributeValues = "  \"ExpressionAttributeValues\": {  " + attributeValues + "  }";
                this.L.dE("ExpressionAttributeValues", attributeValues);
            }
            string attributeNames = this.ckm.xd("DynamoDBExpressionAttributeNames");
            if (!JsonHelper.nP(attributeNames))
            {
                attributeNames = "  \"ExpressionAttributeNames\": {  " + attributeNames + "  }";
                this.L.dE("ExpressionAttributeNames", attributeNames);
            }
            // limit stays -1, which disables every limit test in WriteRows, unless a Limit input
            // is given.
            if (!JsonHelper.nP(this.ckm.xd("Limit")))
            {
                this.limit = JsonHelper.ny(this.ckm.xd("Limit"));
            }
            bool firstPage = true;
            // A rows@next value marks a later page, so schema rows are not written again. The
            // token has the form count|key, as built in WriteRows. The piece StringUtil.o takes
            // before the first '|' is parsed by JsonHelper.ny into offset. StringUtil.e is given
            // the first '{' position, and its result is sent as ExclusiveStartKey.
            if (!JsonHelper.nP(this.L.xd("rows@next")))
            {
                firstPage = false;
                string next = this.L.xd("rows@next");
                this.offset = JsonHelper.ny(StringUtil.o(next, 0, next.IndexOf("|")));
                next = StringUtil.e(next, next.IndexOf("{"));
                next = "  \"ExclusiveStartKey\": " + next;
                this.L.dE("ExclusiveStartKey", next);
            }
            this.L.dE("SeparatorCharacter", SeparatorParser.o(this.M.xd("SeparatorCharacter")));
            this.L.dE("TableName", this.tableName);
            this.rows.Clear();
            // remaining is the limit less the rows already returned, or the whole limit on the
            // first page.
            if (this.limit > 0)
            {
                if (this.offset > 0)
                {
                    this.remaining = this.limit - this.offset;
                }
                else
                {
                    this.remaining = this.limit;
                }
                // Example: Limit 50 and a token carrying 20 give remaining 30. Only non-Scan
                // operations send it as a request Limit; Scan results are capped in WriteRows
                // instead.
                if (!(operation is ScanOperation))
                {
                    this.L.dE("Limit", string.Concat(this.remaining));
                }
            }
            // rows was cleared just above, so after this run it holds only this operation's
            // output.
            this.u(operation, this.L, this);
            this.WriteRows(context, columnsByXPath, firstPage);
        }
        /// <summary>
        /// Expects rows[0] to carry parallel XPath and DataType lists describing the result
        /// columns, and later entries to be data rows.
        /// </summary>
        private void WriteRows(IOperationContext context, KeyedMap<string, string> columnsByXPath, bool firstPage)
        {
            if (this.rows.y() > 0)
            {
                // keyColumns is still null only after a projection select, so the key columns are
                // looked up once here through context.EV, which returns the column rows directly.
                if (this.keyColumns == null)
                {
                    this.keyColumns = new ItemList<string>();
                    this.L.dE("query:table", context.iR("table"));
                    this.L.dE("connectionobject", this.M.xd("connectionobject"));
                    IDataRow[] columns = context.EV(new QueryTableOperation(), this.L);
                    for (int i = 0; i < columns.Length; i++)
                    {
                        IDataRow column = columns[i];
                        if (!JsonHelper.nP(column.xd("IsKey")) && JsonHelper.G(column.xd("IsKey"), false))
                        {
                            this.keyColumns.Add(column.xd("ColumnName"));
                        }
                    }
                }
                // Schema rows go out only for the first page. Metadata XPaths with no entry in
                // columnsByXPath produce no schema row, and columns in keyColumns are marked as
                // non-nullable keys.
                if (firstPage)
                {
                    IDataRow metadata = (IDataRow)this.rows.k(0);
                    int count = metadata.xf("XPath");
                    this.Q.il().xb(false);
                    for (int j = 0; j < count; j++)
                    {
                        string columnName = columnsByXPath.w(metadata.dT("XPath", j));
                        if (JsonHelper.nP(columnName))
                        {
                            continue;
                        }
                        this.Q.Eb("@isschema", "true");
                        this.Q.Eb("ColumnName", columnName);
                        this.X(context, metadata.dT("DataType", j));
                        this.Q.Eb("TableName", this.tableName);
                        this.Q.Eb("IsHidden", "false");
                        this.Q.Eb("IsDBGenerated", "false");
                        this.Q.Eb("IsOwnedByDB", "false");
                        if (this.keyColumns.Contains(columnName))
                        {
                            this.Q.Eb("IsNullable", "false");
                            this.Q.Eb("IsKey", "true");
                        }
                        else
                        {
                            this.Q.Eb("IsNullable", "true");
                            this.Q.Eb("IsKey", "false");
                        }
                        this.Q.iE();
                    }
                }
            }
            this.Q.il().xb(true);
            // Starts at 1 because rows[0] is the metadata row, not data.
            for (int i = 1; i < this.rows.y(); i++)
            {
                IDataRow row = (IDataRow)this.rows.k(i);
                // The column layout is set once, from the first data row. Each source key found in
                // columnsByXPath is mapped, under its lower-cased column name, to its source
                // position, and rows@next is added at the position source.C returns.
                if (i == 1)
                {
                    ColumnDictionary positions = new ColumnDictionary();
                    ColumnDictionary source = (ColumnDictionary)(object)row.ib();
                    ResultIterator enumerator = JsonHelper.Gw(source);
                    while (enumerator.iJ())
                    {
                        string key = (string)enumerator.iS();
                        if (!columnsByXPath.ContainsKey(key))
                        {
                            continue;
                        }
                        int position = (int)source.X(key);
                        positions.B(columnsByXPath.w(key).ToLower(), position);
                    }
                    positions.B("rows@next", source.C());
                    this.Q.il().xN(positions);
                }
                ObjectList values = (ObjectList)(object)row.iN();
                string next = null;
                if (row.ib().ContainsKey("LastEvaluatedKey"))
                {
                    // A token is written only while the limit is not yet reached. With limit 10
                    // and offset 0, row 9 gets 9| followed by its LastEvaluatedKey value, but row
                    // 10 gets null because 10 <= 10.
                    if (!(this.limit >= 1 && this.limit <= this.offset + i))
                    {
                        int keyIndex = (int)((ColumnDictionary)(object)row.ib()).X("LastEvaluatedKey");
                        if (values.k(keyIndex) != null && !JsonHelper.nP((string)values.k(keyIndex)))
                        {
                            next = string.Concat(this.offset + i, "|", values.k(keyIndex));
                        }
                    }
                }
                // The token, or null, goes in the final slot, which is rows@next; it lies past the
                // row's own values, so the list is first grown to reach it.
                int nextIndex = (int)((ColumnDictionary)(object)this.Q.il().ib()).X("rows@next");
                while (values.y() <= nextIndex)
                {
                    values.Add(null);
                }
                values.a(nextIndex, next);
                this.Q.il().xV(values);
                // This test uses < rather than <=, so with limit 10 and offset 0, rows 1 to 10 are
                // emitted and later rows are not.
                if (!(this.limit >= 1 && this.limit < this.offset + i))
                {
                    context.iE();
                }
            }
        }
        public string GetDescription()
        {
            TextBuffer buffer = new TextBuffer();
            buffer.xP("<rsb:info                     desc='Executes a stored procedure.'>");
            buffer.xP("<input name='*'               desc='Inputs may vary for various operations.' />");
            buffer.xP("<output name='tablename'           desc='Displayed table name.' />");
            buffer.xP("<output name='internaltablename'   desc='Internal table name.' />");
            buffer.xP("<output name='basetemplate'        desc='Base template for the table.' />");
            buffer.xP("</rsb:info>");
            string result = buffer.ToString();
            return result;
        }
        public void AddRow(IDataRow recArgs)
        {
            this.rows.Add(recArgs);
        }
        /// <summary>
        /// -1 means no limit; offset stays 0 on a first page.
        /// </summary>
        private int limit = -1;
        private int remaining = -1;
        private int offset = 0;
        private ObjectList rows = new ObjectList();
        private ItemList<string> keyColumns = null;
        private string tableName = "";
        private bool disableTypeDetection = false;
    }
}
