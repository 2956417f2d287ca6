using System;
using System.Data.Common;
using System.Collections.Generic;

namespace GoogleDrive.Metadata
{
    // Class for Change Data Capture. Abstracts all functionality unique to PostgreSQL
    internal class PostgresCdcSource : COP {
        // Instance of the driver
        private DatabaseContext dataContext;
        // Logical replication slot
        private string slotName;
        // Decoding plugin of the logical replication slot
        private string decodingPlugin;
        // Mapping of table key to CDC information. CDC information is stored in a mapping of property name to value.
        private jXO cdcInfoCache = new jXO();

        public PostgresCdcSource(DatabaseContext context, string replicationSlot) {
            this.dataContext = context;
            slotName = replicationSlot;
        }

        // Return the CDC information of the table, read from the logical replication slot.
        public CdcSlotInfo GetCdcInfo(string catalog, string schema, string table) {
            // reader and statement are reused by every query below, so each finally block closes
            // whatever the latest query left open.
            ConnectionContext reader = null;
            PreparedStatement statement = null;

            // If no logical replication slot properties are set, throw an exception
            if (ConnectionStringUtil.BU(slotName)) {
                throw new NotImplementedFeatureException("[PGSQL CDC]", "The 'LogicalReplicationSlot' property cannot be empty");
            }

            // Get the decoding plugin of the slot
            if (this.decodingPlugin == null) {
                try {
                    // The slot name is put inside a quoted SQL literal, so EscapeLiteral doubles
                    // any single quote in it.
                    string query = "select plugin from pg_replication_slots where slot_name = '" + EscapeLiteral(slotName) + "'";
                    // The decoding plugin is looked up once per instance and kept in
                    // decodingPlugin, so later calls skip this query.
                    statement = ((DatabaseConnection)dataContext).hQ(new SqlCommandRequest(QueryData.i(query), 1));
                    reader = dataContext.en(statement, null, 8);
                    if (reader.Bd()) {
                        this.decodingPlugin = (string)reader.Bn(0);
                    }
                }
                catch (System.Exception ex) {
                    throw new NotImplementedFeatureException("[PGSQL CDC]", "Failed to get the plugin", ex);
                }
                finally {
                    if (reader != null) {
                        try {
                            reader.BP();
                        }
                        catch (System.Exception) { }
                    }
                    if (statement != null) {
                        try {
                            statement.IG();
                        }
                        catch (System.Exception) { }
                    }
                }
            }

            // If the decoding plugin of logical replication slot is empty or not supported, throw an exception
            if (ConnectionStringUtil.BU(this.decodingPlugin)) {
                throw new NotImplementedFeatureException("[PGSQL CDC]", "The decoding plugin of slot cannot be empty");
            }
            else if (!(ConnectionStringUtil.cz(this.decodingPlugin, "test_decoding") || ConnectionStringUtil.cz(this.decodingPlugin, "wal2json"))) {
                throw new NotImplementedFeatureException("[PGSQL CDC]", "Unsupported decoding plugin: " + this.decodingPlugin);
            }

            // Return cached CDC info if it has already been calculated for the table and cache it otherwise.
            string key = this.GetTableKey(catalog, schema, table);
            // Cached info stays until ConfirmChanges removes it, so repeated calls for one table
            // see the same xid range even if the slot grows.
            if (!cdcInfoCache.ContainsKey(key)) {
                CdcSlotInfo info = new CdcSlotInfo();
                info.Schema = schema;
                info.TableName = table;

                // First committed transaction ID in slot change set
                try {
                    // peek_changes reads without consuming, so the slot keeps these changes until
                    // AcknowledgeChanges calls get_changes.
                    string firstQuery = "select xid from pg_logical_slot_peek_changes('" + EscapeLiteral(slotName) + "', NULL, NULL) limit 1";
                    statement = ((DatabaseConnection)dataContext).hQ(new SqlCommandRequest(QueryData.i(firstQuery), 1));
                    reader = dataContext.en(statement, null, 8);
                    if (reader.Bd()) {
                        info.FirstXid = (string)reader.Bn(0);
                    }
                }
                catch (System.Exception ex) {
                    throw new NotImplementedFeatureException("[PGSQL CDC]", "Failed to get the CDC info", ex);
                }
                finally {
                    if (reader != null) {
                        try {
                            reader.BP();
                        }
                        catch (System.Exception) { }
                    }
                    if (statement != null) {
                        try {
                            statement.IG();
                        }
                        catch (System.Exception) { }
                    }
                }

                // Last committed transaction ID in slot change set
                try {
                    // The last-xid query runs only when the slot returned at least one change;
                    // otherwise both xids become "-1".
                    if (!ConnectionStringUtil.BU(info.FirstXid)) {
                        string lastQuery = "select xid from pg_logical_slot_peek_changes('" + EscapeLiteral(slotName) + "', NULL, NULL) order by lsn desc limit 1";
                        statement = ((DatabaseConnection)dataContext).hQ(new SqlCommandRequest(QueryData.i(lastQuery), 1));
                        reader = dataContext.en(statement, null, 8);
                        if (reader.Bd()) {
                            info.LastXid = (string)reader.Bn(0);
                        }
                    }
                    else {
                        // "-1" marks an empty slot; GetCdcStatus and AcknowledgeChanges test for
                        // this exact string.
                        info.FirstXid = "-1";
                        info.LastXid = info.FirstXid;
                    }
                }
                catch (System.Exception ex) {
                    throw new NotImplementedFeatureException("[PGSQL CDC]", "Failed to get the CDC info", ex);
                }
                finally {
                    if (reader != null) {
                        try {
                            reader.BP();
                        }
                        catch (System.Exception) { }
                    }
                    if (statement != null) {
                        try {
                            statement.IG();
                        }
                        catch (System.Exception) { }
                    }
                }

                cdcInfoCache.ne(key, info);
            }

            CdcSlotInfo result = (CdcSlotInfo)cdcInfoCache.da(key);

            return result;
        }

