/*
 * Turns an incoming statement into a Salesforce query, runs it and forwards each returned row.
 * Execute either serves schema or buffered pages directly, or picks a cursor from
 * GetPassthroughQuery or GetNativeQuery and runs it through RecoverableExecute with this object as
 * the row target. Those builders write query text and settings into Definition and choose among
 * SOAP query, query-more, Bulk v1 and Bulk v2 cursors. They also set the shared fields: _next,
 * _sub, _eventTable, the join flags and _isAggregate. SetValues then reads those fields for every
 * row: it renames column indexes once, converts all-day event dates and passes the row to _sub or
 * ends it on Request.
 */
namespace EvdeFen.ODBC.Salesforce {
    using EvdeFen.BaseConnector;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.Common;
    using System.IO;
    using System.Linq;
    using System.Text;

    /// <summary>
    /// Executes an operation or query.
    /// </summary>
    internal class SalesforceExecute : BaseCursor, IExecuteCursor, IXmlCursor {
        /// <summary>
        /// Next token.
        /// </summary>
        private string _next = null;

        /// <summary>
        /// Sub.
        /// </summary>
        private SalesforceSub _sub;

        /// <summary>
        /// Column indexes of the returned rows.
        /// </summary>
        private ColumnIndexTable _columnIndexes;

        /// <summary>
        /// Original table name of the query.
        /// </summary>
        private string _multitableOriginal;

        /// <summary>
        /// Join table.
        /// </summary>
        private bool _isJoin = false;

        /// <summary>
        /// P2C matches.
        /// </summary>
        private bool _isP2cInnerJoin = false;

        /// <summary>
        /// C2P matches.
        /// </summary>
        private bool _isC2pInnerJoin = false;

        /// <summary>
        /// Whether the bulk query supports chunking.
        /// </summary>
        private bool _supportsChunking = true;

        /// <summary>
        /// Whether the query aggregates.
        /// </summary>
        private bool _isAggregate = false;

        /// <summary>
        /// Event table of the query.
        /// </summary>
        private TableReference _eventTable = null;

        /// <summary>
        /// Gets the query string.
        /// </summary>
        /// <returns>Query string string</returns>
        public string GetQueryString() {
            // Always returns an empty string.
            string response = "";
            return response;
        }

        /// <summary>
        /// Executes the statement of the request.
        /// </summary>
        /// <param name="request">XmlRequest request.</param>
        public void Execute(XmlRequest request) {

            // Initialize must run first, because Request, Statement, SubRequestContext and
            // Definition are all used below.
            Initialize(request);

            // A null _next means the first page. Otherwise it carries the continuation value that
            // is later passed on as rows@next or querylocator.
            _next = Request.GetString("rows@next");


            // PrepareSchemaTable decides the branch below: a non-null SchemaTable means the
            // request is answered without building a query.
            PrepareSchemaTable();

            if(SchemaTable != null) {
                if(SchemaTable.IsImplicitSchema()) {
                    // _next is reused here as a row number for the schema query and falls back to
                    // 0 when it is absent or not numeric.
                    int rownum = PrintUtilities.ToInteger(_next, 0);
                    this.ExecuteSchemaQuery(rownum);
                } else {
                    QueryPageBuffer buffer = (QueryPageBuffer)Request.Get("QueryPageBuffer");
                    // The header is written only once per buffer. It takes its names, in order,
                    // from the statement table's columns, so later pages reuse the first header.
                    if(!buffer.HasHeader()) {
                        NodeList<IHXColumn> columns = Statement.GetTable().GetColumns();
                        string[] names = new string[columns.Count()];
                        for(int j = 0; j < names.Length; j++) {
                            names[j] = columns.Get(j).GetColumnName();
                        }
                        buffer.SetHeader(0, names);
                    }
                    QueryPage page = buffer.NextPage();
                    buffer.Write(page);
                    // The buffered path writes exactly one page per Execute call and then
                    // completes the cursor.
                    this.Complete();
                }
            } else {
                SqlStatement statement = (SqlStatement)request.Get("statement");
                bool isPassthrough = statement.IsPassthrough();
                // Passthrough is used when the statement itself is passthrough or when the context
                // property parses as true. The property defaults to false when unparsable.
                bool passthrough = PrintUtilities.ParseBoolean(SubRequestContext.GetProperty(""), false) || isPassthrough;

                // Binary values are included unless IncludeBinaryFieldValues is set to false.
                // StatementTable receives the negation, so true here means "do not exclude".
                bool includeBinary = PrintUtilities.ToBoolean(SubRequestContext.GetProperty("IncludeBinaryFieldValues"), true);

                if(StatementTable != null) {
                    StatementTable.ExcludeBinaryValues(!includeBinary);
                }

                // Both builders may return null to signal that they have already produced all
                // output, or that no data is wanted. In that case nothing is executed and the
                // finally block below is not reached.
                IExecuteCursor esq = passthrough ? this.GetPassthroughQuery(request) : this.GetNativeQuery(request);
                if(esq == null) return;

                // SupportEnhancedSQL, default true, only controls whether an invalid-id error is
                // swallowed in the catch below.
                bool useHost = PrintUtilities.ToBoolean(SubRequestContext.GetProperty("SupportEnhancedSQL"), true);
                try {
                    // The chosen cursor runs against this object, so each returned row comes back
                    // through SetValues.
                    RecoverableExecute(esq, this);
                } catch(HXException ex) {
                    string exString = PrintUtilities.GetHerculesException(ex);
                    // ErrorHandeling either throws a more specific validation exception or
                    // returns, in which case the original exception is handled below.
                    ErrorHandeling(exString);

                    if(useHost) {
                        string emsg = exString.ToLower();
                        // The check lowercases the message first, so "Invalid Id Field:" also
                        // matches. The request then ends silently with whatever rows were already
                        // emitted.
                        if(emsg.Contains("invalid id field:") || emsg.Contains("invalid_id_field")) {
                            return;
                        }
                        throw ex;
                    } else {
                        throw ex;
                    }
                } finally {
                    // _sub is only set for Bulk v1 requests that fall back to the non-bulk path.
                    // It is disposed here whether execution succeeded or failed.
                    if(_sub != null) {
                        _sub.Dispose();
                    }
                }

            }

        }

