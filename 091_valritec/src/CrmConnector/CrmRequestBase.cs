/*
 * Shared state and helpers for connector operations, in which Initialize must run first because it
 * sets the context, the response attributes, the connection attributes, the version and the
 * version flags, along with any paging continuation. ExecuteRequest then caches security values on
 * the connection attributes under underscore-prefixed keys and copies them, with pricing
 * precision, into the response attributes. BuildEntityUpdates stages records as per-record table,
 * column and value attributes, and ExecuteBulkOperation reads such per-record attributes by index,
 * checks each column against table metadata and writes numbered request attributes. The picklist
 * helpers convert between labels and stored values, and a RecordService created on first use keeps
 * the "LastResultInfo" table.
 */
using System;

namespace CrmConnector
{
    /// <summary>
    /// Per-operation state: every instance field stays null or false until Initialize assigns it.
    /// </summary>
    internal class CrmRequestBase
    {
        /// <summary>
        /// Taken from the "_connection" entry of the language service holder; the
        /// underscore-prefixed keys written here by StoreSecurityToken and SetPricingPrecision are
        /// the ones ApplySecurityToken and SetPricingPrecision read back.
        /// </summary>
        protected internal AttributeContainer ConnectionAttributes;

        /// <summary>
        /// Initialize must have run, since this reads ExecutionContext, ResponseAttributes and
        /// ConnectionAttributes. The entity reader runs only when the connection type rejects the
        /// current session; either way the cached security values and the pricing precision are
        /// copied into ResponseAttributes afterwards, so a valid session costs no reader call.
        /// </summary>
        internal void ExecuteRequest(ConnectionType connectionType)
        {
            if (!connectionType.IsSessionValid(ConnectionAttributes))
            {
                ResponseSink sink = new ResponseSink();
                this.ExecutionContext.GO(connectionType.CreateEntityReader(), ResponseAttributes, sink);
                // The sink's response is the only source of fresh security values, so they are
                // cached before ApplySecurityToken reads them on the next line.
                this.StoreSecurityToken(sink.Response);
            }
            this.ApplySecurityToken(this.ResponseAttributes, this.ConnectionAttributes);
            this.SetPricingPrecision(connectionType, this.ExecutionContext, this.ResponseAttributes, this.ConnectionAttributes);
        }

        /// <summary>
        /// Saves each response value on ConnectionAttributes under the same name with a leading
        /// underscore, which is the naming ApplySecurityToken reads from.
        /// </summary>
        private void StoreSecurityToken(AttributeContainer response)
        {
            this.ConnectionAttributes.SetAttr("_securitydata", response.GetAttr("securitydata"));
            this.ConnectionAttributes.SetAttr("_assertionid", response.GetAttr("assertionid"));
            this.ConnectionAttributes.SetAttr("_expiredtime", response.GetAttr("expiredtime"));
            this.ConnectionAttributes.SetAttr("_crmticket", response.GetAttr("crmticket"));
            this.ConnectionAttributes.SetAttr("_proofToken", response.GetAttr("prooftoken"));
            // The value under the bag key is passed on to ResponseAttributes only when the
            // AttributeHelper.dG test on it is false.
            string tokenValue = this.ConnectionAttributes.GetAttr(global::ConnectionAttributes.bag);
            if (!AttributeHelper.dG(tokenValue))
            {
                this.ResponseAttributes.SetAttr(global::ConnectionAttributes.bag, tokenValue);
            }
        }

        /// <summary>
        /// Reverse of StoreSecurityToken: reads the underscore-prefixed keys from source and writes
        /// them onto target without the prefix.
        /// </summary>
        private void ApplySecurityToken(AttributeContainer target, AttributeContainer source)
        {
            string securityData = source.GetAttr("_securitydata");
            string assertionId = source.GetAttr("_assertionid");
            string crmTicket = source.GetAttr("_crmticket");
            string expiredTime = source.GetAttr("_expiredtime");
            string proofToken = source.GetAttr("_prooftoken");
            target.SetAttr("securitydata", securityData);
            target.SetAttr("assertionid", assertionId);
            target.SetAttr("crmticket", crmTicket);
            target.SetAttr("expiredtime", expiredTime);
            target.SetAttr("prooftoken", proofToken);
        }