        // Perform any logic before the change set is returned
        public void MarkCdcRead(object changes, object checkpoint) {
        }

        // Get the first committed transaction ID in slot change set
        public string GetStartXid(string catalog, string schema, string table) {
            string xid = GetCdcInfo(catalog, schema, table).FirstXid;
            return xid;
        }

        // Get the last committed transaction ID in slot change set
        public string GetEndXid(string catalog, string schema, string table) {
            string xid = GetCdcInfo(catalog, schema, table).LastXid;
            return xid;
        }

        // Get the change set column that holds the unique transaction ID
        public string GetXidFieldName(string catalog, string schema, string table) {
            string fieldName = "xid";
            return fieldName;
        }

        // Return the change set of the table read from the logical replication slot
        public ConnectionContext GetChanges(PreparedStatement statement, ExecutionOptions options) {
            // The table name comes from the statement here, before the null checks below on IL(),
            // Sf() and D(), so a null at this point throws before reaching them.
            QualifiedName tableName = statement.IL().Sf().D().ff();
            ColumnInfo[] columns = dataContext.er(tableName.m(), tableName.A(), tableName.N());
            CdcSlotInfo info = GetCdcInfo(tableName.m(), tableName.A(), tableName.N());
            string startXid = null;

            // Find the minimum transaction ID, either from the checkpoint or from a previously committed transaction in slot change set
            if (options != null && options.fz() != 0 && options.b(0) != null && !ConnectionStringUtil.BU((string)options.b(0).l())) {
                startXid = (string)options.b(0).l();
            }
            else {
                startXid = info.FirstXid;
            }

            ConnectionContext result;

            // Return an empty CDC command if there were no changes in the slot and transaction count query did not find anything
            if (info.FirstXid == null || statement == null || statement.IL() == null || statement.IL().Sf() == null || statement.IL().Sf().D() == null) {
                result = new CaC(columns, null, null, null);
            }
            else {
                string startLsn = null;
                ConnectionContext reader = null;
                PreparedStatement command = null;

                // First, determine the LSN of min transaction ID in the query across all tables
                try {
                    // The slot holds changes for all tables, so the LSN is found without a table
                    // filter; with several rows for the xid, the highest LSN is taken.
                    string lsnQuery = "select lsn from pg_logical_slot_peek_changes('" + EscapeLiteral(slotName) + "', NULL, NULL)"
                        + " where xid='" + EscapeLiteral(startXid) + "'"
                        + " order by lsn desc limit 1";
                    command = ((DatabaseConnection)dataContext).hQ(new SqlCommandRequest(QueryData.i(lsnQuery), 1));
                    reader = dataContext.en(command, null, 8);
                    if (reader.Bd()) {
                        startLsn = (string)reader.Bn(0);
                    }
                }
                catch (System.Exception ex) {
                    throw new NotImplementedFeatureException("[PGSQL CDC]", "Failed to get the log lsn", ex);
                }
                finally {
                    if (reader != null) {
                        try {
                            reader.BP();
                        }
                        catch (System.Exception) { }
                    }
                    if (command != null) {
                        try {
                            command.IG();
                        }
                        catch (System.Exception) { }
                    }
                }

                // Set up specific command depending on the decoding plugin
                string tablePrefix = "table " + QuoteIdentifier(tableName.A()) + "." + QuoteIdentifier(tableName.N()) + ": ";
                string changesQuery = null;
                ChangeParserBase parser = null;
                if (ConnectionStringUtil.cz(this.decodingPlugin, "test_decoding")) {
                    // test_decoding uses lsn > like wal2json below, so rows at the start LSN,
                    // already read, are skipped.
                    if (!ConnectionStringUtil.BU(startLsn)) {
                        // The prefix goes into LIKE with only quotes escaped, so any % or _ in a
                        // table name still acts as a wildcard.
                        changesQuery = ConnectionStringUtil.rU("select xid, data from pg_logical_slot_peek_changes('{0}', NULL, NULL) where lsn > '{1}' and data like '{2}%'", new string[] { EscapeLiteral(slotName), EscapeLiteral(startLsn), EscapeLiteral(tablePrefix) });
                    }
                    else {
                        changesQuery = ConnectionStringUtil.rU("select xid, data from pg_logical_slot_peek_changes('{0}', NULL, NULL) where data like '{1}%'", new string[] { EscapeLiteral(slotName), EscapeLiteral(tablePrefix) });
                    }
                    parser = new TestDecodingParser(tablePrefix.Length);
                }
                else if (ConnectionStringUtil.cz(this.decodingPlugin, "wal2json")) {
                    if (!ConnectionStringUtil.BU(startLsn)) {
                        // wal2json filters tables itself through the add-tables option, which
                        // takes an unquoted schema.table.
                        changesQuery = ConnectionStringUtil.rU("select xid, data from pg_logical_slot_peek_changes('{0}', NULL, NULL, 'add-tables', '{1}') where lsn > '{2}'", new string[] { EscapeLiteral(slotName), EscapeLiteral(tableName.A() + "." + tableName.N()), EscapeLiteral(startLsn) });
                    }
                    else {
                        changesQuery = ConnectionStringUtil.rU("select xid, data from pg_logical_slot_peek_changes('{0}', NULL, NULL, 'add-tables', '{1}')", new string[] { EscapeLiteral(slotName), EscapeLiteral(tableName.A() + "." + tableName.N()) });
                    }
                    parser = new Wal2JsonParser(); 
                }

                // Run the CDC command and return the change set
                try {
                    command = ((DatabaseConnection)dataContext).hQ(new SqlCommandRequest(QueryData.i(changesQuery), 1));
                    // The reader is handed to CaC and left open on success; it is closed here only
                    // when setup fails.
                    reader = dataContext.en(command, null, 0);
                    result = new CaC(columns, command, reader, parser);
                }
                catch (System.Exception ex) {
                    if (reader != null) {
                        try {
                            reader.BP();
                        }
                        catch (System.Exception) { }
                    }
                    if (command != null) {
                        try {
                            command.IG();
                        }
                        catch (System.Exception) { }
                    }
                    throw new NotImplementedFeatureException("[PGSQL CDC]", "Failed to execute CDC replication", ex);
                }
            }

            return result;
        }