        /// <summary>
        /// Builds the query against the remote system.
        /// </summary>
        /// <param name="args">Operation argument.</param>
        /// <returns>Execution cursor.</returns>
        private IExecuteCursor GetNativeQuery(XmlRequest args) {

            // Bulk v1 and v2 are made mutually exclusive. With usebulkapi true and BulkAPIVersion
            // "v2", usebulk becomes false and usebulkv2 true. usebulkv1 keeps the v1 choice even
            // if usebulk is cleared further down.
            bool usebulk = PrintUtilities.ToBoolean(SubRequestContext.GetProperty("usebulkapi"), false);
            bool usebulkv2 = usebulk && PrintUtilities.IsEqual(SubRequestContext.GetProperty("BulkAPIVersion"), "v2");
            if(usebulkv2) {
                usebulk = false;
            }
            bool usebulkv1 = usebulk;

            StatementKind kind = Statement.GetKind();
            // Only SELECT and SELECT INTO statements get past this point. Every other statement
            // kind raises error 300.
            if(kind != StatementKind.Select && kind != StatementKind.SelectInto) {
                throw HXFactory.Create("300", "Only Tables can be used as DDL targets.");
            }

            string soql = args.GetString("SOQL");

            // A non-empty SOQL criterion in the statement's criteria overrides the SOQL argument
            // of the request.
            if(Statement != null && !PrintUtilities.IsNullOrEmptyString(SalesforceStructureUtilities.GetCriteriaValue(Statement.GetQuery().GetCriteria(), "SOQL"))) {
                soql = SalesforceStructureUtilities.GetCriteriaValue(Statement.GetQuery().GetCriteria(), "SOQL");
            }
            

            string name = Statement.GetTable().GetName();
            // For table names with this prefix, the name of the primary reference's source is used
            // instead, when that source and its name are present.
            if(name.StartsWith("mj1234567890")) {
                TableReference resx = Statement.GetTable().GetPrimary().GetSource();
                if(resx != null && resx.GetName() != null) {
                    name = resx.GetName();
                }
            }
            // OrderItemsRest is served by its own cursor instead of a SOQL query. Returning null
            // makes Execute stop without calling RecoverableExecute.
            if(PrintUtilities.IsEqual(name, "OrderItemsRest")) {
                if(usebulkv1) { 
                    TableSchema oiSchema = SalesforceStructureUtilities.GetTableSchema(args, "OrderItemsRest");
                    string[] extraFields = new string[oiSchema.GetColumnCount()];
                    for(int k = 0; k < extraFields.Length; k++) {
                        extraFields[k] = oiSchema.GetColumnName(k);
                    }
                    // With Bulk v1 the rows are routed through a SalesforceSub that knows every
                    // column of the OrderItemsRest schema and uses a batch size of 2000. It is
                    // disposed right after iteration, because the finally block in Execute is not
                    // reached on a null return.
                    _sub = new SalesforceSub(Request, extraFields, 2000);
                    args.IterateString(new SalesforceOrderItemsRest(), Definition, _sub);
                    _sub.Dispose();
                } else {
                    args.Iterate(new SalesforceOrderItemsRest(), Definition); 
                }
                return null;
            }

            bool phantoms = PrintUtilities.ParseBoolean(SubRequestContext.GetProperty("PhantomTables"), false);
            // ArchiveMode is turned on only when the first polling table for this catalog, schema
            // and name has other:usequeryall set. Any failure during the lookup leaves ArchiveMode
            // untouched.
            if(phantoms) {
                try {
                    HttpPollingCRUD[] polls = SubRequestContext.GetPollingTables(SubRequestContext.GetCatalogName(), SubRequestContext.GetSchemaName(), name);
                    if(polls.Length > 0 && PrintUtilities.ToBoolean(polls[0].GetProperty("other:usequeryall"), false)) {
                        Definition.SetProperty("ArchiveMode", "true");
                    }
                } catch(Exception) {
                    //just do not set the value
                }
            }


            // The original table name replaces the resolved name. For custom objects a trailing
            // "__c" is cut off, compared case-insensitively: "Invoice__c" becomes "Invoice".
            // SetValues later reads _multitableOriginal to rename column indexes.
            if(args.GetString("OriginalTableName") != null) {
                name = args.GetString("OriginalTableName");
                if(IsCustomObject && name.ToLower().EndsWith("__c")) {
                    name = name.Substring(0, name.Length - 3);
                }
                _multitableOriginal = name;
                StatementTable.SetObjectName(name);
            }


            // _eventTable stays non-null only if AddAllDayEventColumn also finds a selected start
            // or end date. SetValues relies on that to convert all-day event dates.
            _eventTable = FindEventTable();

            if(_eventTable != null) {
                AddAllDayEventColumn();
            }

            // The two cross-join flags are only computed for joinable statements and otherwise
            // keep their false defaults.
            _isJoin = IsJoinable();
            if(_isJoin) {
                _isP2cInnerJoin = StatementTable.IsCrossP2C();
                _isC2pInnerJoin = StatementTable.IsCrossC2P();
            }

            // UseTZ must be set before GetSelectList, because the select list and the bulk
            // dummy-field handling further down depend on it.
            bool useTz = PrintUtilities.ToBoolean(SubRequestContext.GetProperty("AlwaysConvertCurrency"), false);
            StatementTable.UseTZ(useTz);
            string selectList = StatementTable.GetSelectList();

            string aliasMap = StatementTable.GetAliasMap();

            if(_isJoin) {
                Definition.SetProperty("IsJoin", "true");

                Definition.SetProperty("IsP2cInnerJoin", string.Concat(_isP2cInnerJoin));
                Definition.SetProperty("IsC2pInnerJoin", string.Concat(_isC2pInnerJoin));

                string joinRelations = StatementTable.GetJoinRelations();
                Definition.SetProperty("JoinTables", joinRelations);
                // For joins the FROM target becomes the full name that StatementTable builds from
                // the base name.
                name = StatementTable.GetFullName(name);

                SubRequestContext.WriteLog("Parsing State: JoinRelations='" + joinRelations + "'" +
                          "AliasMap='" + aliasMap + "'" +
                          "IsP2cInnerJoin='" + _isP2cInnerJoin + "'" +
                          "IsC2pInnerJoin='" + _isC2pInnerJoin + "'", 4);
            } else {
                SubRequestContext.WriteLog("Parsing State: AliasMap='" + aliasMap + "'", 4);
                Definition.SetProperty("IsJoin", "false");
            }

            string filterScope = SubRequestContext.GetProperty("FilterScope");
            string origName = name;
            // origName keeps the name before GetNameString rewrites it. The schema lookups below
            // use origName, while the query text uses the rewritten name.
            name = BaseCursor.GetNameString(IsCustomObject || IsMultiTable, SubRequestContext, name);

            string fromParse = "SELECT " + selectList + " FROM " + name;
            // When SOQL text is supplied, it is appended verbatim after the scope. The WHERE,
            // GROUP BY, HAVING, ORDER BY and LIMIT built from the statement are then not used, and
            // _supportsChunking keeps its default of true.
            if(soql != null && !(soql.Equals(""))) {
                fromParse = AppendScopeToQuery(fromParse, null, filterScope);
                fromParse += " " + soql;
            } else {
                string where = StatementTable.GetWhereClause();
                string orderBy = StatementTable.GetOrderParse();
                string groupBy = StatementTable.GetGroupParse();
                string having = StatementTable.GetHavingParse();
                string limit = GetLimit();

                // A scope taken from the statement wins over the FilterScope property. Clauses are
                // appended in SOQL order: scope, WHERE, GROUP BY, HAVING, ORDER BY, then LIMIT.
                fromParse = AppendScopeToQuery(fromParse, StatementTable.GetScopeQuery(), filterScope);
                if(where != null && !(where.Equals(""))) {
                    fromParse += " WHERE " + where;
                }
                if(groupBy != null && !(groupBy.Equals(""))) {
                    fromParse += " GROUP BY " + groupBy;
                }
                if(having != null && !(having.Equals(""))) {
                    fromParse += " HAVING " + having;
                }
                if(orderBy != null && !(orderBy.Equals(""))) {
                    fromParse += " ORDER BY " + orderBy;
                }

                bool containsFunction = false;
                
                // The query is upper-cased and searched for any SOQL function name followed by
                // "(". CONVERTCURRENCY and TOLABEL do not count as functions here.
                string querytext = fromParse.ToUpper();
                string[] subregexs = SoqlKeywords.Functions;
                foreach(string subregex in subregexs) {
                    if(!subregex.Equals("CONVERTCURRENCY") && !subregex.Equals("TOLABEL")) {
                        if(querytext.Contains(subregex + "(")) {
                            containsFunction = true;
                            break;
                        }
                    }
                }

                // A query is aggregate when it has GROUP BY or HAVING text or uses a function.
                // Aggregate queries never take the bulk path below.
                _isAggregate = (!PrintUtilities.IsNullOrEmptyString(groupBy + having)) || containsFunction;

                // LIMIT is dropped for a function without GROUP BY. For example, "SELECT COUNT(Id)
                // FROM Account" with a limit of 10 is sent without " LIMIT 10", while the same
                // query with "GROUP BY Name" keeps it.
                if(!PrintUtilities.IsNullOrEmptyString(limit) && !(containsFunction && PrintUtilities.IsNullOrEmptyString(groupBy))) {
                    fromParse += " LIMIT " + limit;
                }

                // Bulk chunking is only reported as supported when the query has no WHERE, ORDER
                // BY or LIMIT.
                _supportsChunking = PrintUtilities.IsNullOrEmptyString(where + orderBy + limit);
                
                TableSchema aggregateConfig = SalesforceStructureUtilities.LookupTableSchema(SubRequestContext, origName);
                string countedColName = "Id";
                // The counted column is "Id", except for multi-table queries, which use the first
                // schema column whose sf_type is "id".
                if(IsMultiTable) {
                    foreach(SchemaColumn col in aggregateConfig.GetColumns()) {
                        if(PrintUtilities.IsEqual(col.GetProperty("sf_type"), "id")) {
                            countedColName = col.GetName();
                            break;
                        }
                    }
                }
                bool aggregatable = PrintUtilities.ToBoolean(aggregateConfig.GetColumn(countedColName).GetProperty("aggregatable"), false);
                // When the query contains Count() and the counted column is not marked
                // aggregatable, the response's result element is set as the repeating element
                // path.
                if(containsFunction && PrintUtilities.ContainsText(fromParse, "Count()", true) && !aggregatable) {
                    Definition.SetProperty("RepeatElementPath", "/Envelope/Body/queryResponse/result");
                }
            }

            // These properties are set on every native path, including bulk ones.
            Definition.SetProperty("batchsize", "2000");
            Definition.SetProperty("query", fromParse);
            if(!PrintUtilities.IsNullOrEmptyString(aliasMap)) {
                Definition.SetProperty("aliasmapping", aliasMap);
            }

            TableSchema col2 = SalesforceStructureUtilities.GetTableSchema(args, origName);
            // The xml compound field list is always written. The plain compound field list is
            // added only when currency conversion is in use.
            ProduceColumnCompoundFields(col2, Definition, "xmlcompoundfieldname", "xmlaggregatedfields");
            if(_hasConvertCurrency) {
                ProduceColumnCompoundFields(col2, Definition, "compoundfieldname", "aggregatedfields");
            }

            // The scan runs only when a bulk mode is on and the query is not UseTZ, join or
            // aggregate. One selected column stored as xsd:base64Binary turns off both bulk modes,
            // but usebulkv1 is left unchanged, so a SalesforceSub is still created below.
            if(!(StatementTable.UseTZ() || (!usebulk && !usebulkv2) || _isJoin || _isAggregate)) {
                foreach(IHXColumn column in Statement.GetTable().GetColumns()) {
                    if(column is HXColumn) {
                        int index = col2.IndexOf(column.GetOriginalName(), column.GetColumnName());
                        if(index > -1 && PrintUtilities.IsEqual(col2.GetColumnAt(index).GetProperty("int_DSType"), "xsd:base64Binary")) {
                            usebulk = false;
                            usebulkv2 = false;
                            break;
                        }
                    }
                }
            }

            // Bulk cursors are returned only when a bulk mode is still on and the query is neither
            // a join nor an aggregate. All other cases fall through to the SOAP query path.
            if(!((!usebulk && !usebulkv2) || _isJoin || _isAggregate)) {
                if(usebulk) {
                    Definition.SetProperty("chunksize", SubRequestContext.GetProperty("ChunkSize"));
                    Definition.SetProperty("rows@next", _next);
                    Definition.SetProperty("objectname", name);
                    Definition.SetProperty("bulkQuerySupportsChunking", string.Concat(_supportsChunking));
                    if(IsCustomObject) {
                        // For custom objects, internal-to-display name pairs from every table's
                        // schema are added to the alias mapping.
                        Definition.SetProperty("aliasmapping", AddObjectAliases(aliasMap, StatementTable.GetTables(), SubRequestContext));
                    }
                    if(StatementTable.UseTZ()) {
                        ItemList<int> defaultCols = StatementTable.GetDummyFieldIndexes();
                        // Each dummy field index is written as an indexed bulkquerydummyfields
                        // value, using the position i as the index.
                        for(int i = 0; i < defaultCols.Count(); i++) {
                            Definition.SetProperty("bulkquerydummyfields", "" + defaultCols.Get(i), i);
                        }
                    }

                    bool hasParallel = Statement.GetQuery() != null && Statement.GetQuery().GetJoins() != null && Statement.GetQuery().GetJoins().Count() > 0;
                    // Parallel processing is allowed only when the query has no joins.
                    Definition.SetProperty("allowparallel", hasParallel ? "false" : "true");

                    string dlDir = SubRequestContext.GetProperty("temporarydirectory");
                    if(PrintUtilities.IsNullOrEmptyString(dlDir)) {
                        dlDir = PrintUtilities.GetTemporaryDirectory();
                    }
                    // Every run gets its own download directory with a random suffix, under the
                    // configured temporary directory or the system one. It is created before the
                    // bulk cursor starts.
                    string dl = PrintUtilities.Combine(dlDir, "evdefen-sf-" + PrintUtilities.NextRandom());
                    Definition.SetProperty("batchdownloaddir", dl);
                    PrintUtilities.CreateDirectory(dl);

                    return new SalesforceBulkQuery();
                } else {
                    // Bulk v2 only gets the continuation value. Everything else it needs is
                    // already in Definition.
                    Definition.SetProperty("rows@next", _next);
                    return new SalesforceBulkV2Query();
                }
            } else {
                // This branch is reached for Bulk v1 requests that are joins, aggregates or
                // contain binary columns. Rows are still collected through a SalesforceSub whose
                // field list follows the statement columns in order.
                if(usebulkv1) {
                    NodeList<IHXColumn> columns = Statement.GetTable().GetColumns();
                    string[] fields = new string[columns.Count()];
                    int i = 0;
                    foreach(IHXColumn column in columns) {
                        // In joins, columns with a table alias are identified as
                        // "alias.OriginalName". All other columns use their column name.
                        if(_isJoin && !PrintUtilities.IsNullOrEmptyString(column.GetTableAlias())) {
                            fields[i] = column.GetTableAlias() + "." + column.GetOriginalName();
                        } else {
                            fields[i] = column.GetColumnName();
                        }
                        i++;
                    }
                    int batchSize = 2000;
                    // The batchsize property overrides the default of 2000, and unparsable values
                    // keep 2000.
                    if(!PrintUtilities.IsNullOrEmptyString(SubRequestContext.GetProperty("batchsize"))) {
                        batchSize = PrintUtilities.ToInteger(SubRequestContext.GetProperty("batchsize"), batchSize);
                    }
                    _sub = new SalesforceSub(Request, fields, batchSize);
                }
                // A continuation value switches to query-more, which resumes from the stored query
                // locator instead of sending the query again.
                if(_next != null) {
                    Definition.SetProperty("querylocator", _next);
                    return new SalesforceQueryMore();
                } else {
                    return new SalesforceQuery();
                }
            }
        }

