/*
 * Runs SELECT queries against a collection. ExecuteSelect first loads column metadata for the
 * table (aliases, data types, BSON paths) into per-instance maps, then takes one of three routes:
 * a $group pipeline for DISTINCT queries, an aggregation or a precomputed count row when
 * MONGODB_USE_AGGREGATE is set, or a plain query. BuildSelectRow reshapes each row it is given
 * using the same maps: it fills columns from nested BSON paths, unpacks grouped _id values, writes
 * distinct counts and carries the rows@next value over. ExecuteSelect must therefore run before
 * BuildSelectRow on the same instance.
 */
using System;
using System.Collections;

namespace App.CertificateSelection {
    internal class SelectCommand : MongoOperationBase, ServiceOperation, IOperationHandler {
        /// <summary>
        /// Comma-separated name=alias pairs from MONGODB_SELECT_ALIAS, read by ResolveAlias.
        /// </summary>
        private string selectAlias;

        public string GetEmptyString() {
            string result = "";
            return result;
        }

        public void ExecuteSelect(ExecutionContext execContext) {
            Initialize(execContext);
            ILanguageService languageService = (ILanguageService)execContext.Ow("language.service");
            OperationParams query = languageService.OT("_query");
            OperationParams connection = languageService.OT("_connection");
            string table = query.gc("table");
            string collection = table;
            string collectionOverride = execContext.Of("collection");
            bool checkTableName;
            string nextRows;
            OperationParams queryParams;
            OperationParams[] columns;
            int index;
            OperationParams row;
            string columnKey, dataType, bsonPath;
            string[] pathParts;
            string scanDepth, distinctQuery, expression, having, orderBy, offset, limit;
            int maxResults;
            string distinctKeys, distinctColumns, selector;
            string[] distinctColumnList, distinctKeyList;
            CountReader countReader;
            int aggregateCount;
            ElementDictionary columnIndexes;
            ResultList counts;
            int position;
            KeyEnumerator keys;
            string key, maxResultsText;
            int maxRows;
            string fullSelector;
            if (!MongoHelper.PX(collectionOverride)) {
                collection = collectionOverride;
            }
            checkTableName = MongoHelper.s(execContext.Of("checktablename"), false);
            nextRows = execContext.Of(nextRowsKey);
            // FindTable is called only when no rows@next value is present in the execution
            // context.
            if (checkTableName && nextRows == null) {
                FindTable(table);
            }
            // Queries flagged as joins are rejected with MongoBsonException before any command
            // runs.
            if (MongoHelper.s(query.gc("isJoin"), false)) {
                throw new MongoBsonException("JOIN queries are not supported in this version.");
            }
            selectAlias = query.gc("MONGODB_SELECT_ALIAS");
            queryParams = execContext.OP();
            queryParams.Nr("query:table", table);
            queryParams.Nr("connectionobject", connection.gc("connectionobject"));
            // Column metadata comes from a ColumnQuery; each returned row fills up to three maps
            // keyed by the lower-cased column name.
            columns = execContext.Ph(new ColumnQuery(), queryParams);
            for (index = 0; index < columns.Length; ++index) {
                row = columns[index];
                columnKey = row.gc("columnname").ToLower();
                // The alias is resolved from the column name as returned, while the map key is its
                // lower-cased form.
                columnAliases.C(columnKey, ResolveAlias(row.gc("columnname"), selectAlias));
                dataType = row.gc("DataSourceDataType");
                if (dataType != null) {
                    columnTypes.C(columnKey, dataType);
                }
                bsonPath = row.gc("other:bsonpath");
                if (!MongoHelper.PX(bsonPath)) {
                    // The path goes through GetFieldPath and BM with '.'; only a non-null,
                    // non-empty result is stored as that column's path parts.
                    bsonPath = MongoOperationBase.GetFieldPath(bsonPath);
                    pathParts = MongoHelper.BM(bsonPath, ".");
                    if (pathParts != null && (pathParts.Length > 0)) {
                        bsonPaths.C(columnKey, pathParts);
                    }
                }
            }
            // Any column with a BSON path turns flattenobjects off; BuildSelectRow then resolves
            // those paths itself.
            if (bsonPaths.V() > 0) {
                connectionParams.Nr("flattenobjects", "false");
            }
            connectionParams.Nr("collection", collection);
            scanDepth = connection.gc("rowScanDepth");
            if (!MongoHelper.PX(scanDepth)) {
                connectionParams.Nr("sampling", scanDepth);
            }
            // Kept in a field because BuildSelectRow also branches on it.
            useAggregate = MongoHelper.s(query.gc("MONGODB_USE_AGGREGATE"), false);
            distinctQuery = query.gc("MONGODB_DISTINCT_QUERY");
            // DISTINCT route: the stages passed are an optional $match on the selector, the
            // $group, an optional $match on HAVING, then optional $sort, $skip and $limit, in that
            // order.
            if (!MongoHelper.PX(distinctQuery)) {
                connectionParams.Nr("collection", collection);
                expression = query.gc("MONGODB_SELECT");
                if (!MongoHelper.PX(expression)) {
                    connectionParams.Nr("pipeline#", "{$match: " + expression + "}");
                }
                connectionParams.Nr("pipeline#", "{$group: " + distinctQuery + "}");
                having = query.gc("MONGODB_HAVING");
                if (!MongoHelper.PX(having)) {
                    connectionParams.Nr("pipeline#", "{$match: " + having + "}");
                }
                orderBy = query.gc("MONGODB_ORDERBY");
                if (!MongoHelper.PX(orderBy)) {
                    connectionParams.Nr("pipeline#", "{$sort: " + orderBy + "}");
                }
                offset = query.gc("offset");
                if (!MongoHelper.PX(offset)) {
                    connectionParams.Nr("pipeline#", "{$skip: " + offset + "}");
                }
                limit = query.gc("limit");
                // With no explicit limit, maxresults supplies one only when positive: maxresults
                // 500 gives {$limit: 500}, while 0 or -1 adds no $limit.
                if (MongoHelper.PX(limit)) {
                    maxResults = MongoHelper.t(connection.gc("maxresults"), -1);
                    if (maxResults > 0) {
                        limit = maxResults + "";
                    }
                }
                if (!MongoHelper.PX(limit)) {
                    connectionParams.Nr("pipeline#", "{$limit: " + limit + "}");
                }
                execContext.Tr(new AggregateCommand(), connectionParams, this);
            }
            else {
                if (useAggregate) {
                    distinctKeys = query.gc("MONGODB_COUNT_DISTINCT_KEYS");
                    distinctColumns = query.gc("MONGODB_COUNT_DISTINCT_COLUMN_NAMES");
                    selector = query.gc("MONGODB_SELECT");
                    having = query.gc("MONGODB_HAVING");
                    // Each COUNT(DISTINCT) column runs its own DistinctCommand with a fresh
                    // CountReader, and the count is stored under the key name at the same position
                    // in the other list.
                    if (distinctColumns != null && (distinctColumns.Length > 0)) {
                        distinctColumnList = StringUtil.I(distinctColumns, ",");
                        distinctKeyList = StringUtil.I(distinctKeys, ",");
                        // HAVING is folded into the distinct selector: selector {a: 1} and having
                        // {b: 2} give {$and: [{a: 1}, {b: 2}]}; with no selector, HAVING alone is
                        // used.
                        if (!MongoHelper.PX(having)) {
                            if (MongoHelper.PX(selector)) {
                                selector = having;
                            }
                            else {
                                selector = "{$and: [" + selector + ", " + having + "]}";
                            }
                        }
                        for (index = 0; index < distinctKeyList.Length; ++index) {
                            connectionParams.Nr("distinctkey", distinctColumnList[index]);
                            connectionParams.Nr("selector", selector);
                            countReader = new CountReader();
                            execContext.Tr(new DistinctCommand(), connectionParams, countReader);
                            distinctCounts.C(distinctKeyList[index], countReader.RowCount);
                        }
                    }
                    // The selector, possibly merged with HAVING above, becomes the first $match
                    // stage.
                    if (!MongoHelper.PX(selector)) {
                        selector = "{$match: " + selector + "}";
                        connectionParams.Nr("pipeline#", selector);
                    }
                    expression = query.gc("MONGODB_AGGREGATE");
                    aggregateCount = MongoHelper.t(query.gc("MONGODB_AGGREGATE_COUNT"), -1);
                    // When there are at least as many stored distinct counts as a positive
                    // MONGODB_AGGREGATE_COUNT, the result row is built from distinctCounts and no
                    // pipeline runs; two counts with an aggregate count of 2 take this path, while
                    // 3 or 0 falls through.
                    if (distinctCounts.V() > 0 && distinctCounts.V() >= aggregateCount && aggregateCount > 0) {
                        row = execContext.OT();
                        row.gQ(true);
                        columnIndexes = new ElementDictionary();
                        counts = new ResultList();
                        position = 0;
                        // Each distinct key gets the next column position in enumeration order,
                        // and its count is stored as text at that same position.
                        for (keys = distinctCounts.R(); keys.gD(); ) {
                            key = (string)keys.gv();
                            columnIndexes.Add(key, position++);
                            counts.Add((int)distinctCounts.k(key) + "");
                        }
                        row.gm(columnIndexes);
                        row.gE(counts);
                        execContext.ON();
                    }
                    else {
                        // Otherwise the aggregate stages follow, then HAVING as its own $match and
                        // an optional $sort; no $skip or $limit is added on this route.
                        if (!MongoHelper.PX(expression)) {
                            connectionParams.Nr("pipeline#", expression);
                        }
                        if (!MongoHelper.PX(having)) {
                            having = "{$match: " + having + "}";
                            connectionParams.Nr("pipeline#", having);
                        }
                        orderBy = query.gc("MONGODB_ORDERBY");
                        if (!MongoHelper.PX(orderBy)) {
                            orderBy = "{$sort: " + orderBy + "}";
                            connectionParams.Nr("pipeline#", orderBy);
                        }
                        execContext.Tr(new AggregateCommand(), connectionParams, this);
                    }
                }
                else {
                    maxResultsText = connection.gc("maxresults");
                    limit = query.gc("limit");
                    // Plain query route: without an explicit limit, maxresults sets numbertoreturn
                    // unless it yields -1, so unlike the DISTINCT route a maxresults of 0 is still
                    // sent; an explicit limit is sent together with offset.
                    if (MongoHelper.PX(limit)) {
                        maxRows = MongoHelper.t(maxResultsText, -1);
                        if (maxRows != -1) {
                            connectionParams.Nr("numbertoreturn", maxRows + "");
                        }
                    }
                    else {
                        connectionParams.Nr("numbertoreturn", query.gc("limit"));
                        connectionParams.Nr("numbertoskip", query.gc("offset"));
                    }
                    selector = query.gc("MONGODB_SELECT");
                    having = query.gc("MONGODB_HAVING");
                    if (MongoHelper.PX(selector)) {
                        selector = "{}";
                    }
                    if (MongoHelper.PX(having)) {
                        having = "{}";
                    }
                    // Missing parts default to {}, so with only selector {a: 1} the final selector
                    // is {$query: {$and: [{a: 1}, {}]}, $orderby: {}}.
                    expression = "$query: {$and: [" + selector + ", " + having + "]}";
                    orderBy = query.gc("MONGODB_ORDERBY");
                    if (MongoHelper.PX(orderBy)) {
                        orderBy = "$orderby: {}";
                    }
                    else {
                        orderBy = "$orderby: " + orderBy;
                    }
                    fullSelector = "{" + expression + ", " + orderBy + "}";
                    connectionParams.Nr("selector", fullSelector);
                    connectionParams.Nr("fields", query.gc("MONGODB_SELECT_FIELDS"));
                    connectionParams.Nr("usejsonextract", query.gc("MONGODB_SELECT_JSON_EXTRACT"));
                    execContext.Tr(new QueryOperation(), connectionParams, this);
                }
            }
        }