        /// <summary>
        /// Order matters here: ResponseAttributes is created and filled from the context before the
        /// connection settings are copied into it and before LoadCaseSensitiveTables reads it, and
        /// CrmVersion is read before the flags that depend on it.
        /// </summary>
        protected internal void Initialize(IExecutionContext context)
        {
            this.ExecutionContext = context;
            this.ResponseAttributes = context.Ud();
            AttributeHelper.CC(context.Uf(), this.ResponseAttributes, false);
            // A service object of any other type makes this cast throw InvalidCastException.
            ConnectionHolder languageService = (ConnectionHolder)context.yO("language.service");
            this.ConnectionAttributes = languageService.Uw("_connection");
            this.CrmVersion = ConnectorBase.GetCrmVersion(this.ConnectionAttributes);
            ConnectionSettingsMapper.CopyConnectionAttributes(this.ExecutionContext, this.ConnectionAttributes, this.ResponseAttributes, this.CrmVersion);
            // IsOnPremise is true only when the version equals none of the seven strings;
            // "CRM2011" and "CRM2011IFD" give false here and also false for IsOnline below, so
            // those two fall into neither group unless the next check applies.
            this.IsOnPremise = !this.CrmVersion.Equals("CRMOnline") && !this.CrmVersion.Equals("CRMOnlineWLID") && !this.CrmVersion.Equals("CRMOnlineOffice365") && !this.CrmVersion.Equals("CRM2011IFD") && !this.CrmVersion.Equals("CRM2011") && !this.CrmVersion.Equals("CRM2013") && !this.CrmVersion.Equals("CRM2013IFD");
            // A "CRM2011" connection whose usev4services value passes AttributeHelper.u (default
            // false) is moved back to on-premise, so ResolveDataType uses the on-premise type
            // table for it.
            if (this.CrmVersion.Equals("CRM2011") && AttributeHelper.u(this.ConnectionAttributes.GetAttr("usev4services"), false))
            {
                this.IsOnPremise = true;
            }
            this.IsOnline = this.CrmVersion.Equals("CRMOnline") || this.CrmVersion.Equals("CRMOnlineWLID") || this.CrmVersion.Equals("CRMOnlineOffice365") || this.CrmVersion.Equals("CRM2013") || this.CrmVersion.Equals("CRM2013IFD");
            this.LoadCaseSensitiveTables();
            // A "rows@next" value marks a follow-up page; its CRLF-separated lines carry the
            // results already returned, the page count and an optional cookie.
            if (!AttributeHelper.dG(context.yJ("rows@next")))
            {
                AttributeContainer query = languageService.Uw("_query");
                // A value of -1 means the setting is absent; the > 0 checks below then leave the
                // page size alone.
                int pageSize = -1;
                int limit = -1;
                if (!AttributeHelper.dG(this.ConnectionAttributes.GetAttr("pagesize")))
                {
                    pageSize = AttributeHelper.du(this.ConnectionAttributes.GetAttr("pagesize"));
                }
                if (!AttributeHelper.dG(query.GetAttr("limit")))
                {
                    limit = AttributeHelper.du(query.GetAttr("limit"));
                }
                // nextRows[0] and nextRows[1] are read unconditionally, so the continuation text
                // needs at least two lines; the third is optional.
                string[] nextRows = AttributeHelper.SI(context.yJ("rows@next"), "\r\n");
                int resultsReturned = AttributeHelper.du(nextRows[0]);
                // Shrinks the last page so the limit is not passed: limit 250, pagesize 100 and
                // 200 returned give remaining 50, so "pagesize" becomes "50"; with 100 returned,
                // remaining is 150, which is not below 100, so nothing changes.
                if (limit > 0 && pageSize > 0)
                {
                    int remaining = limit - resultsReturned;
                    if (remaining > 0 && remaining < pageSize)
                    {
                        this.ResponseAttributes.SetAttr("pagesize", remaining.ToString());
                    }
                }
                this.ResponseAttributes.SetAttr("resultsreturned", resultsReturned.ToString());
                this.ResponseAttributes.SetAttr("pagecount", nextRows[1] ?? "");
                // A missing third line leaves the cookie empty rather than null.
                string cookie = nextRows.Length > 2 ? nextRows[2] : "";
                if (cookie == null)
                {
                    cookie = "";
                }
                this.ResponseAttributes.SetAttr("cookiestring", cookie);
            }
        }