        /// <summary>
        /// Builds a passthrough SOQL query against the remote system.
        /// </summary>
        /// <param name="request">Operation argument.</param>
        /// <returns>Execution cursor.</returns>
        private IExecuteCursor GetPassthroughQuery(XmlRequest request) {

            // Whether rows are wanted at all is read from the behavior flags. Schema rows are
            // written either way.
            int behavior = (int)request.Get("behavior");
            bool includesData = BehaviorUtilities.IncludesData(behavior);
            string tableName = Statement.GetQueryText();
            // isCursor is true on the first page only, and only then are schema rows emitted for
            // each column.
            bool isCursor = PrintUtilities.IsNullOrEmptyString(_next);

            //will parse out the soql into individual columns and remove the soql from the query.
            SalesforcePassThroughParse pp = new SalesforcePassThroughParse();
            SoqlProjection columns = pp.GetProjection(tableName);
            if(Logger != null) {
                Logger.Write(2, "[Salesforce] ", "Extracted projection from input SOQL.");
                Logger.Write(2, "[Salesforce] ", "Input: " + tableName);
                Logger.Write(2, "[Salesforce] ", "Output: " + columns.ToString());
            }
            CBColumnCollection columnnames = new CBColumnCollection(SubRequestContext);
            ItemList<SalesforceColumn> columnset = pp.GetMetadata(columns, columnnames);
            HXParameterCollection queryparams = (HXParameterCollection)request.Get("parameters");
            // The parsed projection and the query parameters are used to rewrite the query text
            // that is sent.
            tableName = pp.RemoveSoqlParse(tableName, columns, queryparams);
            bool isAggregate = pp.IsAggregate(columns);
            // A query whose only column is a count-all gets a single schema row named COUNT of
            // type long and the passthroughbasiccount flag. That row is written whether or not
            // this is the first page.
            if(columnset.Count() == 1 && columnset.Get(0).IsCountAll()) {
                Definition.SetProperty("passthroughbasiccount", "true");
                request.SetProperty("@isschema", "true");
                request.SetProperty("ColumnName", "COUNT");
                request.SetProperty("DataTypeName", "long");
                request.EndRow();
            } else {
                int i = 0;
                foreach(SalesforceColumn col in columnset) {
                    if(isCursor) {
                        request.SetProperty("@isschema", "true");
                        request.SetProperty("ColumnName", col.Name);
                        request.SetProperty("DataTypeName", col.TypeName);
                        if(col.Column != null) {
                            request.SetProperty("IsKey", col.Column.IsKey() ? "true" : "false");
                            request.SetProperty("IsDBGenerated", col.Column.IsDBGenerated() ? "true" : "false");
                            if(!PrintUtilities.IsNullOrEmptyString(col.Column.GetDescription())) {
                                request.SetProperty("Description", col.Column.GetDescription());
                            }
                            request.SetProperty("NumericPrecision", "" + col.Column.GetPrecision());
                            request.SetProperty("NumericScale", "" + col.Column.GetScale());
                            request.SetProperty("ColumnSize", "" + col.Column.GetLength());
                        }
                        request.EndRow();
                    }
                    // Every output column name is recorded in order under an indexed
                    // passthroughoutputcols property, on every page.
                    Definition.SetProperty("passthroughoutputcols", col.Name, i);
                    i++;
                }
            }

            // Without data the method returns null, so Execute stops after the schema rows.
            if(!includesData) {
                return null;
            } else {
                // Aggregate passthrough queries run with ArchiveMode enabled.
                if(isAggregate) {
                    Definition.SetProperty("ArchiveMode", "true");
                }
                Definition.SetProperty("query", tableName);
                Definition.SetProperty("batchsize", "2000");
                Definition.SetProperty("querypassthrough", "true");
            }

            if(PrintUtilities.IsNullOrEmptyString(_next)) {
                return new SalesforceQuery();
            } else {
                Definition.SetProperty("querylocator", this._next);
                return new SalesforceQueryMore();
            }
        }

