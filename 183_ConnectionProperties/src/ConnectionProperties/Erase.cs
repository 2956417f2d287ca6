/*
 * Customizes the shared BaseProvider for two connection types. CdsDataAccess changes only its
 * names and marks its capabilities as simple. DatabricksDataAccess rewrites generated DDL,
 * supplies its column type table and builds the SQL for keeping history during a table sync. In a
 * sync, QueueSyncStatements picks a strategy from the SyncOptions and queues one or two statements
 * from BuildMergeStatement or BuildJoinUpsertStatement, in an order that the history columns
 * _cdatasync_active, _cdatasync_start and _cdatasync_end depend on. Both classes write the
 * inherited _capabilities field, so the method that runs last decides what the provider reports.
 */
namespace ConnectionProperties {
    using System;

    /// <summary>
    /// Provider for connections that IsCdsConnectionString accepts; apart from its name and prefix
    /// it only changes how capabilities are set up after settings are applied.
    /// </summary>
    internal class CdsDataAccess : BaseProvider {
        public CdsDataAccess(ConnectionInfo connection) : base(connection) {
        }
        public override string GetDataAccessName() {
            string name = "CDATACDSDataAccess";
            return name;
        }
        /// <summary>
        /// The base settings are applied first and the capabilities are rebuilt after them, so
        /// IsSimpleProvider is set on the object left in _capabilities no matter what the base call
        /// put there.
        /// </summary>
        protected internal override void ApplySettings(bool checkConnect) {
            base.ApplySettings(checkConnect);
            InitializeCapabilities();
        }
        /// <summary>
        /// Returns false for a null or empty name; otherwise accepts either of the two names,
        /// compared through PropertyNameValidator.NameEquals.
        /// </summary>
        public static bool IsCdsConnectionString(string name) {
            return ((!PropertyNameValidator.IsNullOrEmpty(name)) && ((PropertyNameValidator.NameEquals(name, "CDS") || PropertyNameValidator.NameEquals(name, "System.Data.CData.CDS"))));
        }
        /// <summary>
        /// Replaces _capabilities with a fresh object from CreateConnectionSettings instead of
        /// changing the existing one, so any capability set on the old object before this call is
        /// lost.
        /// </summary>
        private void InitializeCapabilities() {
            _capabilities = CreateConnectionSettings();
            _capabilities.IsSimpleProvider = true;
        }
        public override string GetProviderPrefix() {
            string prefix = "CDS";
            return prefix;
        }
    }