        /// <summary>
        /// Chooses the type table by IsOnPremise; both tables lower-case the input, so "Money" and
        /// "money" both map to "decimal", and both throw for names they do not list.
        /// </summary>
        protected internal string ResolveDataType(string dataSourceType)
        {
            if (this.IsOnPremise)
            {
                return this.ResolveOnPremiseDataType(dataSourceType);
            }
            return this.ResolveServiceDataType(dataSourceType);
        }

        /// <summary>
        /// Returns the configured spelling of the first CaseSensitiveTables entry that
        /// NameHelper.fc accepts with name, in list order; otherwise the lower-cased name.
        /// </summary>
        protected internal string ToTableName(string name)
        {
            if (this.CaseSensitiveTables != null)
            {
                for (int i = 0; i < this.CaseSensitiveTables.Length; i++)
                {
                    if (NameHelper.fc(this.CaseSensitiveTables[i], name))
                    {
                        return this.CaseSensitiveTables[i];
                    }
                }
            }
            return name.ToLower();
        }

        /// <summary>
        /// Fills CaseSensitiveTables from the "CaseSensitiveTableNames" response attribute and
        /// trims each entry, so padding around the "," separators does not reach the matching in
        /// ToTableName.
        /// </summary>
        private void LoadCaseSensitiveTables()
        {
            string tableNames = this.ResponseAttributes.GetAttr("CaseSensitiveTableNames");
            this.CaseSensitiveTables = NameHelper.p(tableNames, ",", false);
            for (int i = 0; i < this.CaseSensitiveTables.Length; i++)
            {
                this.CaseSensitiveTables[i] = this.CaseSensitiveTables[i].Trim();
            }
        }

        /// <summary>
        /// On-premise table: unlike the service table it accepts "calendarrules" and "internal",
        /// while "bigint", "double", "entityname" and "managedproperty" fall to the default case
        /// and throw.
        /// </summary>
        private string ResolveOnPremiseDataType(string dataSourceType)
        {
            switch (dataSourceType.ToLower())
            {
                case "boolean":
                    return "bool";
                case "calendarrules":
                case "customer":
                    return "string";
                case "datetime":
                    return "datetime";
                case "decimal":
                    return "decimal";
                case "float":
                    return "double";
                case "integer":
                    return "int";
                case "internal":
                case "lookup":
                case "memo":
                    return "string";
                case "money":
                    return "decimal";
                case "owner":
                case "partylist":
                case "picklist":
                case "primarykey":
                case "state":
                case "status":
                case "string":
                case "uniqueidentifier":
                case "virtual":
                    return "string";
                default:
                    // The message shows the type name as passed in, not lower-cased.
                    throw ErrorFactory.j("ADOCoreException", "The type {0} could not be resolved.", new object[] { dataSourceType });
            }
        }

        /// <summary>
        /// Service table: "bigint" maps to "long" and "double" to "double", neither of which the
        /// on-premise table accepts.
        /// </summary>
        private string ResolveServiceDataType(string dataSourceType)
        {
            switch (dataSourceType.ToLower())
            {
                case "uniqueidentifier":
                case "picklist":
                case "primarykey":
                    return "string";
                case "bigint":
                    return "long";
                case "money":
                    return "decimal";
                case "memo":
                case "virtual":
                    return "string";
                case "decimal":
                    return "decimal";
                case "float":
                    return "double";
                case "boolean":
                    return "bool";
                case "string":
                case "lookup":
                case "entityname":
                case "state":
                    return "string";
                case "datetime":
                    return "datetime";
                case "integer":
                    return "int";
                case "owner":
                case "status":
                case "managedproperty":
                case "customer":
                case "partylist":
                    return "string";
                case "double":
                    return "double";
                default:
                    throw ErrorFactory.j("ADOCoreException", "The type {0} could not be resolved.", new object[] { dataSourceType });
            }
        }