        /// <summary>
        /// Processes a returned row.
        /// </summary>
        /// <param name="request">Row of the result.</param>
        public void SetValues(XmlProperty request) {
            // Column indexes are captured from the first returned row and renamed once, because
            // _columnIndexes is non-null afterwards. Without _multitableOriginal, each table of
            // the statement is renamed with its alias. Otherwise the original table name serves as
            // both schema and prefix.
            if((IsCustomObject || IsMultiTable) && _columnIndexes == null) {
                _columnIndexes = (ColumnIndexTable)request.GetColumnIndexes();
                if(PrintUtilities.IsNullOrEmptyString(_multitableOriginal)) {
                    foreach(TableReference table in StatementTable.GetTables()) {
                        WriteColumnsToSubInfo(_columnIndexes, SalesforceStructureUtilities.LookupTableSchema(SubRequestContext, table.GetName()), "internal", _isJoin, table.GetAlias());
                    }
                } else {
                    WriteColumnsToSubInfo(_columnIndexes, SalesforceStructureUtilities.LookupTableSchema(SubRequestContext, _multitableOriginal), "internal", _isJoin, _multitableOriginal);
                }
            }

            //convert the all-day event START and END from an instant in time in GMT to an all-day date
            if(_eventTable != null) {
                // The unprefixed field names are checked first. The alias-prefixed names of the
                // event table apply only when the unprefixed flag is not "true".
                if("true".Equals(request.GetValue("IsAllDayEvent"))) {
                    ConvertGDateTimeString(request, "StartDateTime");
                    ConvertGDateTimeString(request, "EndDateTime");
                } else {
                    if("true".Equals(request.GetValue(_eventTable.GetAlias() + ".IsAllDayEvent"))) {
                        ConvertGDateTimeString(request, _eventTable.GetAlias() + ".StartDateTime");
                        ConvertGDateTimeString(request, _eventTable.GetAlias() + ".EndDateTime");
                    }
                }
            }

            // Rows are ended directly on the request unless a SalesforceSub was set up, which then
            // takes over the row.
            if(_sub == null) {
                Request.EndRow();
            } else {
                _sub.SetValues(request);
            }

        }