    /// <summary>
    /// Provider whose overrides change DDL text, identifier quoting, column type mappings, column
    /// alteration and the statements used to sync tables and keep their history.
    /// </summary>
    internal class DatabricksDataAccess : BaseProvider {
        public DatabricksDataAccess(ConnectionInfo connection) : base(connection) {
        }
        protected internal override void ApplySettings(bool checkConnect) {
            base.ApplySettings(checkConnect);
        }
        /// <summary>
        /// Stores the base result in _capabilities as well as returning it, so calling this also
        /// changes the provider's shared capabilities, with SupportsMerge turned on.
        /// </summary>
        public override ProviderCapabilities CreateConnectionSettings() {
            _capabilities = base.CreateConnectionSettings();
            _capabilities.SupportsMerge = true;
            return _capabilities;
        }
        /// <summary>
        /// Identifiers are never quoted by this provider, whatever their text.
        /// </summary>
        protected internal override bool ShouldQuoteIdentifier(string identifier) {
            bool result = (false);
            return result;
        }
        /// <summary>
        /// CREATE TABLE and ALTER ... ADD statements get special handling here; every other
        /// statement, and any ADD the rewrite below cannot place, goes through the base formatter.
        /// </summary>
        public override string GetStatementText(ParameterSetSource statement) {
            string result;
            if (statement is CreateTableStatement) {
                CreateTableStatement create = (CreateTableStatement)statement;
                string modifier = create.GetModifier();
                // A TEMP or TEMPORARY modifier, matched without regard to case, is cleared on the
                // statement object itself, so the emitted CREATE TABLE has no temporary modifier
                // and the caller's statement stays changed.
                if (PropertyNameValidator.EqualsIgnoreCase(modifier, "TEMP") || PropertyNameValidator.EqualsIgnoreCase(modifier, "TEMPORARY")) {
                    create.SetModifier("");
                }
                // The request listener, if one is set, receives the parsed statement before the
                // text is formatted.
                SqlParser request = new SqlParser(statement);
                if (_requestListener != null) {
                    _requestListener.OnRequest(request);
                }
                // The constraint builder is given the table so that the primary key constraint
                // name it generates is seeded from that table's name.
                ConstraintClauseBuilder builder = new ConstraintClauseBuilder(_identifierCase);
                builder.SetTable(statement.GetTable());
                SqlFormatter2 formatter = SqlFormatter2.Create(builder);
                formatter.SetIdentifierCase(_identifierCase);
                result = formatter.Format(statement);
            } else {
                // An ADD action is rewritten as text; for example "ALTER TABLE t ADD c INT"
                // becomes "ALTER TABLE t ADD COLUMN (c INT)", with everything after " ADD "
                // wrapped in parentheses.
                if (statement is RenameTarget) {
                    RenameTarget alter = (RenameTarget)statement;
                    if (alter.GetAction().GetKind() == AlterActionKind.Add) {
                        string text = alter.ToString();
                        string upper = text.ToUpper();
                        // The search uses an upper-cased copy so "add" matches in any case, while
                        // the pieces are cut from the original text. A match at position 0 is not
                        // rewritten, because the test is greater than zero.
                        if (upper.IndexOf(" ADD ") > 0) {
                            // Adding the 5 characters of " ADD " puts num just after the keyword
                            // and its trailing space, where "COLUMN (" is inserted.
                            int num = upper.IndexOf(" ADD ") + 5;
                            return StringHelper.Substring(text, 0, num) + "COLUMN (" + StringHelper.SubstringFrom(text, num) + ")";
                        }
                    }
                }
                result = base.GetStatementText(statement);
            }
            return result;
        }
        /// <summary>
        /// Builds a staging table named "t_temp_delete_" plus the key from BuildUniqueKey over the
        /// source's catalog, schema and name, in the same catalog and schema. It passes that table
        /// to ExecuteNonQuery and then to InsertInto with the given column, and returns the staging
        /// table.
        /// </summary>
        public override TableName PrepareStagingTable(TableName source, string column, ItemList2<string> keyColumns) {
            string upText = ("t_temp_delete_" + BuildUniqueKey(source.Catalog(), source.Schema(), source.Name()));
            TableName tempSource = TableName.Create(source.Catalog(), source.Schema(), upText).NoKeysNoRows();
            ExecuteNonQuery(tempSource, true);
            InsertInto(tempSource, column, null, false);
            return tempSource;
        }
        /// <summary>
        /// Builds an UPDATE that sets one column to the literal from GetLiteral on rows of source
        /// that have a matching row in target. With keys [id, region] and column flag it reads:
        /// UPDATE &lt;source&gt; AS D SET flag = &lt;literal&gt; WHERE EXISTS (SELECT id, region
        /// FROM &lt;target&gt; AS S WHERE D.id = S.id AND D.region = S.region).
        /// </summary>
        public override string BuildUpdateExistsStatement(TableName source, string column, string target, ItemList2<string> keyColumns) {
            SqlTextBuilder fields = new SqlTextBuilder();
            SqlTextBuilder join = new SqlTextBuilder();
            // Both lists get a separator only before the second and later keys, so neither begins
            // with a stray ", " or " AND ".
            for (int i = 0; i < keyColumns.GetCount(); i += 1) {
                string field = keyColumns.Get(i);
                if (i > 0) {
                    fields.Append(", ");
                    join.Append(" AND ");
                }
                fields.Append(field);
                join.Append("D.").Append(field);
                join.Append(" = S.").Append(field);
            }
            SqlTextBuilder update = new SqlTextBuilder()
            .Append(@"UPDATE ")
            .Append(EncloseIdentifier(source))
            .Append(@" AS D SET ")
            .Append(column)
            .Append(@" = ")
            .Append(GetLiteral(true, 3, 0))
            .Append(@" WHERE EXISTS (SELECT ")
            .Append(fields.ToString())
            .Append(@" FROM ")
            .Append(@target)
            .Append(@" AS S WHERE ")
            .Append(@join)
            .Append(@")");
            return update.ToString();
        }