        /// <summary>
        /// Reshapes one output row using the maps filled by ExecuteSelect; the column index gives
        /// each existing column's position in the values list.
        /// </summary>
        public void BuildSelectRow(OperationParams source) {
            OperationParams row = context.OT();
            ArrayList values = row.gc();
            Hashtable columnIndex = row.gf();
            string nextRows = null;
            // The rows@next value is taken out of the row first and added back at the end, after
            // the other columns have been written.
            if (columnIndex.ContainsKey(nextRowsKey)) {
                int position = (int)columnIndex[nextRowsKey];
                nextRows = (string)values[position];
                columnIndex.Remove(nextRowsKey);
                values.RemoveAt(position);
            }
            // Each column with a BSON path reads the top-level field named by the path's first
            // part from source; a single-part path copies that value directly.
            if (bsonPaths.V() > 0) {
                for (KeyEnumerator keys = bsonPaths.R(); keys.gD(); ) {
                    object key = keys.gv();
                    string[] path = (string[])bsonPaths.k(key);
                    string value = source.gc(path[0].ToLower());
                    if (value != null) {
                        string columnName = key.ToString().ToLower();
                        if (path.Length > 1) {
                            BsonDocument document = null;
                            // Parsed wrappers are cached per top-level field, so columns sharing a
                            // first path part parse it only once per row; the cache is cleared
                            // after the loop so documents do not carry into the next row.
                            if (parsedDocuments.ContainsKey(path[0])) {
                                document = (BsonDocument)parsedDocuments.k(path[0]);
                            }
                            else {
                                char first = value.Length > 0 ? value[0] : '\0';
                                // Scalar values are quoted so the wrapper parses as JSON. Arrays
                                // and objects are already valid JSON. An empty value is quoted
                                // like a scalar.
                                if (first != '[' && first != '{') {
                                    value = "\"" + value + "\"";
                                }
                                // For first part a and value {b: 5} the wrapper is {a : {b: 5}},
                                // which GetValueByKeys searches with the whole path; a null result
                                // becomes an empty string.
                                string json = "{" + path[0] + " : " + value + "}";
                                document = BsonDocument.Parse(json, 1);
                                parsedDocuments.C(path[0], document);
                            }
                            object found = MongoOperationBase.GetValueByKeys(document, path);
                            if (found == null) {
                                found = "";
                            }
                            row.Nr(columnName, found.ToString());
                        }
                        else {
                            row.Nr(columnName, value.ToString());
                        }
                    }
                }
                parsedDocuments.Clear();
            }
            // For aggregation results the _id text is parsed as a document; each element goes
            // through StripWrapper with double quotes, then through NormalizeValue with the data
            // type of a column whose alias equals the element name, and is added under the
            // lower-cased name unless the row already has that column.
            if (useAggregate) {
                int idIndex = (int)columnIndex["_id"];
                string idText = (string)values[idIndex];
                if (!MongoHelper.PX(idText)) {
                    BsonDocument idDocument = BsonDocument.Parse(idText);
                    for (int elementIndex = 0; elementIndex < idDocument.Count(); ++elementIndex) {
                        string elementValue = idDocument.GetValueAt(elementIndex).ToString();
                        elementValue = MongoOperationBase.StripWrapper(elementValue, "\"", "\"");
                        string elementName = idDocument.ElementNameAt(elementIndex);
                        for (KeyEnumerator aliasKeys = columnAliases.R(); aliasKeys.gD(); ) {
                            object aliasKey = aliasKeys.gv();
                            string alias = columnAliases.k(aliasKey).ToString();
                            if (alias.Equals(elementName)) {
                                string dataType = (string)columnTypes.k(aliasKey);
                                elementValue = MongoOperationBase.NormalizeValue(elementValue, dataType);
                                string lowerName = elementName.ToLower();
                                if (!columnIndex.ContainsKey(lowerName)) {
                                    row.Nr(lowerName, elementValue);
                                }
                            }
                        }
                    }
                }
                // Distinct counts overwrite the values at their columns' positions, replacing
                // whatever the aggregation returned there.
                if (distinctCounts.V() > 0) {
                    for (KeyEnumerator keys = distinctCounts.R(); keys.gD(); ) {
                        string distinctKey = (string)keys.gv();
                        if (columnIndex.ContainsKey(distinctKey)) {
                            int position = (int)columnIndex[distinctKey];
                            if (position > -1) {
                                int count = (int)distinctCounts.k(distinctKey);
                                values[position] = count + "";
                            }
                        }
                    }
                }
            }
            if (!MongoHelper.PX(nextRows)) {
                row.Nr(nextRowsKey, nextRows);
            }
            context.ON();
        }