        /// <summary>
        /// Renames the column indexes of a table to their column names.
        /// </summary>
        /// <param name="indexes">Column indexes of the result.</param>
        /// <param name="schema">Schema of the table.</param>
        /// <param name="property">Column property holding the returned name.</param>
        /// <param name="usePrefix">Whether the names are prefixed with the table alias.</param>
        /// <param name="name">Alias of the table.</param>
        public static void WriteColumnsToSubInfo(ColumnIndexTable indexes, TableSchema schema, string property, bool usePrefix, string name) {

            // Renames whose new key already exists are deferred to pending, so they do not collide
            // while the loop runs. They are added after the loop, and their old keys stay in
            // place.
            PropertyMap<string, int> pending = new PropertyMap<string, int>();
            string columnName;
            int index;
            foreach(SchemaColumn column in schema.GetColumns()) {
                columnName = column.GetName().ToLower();
                // The key is the optional "alias." prefix plus the column property with "/"
                // replaced by "_", all lowercased. With alias "A" and internal "Owner/Name", the
                // key is "a.owner_name". If that key is present, it is renamed to "a.ownername"
                // for a column named "OwnerName".
                string key = (usePrefix ? name + "." : "") + PrintUtilities.Substitute(column.GetProperty(property), "/", "_");
                if(!PrintUtilities.IsNullOrEmptyString(key)) {
                    key = key.ToLower();
                    if(indexes.ContainsKey(key)) {
                        index = (int)indexes.Get(key);
                        string newKey = (usePrefix ? PrintUtilities.Lower(name) + "." : "") + columnName;
                        if(!indexes.ContainsKey(newKey)) {
                            indexes.Remove(key);
                            indexes.Add(newKey, index);
                        } else {
                            pending.Add(newKey, index);
                        }
                    }
                }
            }

            KeyEnumerator keys = pending.GetKeys();
            while(keys.MoveNext()) {
                columnName = (string)keys.GetKey();
                index = pending.Get(columnName);
                indexes.Add(columnName, index);
            }
        }