        public static bool IsDatabricksConnectionString(string name) {
            return ((!PropertyNameValidator.IsNullOrEmpty(name)) && ((PropertyNameValidator.NameEquals(name, "databricks") || PropertyNameValidator.NameEquals(name, "System.Data.CData.Databricks"))));
        }
        /// <summary>
        /// Queues the history statements for a sync. Note that the sync target is passed as the
        /// first argument of the builders and the source as the second, so the first argument names
        /// the table whose backup rows are written.
        /// </summary>
        public override void QueueSyncStatements(TableName source, TableName target, SyncOptions options) {
            // Catalog, schema and name are unquoted and rebuilt into new TableName values, so the
            // builders receive bare names to enclose themselves.
            string targetName = Unquote(target.Name());
            TableName targetTable = TableName.Create(Unquote(target.Catalog()), Unquote(target.Schema()), targetName).NoKeysNoRows();
            string sourceName = Unquote(source.Name());
            TableName sourceTable = TableName.Create(Unquote(source.Catalog()), Unquote(source.Schema()), sourceName).NoKeysNoRows();
            string[] keyColumns = options.KeyColumns;
            string sql = "";
            // When history is kept with snapshots, the first statement closes the active rows of
            // each key and the second adds rows taken from the source backup.
            if (options.KeepHistory && options.UseSnapshots) {
                sql = BuildJoinUpsertStatement(targetTable, sourceTable, keyColumns, false);
                Enqueue(new CommandRequest(new SqlParser(sql, null, SqlNodeKind.NonQuery), 1), null, 0);
                sql = BuildJoinUpsertStatement(targetTable, sourceTable, keyColumns, true);
                Enqueue(new CommandRequest(new SqlParser(sql, null, SqlNodeKind.NonQuery), 1), null, 0);
            } else if (options.HasOption(4)) {
                sql = BuildMergeStatement(targetTable, sourceTable, keyColumns, false);
                Enqueue(new CommandRequest(new SqlParser(sql, null, SqlNodeKind.NonQuery), 1), null, 0);
            } else {
                // The MERGE runs before the INSERT. Running them the other way round would let the
                // MERGE also match the newly inserted rows that are marked active and close them
                // at once.
                sql = BuildMergeStatement(targetTable, sourceTable, keyColumns, false);
                Enqueue(new CommandRequest(new SqlParser(sql, null, SqlNodeKind.NonQuery), 1), null, 0);
                sql = BuildMergeStatement(targetTable, sourceTable, keyColumns, true);
                Enqueue(new CommandRequest(new SqlParser(sql, null, SqlNodeKind.NonQuery), 1), null, 0);
            }
        }
        public override string GetDataAccessName() {
            string name = "CDATADatabricksDataAccess";
            return name;
        }