        /// <summary>
        /// Turns a value entered by the user into the stored value, using allowedValues split at
        /// "\n". Lookup, owner and customer lines are single accepted values; picklist, status and
        /// state lines are tab-separated label, value and an optional qualifier; any other data
        /// type returns value unchanged.
        /// </summary>
        public static string ResolvePicklistValue(string columnName, string dataType, string value, string allowedValues, string qualifier)
        {
            string result = value;
            // If the AttributeHelper.dG test holds for allowedValues or for value, the value is
            // returned as given, with no check.
            if (AttributeHelper.dG(allowedValues) || AttributeHelper.dG(value))
            {
                return result;
            }
            string[] lines = TextHelper.p(allowedValues, "\n");
            if (lines == null || lines.Length <= 0)
            {
                return result;
            }
            string type = dataType.ToLower();
            if (type.Equals("lookup") || type.Equals("owner") || type.Equals("customer"))
            {
                bool found = false;
                for (int i = 0; i < lines.Length; i++)
                {
                    // Only value is lower-cased, so a line matches only if it is already
                    // lower-case; the matching line itself is returned, so "Account" against line
                    // "account" yields "account".
                    if (value.ToLower().Equals(lines[i]))
                    {
                        found = true;
                        result = lines[i];
                        break;
                    }
                }
                if (!found)
                {
                    // The error lists the allowed values with newlines turned into commas.
                    throw ErrorFactory.j("ADOCoreException", "The value of {0} must be one of the values present in the following list: {1}", new object[] { columnName, allowedValues.Replace('\n', ',') });
                }
                return result;
            }
            if (type.Equals("picklist") || type.Equals("status") || type.Equals("state"))
            {
                bool found = false;
                // Collects every label checked before the match; it is used only for the error
                // message.
                string labels = "";
                for (int i = 0; i < lines.Length; i++)
                {
                    if (AttributeHelper.dG(lines[i]))
                    {
                        continue;
                    }
                    string[] fields = lines[i].Split(new char[] { '\t' });
                    // With a null qualifier, which is what ExecuteBulkOperation passes, every line
                    // is matched on its label alone, three-field lines included; "active" against
                    // "Active\t0" returns "0".
                    if (fields.Length == 2 || qualifier == null)
                    {
                        labels = labels + fields[0] + ",";
                        if (value.ToLower().Equals(fields[0].ToLower()))
                        {
                            found = true;
                            result = fields[1];
                            break;
                        }
                    }
                    else if (fields.Length == 3)
                    {
                        labels = labels + fields[0] + ",";
                        if (value.ToLower().Equals(fields[0].ToLower()) && qualifier.Equals(fields[2].ToLower()))
                        {
                            found = true;
                            result = fields[1];
                            break;
                        }
                    }
                }
                if (!found)
                {
                    // labels ends in a comma, hence the length minus one given to TextHelper.n.
                    throw ErrorFactory.j("ADOCoreException", "The value of {0} must be one of the values present in the following list: {1}", new object[] { columnName, TextHelper.n(labels, 0, labels.Length - 1) });
                }
            }
            return result;
        }

