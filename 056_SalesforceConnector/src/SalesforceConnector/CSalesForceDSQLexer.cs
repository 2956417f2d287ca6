/*
 * Turns parsed write and DDL statements, plus indexed upload inputs, into requests for a remote
 * records service and writes the outcomes back to the execution context. RowWriteOperation builds
 * insert or upsert options for one row and either hands them to a bulk or DML path or runs the
 * action itself, collecting result rows through its own CollectResult callback.
 * BulkInsertOperation groups order-item inserts by order key, posts one JSON order document per
 * group, and tags each statement's result with its execution order so bulk results can be sorted
 * back to input order. CustomFieldDdlOperation builds metadata SOAP bodies for creating, altering
 * and dropping custom fields, and runs more than ten fields as nested batches of at most ten. The
 * two upload operations collect files per input index, upload each one, and write a single XML
 * batch to "XMLBatchContent". Every entry method calls Initialize first, before it reads the
 * inherited fields such as query, requestOptions, connection and context.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace SalesforceConnector {
    /// <summary>
    /// Single-row insert or upsert; the instance is passed as the progress sink of the action it
    /// runs, so rows reported by the runner reach CollectResult while the NM call is in progress.
    /// </summary>
    internal class RowWriteOperation : SalesforceCommand, IOperation, IQueryProgress {

        /// <summary>
        /// Picks the action, fills requestOptions with the object name, key column and "new:" field
        /// values, then runs exactly one of three paths: bulk, DML, or the query runner. Results
        /// come from ReadSoapResults for DML and from WriteRowResult for the other two paths.
        /// </summary>
        public void ExecuteRowWrite(IExecutionContext executionContext) {
            Initialize(executionContext);

            // Stays an add unless one of the two upsert branches below replaces it.
            string action = "salesforceAddRow";

            IQueryObject queryObject = query.i();
            EntityDefinition entity = queryObject.PN();
            string tableName = entity.U();

            // When the yA test on the table name and "OrderItemsRest" holds, the whole write is
            // handed to BulkInsertOperation with the same requestOptions and nothing else in this
            // method runs.
            if (SafeStringUtil.yA(tableName, "OrderItemsRest")) {
                executionContext.sC(new BulkInsertOperation(), requestOptions);
            } else {
                string externalIdColumn = null;

                requestOptions["objectname"] = SalesforceCommand.ResolveConceptualName(useFriendlyNames, connection, tableName);

                bool isUpsert = false;

                // Lookups into this map use lower-case keys, such as "externalidcolumn",
                // "polymorphicfieldtype" and each column's lowered name.
                ConnectorTypeMap<string, string> fieldValues = BuildFieldMap(queryObject);
                externalIdColumn = fieldValues.U("externalidcolumn");

                string polymorphicFieldType = fieldValues.U("polymorphicfieldtype");

                // In this branch the statement names its own key column, which is translated to
                // its internal name. Otherwise an upsert can still come from queryBuilder.K(),
                // keyed on the literal column "id".
                if (!SafeStringUtil.Pd(externalIdColumn) && SafeStringUtil.Pd(polymorphicFieldType)) {
                    requestOptions["externalidcolumn"] = SalesforceCommand.ResolveInternalName(useFriendlyNames, connection, tableName, externalIdColumn);
                    action = "salesforceUpsertRow";
                    isUpsert = true;
                } else {
                    if (queryBuilder.K()) {
                        externalIdColumn = "id";
                        requestOptions["externalidcolumn"] = externalIdColumn;
                        action = "salesforceUpsertRow";
                        isUpsert = true;
                    }
                }

                // Only one of bulk or DML is tried, chosen by the "usebulkapi" connection setting.
                // When the chosen path does not report the row as handled, the method builds the
                // field options itself.
                bool bulkHandled = false;
                bool dmlHandled = false;
                bool useBulkApi = SafeStringUtil.yH(connection.sG("usebulkapi"), false);

                if (useBulkApi) {
                    bulkHandled = ExecuteBulkQuery(this);
                } else {
                    dmlHandled = ExecuteDml(action, this);
                }

                if (!(bulkHandled || dmlHandled)) {
                    // Columns come from metadata, so a statement value whose column is not in this
                    // list is never sent.
                    ColumnDescriptor[] columns = MetadataHelper.XP(executionContext, tableName).XY();

                    foreach (ColumnDescriptor column in columns) {
                        string columnName = column.Q();
                        string lowerName = columnName.ToLower();

                        // A column is sent when it is not the pseudo column "externalidcolumn",
                        // jO() is false and its "iscreateable" property passes yH. In an upsert
                        // the key column is also sent regardless of those tests, matched without
                        // regard to case because both sides are lowered.
                        if ((!lowerName.Equals("externalidcolumn") && !column.jO() && SafeStringUtil.yH(column.FM("iscreateable"), true))
                            || (isUpsert && externalIdColumn.ToLower().Equals(lowerName))) {
                            // A column with no entry in the map gives null here and is left out of
                            // the request entirely.
                            string value = fieldValues.U(lowerName);

                            if (value != null) {
                                string fieldLabel = columnName;
                                fieldLabel = SalesforceCommand.GetFieldLabel(useFriendlyNames, column, fieldLabel);

                                if (!SafeStringUtil.Pd(value)) {
                                    value = SalesforceCommand.FormatTimeValue(column, value, null);
                                }

                                // The option key uses the label from GetFieldLabel, so with
                                // friendly names on, the label decides the "new:" key rather than
                                // the raw column name.
                                requestOptions["new:" + fieldLabel] = value;

                                // Only upserts add the extra "null:<label>" flag, and only when
                                // the value is an empty string after the formatting step above;
                                // inserts send the empty "new:" value alone.
                                if (isUpsert &&
                                    value != null &&
                                    (value.Equals(""))) {
                                    requestOptions["null:" + fieldLabel] = "true";
                                }
                            }
                        }
                    }

                    // These two run after the column loop and before "connectionobject" is set, so
                    // the options are complete when the runner receives them.
                    WriteNewFieldValues();
                    WritePolymorphicFields();

                    requestOptions["connectionobject"] = GetConnectionObjectName();

                    // CollectResult appends every reported row, and WriteRowResult reads only
                    // index 0, so rows left from an earlier call would be mistaken for this call's
                    // result.
                    resultRows.Clear();
                    ((IQueryRunner)executionContext).NM(SalesforceCommand.g(action), requestOptions, this);
                }

                if (dmlHandled) {
                    ReadSoapResults(resultRows, action);
                } else {
                    WriteRowResult(resultRows);
                }
            }
        }

        public string GetSuffix() {
            string suffix = null;
            return suffix;
        }

        /// <summary>
        /// Runner callback: each reported result is cast to IResultSource, and the row it yields is
        /// appended in arrival order.
        /// </summary>
        public void CollectResult(IOptionBag result) {
            IResultRow row = ((IResultSource)result).a();
            resultRows.Add(row);
        }

        private void WriteRowResult(ResultList rows) {
            if (rows.j() > 0) {
                IResultRow row = (IResultRow)rows.GG(0);

                if (SafeStringUtil.yH(row.L("success"), false)) {
                    context.su("@affectedrows", "1");
                    context.IM();

                    context.su("id", row.L("id"));
                    context.IM();
                } else {
                    context.su("@affectedrows", "0");
                    context.IM();
                }
            }
        }
    }

    //bulk insert on order_item doesn't support upserts.
    internal class BulkInsertOperation : SalesforceCommand, IOperation, IResponseHandler {
        /// <summary>
        /// Groups the statements by order key, builds and posts one JSON order per group, then
        /// outputs the results. Example: statements with keys A, B, A get execution orders 1, 2, 3;
        /// groups A:[1,3] and B:[2] are posted in first-seen order, so executionOrders becomes
        /// [1,3,2]. Bulk mode then sorts the results back to 1, 2, 3.
        /// </summary>
        public void ExecuteBulkInsert(IExecutionContext executionContext) {
            Initialize(executionContext);

            // The order endpoint comes from the yi call on ServerUrl, the pattern "/services/.*"
            // and the commerce order path built with the ApiVersion setting, or "56.0" when yi
            // falls back to it.
            string apiVersion = SafeStringUtil.yi(this.connection.sG("ApiVersion"), "56.0");
            string orderUrl = SafeStringUtil.yi(this.requestOptions.Gk("ServerUrl"), "/services/.*", "/services/data/v" + apiVersion + "/commerce/sale/order");

            IQueryObject queryObject = query.i();
            string tableName = queryObject.b();
            ColumnListBuilder columnList = MetadataHelper.Xe(this.connection, tableName);

            // isBulk decides whether statements are read from a source row set or are just the
            // single parsed statement.
            bool isBulk = MetadataHelper.yi(query.i());

            ItemList<IQueryObject> statements = GetInsertStatements(this.query, isBulk);
            ConnectorTypeMap<string, ItemList<IQueryObject>> statementsByOrder = new ConnectorTypeMap<string, ItemList<IQueryObject>>();
            ResultList<string> orderKeys = new ResultList<string>();

            ConnectorTypeMap<IQueryObject, int> executionOrderByStatement = new ConnectorTypeMap<IQueryObject, int>();
            int executionOrder = 1;

            foreach (IQueryObject statement in statements) {
                // The order key is built from the statement's OrderId and OrderExternalId values.
                // Bulk mode rejects a statement without one; single mode puts it under the key
                // "1", so its one statement forms one group.
                string orderKey = SafeStringUtil.yi(MetadataHelper.XN(statement.PB(), "OrderId"), MetadataHelper.XN(statement.PB(), "OrderExternalId"));
                if (isBulk) {
                    if (SafeStringUtil.Pd(orderKey)) {
                        throw ErrorMessages.CreateException("", "One of OrderId or OrderExternalId must be specified when executing BULK INSERT statements. It is used to group order items.");
                    }
                } else {
                    if (SafeStringUtil.Pd(orderKey)) {
                        orderKey = "1";
                    }
                }

                // orderKeys records each key once in first-seen order and drives the request loop
                // below, so the posting order never depends on how the map orders its keys.
                if (!statementsByOrder.ContainsKey(orderKey)) {
                    orderKeys.Add(orderKey);
                }

                ItemList<IQueryObject> orderStatements = statementsByOrder.U(orderKey);

                if (orderStatements == null) {
                    orderStatements = new ItemList<IQueryObject>();
                }

                orderStatements.Add(statement);
                statementsByOrder[orderKey] = orderStatements;
                // Execution orders count from 1 in input order across all groups; they tag results
                // and later sort them.
                executionOrderByStatement[statement] = executionOrder++;
            }

            foreach (string orderKey in orderKeys) {
                // Held in a field so that result rows added during this group's request, whether
                // successes or failures, are tagged with this group's key.
                this.orderExternalId = orderKey;

                JsonDocument json = new JsonDocument();

                ItemList<IQueryObject> orderStatements = statementsByOrder.U(orderKey);
                for (int index = 0; index < orderStatements.Pk(); index++) {
                    IQueryObject statement = orderStatements[index];
                    // Appended in the same group order in which results consume them through
                    // resultIndex, so the nth result of the run gets the nth entry.
                    executionOrders.Add(executionOrderByStatement.U(statement));
                    EnumerableList<FieldDescriptor> fields = statement.PB();

                    foreach (FieldDescriptor field in fields) {
                        string fieldName = field.j();

                        ColumnDescriptor column = MetadataHelper.Xg(fieldName, columnList);
                        // Key and routing fields are never sent as item fields, and neither are
                        // columns where jO() holds or whose "other:IsCreateable" property fails
                        // yH.
                        if (SafeStringUtil.yA(fieldName, "ExternalIdColumn") ||
                            SafeStringUtil.yA(fieldName, "OrderId") ||
                            SafeStringUtil.yA(fieldName, "OrderExternalId") ||
                            column.jO() ||
                            !SafeStringUtil.yH(column.FM("other:IsCreateable"), true)) {
                            continue;
                        }

                        // Columns with the "isOrderColumn" property are written on the order
                        // itself under their internal name; all other fields go on the OrderItem
                        // at this statement's position in the group.
                        bool isOrderColumn = SafeStringUtil.yH(column.FM("isOrderColumn"), false);

                        fieldName = isOrderColumn ? GetInternalName(column) : fieldName;

                        string value = null;

                        // When field.PP() holds, the value is an empty string; otherwise it is
                        // read from Pl() only when Pl() exists and Pu() holds, and stays null in
                        // every other case.
                        if (field.PP()) {
                            value = "";
                        } else {
                            if (field.Pl() != null && field.Pl().Pu()) {
                                value = field.Pl().PX().S("");
                            }
                        }

                        if (!SafeStringUtil.Pd(value)) {
                            // Formatting uses the "HH:mm" time pattern, applied only when value
                            // passes the negated Pd check.
                            value = SalesforceCommand.FormatFieldValue(column, value, "HH:mm", null);
                        }

                        if (isOrderColumn) {
                            // The type attribute is rewritten on every field with the same value,
                            // which is harmless. Item paths use the in-group index, so for group
                            // A:[1,3] the two items land at records[0] and records[1].
                            json.n("/json/order[0]/attributes/type", "Order", JsonPathKeys<JsonPathOption>.A);
                            json.n("/json/order[0]/" + fieldName, value, MetadataHelper.XL(column.b(), JsonPathKeys<JsonPathOption>.A));
                        } else {
                            json.n("/json/order[0]/OrderItems/records[" + index + "]/attributes/type", "OrderItem", JsonPathKeys<JsonPathOption>.A);
                            json.n("/json/order[0]/OrderItems/records[" + index + "]/" + fieldName, value, MetadataHelper.XL(column.b(), JsonPathKeys<JsonPathOption>.A));
                        }
                    }
                }

                // One POST per group; the statement count is passed so that a failed group can
                // still produce one result row per statement.
                SendOrderRequest(executionContext, isBulk, orderStatements.Pk(), orderUrl, json.ToString());
            }

            // Bulk output sorts results back to input order and adds OrderId and OrderExternalId
            // columns. Single mode writes affected rows through qtV.n and then the Id from the
            // first result.
            if (isBulk) {
                SortResults();

                MetadataHelper.rL(new ColumnDescriptor[] { new ColumnDescriptor("OrderId", 16, 255), new ColumnDescriptor("OrderExternalId", 16, 255) }, ((ConfigProvider)this.connection).Vw(), this.results);
            } else {
                qtV.n(executionContext, 1);

                //There should be only one row.
                executionContext.su("Id", this.results[0].Gk("Id"));
                executionContext.IM();
            }
        }

        /// <summary>
        /// Each call builds one success row, taking the next execution order through resultIndex.
        /// The Id and OrderId come from the response, and OrderExternalId comes from the group
        /// being sent.
        /// </summary>
        public void AddOrderItemResult(IExecutionContext executionContext) {
            IOptionBag response = executionContext.IN();

            IOptionBag result = executionContext.Ih();

            result.Ts("Success", "true");
            result.Ts("ExecutionOrder", SafeStringUtil.PV(executionOrders[this.resultIndex++]));
            result.Ts("Id", response.Gk("Id"));
            result.Ts("OrderId", response.Gk("OrderId"));
            result.Ts("OrderExternalId", this.orderExternalId);

            this.results.Add(result);
        }

        public string GetSuffix() {
            string suffix = null;
            return suffix;
        }

        /// <summary>
        /// Posts one JSON order document. The reader maps order record Ids to "OrderId" and nested
        /// item Ids to "Id", and this instance is registered with it through reader.n. Errors come
        /// either thrown as ConfigurationError or read from the errorCode and message paths of the
        /// response.
        /// </summary>
        private void SendOrderRequest(IExecutionContext executionContext, bool isBulk, int statementCount, string url, string body) {
            HttpRequest request = new HttpRequest(this.requestOptions);
            request.XN(url);
            // The authorization value is "Bearer " followed by the SessionId option; both Ib and m
            // receive "application/json".
            request.II("Bearer " + this.requestOptions.Gk("SessionId"));
            request.Ib("application/json");
            request.m("application/json");

            ConnectorTypeMap<string, string[]> errorPaths = new ConnectorTypeMap<string, string[]>() {
                {"errorcodepath", new[] { "/json/errorCode" }},
                {"errormessagepath", new[] { "/json/message" }}
            };

            ErrorPathConfig errorConfig = new ErrorPathConfig(errorPaths);

            JsonReader reader = new JsonReader(executionContext);

            // Both the order records and their nested OrderItems records are read, so every item
            // in the response can produce a result.
            ItemList<string> recordPaths = new ItemList<string>();
            recordPaths.Add("/json/records");
            recordPaths.Add("/json/records/OrderItems/records");

            ColumnDictionary columnPaths = new ColumnDictionary();
            columnPaths.d("/json/records/Id", "OrderId");
            columnPaths.d("/json/records/OrderItems/records/Id", "Id");

            reader.hF(columnPaths);
            reader.hl(recordPaths);

            reader.n(this);
            reader.c(errorConfig);

            ConfigurationError error = null;
            try {
                BulkHttpRequest httpRequest = new BulkHttpRequest(request, reader, SalesforceCommand.GetDecoderReplacement(executionContext));
                httpRequest.WriteBody(body);
                httpRequest.Post();
            } catch (ConfigurationError ex) {
                error = ex;
            }

            // An error read from the response body through errorConfig takes precedence over one
            // that was thrown.
            error = (errorConfig.g() != null) ? errorConfig.g() : error;

            if (error != null) {
                // In bulk mode a failed group becomes one failure row per statement, each taking
                // its own execution order, so the later sort still sees every statement and the
                // remaining groups are still sent. Single mode rethrows the error.
                if (isBulk) {
                    string errorMessage = SafeStringUtil.qP(error);

                    for (int index = 0; index < statementCount; index++) {
                        IOptionBag result = executionContext.Ih();

                        result.Ts("Success", "false");
                        result.Ts("ErrorMessage", errorMessage);
                        result.Ts("ExecutionOrder", SafeStringUtil.PV(executionOrders[this.resultIndex++]));
                        result.Ts("OrderExternalId", this.orderExternalId);

                        this.results.Add(result);
                    }
                } else {
                    throw error;
                }
            }
        }
        /// <summary>
        /// Bulk mode expands the source rows into statements; otherwise the list holds only the one
        /// parsed statement.
        /// </summary>
        private ItemList<IQueryObject> GetInsertStatements(ExecutionResult executionResult, bool isBulk) {
            ItemList<IQueryObject> statements = new ItemList<IQueryObject>();

            if (isBulk) {
                statements = ReadInsertStatements(executionResult);
            } else {
                statements.Add(executionResult.i());
            }

            return statements;
        }

        /// <summary>
        /// Reads the rows of the source named by the statement and turns each one into a parsed
        /// INSERT. When the Pd test on the source name holds, no rows are read and an empty list
        /// results, so no requests are sent. A failure while opening the source is rethrown as
        /// SalesforceJobException.
        /// </summary>
        private ItemList<IQueryObject> ReadInsertStatements(ExecutionResult executionResult) {
            ItemList<IQueryObject> statements = new ItemList<IQueryObject>();

            IQueryObject source = executionResult.d().H();
            string sourceName = source.b();

            IBulkRowSet rows;
            try {
                rows = SafeStringUtil.Pd(sourceName) ? null : ((ConfigProvider)connection).Vw().O(new EntityDefinition(sourceName));
            } catch (Exception ex) {
                throw new SalesforceJobException(ExceptionFormatter.U(ex));
            }

            if (rows != null) {
                BulkRowsBase rowReader = new BulkRowsBase(rows, executionResult, connection);

                // Columns are included per row only when Vr holds for that row's value, so two
                // rows can produce INSERTs with different column lists.
                while (rows.us()) {
                    ItemList<ColumnDescriptor> columns = new ItemList<ColumnDescriptor>();
                    ItemList<string> values = new ItemList<string>();

                    for (int index = 0; index < rowReader.o.Length; index++) {
                        if (rows.Vr(rows.VD(rowReader.o[index]))) {
                            string value = rows.Vq(rows.VD(rowReader.o[index]));
                            columns.Add(rowReader.dtw[index]);
                            values.Add(value);
                        }
                    }

                    statements.Add(BuildInsertStatement(columns, values));
                }
            }

            return statements;
        }

        /// <summary>
        /// Builds INSERT INTO OrderItemsREST text and parses it back through ExecutionResult.S, so
        /// bulk rows follow the same parsed-statement path as a single INSERT. Columns and values
        /// pair by index. Each value is quoted with inner single quotes doubled, so O'Brien becomes
        /// 'O''Brien', and a null value becomes '' through the "" + concatenation.
        /// </summary>
        private IQueryObject BuildInsertStatement(ItemList<ColumnDescriptor> columns, ItemList<string> values) {
            QueryTextBuilder sql = new QueryTextBuilder("INSERT INTO OrderItemsREST (");

            for (int index = 0; index < columns.Pk(); index++) {
                if (index != 0) {
                    sql.GD(",");
                }
                sql.GD(columns[index].Q());
            }

            sql.GD(") VALUES(");

            for (int index = 0; index < values.Pk(); index++) {
                if (index != 0) {
                    sql.GD(",");
                }
                sql.GD("'" + ("" + values[index]).Replace("'", "''") + "'");
            }

            sql.GD(")");

            IQueryObject statement = ExecutionResult.S(sql.ToString()).i();

            return statement;
        }

        /// <summary>
        /// Restores input order after the groups have been posted in group order.
        /// </summary>
        private void SortResults() {
            ExecutionOrderComparer comparer = new ExecutionOrderComparer();
            this.results.Sort(comparer);
        }

        private sealed class ExecutionOrderComparer : IComparer {
            /// <summary>
            /// Compares the numeric "ExecutionOrder" values; subtraction cannot overflow here
            /// because the orders are small positive counters.
            /// </summary>
            public int Compare(Object first, Object second) {
                try {
                    int firstOrder = Int32.Parse(((IOptionBag)first).Gk("ExecutionOrder"));
                    int secondOrder = Int32.Parse(((IOptionBag)second).Gk("ExecutionOrder"));
                    return (firstOrder - secondOrder);
                } catch (ConfigurationError) { return 0; }
            }
        }

        /// <summary>
        /// Position in executionOrders, shared across all groups and advanced by both the success
        /// and the failure paths.
        /// </summary>
        private int resultIndex = 0;
        private string orderExternalId = "";
        /// <summary>
        /// Per-statement result rows for the whole run, written out only after the last group.
        /// </summary>
        private readonly ResultList<IOptionBag> results = new ResultList<IOptionBag>();
        private readonly ItemList<int> executionOrders = new ItemList<int>();
    }

    internal class CustomFieldDdlOperation : SalesforceCommand, IOperation, IQueryProgress {
        /// <summary>
        /// Builds one metadata SOAP call for create, alter or drop, plus a follow-up profile update
        /// when the create step names profile fields. Only table targets are accepted, and any
        /// other target raises error "300".
        /// </summary>
        public void ExecuteDdl(IExecutionContext executionContext) {
            Initialize(executionContext);

            if (this.query.W() != DmlAction.Table) {
                throw ErrorMessages.CreateException("300", "Only Tables can be used as DDL targets.");
            }

            QueryTextBuilder soapBody = new QueryTextBuilder();

            IQueryObject queryObject = query.i();
            string tableName = queryObject.b();
            string objectName = SalesforceCommand.ResolveConceptualName(useFriendlyNames, connection, tableName).ToLower();

            EnumerableList<ICustomFieldDefinition> fields = queryBuilder.LL();

            // More than ten fields are split into batches of ten, each run as a nested operation.
            // Example: 23 fields flush at indices 10 and 20, giving batches of 10, 10 and 3.
            // Exactly ten fields take the single-call path.
            if (fields.U() > 10) {
                EnumerableList<ICustomFieldDefinition> batch = new EnumerableList<ICustomFieldDefinition>();

                for (int index = 0; index < fields.U(); ++index) {
                    if (index % 10 == 0 && index > 0) {
                        ExecuteFieldBatch(queryObject, batch);
                        batch = new EnumerableList<ICustomFieldDefinition>();
                    }
                    batch.Add(fields[index]);
                }
                ExecuteFieldBatch(queryObject, batch);
                return;
            }

            DdlAction action = queryBuilder.Lm();

            ItemList<string> profileFields = new ItemList<string>();

            ColumnListBuilder columnList = null;

            if (action == DdlAction.Create) {
                // BuildCreateMetadataXml can add names to profileFields, and a non-empty list
                // triggers the second update call below.
                soapBody.GD(BuildCreateMetadataXml(fields, objectName, profileFields));
                requestOptions["method"] = "create";
            } else if (action == DdlAction.Alter) {
                // The column list is loaded only for friendly names; otherwise ResolveFieldName
                // receives null.
                if (useFriendlyNames) {
                    columnList = MetadataHelper.Xe(connection, tableName);
                }

                soapBody.GD("<update xmlns=\"http://soap.sforce.com/2006/04/metadata\">");
                soapBody.GD("<UpdateMetadata>");

                foreach (ICustomFieldDefinition field in fields) {
                    soapBody.GD("<metadata xsi:type=\"CustomField\">");
                    string fullName = objectName + "." + SalesforceCommand.ResolveFieldName(useFriendlyNames, columnList, field.elm);
                    AppendCustomFieldXml(fullName, field, soapBody);
                    soapBody.GD("</metadata>");
                }

                soapBody.GD("</UpdateMetadata>");
                soapBody.GD("</update>");
                requestOptions["method"] = "update";
            } else if (action == DdlAction.Drop) {
                if (useFriendlyNames) {
                    columnList = MetadataHelper.Xe(connection, tableName);
                }

                soapBody.GD("<deleteMetadata xmlns=\"http://soap.sforce.com/2006/04/metadata\">");
                soapBody.GD("<type>CustomField</type>");
                foreach (ICustomFieldDefinition field in fields) {
                    // Drop lower-cases the full field name, while alter uses the resolved name as
                    // it stands.
                    string fullName = objectName + "." + SalesforceCommand.ResolveFieldName(useFriendlyNames, columnList, field.elm).ToLower();
                    soapBody.GD("<fullName>" + fullName + "</fullName>");
                }

                soapBody.GD("</deleteMetadata>");
                requestOptions["method"] = "delete";
            }
            // An action other than the three above leaves the body empty and "method" at whatever
            // value it already held.
            requestOptions["soapbody"] = soapBody.ToString();

            // Results of the metadata command are passed to this instance, and HandleResult
            // ignores them.
            executionContext.NM(new MetadataCommand(), requestOptions, this);

            if (profileFields.Pk() > 0) {
                // Runs after the create call, so the profile update refers to fields the first
                // call created.
                requestOptions["method"] = "update";
                requestOptions["soapbody"] = BuildUpdateProfileXml(profileFields);
                executionContext.NM(new MetadataCommand(), requestOptions, this);
            }
        }

        /// <summary>
        /// Replaces the statement's field list with the batch through the FilteredQuery cast,
        /// stores it as the context's "query", and runs a new CustomFieldDdlOperation with the same
        /// requestOptions. Batches hold at most ten fields, the size the splitting branch passes
        /// through without splitting again.
        /// </summary>
        private void ExecuteFieldBatch(IQueryObject queryObject, EnumerableList<ICustomFieldDefinition> batch) {
            try {
                ((FilteredQuery)queryObject).y().U(batch);

                ExecutionResult batchQuery = new ExecutionResult(queryObject);

                context.sP("query", batchQuery);

                context.sC(new CustomFieldDdlOperation(), requestOptions);
            } catch (ConfigurationError ex) {
                // When "ContinueOnAlterException" passes yH, a failed batch is skipped and later
                // batches still run; otherwise the error stops all remaining batches.
                bool continueOnError = SafeStringUtil.yH(connection.sG("ContinueOnAlterException"), false);

                if (!continueOnError) {
                    throw ex;
                }
            }
        }

        public void HandleResult(IOptionBag result) {

        }

        public string GetSuffix() {
            string suffix = "";
            return suffix;
        }
    }

    internal class AttachmentBatchOperation : SalesforceCommand, IOperation {
        /// <summary>
        /// The four fields fill one sObject in the batch XML. TrySetField returns false, leaving
        /// the field unchanged, for an unknown field name or for a value that the Pd test rejects.
        /// </summary>
        private class AttachmentRecord { //sObject
            public string Name = "";
            public string ParentId = "";
            public string Body = "";
            public string ContentType = "";
            public bool TrySetField(string fieldName, string value) {
                if (Matches(fieldName, "name")) {
                    if (!SafeStringUtil.Pd(value)) {
                        Name = value;
                        return true;
                    }
                } else if (Matches(fieldName, "parentid")) {
                    if (!SafeStringUtil.Pd(value)) {
                        ParentId = value;
                        return true;
                    }
                } else if (Matches(fieldName, "body")) {
                    if (!SafeStringUtil.Pd(value)) {
                        Body = value;
                        return true;
                    }
                } else if (Matches(fieldName, "contenttype")) {
                    if (!SafeStringUtil.Pd(value)) {
                        ContentType = value;
                        return true;
                    }
                }
                return false;
            }
            private bool Matches(string fieldName, string expected) {
                bool matches = SafeStringUtil.yA(fieldName, expected);
                return matches;
            }
        }

        /// <summary>
        /// Writes one sObjects element per record, in order; the Contenttype element is written
        /// only when ContentType passes the negated Pd check. Values are inserted into the XML text
        /// as given.
        /// </summary>
        private string BuildBatchXml(ItemList<AttachmentRecord> records) {
            QueryTextBuilder xml = new QueryTextBuilder();
            foreach (AttachmentRecord record in records) {
                xml.GD("<sObjects xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance' xsi:type='ns:Attachment' xmlns:ns='http://www.force.com/2009/06/asyncapi/dataload'>");
                xml.GD("<ns:Name>" + record.Name + "</ns:Name>");
                xml.GD("<ns:Body>" + record.Body + "</ns:Body>");
                xml.GD("<ns:Parentid>" + record.ParentId + "</ns:Parentid>");
                if (!SafeStringUtil.Pd(record.ContentType)) {
                    xml.GD("<ns:Contenttype>" + record.ContentType + "</ns:Contenttype>");
                }
                xml.GD("</sObjects>");
            }

            string batchXml = xml.ToString();
            return batchXml;
        }

        /// <summary>
        /// Loops over input indexes from 0 while "ObjectId" at that index passes the negated Pd
        /// check. Each index names either a folder or one file, each file is sent through
        /// AttachmentUploader, and the returned name, parent, body and content type fill one
        /// record. All records end up in one XML batch.
        /// </summary>
        public void ExecuteAttachmentUpload(IExecutionContext executionContext) {
            Initialize(executionContext);

            int index = 0;

            // This collects all the files that are uploaded to SFDC.
            ItemList<AttachmentRecord> records = new ItemList<AttachmentRecord>();

            while (!SafeStringUtil.Pd(executionContext.sV("ObjectId", index))) {
                string folderPath = executionContext.sV("FolderPath", index);
                // Both folder and full path at one index is an error, as is the case where base64
                // data, folder path and full path all fail the negated Pd check.
                if (!(SafeStringUtil.Pd(folderPath)) && !(SafeStringUtil.Pd(executionContext.sV("FullPath", index)))) {
                    throw new SalesforceJobException("Please specify either a folderpath or fullpath and not both for object with index [" + index + "].");
                } else if (SafeStringUtil.Pd(executionContext.sV("base64data", index)) && SafeStringUtil.Pd(folderPath) && SafeStringUtil.Pd(executionContext.sV("FullPath", index))) {
                    throw new SalesforceJobException("Please specify either a folderpath or fullpath for object with index [" + index + "].");
                }
                // One option bag serves every file of this index; FileName and FullPath are
                // overwritten for each file.
                IOptionBag fileOptions = executionContext.Ih();

                fileOptions.Ts("ObjectId", executionContext.sV("ObjectId", index));

                fileOptions.Ts("Base64Data", executionContext.sV("Base64Data", index));
                fileOptions.Ts("isBatchUpload", "true");

                // The list is created fresh for each index, so files from an earlier index are not
                // uploaded again.
                ItemList<string[]> files = new ItemList<string[]>();
                if (!(SafeStringUtil.Pd(folderPath))) {
                    files = ListFilesInFolder(folderPath);
                } else {
                    ItemList<string[]> target = files;
                    string[] file = new string[2];

                    file[0] = executionContext.sV("FileName", index);

                    file[1] = executionContext.sV("FullPath", index);
                    target.Add(file);
                }
                for (int fileIndex = 0; fileIndex < files.Pk(); fileIndex++) {
                    AttachmentRecord record = new AttachmentRecord();

                    fileOptions.Ts("FileName", files[fileIndex][0]);
                    fileOptions.Ts("FullPath", files[fileIndex][1]);

                    IOptionBag[] uploaded = executionContext.sF(new AttachmentUploader(), fileOptions);

                    // The && chain stops at the first field TrySetField rejects, and any rejection
                    // aborts the whole batch with an exception.
                    bool isComplete = record.TrySetField("name", uploaded[0].Gk("Filename"))
                                        && record.TrySetField("parentid", uploaded[0].Gk("ObjectId"))
                                        && record.TrySetField("body", uploaded[0].Gk("Body"))
                                        && record.TrySetField("contenttype", uploaded[0].Gk("ContentType"));
                    if (!isComplete) {
                        throw new SalesforceJobException("There was an error reading your request, make sure there an no empty files in the request.");
                    }
                    records.Add(record);
                }
                index++;
            }

            string batchXml = BuildBatchXml(records);

            executionContext.su("XMLBatchContent", batchXml);
            executionContext.IM();
        }

        /// <summary>
        /// Returns [name, full path] pairs for the folder's entries where XK holds, joining the
        /// folder path and entry with a backslash. The folder must pass the Xg check or an
        /// exception is thrown.
        /// </summary>
        public static ItemList<string[]> ListFilesInFolder(string folderPath) {
            ItemList<string[]> files = new ItemList<string[]>();

            FileReader folder = new FileReader(folderPath);
            if (!folder.Xg()) {
                throw new SalesforceJobException("Unable list the files inside the folder, please make sure FolderPath references a directory.");
            }

            string[] entries = folder.XR();
            foreach (string entry in entries) {
                FileReader file = new FileReader(folder.Xi() + "\\" + entry);
                if (file.XK()) {
                    files.Add(new[] { file.g(), file.Xi() });
                }
            }

            return files;
        }

        /// <summary>
        /// Maps a file extension to a MIME type, ignoring case because the extension is lowered.
        /// Any extension not listed, such as "zip", keeps "text/plain".
        /// </summary>
        public static string GetMimeType(string fileName) {
            string extension = ColumnPathHelper.d(fileName, fileName.LastIndexOf('.') + 1, fileName.Length).ToLower();
            string mimeType = "text/plain";

            if (!SafeStringUtil.Pd(extension)) {
                if (extension.ToLower().Equals("xls")) {
                    mimeType = "application/vnd.ms-excel";
                } else if (extension.ToLower().Equals("xlsx")) {
                    mimeType = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet";
                } else if (extension.ToLower().Equals("txt")) {
                    mimeType = "text/plain";
                } else if (extension.ToLower().Equals("doc")) {
                    mimeType = "application/msword";
                } else if (extension.ToLower().Equals("docx")) {
                    mimeType = "application/vnd.openxmlformats-officedocument.wordprocessingml.document";
                } else if (extension.ToLower().Equals("htm") || extension.ToLower().Equals("html")) {
                    mimeType = "text/html";
                } else if (extension.ToLower().Equals("pdf")) {
                    mimeType = "application/pdf";
                } else if (extension.ToLower().Equals("ppt") || extension.ToLower().Equals("pps")) {
                    mimeType = "application/vnd.ms-powerpoint";
                } else if (extension.ToLower().Equals("odt")) {
                    mimeType = "application/vnd.oasis.opendocument.text";
                } else if (extension.ToLower().Equals("ods")) {
                    mimeType = "application/vnd.oasis.opendocument.spreadsheet";
                } else if (extension.ToLower().Equals("rtf")) {
                    mimeType = "application/rtf";
                } else if (extension.ToLower().Equals("csv")) {
                    mimeType = "text/csv";
                } else if (extension.ToLower().Equals("tsv") || extension.ToLower().Equals("tab")) {
                    mimeType = "text/tab-separated-values";
                } else if (extension.ToLower().Equals("sxw")) {
                    mimeType = "application/vnd.sun.xml.writer";
                }
            } else {
                mimeType = "text/plain";
            }

            string result = mimeType;
            return result;
        }

        public string GetSuffix() {
            string suffix = "";
            return suffix;
        }
    }

    internal class ContentVersionBatchOperation : SalesforceCommand, IOperation {
        /// <summary>
        /// Loops over input indexes while at least one of FolderPath, FullPath or Base64Data passes
        /// the negated Pd check. Each uploaded file's returned fields become ContentVersionField
        /// entries sharing one groupIndex, and each group becomes one sObject in the XML batch.
        /// </summary>
        public void ExecuteContentUpload(IExecutionContext executionContext) {
            Initialize(executionContext);

            int index = 0;
            int groupIndex = 0;

            ItemList<string[]> files = new ItemList<string[]>();
            // This collects all the files that are uploaded to SFDC.
            ItemList<ContentVersionField> fields = new ItemList<ContentVersionField>();

            while (!SafeStringUtil.Pd(executionContext.sV("FolderPath", index)) || !SafeStringUtil.Pd(executionContext.sV("FullPath", index)) || !SafeStringUtil.Pd(executionContext.sV("Base64Data", index))) {
                string folderPath = executionContext.sV("FolderPath", index);
                string base64Data = executionContext.sV("Base64Data", index);
                // Both checks apply only when Base64Data fails the negated Pd check, so an index
                // that carries base64 data can leave out the paths.
                if (SafeStringUtil.Pd(base64Data) && !SafeStringUtil.Pd(folderPath) && !SafeStringUtil.Pd(executionContext.sV("FullPath", index))) {
                    throw new SalesforceJobException("Please specify either a folderpath or fullpath and not both.");
                } else if (SafeStringUtil.Pd(base64Data) && SafeStringUtil.Pd(folderPath) && SafeStringUtil.Pd(executionContext.sV("FullPath", index))) {
                    throw new SalesforceJobException("Please specify either a folderpath or fullpath or the base64Data with the file type.");
                }
                IOptionBag fileOptions = executionContext.Ih();
                fileOptions.Ts("Base64Data", executionContext.sV("Base64Data", index));
                fileOptions.Ts("FileExtension", executionContext.sV("FileExtension", index));
                fileOptions.Ts("isBatchUpload", "true");
                if (!SafeStringUtil.Pd(folderPath)) {
                    files = AttachmentBatchOperation.ListFilesInFolder(folderPath);
                } else {
                    // Unlike the attachment loop, the list here lives across indexes and is
                    // emptied at the end of each one.
                    ItemList<string[]> target = files;
                    string[] file = new string[2];
                    file[0] = executionContext.sV("title", index);
                    file[1] = executionContext.sV("FullPath", index);
                    target.Add(file);
                }
                for (int fileIndex = 0; fileIndex < files.Pk(); fileIndex++) {
                    // The title drops only the last extension: "q3.report.pdf" becomes
                    // "q3.report", a name with no dot stays whole, and null stays null.
                    fileOptions.Ts("Title", files[fileIndex][0] != null && files[fileIndex][0].LastIndexOf(".") > -1 ? files[fileIndex][0].Substring(0, files[fileIndex][0].LastIndexOf(".")) : files[fileIndex][0]);

                    fileOptions.Ts("FullPath", files[fileIndex][1]);

                    IOptionBag[] uploaded = executionContext.sF(new ContentDocumentUploader(), fileOptions);

                    // Every field the uploader returns is kept; one that fails the negated Pd
                    // check aborts the whole batch.
                    string[] fieldNames = uploaded[0].IX();

                    for (int fieldIndex = 0; fieldIndex < fieldNames.Length; fieldIndex++) {
                        string fieldName = fieldNames[fieldIndex];
                        if (!SafeStringUtil.Pd(uploaded[0].Gk(fieldName))) {
                            fields.Add(new ContentVersionField(fieldName, uploaded[0].Gk(fieldName), groupIndex));
                        } else {
                            throw new SalesforceJobException("There was an error reading your request, make sure there an no empty files in the request.");
                        }
                    }
                    // Counts uploaded files across all indexes, so each file gets its own group
                    // number.
                    groupIndex++;
                }
                files.Clear();
                index++;
            }

            string batchXml = BuildBatchXml(fields, "ContentVersion");

            executionContext.su("XMLBatchContent", batchXml);
            executionContext.IM();
        }

        /// <summary>
        /// Writes a field only when both the name and the value pass the negated Pd check.
        /// </summary>
        private void AppendField(string fieldName, string value, QueryTextBuilder xml) {
            if (!SafeStringUtil.Pd(fieldName) && !SafeStringUtil.Pd(value)) {
                xml.GD("<ns:" + fieldName + ">" + value + "" + fieldName + ">");
            }
        }

        /// <summary>
        /// Starts a new sObjects element whenever GroupIndex changes between neighbouring entries,
        /// so entries of one file must be adjacent. Example: groups 0, 0, 1 give an opening, two
        /// fields, a close, an opening, one field and the final close. The close before an opening
        /// is written only when xml.p() is positive, which skips it for the first group.
        /// </summary>
        private string BuildBatchXml(ItemList<ContentVersionField> fields, string objectType) {
            QueryTextBuilder xml = new QueryTextBuilder();
            int currentGroup = -1;

            for (int index = 0; index < fields.Pk(); index++) {
                if (fields[index].GroupIndex != currentGroup) {
                    currentGroup = fields[index].GroupIndex;
                    if (xml.p() > 0) {
                        xml.GD("</sObjects>");
                    }
                    xml.GD("<sObjects xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance' xsi:type='ns:" + objectType + "'" +
                         " xmlns:ns='http://www.force.com/2009/06/asyncapi/dataload'>");
                }
                AppendField(fields[index].FieldName, fields[index].FieldValue, xml);

            }
            xml.GD("</sObjects>");

            string batchXml = xml.ToString();
            return batchXml;
        }

        public string GetSuffix() {
            string suffix = "";
            return suffix;
        }

        /// <summary>
        /// One returned field of an upload; GroupIndex ties it to the uploaded file whose sObject
        /// it belongs in.
        /// </summary>
        public sealed class ContentVersionField {
            public string FieldName;
            public string FieldValue;
            public int GroupIndex;

            public ContentVersionField(string fieldName, string fieldValue, int groupIndex) {
                this.FieldName = fieldName;
                this.FieldValue = fieldValue;
                this.GroupIndex = groupIndex;
            }
        }
    }
}