        /// <summary>
        /// Builds one of two statements over the backup tables that StorageBackUpTableHelper names
        /// for source and target, using only the newest row of each key in the target backup, where
        /// newest means the largest _cdatasync_start. With checkpointBackup false it is a MERGE
        /// that closes active rows; with true it is an INSERT that copies rows.
        /// </summary>
        protected internal string BuildJoinUpsertStatement(TableName source, TableName target, string[] keyCollection, bool checkpointBackup)
        {
            // The column list comes from the first argument's table and is used both as the INSERT
            // column list and as the columns selected from the second table, so the two tables are
            // expected to share these column names.
            ColumnInfo[] queryFields = FetchColumns(source.Catalog(), source.Schema(), source.Name(), null);
            string checkPointState = EncloseIdentifier(GenericDataAccess.StorageBackUpTableHelper(source, numBackupTableHistory));
            string checkPointRef = EncloseIdentifier(GenericDataAccess.StorageBackUpTableHelper(target, numBackupTableHistory));
            SqlTextBuilder sb = new SqlTextBuilder ();
            string resultStr;
            if (checkpointBackup)
            {
                sb.Append(@"INSERT INTO " + checkPointState + " (");
                for (int i = 0; i < queryFields.Length; i += 1) {
                    sb.Append(NEncloseIdentifier (queryFields[i].Name()));
                    if (i != queryFields.Length-1) {
                        sb.Append(@", ");
                    }
                    else {
                        sb.Append(@")");
                    }
                }

                sb.Append(" SELECT ");
                for (int i = 0; i < queryFields.Length; i += 1) {
                    sb.Append(@"`A`.");
                    sb.Append(NEncloseIdentifier (queryFields[i].Name()));
                    if (i != queryFields.Length-1) {
                        sb.Append(@", ");
                    }
                }
                sb.Append(" FROM " + checkPointRef + " AS `A` ");

                sb.Append(@"INNER JOIN (SELECT ");
                // Each key is followed by ", ", and the max(...) column written next follows the
                // last comma, so the select list ends without a dangling separator.
                foreach (string key in keyCollection)
                {
                    sb.Append(NEncloseIdentifier (key)).Append(@", ");
                }
                sb.Append("max(" + NEncloseIdentifier ("_cdatasync_start") + ") AS `T` " +
                    "FROM " + checkPointRef + " GROUP BY ");
                for (int i = 0; i < keyCollection.Length; i += 1) {
                    if (i != 0) {
                        sb.Append(@", ");
                    }
                    sb.Append(NEncloseIdentifier (keyCollection[i]));
                }
                sb.Append(") AS `B` ");

                sb.Append("ON ");
                for(int i=0; i<keyCollection.Length; i++){
                    if (i != 0)
                        sb.Append(@" AND ");
                    sb.Append(@"`A`.").Append(NEncloseIdentifier (keyCollection[i])).Append(@" = ").Append(@"`B`.").Append(NEncloseIdentifier (keyCollection[i]));
                }
                sb.Append(NEncloseIdentifier ("_cdatasync_start"));

                resultStr = sb.ToString();
            }
            else
            {
                // Example with key id: if the target backup holds id 1 with start values 5 and 9,
                // subquery B gives (1, 9), C keeps only the row with start 9, and the active row
                // of id 1 in the source backup is set inactive with _cdatasync_end = 9.
                sb.Append(@"MERGE INTO ")
                    .Append(@checkPointState)
                    .Append(@" AS A USING (SELECT ");

                for (int i = 0; i < queryFields.Length; i += 1) {
                    sb.Append(@"`A`.");
                    sb.Append(NEncloseIdentifier (queryFields[i].Name()));
                    if (i != queryFields.Length-1) {
                        sb.Append(@", ");
                    }
                }

                sb.Append(" FROM ").Append(checkPointRef + " AS `A` INNER JOIN (SELECT ");
                foreach (string key in keyCollection)
                {
                    sb.Append(NEncloseIdentifier (key)).Append(@", ");
                }
                sb.Append(" MAX(`_cdatasync_start`) AS `T` FROM ");
                sb.Append(checkPointRef).Append(" GROUP BY ");
                for (int i = 0; i < keyCollection.Length; i += 1) {
                    if (i != 0) {
                        sb.Append(@", ");
                    }
                    sb.Append(NEncloseIdentifier (keyCollection[i]));
                }
                sb.Append(") AS `B` ON ");
                for(int i=0; i<keyCollection.Length; i++){
                    if (i != 0)
                            sb.Append(@" AND ");
                    sb.Append(@"`A`.").Append(NEncloseIdentifier (keyCollection[i])).Append(@" = ").Append(@"`B`.").Append(NEncloseIdentifier (keyCollection[i]));
                }
                // This filter drops every version of a key except the one whose _cdatasync_start
                // equals the group maximum T. Two rows that tie on that maximum would both remain
                // in C.
                sb.Append(@" WHERE `A`.`_cdatasync_start` = `B`.`T`)" + 
                " AS `C` ON (");
                // Each key comparison ends with " AND ", and the active flag test written next
                // completes the condition, so only rows still marked active can be matched and
                // closed.
                foreach (string key in keyCollection)
                {
                    sb.Append(@"`A`.").Append(NEncloseIdentifier (key)).Append(@" = ").Append(@"`C`.").Append(NEncloseIdentifier (key)).Append(@" AND ");
                }
                sb.Append(@"`A`.").Append(NEncloseIdentifier ("_cdatasync_active")).Append(@" = true) WHEN MATCHED THEN UPDATE SET `A`.")
                    .Append(NEncloseIdentifier ("_cdatasync_active"))
                    .Append(@" = False, `A`.").Append(NEncloseIdentifier ("_cdatasync_end")).Append(@" = `C`.").Append(NEncloseIdentifier ("_cdatasync_start"))
                    .Append(@";");
                resultStr = sb.ToString();
            }
            return resultStr;
        }