        /// <summary>
        /// Adds the table alias to the existing alias list.
        /// </summary>
        /// <param name="aliasMap">String of existing aliases.</param>
        /// <param name="keys">Tables of this query.</param>
        /// <param name="parent">Context to search for the table schemas.</param>
        /// <returns>New alias string with table aliases added.</returns>
        private static string AddObjectAliases(string aliasMap, NodeList<TableReference> keys, SubRequestContext parent) {
            // The existing map gets a ";" separator appended when it is non-empty and does not
            // already end with one.
            StringBuilder write = new StringBuilder(aliasMap);

            if(write.Length > 0 && write[write.Length - 1] != ';') {
                write.Append(";");
            }

            foreach(TableReference relation in keys) {
                TableSchema info = SalesforceStructureUtilities.LookupTableSchema(parent, relation.GetName());

                SchemaColumn[] columns = info.GetColumns();
                foreach(SchemaColumn column in columns) {
                    // Columns without an internal name, or whose internal name equals the column
                    // name, add nothing.
                    if(PrintUtilities.IsNullOrEmptyString(column.GetProperty("internal")) || PrintUtilities.IsEqual(column.GetName(), column.GetProperty("internal"))) {
                        continue;
                    }
                    write.Append(column.GetProperty("internal")).Append("=").Append(column.GetName()).Append(";");
                }
            }
            // The last character is dropped. For example, "a=b;X__c=X;" becomes "a=b;X__c=X". An
            // aliasMap that ends in ";" with nothing added also loses that ";".
            string response = write.Length > 0 ? write.ToString(0, write.Length - 1) : "";

            return response;
        }