        // Virtually purge the checkpoint column
        public void ConfirmChanges(string catalog, string schema, string table, object checkpoint) {
            AcknowledgeChanges(checkpoint);

            string key = GetTableKey(catalog, schema, table);
            if (cdcInfoCache.ContainsKey(key)) {
                cdcInfoCache.Remove(key);
            }
        }

        // PostgreSQL does not require that retrieved change set always be closed.
        // Return true to indicate that the connection does should not be closed after each batch.
        public bool SupportsIncrementalSync() {
            bool result = true;
            return result;
        }

        // The CDC columns are dynamic because PostgreSQL requires pg_logical_slot_peek_changes function
        public bool SupportsPositionTracking() {
            bool result = true;
            return result;
        }

        // The primary keys list is constructed from the change set
        public bool RequiresFullReload() {
            bool result = false;
            return result;
        }

        /// <summary>
        /// A null checkpoint, or a gap of more than one between the slot's first xid and the
        /// checkpoint, returns c; an empty slot returns dej. Example: start 105, checkpoint 103
        /// gives a gap of 2, so c.
        /// </summary>
        public int GetCdcStatus(string catalog, string schema, string table, object checkpoint) {
            if (checkpoint == null) {
                return DatabaseSession.c;
            }

            string startXid = GetStartXid(catalog, schema, table);
            if (startXid.Equals("-1")) {
                return DatabaseSession.dej;
            }
            else {
                // cS parses with a default of 0, so a non-numeric xid counts as 0.
                if (!checkpoint.Equals("-1") && ConnectionStringUtil.cS(startXid, 0) - ConnectionStringUtil.cS((string)checkpoint, 0) > 1) {
                    return DatabaseSession.c;
                }
                return DatabaseSession.dei;
            }
        }