        /// <summary>
        /// Walks the pairs BM produces from aliases and returns the part after = of the first pair
        /// whose name equals columnName exactly, case included; with no match the column name
        /// itself is returned.
        /// </summary>
        private string ResolveAlias(string columnName, string aliases) {
            string[] pairs = MongoHelper.BM(aliases, ",");
            for (int index = 0; index < pairs.Length; ++index) {
                string[] parts = MongoHelper.BM(pairs[index], "=");
                if (parts[0].Equals(columnName)) {
                    return parts[1];
                }
            }
            return columnName;
        }
        private ElementDictionary columnAliases = new ElementDictionary();
        private bool useAggregate = false;
        /// <summary>
        /// Distinct key name to its count, filled per COUNT(DISTINCT) column in ExecuteSelect.
        /// </summary>
        private ElementDictionary distinctCounts = new ElementDictionary();
        private ElementDictionary columnTypes = new ElementDictionary();
        /// <summary>
        /// Column name to BSON path parts; non-empty only when some column has other:bsonpath.
        /// </summary>
        private ElementDictionary bsonPaths = new ElementDictionary();
        /// <summary>
        /// Per-row cache of parsed wrapper documents, keyed by top-level field name.
        /// </summary>
        private ElementDictionary parsedDocuments = new ElementDictionary();
        /// <summary>
        /// Key used both for the execution-context setting read in ExecuteSelect and for the row
        /// column handled in BuildSelectRow.
        /// </summary>
        private static String nextRowsKey = "rows@next";
    }
}