        /// <summary>
        /// Returns a new list of type mappings each time it is called, one entry per type, in the
        /// order they are added here. BINARY appears twice: once with native type BINARY and once
        /// with native type VARBINARY.
        /// </summary>
        protected internal override ItemList GetColumnTypeMappings()
        {
            ItemList DataMap = new ItemList();

            TypeMapping tmpVARCHAR = new TypeMapping();
            tmpVARCHAR.SourceType = (@"VARCHAR");
            tmpVARCHAR.WireSize = (16);
            tmpVARCHAR.Precision = (int.MaxValue);
            tmpVARCHAR.CreateOrigin = (@"VARCHAR");
            tmpVARCHAR.CreateParams = (@"length");
            tmpVARCHAR.NativeType = (@"VARCHAR");
            tmpVARCHAR.CaseSensitivity = (false);
            tmpVARCHAR.IsTextual = (true);
            tmpVARCHAR.DefaultPrecision = (null);
            tmpVARCHAR.DefaultScale = (null);
            DataMap.Add(tmpVARCHAR);

            // The STRING source type is created and stored as CHAR, with a length parameter, while
            // VARCHAR keeps VARCHAR.
            TypeMapping tmpSTRING = new TypeMapping();
            tmpSTRING.SourceType = (@"STRING");
            tmpSTRING.Length = (16);
            tmpSTRING.WireSize = (23);
            tmpSTRING.Precision = (int.MaxValue);
            tmpSTRING.CreateOrigin = (@"CHAR");
            tmpSTRING.CreateParams = (@"length");
            tmpSTRING.NativeType = (@"CHAR");
            tmpSTRING.CaseSensitivity = (false);
            tmpSTRING.IsTextual = (true);
            tmpSTRING.DefaultPrecision = (null);
            tmpSTRING.DefaultScale = (null);
            DataMap.Add(tmpSTRING);

            TypeMapping tmpBit = new TypeMapping();
            tmpBit.SourceType = (@"BIT");
            tmpBit.WireSize = (3);
            tmpBit.Precision = (1);
            tmpBit.CreateOrigin = (@"BIT");
            tmpBit.CreateParams = (null);
            tmpBit.NativeType = (@"BIT");
            tmpBit.CaseSensitivity = (true);
            tmpBit.IsTextual = (true);
            tmpBit.DefaultPrecision = (null);
            tmpBit.DefaultScale = (null);
            DataMap.Add(tmpBit);

            TypeMapping tmpBINARY = new TypeMapping();
            tmpBINARY.SourceType = (@"BINARY");
            tmpBINARY.WireSize = (1);
            tmpBINARY.Precision = (int.MaxValue);
            tmpBINARY.CreateOrigin = (@"BINARY");
            tmpBINARY.CreateParams = (null);
            tmpBINARY.NativeType = (@"BINARY");
            tmpBINARY.CaseSensitivity = (true);
            tmpBINARY.IsTextual = (true);
            tmpBINARY.DefaultPrecision = (null);
            tmpBINARY.DefaultScale = (null);
            DataMap.Add(tmpBINARY);

            TypeMapping tmpBINARY2 = new TypeMapping();
            tmpBINARY2.SourceType = (@"BINARY");
            tmpBINARY2.WireSize = (1);
            tmpBINARY2.Precision = (int.MaxValue);
            tmpBINARY2.CreateOrigin = (@"BINARY");
            tmpBINARY2.CreateParams = (null);
            tmpBINARY2.NativeType = (@"VARBINARY");
            tmpBINARY2.CaseSensitivity = (true);
            tmpBINARY2.IsTextual = (true);
            tmpBINARY2.DefaultPrecision = (null);
            tmpBINARY2.DefaultScale = (null);
            DataMap.Add(tmpBINARY2);

            TypeMapping tmpBIGINT = new TypeMapping();
            tmpBIGINT.SourceType = (@"BIGINT");
            tmpBIGINT.WireSize = (12);
            tmpBIGINT.Precision = (19);
            tmpBIGINT.CreateOrigin = (@"BIGINT");
            tmpBIGINT.CreateParams = (null);
            tmpBIGINT.NativeType = (@"BIGINT");
            tmpBIGINT.CaseSensitivity = (true);
            tmpBIGINT.IsTextual = (true);
            tmpBIGINT.DefaultPrecision = (null);
            tmpBIGINT.DefaultScale = (null);
            DataMap.Add(tmpBIGINT);

            TypeMapping tmpINTEGER = new TypeMapping();
            tmpINTEGER.SourceType = (@"INTEGER");
            tmpINTEGER.WireSize = (11);
            tmpINTEGER.Precision = (10);
            tmpINTEGER.CreateOrigin = (@"INTEGER");
            tmpINTEGER.CreateParams = (null);
            tmpINTEGER.NativeType = (@"INTEGER");
            tmpINTEGER.CaseSensitivity = (true);
            tmpINTEGER.IsTextual = (true);
            tmpINTEGER.DefaultPrecision = (null);
            tmpINTEGER.DefaultScale = (null);
            DataMap.Add(tmpINTEGER);

            TypeMapping tmpSMALLINT = new TypeMapping();
            tmpSMALLINT.SourceType = (@"SMALLINT");
            tmpSMALLINT.WireSize = (10);
            tmpSMALLINT.Precision = (5);
            tmpSMALLINT.CreateOrigin = (@"SMALLINT");
            tmpSMALLINT.CreateParams = (null);
            tmpSMALLINT.NativeType = (@"SMALLINT");
            tmpSMALLINT.CaseSensitivity = (true);
            tmpSMALLINT.IsTextual = (true);
            tmpSMALLINT.DefaultPrecision = (null);
            tmpSMALLINT.DefaultScale = (null);
            DataMap.Add(tmpSMALLINT);

            TypeMapping tmpFLOAT = new TypeMapping();
            tmpFLOAT.SourceType = (@"FLOAT");
            tmpFLOAT.WireSize = (15);
            tmpFLOAT.Precision = (24);
            tmpFLOAT.CreateOrigin = (@"FLOAT");
            tmpFLOAT.CreateParams = (null);
            tmpFLOAT.NativeType = (@"FLOAT");
            tmpFLOAT.CaseSensitivity = (true);
            tmpFLOAT.IsTextual = (true);
            tmpFLOAT.DefaultPrecision = (null);
            tmpFLOAT.DefaultScale = (null);
            DataMap.Add(tmpFLOAT);

            TypeMapping tmpDOUBLE = new TypeMapping();
            tmpDOUBLE.SourceType = (@"DOUBLE");
            tmpDOUBLE.WireSize = (8);
            tmpDOUBLE.Precision = (53);
            tmpDOUBLE.CreateOrigin = (@"DOUBLE");
            tmpDOUBLE.CreateParams = (null);
            tmpDOUBLE.NativeType = (@"DOUBLE");
            tmpDOUBLE.CaseSensitivity = (true);
            tmpDOUBLE.IsTextual = (true);
            tmpDOUBLE.DefaultPrecision = (null);
            tmpDOUBLE.DefaultScale = (null);
            DataMap.Add(tmpDOUBLE);

            // DECIMAL is the only entry with a placeholder template; its two placeholders line up
            // with the CreateParams "precision, scale", and its defaults would fill them as
            // DECIMAL(38,0).
            TypeMapping tmpDECIMAL = new TypeMapping();
            tmpDECIMAL.SourceType = (@"DECIMAL");
            tmpDECIMAL.WireSize = (7);
            tmpDECIMAL.Precision = (38);
            tmpDECIMAL.CreateOrigin = (@"DECIMAL({0},{1})");
            tmpDECIMAL.CreateParams = (@"precision, scale");
            tmpDECIMAL.NativeType = (@"DECIMAL");
            tmpDECIMAL.CaseSensitivity = (true);
            tmpDECIMAL.IsTextual = (false);
            tmpDECIMAL.DefaultPrecision = (@"38");
            tmpDECIMAL.DefaultScale = (@"0");
            DataMap.Add(tmpDECIMAL);

            TypeMapping tmpDATE = new TypeMapping();
            tmpDATE.SourceType = (@"DATE");
            tmpDATE.WireSize = (5);
            tmpDATE.Precision = (3);
            tmpDATE.CreateOrigin = (@"DATE");
            tmpDATE.CreateParams = (null);
            tmpDATE.NativeType = (@"DATE");
            tmpDATE.CaseSensitivity = (true);
            tmpDATE.IsTextual = (true);
            tmpDATE.DefaultPrecision = (null);
            tmpDATE.DefaultScale = (null);
            DataMap.Add(tmpDATE);

            TypeMapping tmpTIME = new TypeMapping();
            tmpTIME.SourceType = (@"TIME");
            tmpTIME.WireSize = (17);
            tmpTIME.Precision = (5);
            tmpTIME.CreateOrigin = (@"TIME");
            tmpTIME.CreateParams = (null);
            tmpTIME.NativeType = (@"TIME");
            tmpTIME.CaseSensitivity = (true);
            tmpTIME.IsTextual = (true);
            tmpTIME.DefaultPrecision = (null);
            tmpTIME.DefaultScale = (null);
            DataMap.Add(tmpTIME);

            TypeMapping tmpTIMESTAMP = new TypeMapping();
            tmpTIMESTAMP.SourceType = (@"TIMESTAMP");
            tmpTIMESTAMP.WireSize = (6);
            tmpTIMESTAMP.Precision = (8);
            tmpTIMESTAMP.CreateOrigin = (@"TIMESTAMP");
            tmpTIMESTAMP.CreateParams = (null);
            tmpTIMESTAMP.NativeType = (@"TIMESTAMP");
            tmpTIMESTAMP.CaseSensitivity = (true);
            tmpTIMESTAMP.IsTextual = (true);
            tmpTIMESTAMP.DefaultPrecision = (null);
            tmpTIMESTAMP.DefaultScale = (null);
            DataMap.Add(tmpTIMESTAMP);

            TypeMapping tmpUUID = new TypeMapping();
            tmpUUID.SourceType = (@"UUID");
            tmpUUID.WireSize = (9);
            tmpUUID.Precision = (16);
            tmpUUID.CreateOrigin = (@"UUID");
            tmpUUID.CreateParams = (null);
            tmpUUID.NativeType = (@"UUID");
            tmpUUID.CaseSensitivity = (false);
            tmpUUID.IsTextual = (false);
            tmpUUID.DefaultPrecision = (null);
            tmpUUID.DefaultScale = (null);
            DataMap.Add(tmpUUID);

            return DataMap;
        }
        /// <summary>
        /// Passes a Clone() of the options to the base alteration. When option 1 is set, the data
        /// type and size alteration flags are cleared on that clone and each cleared flag is
        /// logged. When NotNull is 0 and key columns are present, NotNull is set to 1 before the
        /// base call.
        /// </summary>
        public override ColumnAlterResult AlterColumn(ResultSet column, TableName table, SyncOptions options) {
            
            // Flags are cleared only on tmpOptions, and only tmpOptions reaches base.AlterColumn.
            SyncOptions tmpOptions = options.Clone ();
            if (tmpOptions.HasOption(1)) {
                if (tmpOptions.HasAlterFlag(32)) {
                    tmpOptions.AlterFlags &= ~32;
                    Log(GenericDataAccess.DebugLevel, LogLevel.ResourceStrings.GetCategory(GetLogSource()), "The column data type alteration is disabled.", new object[0]);
                }
                if (tmpOptions.HasAlterFlag(16)) {
                    tmpOptions.AlterFlags &= ~16;
                    Log(GenericDataAccess.DebugLevel, LogLevel.ResourceStrings.GetCategory(GetLogSource()), "The column size alteration is disabled.", new object[0]);
                }
            }
            if ((options.NotNull == 0) && options.KeyColumns != null && (options.KeyColumns.Length > 0)) {
                options.NotNull = 1;
            }
            ColumnAlterResult result =  base.AlterColumn (column, table, tmpOptions);
            return result;
        }