        /// <summary>
        /// Collects the distinct values of a column property into a list property.
        /// </summary>
        /// <param name="columns">Schema of the table.</param>
        /// <param name="parent">Definition to write to.</param>
        /// <param name="nameXmlMergeProperty">Column property to collect.</param>
        /// <param name="nameMergeProperty">Name of the property to set.</param>
        private static void ProduceColumnCompoundFields(TableSchema columns, XmlProperty parent, string nameXmlMergeProperty, string nameMergeProperty) {
            StringBuilder write = new StringBuilder();

            PropertyMap<string, object> hash = new PropertyMap<string, object>();
            // The map is used only for its keys. Every entry shares one placeholder value.
            object defaultValue = new object();

            foreach(SchemaColumn a in columns.GetColumns()) {
                if(PrintUtilities.IsNullOrEmptyString(a.GetProperty(nameXmlMergeProperty))) {
                    continue;
                }
                hash.Add(a.GetProperty(nameXmlMergeProperty), defaultValue);
            }

            // Keys are written with a trailing separator each, as in "A;B;", and the property is
            // set only when at least one column has the property.
            if(hash.Count() > 0) {
                KeyEnumerator copy = PrintUtilities.EnumerateKeys(hash);
                while(copy.MoveNext()) {
                    string key = (string)copy.GetKey();
                    write.Append(key).Append(";");
                }
                parent.SetProperty(nameMergeProperty, write.ToString());
            }
        }

        /// <summary>
        /// Finds the event table of the query.
        /// </summary>
        /// <returns>Event table, or null.</returns>
        private TableReference FindEventTable() {
            QueryTable table = Statement.GetTable();
            // The statement's own table is checked first, then the source behind a prefixed table
            // name, then each joined table. The first table named event wins, and null means no
            // event table.
            if(PrintUtilities.IsEqual(table.GetName(), "event")) {
                return table.GetPrimary();
            }

            if(table.GetName().StartsWith("mj1234567890")) {
                TableReference source = table.GetPrimary().GetSource();
                if(source != null && PrintUtilities.IsEqual(source.GetName(), "event")) {
                    return source;
                }
            }

            foreach(JoinClause join in table.GetJoins()) {
                if(PrintUtilities.IsEqual(join.GetTable().GetName(), "event")) {
                    return join.GetTable();
                }
            }
            return null;
        }

