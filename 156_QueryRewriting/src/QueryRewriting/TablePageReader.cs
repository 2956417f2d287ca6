/*
 * Reads one page of a remote table for a rewritten query and streams its rows back through a
 * visitor callback. ApplyKey chooses between a plain paged read and change extraction. ReadTable
 * gathers column metadata and decides the pagination scheme, page start and size, sort order and
 * filter. It writes these into RequestContext and hands execution to the host with this object as
 * the visitor. Visit then takes rows one at a time: the first row fixes column offsets through
 * MapColumns, ConvertRow converts each row, and the last row of a full page carries a rows@next
 * continuation token. The private fields hold per-read state that ReadTable sets and Visit reads,
 * so ReadTable must run before any row arrives.
 */
namespace QueryRewriting {
    using System;

    /// <summary>
    /// One instance serves one read, because rowNumber, outputColumns and keyColumns only
    /// accumulate and are never reset by this class.
    /// </summary>
    internal class TablePageReader : SapMetadataBase, IKeyProvider2, IReportVisitor {
        public string GetKeyText() {
            return "";
        }
        public void ApplyKey(RequestContext context) {
            ICommandText query = (ICommandText)context.GetObject("query");
            StateStore stateStore = (StateStore)context.GetObject("statestore");
            // A plain read happens only when the state store has no tabkey entry and the WHERE
            // clause lacks a ReplicateDateTimeColumn-to-variable comparison. Either one routes the
            // request to ChangeRecordExtractor instead.
            bool plainRead = stateStore.Get("tabkey") == null && !this.HasReplicateDateColumn((Expression)query.GetQuery().GetWhere());
            if (plainRead) {
                this.ReadTable(context, null);
            } else {
                new ChangeRecordExtractor().ExtractChanges(context, false);
            }
        }
        protected internal bool HasReplicateDateColumn(Expression expression) {
            bool found = false;
            if (expression is LogicalCondition) {
                LogicalCondition condition = (LogicalCondition)expression;
                if (condition.GetKind() == LogicalOperator.And) {
                    found = this.HasReplicateDateColumn(condition.GetLeft());
                    if (!found) {
                        found = this.HasReplicateDateColumn(condition.GetRight());
                    }
                }
            } else if (expression is BinaryExpression) {
                BinaryExpression comparison = (BinaryExpression)expression;
                // Either operand order counts, but the other side must be a variable, so comparing
                // the column to a literal or to another column does not match. The comparison
                // operator itself is not checked.
                bool leftIsColumn = comparison.GetLeft() is ColumnReference && comparison.GetRight() is VariableExpression && StringUtil2.EqualsIgnoreCase(((ColumnReference)comparison.GetLeft()).GetColumnName(), "ReplicateDateTimeColumn");
                bool rightIsColumn = comparison.GetRight() is ColumnReference && comparison.GetLeft() is VariableExpression && StringUtil2.EqualsIgnoreCase(((ColumnReference)comparison.GetRight()).GetColumnName(), "ReplicateDateTimeColumn");
                if (leftIsColumn || rightIsColumn) {
                    found = true;
                }
            }
            return found;
        }
        /// <summary>
        /// A non-empty extraFilter skips all paging logic, leaving start and count at 0, and is
        /// ANDed into the filter. Otherwise the paging settings, ordering and the incoming
        /// rows@next token decide what is read.
        /// </summary>
        public void ReadTable(RequestContext context, string extraFilter) {
            Initialize(context);
            ICommandText query = (ICommandText)context.GetObject("query");
            string tableName = query.GetTable().GetName();
            // Full table metadata; the key collection, the outputColumns loop and the builder
            // fields are all derived from it.
            columns = SapMetadataBase.GetTableMetadata(context, tableName);
            hasExtraFilter = !StringUtil2.IsNullOrEmpty(extraFilter);
            if (hasExtraFilter) {
                rowIndex = 0;
                rowCount = 0;
            } else {
                string scheme = Connection.GetSetting("PaginationScheme");
                bool noKeyColumns = true;
                // Key columns are collected for the key and default schemes: ORDER BY columns
                // first in query order, then any remaining primary-key columns. Unknown columns
                // and columns whose datatype text is CLNT are skipped. noKeyColumns stays true
                // unless at least one collected column is a primary key.
                if (StringUtil2.EqualsIgnoreCase(scheme, SapMetadataBase.KeyColumnName) || StringUtil2.EqualsIgnoreCase(scheme, SapMetadataBase.DefaultValue)) {
                    ExpressionList<OrderItem> orderItems = query.GetQuery().GetOrderBy();
                    foreach (OrderItem item in orderItems) {
                        ColumnInfo2 column = columns.ColumnByName(item.GetColumnName());
                        if (column != null && !StringUtil2.EqualsIgnoreCase("CLNT", column.ResolveText("other:datatype"))) {
                            if (column.IsPrimaryKey()) {
                                noKeyColumns = false;
                            }
                            keyColumns.AddItem(column);
                        }
                    }
                    // Appends primary keys not already taken from ORDER BY, so ORDER BY b on a
                    // table keyed (a, b) yields the key list b, a.
                    for (int index = 0; index < columns.Count(); index++) {
                        ColumnInfo2 column = columns.ColumnAt(index);
                        if (column.IsPrimaryKey() && !StringUtil2.EqualsIgnoreCase("CLNT", column.ResolveText("other:datatype")) && keyColumns.IndexOfItem(column) < 0) {
                            if (column.IsPrimaryKey()) {
                                noKeyColumns = false;
                            }
                            keyColumns.AddItem(column);
                        }
                    }
                }
                // May downgrade the key scheme to the default one; from here on paginationScheme,
                // not scheme, drives every decision.
                paginationScheme = this.ResolvePaginationScheme(scheme, tableName, noKeyColumns);
                int limit = query.GetQuery().GetLimit();
                int offset = query.GetQuery().GetOffset();
                string nextToken = context.GetValue("rows@next");
                // Both helpers read the incoming rows@next token. GetPageSize may also set
                // lastPageTruncated, which Visit checks later.
                rowIndex = GetStartIndex(offset, nextToken, paginationScheme);
                rowCount = this.GetPageSize(limit, nextToken, paginationScheme);
            }
            // Passed on as strings; in the extra-filter path both values are 0.
            RequestContext.Set("RowIndex", StringUtil2.IntToString(rowIndex));
            RequestContext.Set("RowCount", StringUtil2.IntToString(rowCount));
            countColumns = new ResultList<string>();
            if (query.GetTable() != null) {
                countColumns = ColumnMapRewriter.GetColumnAliases("count", query.GetTable());
            }
            // An internal table name, when present, sets both domain and table. Otherwise a table
            // value from the context sets only domain, and failing both, only table gets the
            // query's table name.
            TableInfo tableInfo = ColumnMapRewriter.GetTableInfo(Connection, null, null, tableName);
            if (!StringUtil2.IsNullOrEmpty(tableInfo.ResolveText("other:internaltablename"))) {
                RequestContext.Set("domain", tableInfo.ResolveText("other:internaltablename"));
                RequestContext.Set("table", tableInfo.ResolveText("other:internaltablename"));
            } else if (!StringUtil2.IsNullOrEmpty(context.GetValue("table"))) {
                RequestContext.Set("domain", context.GetValue("table"));
            } else {
                RequestContext.Set("table", tableName);
            }
            trimStrings = Connection.GetSetting("TrimStrings");
            ignoreInvalidDates = Connection.GetBoolSetting("IgnoreInvalidDates", false);
            whitespaceToNull = StringUtil2.ParseBool(Connection.GetSetting("WhitespaceToNull"), false);
            // Normalized to upper case without spaces, so a setting like 'iso 639-1' matches the
            // ISO639-1 check in ConvertRow.
            if (!StringUtil2.IsNullOrEmpty(Connection.GetSetting("LangCodeFormat"))) {
                langCodeFormat = Connection.GetSetting("LangCodeFormat");
                langCodeFormat = langCodeFormat.ToUpper().Replace(" ", "");
            }
            QueryBuilder builder = new QueryBuilder();
            if (!StringUtil2.IsNullOrEmpty(Connection.GetSetting("ReadTableFunction"))) {
                builder.SetReadTableFunction(Connection.GetSetting("ReadTableFunction"));
            }
            // Matches ConvertRow, which turns initial values and empty strings into nulls when
            // InitialValueMode is Null.
            builder.SetNullInitialValues(StringUtil2.EqualsIgnoreCase(InitialValueMode, "Null"));
            builder.SetFields(columns);
            // Key columns become extra builder fields only under the key scheme.
            if (StringUtil2.EqualsIgnoreCase(paginationScheme, SapMetadataBase.KeyColumnName)) {
                builder.SetExtraFields(keyColumns);
            }
            // Inverted flag: skipEtData is true unless USE_ET_DATA_4_RETURN parses as true.
            bool skipEtData = !StringUtil2.ParseBool(RequestContext.Get("USE_ET_DATA_4_RETURN"), false);
            builder.Initialize(query.GetQuery(), skipEtData, Connection.GetBoolSetting("SupportServerSideCount", false));
            // In count-only mode RowCount is overridden to -1 and SapTableReadCommand runs instead
            // of the row reader. Visit then writes the count instead of table rows.
            if (StringUtil2.EqualsIgnoreCase(builder.GetCountMode(), "CountOnly")) {
                RequestContext.Set("RowCount", "-1");
                countOnly = true;
            }
            // The key scheme needs a server-side sort: GET_SORTED if supported, otherwise an ORDER
            // BY over the key columns, and otherwise the read fails. The continuation filter
            // selects rows after the last key, which only yields correct pages when rows arrive in
            // key order.
            if (StringUtil2.EqualsIgnoreCase(paginationScheme, SapMetadataBase.KeyColumnName)) {
                if (StringUtil2.ParseBool(RequestContext.Get("SUPPORT_GET_SORTED"), false)) {
                    RequestContext.Set("GET_SORTED", "true");
                } else if (StringUtil2.ParseBool(RequestContext.Get("SupportOrderBy"), false)) {
                    string orderBy = BuildOrderBy(keyColumns);
                    RequestContext.Set("OrderBy", orderBy);
                } else {
                    throw ExceptionConverter.WrapRecord(new EvdeFen.Sql.ErrorRecord("Please use the function RFC_READ_TABLE with the parameter 'GET_SORTED' or the Z_CUSTOM_READ_TABLE with the parameter 'ORDER_BY' when the paginationScheme = 'key'."));
                }
            } else if (StringUtil2.EqualsIgnoreCase(paginationScheme, SapMetadataBase.DefaultValue)) {
                // Under the default scheme sorting is requested only for transparent tables, and
                // GET_SORTED is set to false explicitly for the rest. Without GET_SORTED support,
                // an ORDER BY is sent only for transparent tables.
                bool transparent = IsTransparentTable(tableName);
                if (StringUtil2.ParseBool(RequestContext.Get("SUPPORT_GET_SORTED"), false)) {
                    if (transparent) {
                        RequestContext.Set("GET_SORTED", "true");
                    } else {
                        RequestContext.Set("GET_SORTED", "false");
                    }
                } else if (StringUtil2.ParseBool(RequestContext.Get("SupportOrderBy"), false) && transparent) {
                    string orderBy = BuildOrderBy(keyColumns);
                    RequestContext.Set("OrderBy", orderBy);
                }
            } else if (StringUtil2.ParseBool(RequestContext.Get("SupportOrderBy"), false)) {
                ExpressionList<OrderItem> orderItems = query.GetQuery().GetOrderBy();
                TextBuilder orderBy = new TextBuilder();
                for (int index = 0; index < orderItems.GetCount(); index++) {
                    OrderItem item = orderItems.ItemAt(index);
                    orderBy.Append(item.GetColumnName());
                    if (item.GetDirection() == SortDirection.Ascending) {
                        orderBy.Append(" ASCENDING ");
                    } else if (item.GetDirection() == SortDirection.Descending) {
                        orderBy.Append(" DESCENDING ");
                    }
                    if (index < orderItems.GetCount() - 1) {
                        orderBy.Append(", ");
                    }
                }
                RequestContext.Set("OrderBy", orderBy.ToString());
            }
            string selectFields = builder.GetSelectFields();
            ResultList<string> selectedColumns = builder.GetSelectedColumns();
            ColumnList2 outputFields = builder.GetOutputFields();
            // Builds outputColumns with one entry per selected table column, in table order,
            // describing where MapColumns finds each value and how ConvertRow formats it.
            for (int index = 0; index < columns.Count(); index++) {
                ColumnInfo2 column = columns.ColumnAt(index);
                // ReplicateDateTimeColumn is never requested from the table.
                if ("ReplicateDateTimeColumn".Equals(column.GetName())) {
                    continue;
                }
                string extraInfo = columns.GetExtraInfoAt(index, "other");
                // Extra info with a comma after its first character marks a schema format this
                // code rejects, so the whole read fails before anything is sent.
                if (!StringUtil2.IsNullOrEmpty(extraInfo) && extraInfo.IndexOf(',') > 0) {
                    throw new EncodingException(string.Concat("The table schema for ", query.GetTable().GetName(), " is no longer supported. Please run the CreateTableSchema stored procedure again to generate a new one."));
                }
                if (!selectedColumns.Contains(SapMetadataBase.GetInternalName(column))) {
                    continue;
                }
                // Field layout: Prefix holds the upper-cased column name and Suffix the internal
                // name, falling back to the column name. BufferSize holds the data type code,
                // Label the upper-cased datatype text, Separator the initial value and Limit the
                // scale. IsEnabled marks columns that also appear in the builder's output fields.
                ConnectionSettings2 field = new ConnectionSettings2();
                field.Prefix = column.GetName().ToUpper();
                field.Suffix = column.ResolveText("other:internalname");
                if (StringUtil2.IsNullOrEmpty(field.Suffix)) {
                    field.Suffix = column.GetName();
                }
                field.BufferSize = column.GetDataType();
                field.Label = column.ResolveText("other:datatype").ToUpper();
                field.Separator = column.ResolveText("other:initialvalue");
                field.Limit = column.GetScale();
                if (outputFields.ContainsName(column.GetName())) {
                    field.IsEnabled = true;
                }
                this.outputColumns.Add(field);
            }
            RequestContext.Set("Cols", selectFields);
            // Starts from the builder's search clause. An extra filter or a key-scheme
            // continuation filter is ANDed onto it, or used alone when the clause is empty.
            string filter = builder.GetFunctionSearchClause();
            if (hasExtraFilter) {
                if (!StringUtil2.IsNullOrEmpty(filter)) {
                    filter = string.Concat(filter, " AND ", extraFilter);
                } else {
                    filter = extraFilter;
                }
            } else if (StringUtil2.EqualsIgnoreCase(paginationScheme, "key")) {
                // Key tokens look like "<rows so far>,<key filter>". Only the first comma splits
                // the token, since quoted key values inside the filter may contain commas.
                string keyToken = context.GetValue("rows@next");
                int commaIndex = keyToken == null ? -1 : keyToken.IndexOf(',');
                string[] tokenParts = commaIndex < 0 ? null : new string[] { keyToken.Substring(0, commaIndex), keyToken.Substring(commaIndex + 1) };
                if (tokenParts != null && tokenParts.Length == 2 && !StringUtil2.IsNullOrEmpty(tokenParts[1])) {
                    // With every literal stripped, the token's filter must exactly match the
                    // template built for this query's fields and keys, so a token can vary only
                    // the quoted values and not the filter's structure. An unterminated literal
                    // yields null and is rejected too.
                    string tokenShape = StripLiterals(tokenParts[1]);
                    if (tokenShape == null || !string.Equals(tokenShape, BuildKeyFilterTemplate(this.outputColumns, keyColumns), StringComparison.Ordinal)) {
                        throw ExceptionConverter.WrapRecord(new EvdeFen.Sql.ErrorRecord("The value of rows@next is not valid for this query."));
                    }
                    if (!StringUtil2.IsNullOrEmpty(filter)) {
                        filter = string.Concat(filter, " AND ", tokenParts[1]);
                    } else {
                        filter = tokenParts[1];
                    }
                }
            }
            // Carries the final filter; an empty or null filter is sent as is and not logged.
            RequestContext.Set("Query", filter);
            if (!StringUtil2.IsNullOrEmpty(filter)) {
                Connection.GetLogger().Log(2, LogCategory.SourceGeneral, string.Concat("Querying SAP with filter: ", filter), new object[0]);
            }
            RequestContext.Set("ConnectionGuid", Connection.GetConnectionId());
            // A missing queryid is sent as an empty string.
            RequestContext.Set("QueryGuid", (string)context.GetObject("queryid") ?? "");
            // PushType Event is set only for the row reader, and this object is passed as the
            // visitor to either command.
            if (!countOnly) {
                RequestContext.Set("PushType", "Event");
                ((IExecutionHost)context).Execute(new SapTableRowReader(), RequestContext, this);
            } else {
                ((IExecutionHost)context).Execute(new SapTableReadCommand(), RequestContext, this);
            }
        }
        /// <summary>
        /// Under MaxRows the limit alone decides, with -1 becoming 0. Otherwise the PageSize
        /// setting applies: default 50000, or 5000 and capped at 5000 for SOAP connections, with a
        /// non-positive value falling back to the limit. That size is then cut down to the rows
        /// still owed. For example, limit 120, token "100" and PageSize 50000 give 50000 &gt; 20,
        /// so 20 rows are requested and lastPageTruncated is set.
        /// </summary>
        private int GetPageSize(int limit, string nextToken, string scheme) {
            int pageSize;
            if (StringUtil2.EqualsIgnoreCase(scheme, "MaxRows")) {
                pageSize = Math.Max(limit, 0);
            } else {
                int previousRows = GetRowOffset(nextToken, scheme);
                bool isSoap = StringUtil2.EqualsIgnoreCase(Connection.GetSetting("ConnectionType"), "SOAP");
                int defaultPageSize = isSoap ? 5000 : 50000;
                int configuredSize = Connection.GetIntSetting("PageSize", defaultPageSize);
                if (configuredSize <= 0) {
                    configuredSize = Math.Max(limit, 0);
                } else if (isSoap && configuredSize > 5000) {
                    configuredSize = 5000;
                }
                // A limit of -1 means no limit, so the full configured page is requested and no
                // truncation is recorded.
                if (limit == -1) {
                    pageSize = configuredSize;
                } else if (configuredSize > limit - previousRows) {
                    // Marks this page as the final one so Visit emits no continuation token.
                    this.lastPageTruncated = true;
                    pageSize = limit - previousRows;
                } else {
                    pageSize = configuredSize;
                }
            }
            return pageSize;
        }
        /// <summary>
        /// Without a token the start is the query offset, with negatives clipped to 0. Under the
        /// "Key" scheme name the start is always 0, because the token's filter, not a row index,
        /// positions the read. Otherwise the token counts rows already read, plus the offset if
        /// positive: token "100" and offset 10 give 110. An unparsable token counts as 0.
        /// </summary>
        private int GetStartIndex(int offset, string nextToken, string scheme) {
            int startIndex;
            if (StringUtil2.IsNullOrEmpty(nextToken)) {
                startIndex = Math.Max(offset, 0);
            } else if (StringUtil2.EqualsIgnoreCase(scheme, "Key")) {
                startIndex = 0;
            } else {
                int previousRows = StringUtil2.ParseInt(nextToken, 0);
                startIndex = offset > 0 ? previousRows + offset : previousRows;
            }
            return startIndex;
        }
        /// <summary>
        /// Rows already delivered according to the token. The result is 0 without a token or under
        /// MaxRows. Under Key it is the part before the first comma, so "50000, ( ... )" gives
        /// 50000. Otherwise it is the whole token, and unparsable text gives 0.
        /// </summary>
        private int GetRowOffset(string nextToken, string scheme) {
            int rowOffset;
            if (StringUtil2.IsNullOrEmpty(nextToken)) {
                rowOffset = 0;
            } else if (StringUtil2.EqualsIgnoreCase(scheme, "MaxRows")) {
                rowOffset = 0;
            } else if (StringUtil2.EqualsIgnoreCase(scheme, "Key")) {
                string[] tokenParts = StringUtil2.Split(nextToken, ",");
                rowOffset = StringUtil2.ParseInt(tokenParts[0], 0);
            } else {
                rowOffset = StringUtil2.ParseInt(nextToken, 0);
            }
            return rowOffset;
        }
        /// <summary>
        /// Builds the key-scheme continuation filter from a row's key values, selecting rows
        /// strictly after it in key order. For keys (A, B) with values 1 and 2 the result is " ( A
        /// &gt; '1' )  OR  ( A = '1' AND B &gt; '2' ) ": each level fixes the earlier keys and
        /// advances the next one. Columns are named by Suffix, and single quotes in values are
        /// doubled.
        /// </summary>
        private string BuildKeyFilter(ResultRow row, ColumnList<ConnectionSettings2> fields, ColumnList2 keys) {
            TextBuilder filter = new TextBuilder();
            RowValues values = (RowValues)row.GetValues();
            int keyCount = keys.Count();
            for (int level = 0; level < keyCount; level++) {
                TextBuilder group = new TextBuilder();
                group.Append(" ( ");
                for (int index = 0; index <= level; index++) {
                    ColumnInfo2 key = keys.ColumnAt(index);
                    // A key without a matching output field adds nothing to its group. Values are
                    // read at the Offset MapColumns recorded, so MapColumns must have run on an
                    // earlier or the same row.
                    foreach (ConnectionSettings2 field in fields) {
                        if (StringUtil2.EqualsIgnoreCase(field.Prefix, key.GetName())) {
                            string value = (string)values.GetAt(field.Offset);
                            value = StringUtil2.Replace(value, "'", "''");
                            if (index < level) {
                                group.Append(field.Suffix).Append(" = '").Append(value).Append("' AND ");
                            } else {
                                group.Append(field.Suffix).Append(" > '").Append(value).Append("'");
                            }
                            break;
                        }
                    }
                }
                group.Append(" ) ");
                if (level > 0) {
                    filter.Append(" OR ");
                }
                filter.Append(group);
            }
            return filter.ToString();
        }
        /// <summary>
        /// Same shape as BuildKeyFilter but every literal is empty, for example " ( A &gt; '' )  OR
        /// ( A = '' AND B &gt; '' ) ". This equals what StripLiterals makes of a real key filter
        /// for the same fields and keys, which is how ReadTable validates a token.
        /// </summary>
        private string BuildKeyFilterTemplate(ColumnList<ConnectionSettings2> fields, ColumnList2 keys) {
            TextBuilder filter = new TextBuilder();
            int keyCount = keys.Count();
            for (int level = 0; level < keyCount; level++) {
                TextBuilder group = new TextBuilder();
                group.Append(" ( ");
                for (int index = 0; index <= level; index++) {
                    ColumnInfo2 key = keys.ColumnAt(index);
                    foreach (ConnectionSettings2 field in fields) {
                        if (StringUtil2.EqualsIgnoreCase(field.Prefix, key.GetName())) {
                            if (index < level) {
                                group.Append(field.Suffix).Append(" = '").Append("").Append("' AND ");
                            } else {
                                group.Append(field.Suffix).Append(" > '").Append("").Append("'");
                            }
                            break;
                        }
                    }
                }
                group.Append(" ) ");
                if (level > 0) {
                    filter.Append(" OR ");
                }
                filter.Append(group);
            }
            return filter.ToString();
        }
        /// <summary>
        /// Copies the text but replaces each single-quoted literal with ''. A doubled quote inside
        /// a literal is an escaped quote, not its end, so A &gt; 'O''Neil' becomes A &gt; ''.
        /// Returns null when a literal is never closed.
        /// </summary>
        private static string StripLiterals(string text) {
            System.Text.StringBuilder result = new System.Text.StringBuilder();
            int index = 0;
            while (index < text.Length) {
                char c = text[index];
                if (c != '\'') {
                    result.Append(c);
                    index++;
                    continue;
                }
                index++;
                bool closed = false;
                while (index < text.Length) {
                    if (text[index] == '\'') {
                        // Two quotes in a row stay inside the literal and are skipped together.
                        if (index + 1 < text.Length && text[index + 1] == '\'') {
                            index += 2;
                            continue;
                        }
                        index++;
                        closed = true;
                        break;
                    }
                    index++;
                }
                if (!closed) {
                    return null;
                }
                result.Append("''");
            }
            return result.ToString();
        }
        /// <summary>
        /// Sorts ascending on every key column by the name GetInternalName returns, in keyColumns
        /// order: keys a and b give "a ASCENDING , b ASCENDING ".
        /// </summary>
        private string BuildOrderBy(ColumnList2 keys) {
            TextBuilder orderBy = new TextBuilder();
            for (int index = 0; index < keys.Count(); index++) {
                string name = SapMetadataBase.GetInternalName(keys.ColumnAt(index));
                orderBy.Append(name);
                orderBy.Append(" ASCENDING ");
                if (index < keys.Count() - 1) {
                    orderBy.Append(", ");
                }
            }
            return orderBy.ToString();
        }
        /// <summary>
        /// Runs on the first row only and fixes where each output field sits in the raw row. Each
        /// field's Offset comes from the source map by its lower-cased internal name. Fields with
        /// no entry are dropped from the list, and index-- keeps the loop from skipping the element
        /// that shifts into that place. The source map itself is edited and then attached to the
        /// target row.
        /// </summary>
        private static void MapColumns(ResultRow source, ResultRow target, ColumnList<ConnectionSettings2> fields) {
            ColumnIndexMap columnMap = (ColumnIndexMap)source.GetColumnMap();
            for (int index = 0; index < fields.GetCount(); index++) {
                ConnectionSettings2 field = fields.GetItem(index);
                bool sameName = StringUtil2.EqualsIgnoreCase(field.Suffix, field.Prefix);
                string internalName = field.Suffix.ToLower();
                if (columnMap.ContainsKey(internalName)) {
                    field.Offset = (int)columnMap.Get(internalName);
                    // Output fields lose their internal-name entry. Other fields whose column name
                    // differs from the internal name gain an alias under the lower-cased column
                    // name, pointing at the same offset.
                    if (field.IsEnabled) {
                        columnMap.Remove(internalName);
                    } else if (!sameName) {
                        columnMap.Set(field.Prefix.ToLower(), field.Offset);
                    }
                } else {
                    fields.RemoveAt(index);
                    index--;
                }
            }
            // rows@next points one past the last raw value, which is the slot where ConvertRow
            // appends the token; 5 raw values put the token at index 5.
            columnMap.Set("rows@next", source.GetValues().Count);
            target.SetHasColumnMap(true);
            target.SetColumnMap(columnMap);
        }
        /// <summary>
        /// Rewrites a raw row in place field by field and appends the continuation token, which is
        /// null except on a page's last row. Each value passes through initial-value nulling,
        /// whitespace handling, type-specific formatting and a final empty-to-null step. Any step
        /// that stores null skips the remaining steps for that field.
        /// </summary>
        private RowValues ConvertRow(ResultRow row, ColumnList<ConnectionSettings2> fields, string nextToken, ResultRow current) {
            RowValues values = (RowValues)row.GetValues();
            // With exactly one field, the current row gets a fresh map with the column at 0 and
            // rows@next at 1, unless its map already has two entries.
            if (fields.GetCount() == 1 && current.GetColumnMap().Count != 2) {
                ConnectionSettings2 singleField = fields.ItemAt(0);
                ColumnIndexMap columnMap = new ColumnIndexMap();
                columnMap.Set(singleField.Prefix.ToLower(), 0);
                columnMap.Set("rows@next", 1);
                current.SetColumnMap(columnMap);
            }
            for (int index = 0; index < fields.GetCount(); index++) {
                ConnectionSettings2 field = fields.ItemAt(index);
                string value = (string)values.GetAt(field.Offset);
                if (value == null) {
                    value = "";
                }
                // In Null mode, a value equal to the column's initial value becomes null. An
                // initial value containing a space must match the untrimmed value; otherwise the
                // trimmed value is compared, so " 0 " matches an initial value of 0.
                if (field.Separator != null && StringUtil2.EqualsIgnoreCase(InitialValueMode, "Null")) {
                    if (field.Separator.IndexOf(' ') > -1) {
                        if (field.Separator.Equals(value)) {
                            values.SetAt(null, field.Offset);
                            continue;
                        }
                    } else if (field.Separator.Equals(value.Trim())) {
                        values.SetAt(null, field.Offset);
                        continue;
                    }
                }
                // The untrimmed text is kept for the TrimLeft, TrimRight and None settings below;
                // every other branch continues with the trimmed value.
                string rawValue = value;
                value = value.Trim();
                if (whitespaceToNull && StringUtil2.IsNullOrEmpty(value)) {
                    values.SetAt(null, field.Offset);
                    continue;
                }
                // Type 16: TrimLeft and TrimRight trim one side of the raw text, None or false
                // keep it whole, and TrimAll, true or any other setting keep the fully trimmed
                // value.
                if (field.BufferSize == 16) {
                    if (StringUtil2.EqualsIgnoreCase(trimStrings, "TrimLeft")) {
                        value = StringUtil2.TrimStart(rawValue);
                    } else if (StringUtil2.EqualsIgnoreCase(trimStrings, "TrimRight")) {
                        value = StringUtil2.TrimEnd(rawValue);
                    } else if (!StringUtil2.EqualsIgnoreCase(trimStrings, "TrimAll") && !StringUtil2.EqualsIgnoreCase(trimStrings, "true")) {
                        if (StringUtil2.EqualsIgnoreCase(trimStrings, "None") || StringUtil2.EqualsIgnoreCase(trimStrings, "false")) {
                            value = rawValue;
                        }
                    }
                    // When LangCodeFormat is ISO639 or ISO639-1, a single-letter LANG value is
                    // replaced by the entry at the same index in LanguageCodes. A letter not found
                    // in LanguageCodeLetters stays unchanged.
                    if (field.Label.Equals("LANG") && (langCodeFormat.Equals("ISO639") || langCodeFormat.Equals("ISO639-1")) && !StringUtil2.IsNullOrEmpty(value) && value.Length == 1) {
                        char letter = value[0];
                        for (int code = 0; code < SapMetadataBase.LanguageCodeLetters.Length; code++) {
                            if (SapMetadataBase.LanguageCodeLetters[code] == letter) {
                                value = SapMetadataBase.LanguageCodes[code];
                                break;
                            }
                        }
                    }
                } else if (field.BufferSize == 8) {
                    value = SapMetadataBase.NormalizeSortOrder(value);
                } else if (field.BufferSize == 7 || field.BufferSize == 11) {
                    if (CheckDecimalNotation) {
                        value = SapMetadataBase.FormatDecimal(value, field.Limit);
                    } else {
                        value = SapMetadataBase.NormalizeSortOrder(value);
                    }
                } else if (SapMetadataBase.IsAllDigits(value)) {
                    if (field.BufferSize == 5 && value.Length >= 8) {
                        // An all-zero date maps to 0001-01-01. Any other value of eight or more
                        // digits goes through ConvertSapDate, and a null result from it is stored
                        // as null.
                        if (StringUtil2.EqualsIgnoreCase(value, "00000000")) {
                            value = "0001-01-01";
                        } else {
                            value = ConvertSapDate(value, 0, 0);
                            if (value == null) {
                                values.SetAt(null, field.Offset);
                                continue;
                            }
                        }
                    } else if (field.BufferSize == 17 && value.Length >= 6) {
                        value = SapMetadataBase.ConvertSapTime(value);
                        if (value == null) {
                            values.SetAt(null, field.Offset);
                            continue;
                        }
                    } else if (field.BufferSize == 17 && value.Length >= 4) {
                        if (value.Length == 5) {
                            value = SapMetadataBase.ConvertSapTime("0" + value);
                        } else {
                            value = SapMetadataBase.ConvertSapTime("00" + value);
                        }
                        if (value == null) {
                            values.SetAt(null, field.Offset);
                            continue;
                        }
                    } else if ((field.BufferSize == 5 || field.BufferSize == 17) && ignoreInvalidDates) {
                        values.SetAt(null, field.Offset);
                        continue;
                    }
                } else if ((field.BufferSize == 5 || field.BufferSize == 17) && ignoreInvalidDates) {
                    values.SetAt(null, field.Offset);
                    continue;
                }
                // In Null mode, anything that ends up empty is stored as null.
                if (StringUtil2.IsNullOrEmpty(value) && StringUtil2.EqualsIgnoreCase(InitialValueMode, "Null")) {
                    values.SetAt(null, field.Offset);
                } else {
                    values.SetAt(value, field.Offset);
                }
            }
            // Appended last, so the token lands at the rows@next index that MapColumns set.
            values.Add(nextToken);
            return values;
        }
        /// <summary>
        /// Keeps the requested scheme unless it is the key scheme and either no collected key
        /// column is a primary key or the table is not transparent. In that case it falls back to
        /// the default scheme and logs a warning naming the table.
        /// </summary>
        private string ResolvePaginationScheme(string scheme, string tableName, bool noKeyColumns) {
            string result = scheme;
            if (StringUtil2.EqualsIgnoreCase(scheme, SapMetadataBase.KeyColumnName)) {
                if (noKeyColumns || !IsTransparentTable(tableName)) {
                    result = SapMetadataBase.DefaultValue;
                    IOutputSink logger = Connection.GetLogger();
                    string message = "Warning : the table '{0}' does not support the ORDER BY clause or has no primary key. We would use the default pagination scheme instead of key pagination scheme";
                    object[] arguments = new object[1];
                    arguments[0] = tableName;
                    logger.Log(1, LogCategory.SourceGeneral, message, arguments);
                }
            }
            return result;
        }
        /// <summary>
        /// In count-only mode, writes the row's Count value into the count columns and emits it.
        /// Otherwise the first row sets up column mapping, then each row is converted and emitted
        /// and rowNumber advances.
        /// </summary>
        public void Visit(ResultRow row) {
            if (countOnly) {
                ColumnMapRewriter.WriteCount(countColumns, row.GetValue("Count"), Command.CurrentRow());
                Command.EmitRow();
            } else {
                if (rowNumber == 1) {
                    MapColumns(row, Command.CurrentRow(), this.outputColumns);
                }
                string nextToken = null;
                // With an extra filter, every row carries a fixed non-null token.
                if (hasExtraFilter) {
                    nextToken = "DummyToken";
                } else if (rowNumber == rowCount && !this.lastPageTruncated) {
                    TextBuilder token = new TextBuilder();
                    token.Append(GetRowOffset(Command.GetValue("rows@next"), paginationScheme) + rowNumber);
                    if (StringUtil2.EqualsIgnoreCase(paginationScheme, "key")) {
                        token.Append(",").Append(BuildKeyFilter(row, this.outputColumns, keyColumns));
                    }
                    nextToken = token.ToString();
                }
                Command.CurrentRow().SetValues(ConvertRow(row, this.outputColumns, nextToken, Command.CurrentRow()));
                rowNumber++;
                Command.EmitRow();
            }
        }
        /// <summary>
        /// Leaves LANG values unmapped until LangCodeFormat is set to ISO639 or ISO639-1.
        /// </summary>
        private string langCodeFormat = "SAP";
        /// <summary>
        /// 1-based position of the next row within this page. It detects the first row and is
        /// compared to rowCount to find the page's last row.
        /// </summary>
        private int rowNumber = 1;
        private bool countOnly = false;
        private bool ignoreInvalidDates = false;
        /// <summary>
        /// Overwritten from TrimStrings in ReadTable; a null or unknown setting keeps fully trimmed
        /// values.
        /// </summary>
        private string trimStrings = "TrimAll";
        /// <summary>
        /// True when ReadTable received a non-empty extra filter. It switches off paging and makes
        /// Visit emit a fixed token.
        /// </summary>
        private bool hasExtraFilter = false;
        private ColumnList2 columns = null;
        private ColumnList<ConnectionSettings2> outputColumns = new ColumnList<ConnectionSettings2>();
        private ResultList<string> countColumns = new ResultList<string>();
        private bool whitespaceToNull = false;
        /// <summary>
        /// Key columns in sort order, shared by BuildOrderBy, BuildKeyFilter and the token
        /// template.
        /// </summary>
        private ColumnList2 keyColumns = new ColumnList2();
        /// <summary>
        /// Final scheme after ResolvePaginationScheme; it stays DefaultValue in the extra-filter
        /// path.
        /// </summary>
        private string paginationScheme = SapMetadataBase.DefaultValue;
        private int rowIndex = 0;
        private int rowCount = 0;
        /// <summary>
        /// Set by GetPageSize when the page is cut to the rows the limit still allows; it
        /// suppresses the continuation token.
        /// </summary>
        private bool lastPageTruncated = false;
        public TablePageReader() {
        }
    }
}