        /// <summary>
        /// Reverse of ResolvePicklistValue for picklist, status and state: finds the line whose
        /// second field equals value ignoring case and returns its label, so "0" against
        /// "Active\t0" gives "Active"; with no match it returns value unchanged rather than
        /// throwing.
        /// </summary>
        public static string ResolvePicklistLabel(string dataType, string value, string allowedValues)
        {
            string result = value;
            if (AttributeHelper.dG(allowedValues))
            {
                return result;
            }
            string[] lines = TextHelper.p(allowedValues, "\n");
            if (lines == null || lines.Length <= 0)
            {
                return result;
            }
            string type = dataType.ToLower();
            if (type.Equals("picklist") || type.Equals("status") || type.Equals("state"))
            {
                for (int i = 0; i < lines.Length; i++)
                {
                    if (AttributeHelper.dG(lines[i]))
                    {
                        continue;
                    }
                    string[] fields = lines[i].Split(new char[] { '\t' });
                    if ((fields.Length == 2 || fields.Length == 3) && value.ToLower().Equals(fields[1].ToLower()))
                    {
                        result = fields[0];
                        break;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Creates recordService on first use, passes "LastResultInfo" to recordService.S and
        /// discards any exception from that call, then returns recordService.g for a single "Id"
        /// VARCHAR column of length 30.
        /// </summary>
        protected internal ColumnDefinition[] RetrieveResultColumns(IExecutionContext context)
        {
            AttributeContainer attributes = context.Ud();
            // recordService is shared by the four members that use it and is created only by
            // whichever of them runs first.
            if (this.recordService == null)
            {
                this.recordService = new RecordService(context);
            }
            ColumnDefinition[] columns = new ColumnDefinition[1];
            columns[0] = new ColumnDefinition("Id", "VARCHAR", 30);
            try
            {
                this.recordService.S("LastResultInfo");
            }
            catch (System.Exception)
            {
            }
            return this.recordService.g(columns);
        }

        /// <summary>
        /// Writes one "LastResultInfo" row through recordService.b, placing success, error code,
        /// message, an empty description and the id at the positions of their columns.
        /// </summary>
        protected internal void SetLastResultInfo(IExecutionContext context, string id, bool success, string errorCode, string errorMessage, ColumnDefinition[] columns)
        {
            AttributeContainer attributes = context.Ud();
            if (this.recordService == null)
            {
                this.recordService = new RecordService(context);
            }
            // Positions are found only on the first call and reused afterwards, so later calls
            // must pass columns in the same layout.
            if (this.resultColumnIndexes == null)
            {
                this.resultColumnIndexes = new ColumnIndexMap<string, int>();
                // A position stays -1 when no column has that name.
                int successIndex = -1;
                int statusCodeIndex = -1;
                int messageIndex = -1;
                int descriptionIndex = -1;
                int idIndex = -1;
                for (int i = 0; i < columns.Length; i++)
                {
                    // Columns are identified by the name ColumnDefinition.h returns; the position
                    // of the "Id" column is stored under the key "id".
                    if (columns[i].h().Equals("Success"))
                    {
                        successIndex = i;
                    }
                    else if (columns[i].h().Equals("ErrorStatusCode"))
                    {
                        statusCodeIndex = i;
                    }
                    else if (columns[i].h().Equals("ErrorMessage"))
                    {
                        messageIndex = i;
                    }
                    else if (columns[i].h().Equals("ErrorDescription"))
                    {
                        descriptionIndex = i;
                    }
                    else if (columns[i].h().Equals("Id"))
                    {
                        idIndex = i;
                    }
                }
                this.resultColumnIndexes.p("Success", successIndex);
                this.resultColumnIndexes.p("ErrorStatusCode", statusCodeIndex);
                this.resultColumnIndexes.p("ErrorMessage", messageIndex);
                this.resultColumnIndexes.p("ErrorDescription", descriptionIndex);
                this.resultColumnIndexes.p("id", idIndex);
            }
            string[] values = new string[5];
            values[this.resultColumnIndexes.x("Success")] = success ? "true" : "false";
            // The error code becomes "0" when the AttributeHelper.dG test holds for it.
            values[this.resultColumnIndexes.x("ErrorStatusCode")] = AttributeHelper.dG(errorCode) ? "0" : errorCode;
            values[this.resultColumnIndexes.x("ErrorMessage")] = errorMessage;
            values[this.resultColumnIndexes.x("ErrorDescription")] = "";
            values[this.resultColumnIndexes.x("id")] = id;
            this.recordService.b("LastResultInfo", columns, values);
        }

        /// <summary>
        /// Returns 100 unless "batchsize" gives a value from 1 to 99: "50" yields 50, while "0" and
        /// "250" both yield 100.
        /// </summary>
        protected internal int GetBatchSize()
        {
            int batchSize = 100;
            string value = this.ConnectionAttributes.GetAttr("batchsize");
            if (!AttributeHelper.dG(value))
            {
                int parsed = AttributeHelper.du(value);
                if (parsed > 0 && parsed < 100)
                {
                    batchSize = parsed;
                }
            }
            return batchSize;
        }

        /// <summary>
        /// Creates recordService on first use and returns recordService.x for the table.
        /// </summary>
        protected internal AttributeContainer[] RetrieveRecords(IExecutionContext context, string tableName)
        {
            AttributeContainer attributes = context.Ud();
            if (this.recordService == null)
            {
                this.recordService = new RecordService(context);
            }
            return this.recordService.x(tableName);
        }

        /// <summary>
        /// Creates recordService on first use and passes the table name to recordService.S, the
        /// same call RetrieveResultColumns makes for "LastResultInfo".
        /// </summary>
        protected internal void RemoveResultTable(IExecutionContext context, string tableName)
        {
            AttributeContainer attributes = context.Ud();
            if (this.recordService == null)
            {
                this.recordService = new RecordService(context);
            }
            this.recordService.S(tableName);
        }

        /// <summary>
        /// Stages records startIndex through endIndex inclusive, stopping early at the end of the
        /// array, under keys that use each record's absolute index, then stores how many were
        /// staged and where staging started.
        /// </summary>
        protected internal void BuildEntityUpdates(AttributeContainer[] records, bool isUpdate, int startIndex, int endIndex, string tableName, ResultList ids)
        {
            if (records.Length == 0)
            {
                return;
            }
            int count = 0;
            for (int index = startIndex; index <= endIndex && index < records.Length; index++)
            {
                StringAccumulator names = new StringAccumulator();
                StringAccumulator values = new StringAccumulator();
                AttributeContainer record = records[index];
                string[] attributeNames = record.ListAttrs();
                bool hasId = false;
                for (int i = 0; i < attributeNames.Length; i++)
                {
                    string name = attributeNames[i];
                    string value = record.GetAttr(name);
                    // For an update, the attribute TextHelper.V matches with "id" becomes the
                    // record's Id entry and is added to ids instead of being staged as a column.
                    if (isUpdate && TextHelper.V(name, "id"))
                    {
                        ids.Add((object)value);
                        hasId = true;
                        this.ResponseAttributes.SetAttr("Id:record" + index, value);
                        continue;
                    }
                    // Every name and value is followed by "%SEP% "; the six characters cut off
                    // below are exactly that trailing marker, so names a and b end up as "a%SEP%
                    // b".
                    names.OC(name);
                    values.OC(value);
                    names.OC("%SEP% ");
                    values.OC("%SEP% ");
                }
                // An update record without an id attribute stops the whole batch with an
                // exception.
                if (isUpdate && !hasId)
                {
                    throw ErrorFactory.j("ADOCoreException", "The Id must be specified in an update.", new object[0]);
                }
                this.ResponseAttributes.SetAttr("table:record" + index, tableName);
                this.ResponseAttributes.SetAttr("ColumnName:record" + index, TextHelper.o(names, 0, names.b() - 6));
                this.ResponseAttributes.SetAttr("ColumnValue:record" + index, TextHelper.o(values, 0, values.b() - 6));
                this.ResponseAttributes.SetAttr("Separator:record" + index, "%SEP%");
                count++;
            }
            this.ResponseAttributes.SetAttr("entitycount", count.ToString());
            this.ResponseAttributes.SetAttr("entitystartIndex", startIndex.ToString());
        }

        /// <summary>
        /// Pairs the key names in "primarykey" with the ids in "id", using ListSeparator for the
        /// names and IdSeparator for the ids, and writes each pair as indexed propertyname and
        /// propertyvalue entries; when the AttributeHelper.dG test holds for either attribute, the
        /// record is left unchanged.
        /// </summary>
        protected internal void SplitPrimaryKeys(AttributeContainer record)
        {
            string primaryKeys = record.GetAttr("primarykey");
            string ids = record.GetAttr("id");
            if (AttributeHelper.dG(ids) || AttributeHelper.dG(primaryKeys))
            {
                return;
            }
            string[] keyNames = AttributeHelper.SI(primaryKeys, CrmRequestBase.ListSeparator);
            string[] keyValues = AttributeHelper.SI(ids, CrmRequestBase.IdSeparator);
            // A different number of key names and ids throws rather than pairing only part of
            // them.
            if (keyNames.Length != keyValues.Length)
            {
                throw ErrorFactory.j("ExecuteOperationException", "The number of inputs for Id and PrimaryKey must match.", new object[0]);
            }
            for (int i = 0; i < keyNames.Length; i++)
            {
                record.SetAttr("propertyname", keyNames[i], i);
                record.SetAttr("propertyvalue", keyValues[i], i);
            }
        }

        /// <summary>
        /// Turns the staged per-record attributes into numbered request attributes. Records are
        /// read by position from record0 up to the number of "table:*" entries, each is checked
        /// against its table's metadata, and picklist labels are turned into stored values when
        /// UseNameForPickListValue allows it, which it does by default.
        /// </summary>
        protected internal void ExecuteBulkOperation()
        {
            bool useNameForPickList = AttributeHelper.u(this.ConnectionAttributes.GetAttr("UseNameForPickListValue"), true);
            string[] tables = this.ResponseAttributes.ListAttrs("table:*");
            if (tables.Length == 0)
            {
                throw ErrorFactory.j("ExecuteOperationException", "No table found in this operation.", new object[0]);
            }
            for (int recordIndex = 0; recordIndex < tables.Length; recordIndex++)
            {
                string recordKey = "record" + recordIndex;
                string tableName = this.ResponseAttributes.GetAttr("table:" + recordKey);
                string entityId = this.ResponseAttributes.GetAttr("id:" + recordKey);
                string separator = this.ResponseAttributes.GetAttr("separator:" + recordKey);
                // If the stored separator fails the AttributeHelper.dG test it is used as is;
                // otherwise "," is used.
                if (AttributeHelper.dG(separator))
                {
                    separator = ",";
                }
                string[] columnNames = AttributeHelper.SI(this.ResponseAttributes.GetAttr("columnName:" + recordKey), separator);
                string[] columnValues = AttributeHelper.SI(this.ResponseAttributes.GetAttr("columnValue:" + recordKey), separator);
                if (columnNames.Length != columnValues.Length)
                {
                    throw ErrorFactory.j("ExecuteOperationException", "The values do not match to the columns.", new object[0]);
                }
                string[] columnTypes = new string[columnNames.Length];
                // "query:table" is overwritten for each record before the metadata lookup, so each
                // record is checked against its own table's columns.
                this.ResponseAttributes.SetAttr("query:table", tableName);
                AttributeContainer[] tableColumns = this.ExecutionContext.vd(new MetadataRequest(), this.ResponseAttributes);
                if (tableColumns.Length == 0)
                {
                    throw ErrorFactory.j("ExecuteOperationException", "The columns in the table {0} could not be found.", new object[] { tableName });
                }
                // Request numbers start at 1: record0 becomes "multiplerequestname#1" = "request1"
                // and "entityset:request1".
                this.ResponseAttributes.SetAttr("multiplerequestname#" + (recordIndex + 1), "request" + (recordIndex + 1));
                this.ResponseAttributes.SetAttr("entityset:request" + (recordIndex + 1), tableName);
                if (!AttributeHelper.dG(entityId))
                {
                    this.ResponseAttributes.SetAttr("entityid:request" + (recordIndex + 1), entityId);
                }
                int propertyCount = 0;
                for (int columnIndex = 0; columnIndex < columnNames.Length; columnIndex++)
                {
                    // Columns whose value passes the AttributeHelper.dG test are skipped before
                    // any check, so they are neither validated nor sent.
                    if (AttributeHelper.dG(columnValues[columnIndex]))
                    {
                        continue;
                    }
                    bool found = false;
                    bool isKey = false;
                    for (int i = 0; i < tableColumns.Length; i++)
                    {
                        string columnName = tableColumns[i].GetAttr("columnname");
                        if (!TextHelper.V(columnName, columnNames[columnIndex]))
                        {
                            continue;
                        }
                        // Read-only, statuscode and statecode columns stop the whole operation
                        // rather than being skipped.
                        if (tableColumns[i].GetAttr("IsReadOnly").ToLower().Equals("true"))
                        {
                            throw ErrorFactory.j("ExecuteOperationException", "The insert/update could not be executed: The column {0} is read-only.", new object[] { columnName });
                        }
                        if (tableColumns[i].GetAttr("InternalColumnName").ToLower().Equals("statuscode"))
                        {
                            throw new OperationException("ExecuteOperationException", "The bulk operation could not be executed: The StatusCode was specified. Update the StatusCode after you insert/update the data.");
                        }
                        if (tableColumns[i].GetAttr("InternalColumnName").ToLower().Equals("statecode"))
                        {
                            throw new OperationException("ExecuteOperationException", "The bulk operation could not be executed: The StateCode was specified. Update the StateCode after you insert/update the data.");
                        }
                        isKey = AttributeHelper.u(tableColumns[i].GetAttr("iskey"), false);
                        // From here on the metadata's original spelling of the column name
                        // replaces the one the caller supplied.
                        columnNames[columnIndex] = tableColumns[i].GetAttr("originalname");
                        columnTypes[columnIndex] = tableColumns[i].GetAttr("datasourcedatatype");
                        if (!AttributeHelper.dG(tableColumns[i].GetAttr("Values")) && useNameForPickList)
                        {
                            // The null qualifier means only the label of each picklist line is
                            // compared.
                            columnValues[columnIndex] = CrmRequestBase.ResolvePicklistValue(tableColumns[i].GetAttr("OriginalName"), tableColumns[i].GetAttr("DataSourceDataType"), columnValues[columnIndex], tableColumns[i].GetAttr("Values"), null);
                        }
                        found = true;
                        break;
                    }
                    if (!found)
                    {
                        throw ErrorFactory.j("ExecuteOperationException", "The column {0} does not belong to the table {1}.", new object[] { columnNames[columnIndex], tableName });
                    }
                    // A key column's value becomes the request's new id instead of a property;
                    // propertyCount counts only non-key columns, so with key, name and city the
                    // properties are numbered name #1 and city #2.
                    if (isKey)
                    {
                        this.ResponseAttributes.SetAttr("newid:request" + (recordIndex + 1), columnValues[columnIndex]);
                    }
                    else
                    {
                        this.ResponseAttributes.SetAttr("propertyname:request" + (recordIndex + 1) + "#" + (propertyCount + 1), columnNames[columnIndex]);
                        this.ResponseAttributes.SetAttr("propertyvalue:request" + (recordIndex + 1) + "#" + (propertyCount + 1), columnValues[columnIndex]);
                        this.ResponseAttributes.SetAttr("propertytype:request" + (recordIndex + 1) + "#" + (propertyCount + 1), columnTypes[columnIndex]);
                        propertyCount++;
                    }
                }
            }
        }

        /// <summary>
        /// Precision is looked up in order: the cached "_defaultprecision", then
        /// "defaultprecision", then "2". "auto", in any letter case, triggers a raw reader query
        /// whose result is cached in "_defaultprecision", so later calls on the same connection
        /// attributes find the number and skip the query.
        /// </summary>
        private void SetPricingPrecision(ConnectionType connectionType, IExecutionContext context, AttributeContainer responseAttributes, AttributeContainer connectionAttributes)
        {
            string precision = connectionAttributes.GetAttr("_defaultprecision");
            if (AttributeHelper.dG(precision))
            {
                precision = connectionAttributes.GetAttr("defaultprecision");
                if (AttributeHelper.dG(precision))
                {
                    precision = "2";
                }
            }
            if (precision.ToLower().Equals("auto"))
            {
                AttributeContainer[] results = context.vd(connectionType.CreateRawReader(), responseAttributes);
                if (results != null)
                {
                    // The first result's "pricingdecimalprecision" is used, with "2" as the
                    // fallback given to AttributeHelper.Sr.
                    precision = AttributeHelper.Sr(results[0].GetAttr("pricingdecimalprecision"), "2");
                }
                responseAttributes.SetAttr("pricingdecimalprecision", precision);
                connectionAttributes.SetAttr("_defaultprecision", precision);
            }
            else
            {
                responseAttributes.SetAttr("pricingdecimalprecision", precision);
            }
        }

        protected internal IExecutionContext ExecutionContext = null;

        protected internal AttributeContainer ResponseAttributes = null;

        protected internal string CrmVersion = null;

        /// <summary>
        /// Set in Initialize; it makes ResolveDataType use the on-premise type table.
        /// </summary>
        protected internal bool IsOnPremise = false;

        /// <summary>
        /// Set in Initialize; true only for the five version strings listed there.
        /// </summary>
        protected internal bool IsOnline = false;

        /// <summary>
        /// Trimmed configured table spellings; ToTableName prefers them over lower-casing.
        /// </summary>
        protected internal string[] CaseSensitiveTables = null;

        private RecordService recordService = null;

        /// <summary>
        /// Column positions for "LastResultInfo", keyed by column name ("id" for the Id column) and
        /// filled once by SetLastResultInfo.
        /// </summary>
        private ColumnIndexMap<string, int> resultColumnIndexes = null;

        /// <summary>
        /// Separator for the names in a record's "primarykey" attribute in SplitPrimaryKeys.
        /// </summary>
        public static string ListSeparator = ",";

        /// <summary>
        /// Separator for the values in a record's "id" attribute in SplitPrimaryKeys.
        /// </summary>
        public static string IdSeparator = "|";
    }
}