        // Get the unique key for a table
        private string GetTableKey(string catalog, string schema, string table) {
            CharBuffer buffer = new CharBuffer();
            if (!ConnectionStringUtil.BU(catalog)) {
                buffer.da(catalog.ToLower()).da(".");
            }
            if (!ConnectionStringUtil.BU(schema)) {
                buffer.da(schema.ToLower()).da(".");
            }
            buffer.da(table.ToLower());
            string key = buffer.ToString();

            return key;
        }

        // Put the identifier in double quotes if it contains anything other than lower case letters,
        // underscores, or digits after the first character
        private string QuoteIdentifier(string identifier) {
            bool needsQuotes = false;
            byte[] bytes = ConnectionStringUtil.nt(identifier);
            for (int i = 0; i < bytes.Length; i++) {
                byte value = bytes[i];
                bool safe = (value >= 97 && value <= 122) || value == 95 || (i > 0 && value >= 48 && value <= 57);
                if (!safe) {
                    needsQuotes = true;
                    break;
                }
            }

            string result = needsQuotes ? "\"" + identifier + "\"" : identifier;
            return result;
        }

        // Escape a value for use inside a single-quoted SQL literal
        private static string EscapeLiteral(string value) {
            return value == null ? value : value.Replace("'", "''");
        }