        /// <summary>
        /// Adds the IsAllDayEvent column when the event dates are selected.
        /// </summary>
        private void AddAllDayEventColumn() {
            TableSchema eventSchema = SalesforceStructureUtilities.GetTableSchema(Request, "event");
            int index = eventSchema.IndexOf("IsAllDayEvent", null);
            // If the event schema has no IsAllDayEvent column, or neither StartDateTime nor
            // EndDateTime is selected, _eventTable is cleared so that SetValues skips all date
            // conversion.
            if(index > -1) {
                string[] dateColumns = new string[] { "StartDateTime", "EndDateTime" };
                NodeList<IHXColumn> columns = StatementTable.GetProjection().GetColumns();
                bool found = false;
                foreach(IHXColumn col2 in columns) {
                    string name = col2.GetOriginalName();
                    if(col2 is HXColumn && PrintUtilities.IsElementOf(dateColumns, name, true)) {
                        found = true;
                        break;
                    }
                }

                if(found) {
                    // IsAllDayEvent is added to the projection, so each row carries the flag that
                    // SetValues checks.
                    StatementTable.GetProjection().GetColumns().Add(new HXColumn(_eventTable, "IsAllDayEvent"));
                } else {
                    _eventTable = null;
                }
            } else {
                _eventTable = null;
            }
        }

        /// <summary>
        /// Append a scope to a query.
        /// </summary>
        /// <param name="soql">SOQL to execute.</param>
        /// <param name="queryScope">Scope from the query.</param>
        /// <param name="filterScope">Scope from a filter property.</param>
        /// <returns>Appended query.</returns>
        private static string AppendScopeToQuery(string soql, string queryScope, string filterScope) {
            // The query scope wins over the filter scope. For example, "SELECT Id FROM Account"
            // with scope "Mine" becomes "SELECT Id FROM Account USING SCOPE Mine". Empty scope or
            // "NONE" leaves the query unchanged.
            string scope = PrintUtilities.Coalesce(queryScope, filterScope);
            if(!PrintUtilities.IsNullOrEmptyString(scope) && !PrintUtilities.IsEqual(scope, "NONE")) {
                soql = soql + " USING SCOPE " + scope;
            }
            return soql;
        }

        /// <summary>
        /// Converts the datetime to a date value.
        /// </summary>
        /// <param name="request">Row to change.</param>
        /// <param name="convertName">Name of the field to convert.</param>
        private static void ConvertGDateTimeString(XmlProperty request, string convertName) {
            string current = request.GetValue(convertName);
            if(!PrintUtilities.IsNullOrEmptyString((current))) {
                // Everything before the first 'T' is kept as the yyyy-MM-dd date part. Non-empty
                // values must contain a 'T', because IndexOf would return -1 and Substring would
                // throw.
                string adjustedDate = current.Substring(0, current.IndexOf('T'));
                request.SetProperty(convertName, BaseUtilities.ParseDate(adjustedDate, "yyyy-MM-dd", false).ToString());
            }
        }

        /// <summary>
        /// Identify specific query errors and raise a clearer error.
        /// </summary>
        /// <param name="message">Error message to check.</param>
        private void ErrorHandeling(string message) {
            // This method only ever throws. When it returns normally, no known pattern matched and
            // the caller deals with the original exception.
            int index = message.IndexOf("[sf:MALFORMED_QUERY]");
            int index2 = message.IndexOf("[sf:EXTERNAL_OBJECT_UNSUPPORTED_EXCEPTION]");
            if(index >= 0) {
                int index3 = message.IndexOf("column is required");
                if(index3 >= 0) {
                    string errorMessage = StringUtilities.Substring(message, index3);
                    // The required column list is cut from just after the first '[' to the index
                    // of the first ']' in the text that starts at "column is required".
                    errorMessage = StringUtilities.Substring(errorMessage, errorMessage.IndexOf("[") + 1, errorMessage.IndexOf("]"));
                    throw new HXValidationException("500", PrintUtilities.SpaceAfter(errorMessage, ","));
                } else if(PrintUtilities.ContainsText(message, "Implementation restriction: When querying the Vote object, you must filter using the following syntax", true)) {
                    throw new HXValidationException("500", new string[] { "ParentId", "ParentType", "Id" });
                }
            } else if(index2 >= 0) {
                index = message.IndexOf("Where clauses should contain");
                if(index >= 0) {
                    // The offset 29 skips the 28 characters of "Where clauses should contain" plus
                    // the character that follows.
                    string errorMessage = StringUtilities.Substring(message, index + 29, message.Length - 2);
                    throw new HXValidationException("500", PrintUtilities.SpaceAfter(errorMessage, ","));
                } else {
                    index = message.IndexOf("The WHERE clause must contain a ");
                    if(index >= 0) {
                        // The offset 32 is the length of "The WHERE clause must contain a ". The
                        // text then runs up to where "field expression" begins.
                        string errorMessage = StringUtilities.Substring(message, index + 32, message.IndexOf("field expression"));
                        throw new HXValidationException("500", PrintUtilities.SpaceAfter(errorMessage, ","));
                    }
                }
            }
        }
    }
}