        /// <summary>
        /// With checkpointBackup true this copies every row of the second backup table into the
        /// first with SELECT *, which relies on both tables having the same column order. Otherwise
        /// it MERGEs the second into the first, and any active row in the first that matches on all
        /// keys is set inactive, with its _cdatasync_end taken from the second table's
        /// _cdatasync_start.
        /// </summary>
        protected internal string BuildMergeStatement(TableName source, TableName target, string[] keyCollection, bool checkpointBackup)
        {
            string sourceStr = EncloseIdentifier(GenericDataAccess.StorageBackUpTableHelper(source, numBackupTableHistory));
            string targetStr = EncloseIdentifier(GenericDataAccess.StorageBackUpTableHelper(target, numBackupTableHistory));
            string resultStr;
            if (checkpointBackup)
            {
                resultStr = "INSERT INTO " + sourceStr + " SELECT * FROM " + targetStr;
            }
            else
            {
                SqlTextBuilder sql = new SqlTextBuilder ();
                sql.Append(@"MERGE INTO ")
                .Append(@sourceStr)
                .Append(@" AS A USING ")
                .Append(@targetStr)
                .Append(@" AS B ON (");

                // Key comparisons are joined with " AND ", and the active flag test is added after
                // the last one, so with keys [id, region] the condition is (A.id = B.id AND
                // A.region = B.region AND A._cdatasync_active = true).
                for(int i=0; i<keyCollection.Length; i++){
                    if (i != 0)
                        sql.Append(@" AND ");
                    sql.Append(@"A.")
                    .Append(NEncloseIdentifier(keyCollection[i]))
                    .Append(@" = ")
                    .Append(@"B.")
                    .Append(NEncloseIdentifier(keyCollection[i]));
                }
                sql.Append(@" AND A.")
                    .Append(NEncloseIdentifier("_cdatasync_active"))
                    .Append(@" = true) WHEN MATCHED THEN UPDATE SET A.")
                    .Append(NEncloseIdentifier("_cdatasync_active"))
                    .Append(@" = False, A.")
                    .Append(NEncloseIdentifier("_cdatasync_end"))
                    .Append(@" = B.")
                    .Append(NEncloseIdentifier("_cdatasync_start"))
                    .Append(@";");
                resultStr = sql.ToString();
            }
            return resultStr;
        }
    }

}