        // Perform acknowledgement by sending requested status, which updates slot write and flush LSNs
        private void AcknowledgeChanges(object checkpoint) {
            if (checkpoint == null) {
                return;
            }
            string xid = (string)checkpoint;
            // An empty or "-1" checkpoint means nothing was read, so no changes are acknowledged.
            if (xid.Equals("") || xid.Equals("-1")) {
                return;
            }

            string lsn = null;
            PreparedStatement statement = null;
            ConnectionContext reader = null;

            // Determine minimum LSN timestamp using min LSN column in slot change set, which will work even if slot is already at max LSN
            try {
                string query = "select lsn, data from pg_logical_slot_peek_changes('" + EscapeLiteral(slotName) + "', NULL, NULL, 'include-timestamp', 'true')"
                    + " where xid='" + EscapeLiteral(xid) + "'"
                    + " order by lsn desc limit 1";
                statement = ((DatabaseConnection)dataContext).hQ(new SqlCommandRequest(QueryData.i(query), 1));
                reader = dataContext.en(statement, null, 8);
                bool singleRow = true;
                if (reader.Bd()) {
                    // Parse slot change min lsn, timestamp, and next lsn
                    string data = (string)reader.Bn(1);
                    string startMarker = null;
                    string endMarker = null;
                    if (ConnectionStringUtil.cz(this.decodingPlugin, "test_decoding")) {
                        // "data" format: BEGIN 41812\n|table public.\"sheet$1\": INSERT (IDENTITY: \"_rowId_\"[nvarchar]:'OrderDetails{ed8fde09-c649-49f8-a78f-7b16f13a8ee0}MELDANIX11U8A' \"OrderID\"[numeric]:10248 \"ProductID\"[numeric]:11 \"UnitPrice\"[money]:14.0000.. \"Discount\"[real]:0)|\nCOMMIT 41812 (at 2022-10-05 10:02:25.02503-07)
                        startMarker = "(at ";
                        endMarker = ")";
                    }
                    else if (ConnectionStringUtil.cz(this.decodingPlugin, "wal2json")) {
                        // "data" format: [{"timestamp":"2022-10-05 10:02:33.403495-07","change":[{"kind":"update","schema":"public","table":"sheet$3","columnnames":["_rowId_","OrderID","EmployeeID",...],"columntypes":["character varying(100)","double precision","double precision",...],"columnvalues":["OrderDetails{a83e2246-8dd9-4b8d-8ca1-a14223ec2216}PD76MDKA",92.0,3.0,...],"oldkeys":{"keynames":["_rowId_","OrderID","ProductID"],"keytypes":["character varying(100)","double precision","double precision"],"keyvalues":["OrderDetails{a83e2921-8dd9-4b8d-8ca1-a14223ec2216}PD76MDKA",92.0,24.0]}}]}]
                        startMarker = "\"timestamp\":\"";
                        endMarker = "\",\"change\":";
                    }
                    int start = data.IndexOf(startMarker);
                    // Each end marker is searched from the start of data, so it must not appear
                    // before the start marker.
                    int end = data.IndexOf(endMarker);
                    if (start < 0 || end < 0) {
                        throw new NotImplementedFeatureException("[PGSQL CDC]", "The data of min LSN query result set is unexpected");
                    }
                    DateTimeValue timestamp = DateTimeValue.K(TextComparer.b(data, start + startMarker.Length, end));
                    DateTimeValue threshold = DateTimeValue.W();
                    // i(-5) moves the threshold back five units from now; newer transactions stay
                    // in the slot.
                    threshold.i(-5);
                    if (timestamp.Z(threshold) < 0) {
                        lsn = (string)reader.Bn(0);
                    }

                    // The query has limit 1, so a second row counts as an unexpected result.
                    if (reader.Bd()) {
                        singleRow = false;
                    }
                }
                else {
                    singleRow = false;
                }
                if (!singleRow) {
                    throw new NotImplementedFeatureException("[PGSQL CDC]", "The min LSN query result set is unexpected");
                }
            }
            catch (System.Exception ex) {
                throw new NotImplementedFeatureException("[PGSQL CDC]", "Failed to consume slot changes", ex);
            }
            finally {
                if (reader != null) {
                    try {
                        reader.BP();
                    }
                    catch (System.Exception) { }
                }
                if (statement != null) {
                    try {
                        statement.IG();
                    }
                    catch (System.Exception) { }
                }
            }

            if (lsn == null) {
                return;
            }

            // Acknowledge slot not related to cached transaction ID table-wide, which will update write and flush LSN of slot
            try {
                // get_changes consumes everything up to this LSN for every table in the slot, not
                // only this table.
                string query = "select lsn from pg_logical_slot_get_changes('" + EscapeLiteral(slotName) + "', '" + EscapeLiteral(lsn) + "', NULL) order by lsn desc limit 1";
                statement = ((DatabaseConnection)dataContext).hQ(new SqlCommandRequest(QueryData.i(query), 1));
                reader = dataContext.en(statement, null, 8);
                if (reader.Bd()) {
                    string lastLsn = (string)reader.Bn(0);
                }
            }
            catch (System.Exception ex) {
                throw new NotImplementedFeatureException("[PGSQL CDC]", "Failed to consume slot changes", ex);
            }
            finally {
                if (reader != null) {
                    try {
                        reader.BP();
                    }
                    catch (System.Exception) { }
                }
                if (statement != null) {
                    try {
                        statement.IG();
                    }
                    catch (System.Exception) { }
                }
            }
        }
    }
}
