/*
 * Adapts a generic database driver base to Oracle. It sizes identifiers from the server version
 * and supplies the type mappings, ROWNUM paging, procedure call syntax and MERGE statements. It
 * also manages cache writes through session temp tables. The server version, the log-mode details
 * and the first change reader are each built once and cached in fields, so ConfigureReplication
 * should run before CreateChangeReader to choose between the LogMiner and Flashback readers.
 * CreateTempTable registers the temp table names that ExecuteReader, MergeData, PreWrite and
 * PostWrite look up, and PreWrite records the indexes and keys it switches off so PostWrite can
 * restore them. The version, log-mode and logging checks log their failures and fall back to a
 * default instead of throwing.
 */
namespace ConnectionProperties
{
    /// <summary>
    /// Holds per-connection state that several methods share, so one driver instance should serve
    /// one connection's sequence of calls.
    /// </summary>
    internal class OracleDriver : BaseDriver
    {
        /// <summary>
        /// Filled by QueryLogModeInfo on the first ConfigureReplication call and reused afterwards;
        /// it stays null until then.
        /// </summary>
        protected internal LogModeInfo LogInfo = null;
        /// <summary>
        /// Longest table name the driver generates. Initialize sets it to 30 or 128, or to a
        /// smaller configured value, and eV and eR shorten names to it. It keeps the int default of
        /// 0 until a connected Initialize runs.
        /// </summary>
        private int tableNameMaxSize;
        /// <summary>
        /// First reader built by CreateChangeReader; later calls return it even when their
        /// arguments differ.
        /// </summary>
        private ResultFactory changeReader = null;
        /// <summary>
        /// Indexes and primary-key constraints that PreWrite switched off, each tagged in O with
        /// its table name; PostWrite turns them back on and removes the entries it restored.
        /// </summary>
        private StringList2<IndexInfo> disabledIndexes = new StringList2<IndexInfo>();
        /// <summary>
        /// Names of tables made by CreateTempTable, created on first use. While it is null,
        /// PreWrite, PostWrite and TruncateTempTable treat every table as an ordinary one.
        /// </summary>
        private ElementList<string> tempTables = null;
        /// <summary>
        /// Selects the LogMiner readers when true; it starts true and ConfigureReplication is the
        /// only place in this class that can switch it to Flashback.
        /// </summary>
        private bool useLogMiner = true;
        /// <summary>
        /// Together with tempTables, decides whether PreWrite and PostWrite skip a table;
        /// CreateTempTable sets it after a successful create.
        /// </summary>
        private bool tempTableReady = true;
        public OracleDriver(ConnectionHandle connection) : base(connection)
        {
        }
        /// <summary>
        /// Runs the base setup. Then, only when connected, it derives tableNameMaxSize from the
        /// server version: 128 for 12.2 and later, otherwise 30. Example: a 12.1 server gives a
        /// limit of 30, and a 19.3 server gives 128.
        /// </summary>
        protected internal override void Initialize(bool connected)
        {
            base.Initialize(connected);
            // Assigned before the connected check, so it is set even when Initialize runs without
            // a connection.
            this.axn = DatabaseMetaDataBase.axa;
            bool flag = !connected;
            if (!flag)
            {
                ServerVersion version = this.GetServerVersion();
                // Version 12 needs a minor of 2 or more, and any major above 12 qualifies.
                flag = ((version.O == 12 && version.Y >= 2) || version.O > 12);
                int num;
                if (flag)
                {
                    num = 128;
                }
                else
                {
                    num = 30;
                }
                // The configured tablenamemaxsize option is read through base.S and
                // StringUtil2.gK, with the version limit passed in alongside it.
                this.tableNameMaxSize = StringUtil2.gK(base.S("tablenamemaxsize"), num);
                // A configured value is kept only when it is at most the version limit and not -1.
                // Example: on a 128 server a setting of 64 stays 64, while 200 or -1 become 128.
                flag = (this.tableNameMaxSize <= num && this.tableNameMaxSize != -1);
                if (!flag)
                {
                    this.tableNameMaxSize = num;
                }
            }
        }
        /// <summary>
        /// Returns a fixed provider name, whatever the connection state.
        /// </summary>
        public override string GetProviderName()
        {
            string result = "CDataOracleDataAccess";
            return result;
        }
        /// <summary>
        /// Queries the version once and caches it in axv. QueryServerVersion returns a fallback
        /// instead of null, so after a failed first query the cached 12.0 is reused rather than
        /// queried again.
        /// </summary>
        public override ServerVersion GetServerVersion()
        {
            bool flag = this.axv == null;
            if (flag)
            {
                this.axv = this.QueryServerVersion();
            }
            return this.axv;
        }
        /// <summary>
        /// Reads the first Oracle product row and takes the first two dot-separated parts as the
        /// major and minor numbers. Example: '19.3.0.0.0' yields 19 and 3. A string with no dot
        /// throws at array[1], and the catch turns that into the 12.0 fallback, as it does for any
        /// other error.
        /// </summary>
        private ServerVersion QueryServerVersion()
        {
            CommandHandle command = null;
            QueryResult reader = null;
            ServerVersion result;
            try
            {
                string sql = "SELECT VERSION FROM PRODUCT_COMPONENT_VERSION WHERE PRODUCT LIKE 'Oracle%'";
                // JZ prepares the command; the finally block below closes both the command and the
                // reader.
                command = this.JZ(new CommandRequest(ResultMetadata.k(sql), 1));
                reader = this.ExecuteReader(command, null, 0);
                bool flag = reader.qn();
                if (flag)
                {
                    string text = (string)reader.MO(0);
                    this.H(DatabaseMetaDataBase.s, "Current server version: {0}", new object[]
					{
						text
					});
                    string[] array = StringUtil2.oQ(text, '.');
                    result = new ServerVersion(StringUtil2.MW(array[0]), StringUtil2.MW(array[1]));
                    return result;
                }
            }
            catch (System.Exception ex)
            {
                this.H(DatabaseMetaDataBase.awy, "Getting Oracle version is failed. error: {0}", new object[]
				{
					StringUtil2.IY(ex)
				});
            }
            finally
            {
                // Cleanup runs on success, on failure and on the early return alike. Each close is
                // wrapped separately, so a failing reader close does not skip the command close.
                bool flag = reader != null;
                if (flag)
                {
                    try
                    {
                        reader.qE();
                    }
                    catch (System.Exception)
                    {
                    }
                }
                flag = (command != null);
                if (flag)
                {
                    try
                    {
                        command.sL();
                    }
                    catch (System.Exception)
                    {
                    }
                }
            }
            // Reached when the query returns no row or throws.
            result = new ServerVersion(12, 0);
            return result;
        }
        /// <summary>
        /// Logs the call and delegates to j with the catalog, schema and table.
        /// </summary>
        public override ColumnInfo[] GetColumns(string catalog, string schema, string table, string column)
        {
            this.xI();
            this.e(StringUtil2.oY("Invoking getColumns({0}, {1}, {2})", new string[]
			{
				catalog,
				schema,
				table
			}), DatabaseMetaDataBase.awy);
            ColumnInfo[] result = this.j(catalog, schema, table);
            return result;
        }
        /// <summary>
        /// Ignores its arguments and returns the factory for one fixed provider name, the same name
        /// that IsOciDriverName tests for.
        /// </summary>
        protected internal override IdentifierQuoter GetProviderFactory(string provider, string connectionString, ConnectionProperties2<string, string> properties)
        {
            IdentifierQuoter factory = IdentifierQuoter.X("System.Data.CData.OracleOci");
            return factory;
        }
        /// <summary>
        /// The builder receives tableNameMaxSize when it is created, so it should be created after
        /// a connected Initialize has set the limit.
        /// </summary>
        protected internal override TypeConverterFactory CreateQueryBuilder()
        {
            TypeConverterFactory result = new OracleQueryBuilder(this, this.tableNameMaxSize, false, true);
            return result;
        }
        /// <summary>
        /// Builds the Oracle column type table as one ColumnTypeMapping per entry, in a fixed
        /// order. T holds the Oracle type, f holds the DDL template whose {0} takes a length, and b
        /// holds the generic type name it serves. Several generic types share an Oracle type:
        /// NUMBER backs BIT, BIGINT, INTEGER, SMALLINT, FLOAT, DOUBLE and DECIMAL, and BLOB backs
        /// both BINARY and VARBINARY.
        /// </summary>
        protected internal override ColumnTypeMappings GetTypeMappings()
        {
            ColumnTypeMappings mappings = new ColumnTypeMappings();
            // VARCHAR2 appears twice: this entry serves VARCHAR with q 4000, and the fourth entry
            // serves CHAR with q 2147483647. CLOB is the other entry for VARCHAR.
            ColumnTypeMapping mapping = new ColumnTypeMapping();
            mapping.T = "VARCHAR2";
            mapping.h = 16;
            mapping.q = 4000;
            mapping.f = "VARCHAR2({0})";
            mapping.k = "length";
            mapping.b = "VARCHAR";
            mapping.J = false;
            mapping.v = true;
            mapping.Y = null;
            mapping.j = null;
            mappings.Add(mapping);
            ColumnTypeMapping mapping2 = new ColumnTypeMapping();
            mapping2.T = "CLOB";
            mapping2.h = 16;
            mapping2.q = 2147483647;
            mapping2.f = "CLOB";
            mapping2.k = null;
            mapping2.b = "VARCHAR";
            mapping2.J = true;
            mapping2.v = true;
            mapping2.Y = null;
            mapping2.j = null;
            mappings.Add(mapping2);
            ColumnTypeMapping mapping3 = new ColumnTypeMapping();
            mapping3.T = "CHAR";
            mapping3.h = 23;
            mapping3.q = 255;
            mapping3.f = "CHAR({0})";
            mapping3.k = "length";
            mapping3.b = "CHAR";
            mapping3.J = false;
            mapping3.v = true;
            mapping3.Y = null;
            mapping3.j = null;
            mappings.Add(mapping3);
            ColumnTypeMapping mapping4 = new ColumnTypeMapping();
            // This entry and the NUMBER entry for BIT are the only ones that also set D.
            mapping4.T = "VARCHAR2";
            mapping4.D = 16;
            mapping4.h = 23;
            mapping4.q = 2147483647;
            mapping4.f = "VARCHAR2({0})";
            mapping4.k = "length";
            mapping4.b = "CHAR";
            mapping4.J = false;
            mapping4.v = true;
            mapping4.Y = null;
            mapping4.j = null;
            mappings.Add(mapping4);
            ColumnTypeMapping mapping5 = new ColumnTypeMapping();
            mapping5.T = "NUMBER";
            mapping5.D = 7;
            mapping5.h = 3;
            mapping5.q = 38;
            mapping5.f = "NUMBER";
            mapping5.k = null;
            mapping5.b = "BIT";
            mapping5.J = true;
            mapping5.v = true;
            mapping5.Y = null;
            mapping5.j = null;
            mappings.Add(mapping5);
            ColumnTypeMapping mapping6 = new ColumnTypeMapping();
            mapping6.T = "BLOB";
            mapping6.h = 1;
            mapping6.q = 2147483647;
            mapping6.f = "BLOB";
            mapping6.k = null;
            mapping6.b = "BINARY";
            mapping6.J = true;
            mapping6.v = true;
            mapping6.Y = null;
            mapping6.j = null;
            mappings.Add(mapping6);
            ColumnTypeMapping mapping7 = new ColumnTypeMapping();
            mapping7.T = "BLOB";
            mapping7.h = 1;
            mapping7.q = 2147483647;
            mapping7.f = "BLOB";
            mapping7.k = null;
            mapping7.b = "VARBINARY";
            mapping7.J = true;
            mapping7.v = true;
            mapping7.Y = null;
            mapping7.j = null;
            mappings.Add(mapping7);
            ColumnTypeMapping mapping8 = new ColumnTypeMapping();
            mapping8.T = "NUMBER";
            mapping8.h = 12;
            mapping8.q = 38;
            mapping8.f = "NUMBER";
            mapping8.k = null;
            mapping8.b = "BIGINT";
            mapping8.J = true;
            mapping8.v = true;
            mapping8.Y = null;
            mapping8.j = null;
            mappings.Add(mapping8);
            ColumnTypeMapping mapping9 = new ColumnTypeMapping();
            mapping9.T = "NUMBER";
            mapping9.h = 11;
            mapping9.q = 38;
            mapping9.f = "NUMBER";
            mapping9.k = null;
            mapping9.b = "INTEGER";
            mapping9.J = true;
            mapping9.v = true;
            mapping9.Y = null;
            mapping9.j = null;
            mappings.Add(mapping9);
            ColumnTypeMapping mapping10 = new ColumnTypeMapping();
            mapping10.T = "NUMBER";
            mapping10.h = 10;
            mapping10.q = 38;
            mapping10.f = "NUMBER";
            mapping10.k = null;
            mapping10.b = "SMALLINT";
            mapping10.J = true;
            mapping10.v = true;
            mapping10.Y = null;
            mapping10.j = null;
            mappings.Add(mapping10);
            ColumnTypeMapping mapping11 = new ColumnTypeMapping();
            mapping11.T = "NUMBER";
            mapping11.h = 15;
            mapping11.q = 38;
            mapping11.f = "NUMBER";
            mapping11.k = null;
            mapping11.b = "FLOAT";
            mapping11.J = true;
            mapping11.v = true;
            mapping11.Y = null;
            mapping11.j = null;
            mappings.Add(mapping11);
            ColumnTypeMapping mapping12 = new ColumnTypeMapping();
            mapping12.T = "NUMBER";
            mapping12.h = 8;
            mapping12.q = 38;
            mapping12.f = "NUMBER";
            mapping12.k = null;
            mapping12.b = "DOUBLE";
            mapping12.J = true;
            mapping12.v = true;
            mapping12.Y = null;
            mapping12.j = null;
            mappings.Add(mapping12);
            ColumnTypeMapping mapping13 = new ColumnTypeMapping();
            mapping13.T = "NUMBER";
            mapping13.h = 7;
            mapping13.q = 38;
            mapping13.f = "NUMBER";
            mapping13.k = null;
            mapping13.b = "DECIMAL";
            mapping13.J = true;
            mapping13.v = true;
            mapping13.Y = null;
            mapping13.j = null;
            mappings.Add(mapping13);
            ColumnTypeMapping mapping14 = new ColumnTypeMapping();
            mapping14.T = "DATE";
            mapping14.h = 5;
            mapping14.q = 7;
            mapping14.f = "DATE";
            mapping14.k = null;
            mapping14.b = "DATE";
            mapping14.J = true;
            mapping14.v = true;
            mapping14.Y = null;
            mapping14.j = null;
            mappings.Add(mapping14);
            ColumnTypeMapping mapping15 = new ColumnTypeMapping();
            mapping15.T = "TIMESTAMP";
            mapping15.h = 17;
            mapping15.q = 11;
            mapping15.f = "TIMESTAMP";
            mapping15.k = null;
            mapping15.b = "TIME";
            mapping15.J = true;
            mapping15.v = true;
            mapping15.Y = null;
            mapping15.j = null;
            mappings.Add(mapping15);
            ColumnTypeMapping mapping16 = new ColumnTypeMapping();
            mapping16.T = "TIMESTAMP";
            mapping16.h = 6;
            mapping16.q = 11;
            mapping16.f = "TIMESTAMP";
            mapping16.k = null;
            mapping16.b = "TIMESTAMP";
            mapping16.J = true;
            mapping16.v = true;
            mapping16.Y = null;
            mapping16.j = null;
            mappings.Add(mapping16);
            ColumnTypeMapping mapping17 = new ColumnTypeMapping();
            // This is the only entry with v false. T already carries the length 36, while f still
            // has a {0} slot and k is null.
            mapping17.T = "VARCHAR2(36)";
            mapping17.h = 9;
            mapping17.q = 36;
            mapping17.f = "VARCHAR2({0})";
            mapping17.k = null;
            mapping17.b = "UUID";
            mapping17.J = false;
            mapping17.v = false;
            mapping17.Y = null;
            mapping17.j = null;
            mappings.Add(mapping17);
            ColumnTypeMappings result = mappings;
            return result;
        }
        /// <summary>
        /// Reports every feature as supported, whatever name is passed.
        /// </summary>
        protected internal override bool SupportsFeature(string feature)
        {
            bool result = true;
            return result;
        }
        /// <summary>
        /// Before an INSERT whose target reference reports 'TABLE', the target is truncated if it
        /// is a registered temp table, so the insert starts from an empty temp table. The command
        /// then runs through the base reader.
        /// </summary>
        public override QueryResult ExecuteReader(CommandHandle command, ParameterCollection parameters, int behavior)
        {
            bool flag = command.ss().o().B() == ColumnKind.Insert;
            if (flag)
            {
                TableReference table = command.ss().o().S();
                // Non-table targets and inserts without a target reference skip the truncate.
                flag = (table != null && StringUtil2.ge("TABLE", table.N()));
                if (flag)
                {
                    FilterBuilder tableName = table.WI();
                    this.TruncateTempTable(tableName);
                }
            }
            return base.ExecuteReader(command, parameters, behavior);
        }
        public override void MergeData(FilterBuilder source, FilterBuilder target, CacheOptions options)
        {
            // MergeData needs base.a() to be true; otherwise it throws with the text from xY.
            bool flag = !base.a();
            if (flag)
            {
                throw new UnsupportedOperationException(ErrorFactory.k("The merge operation is not supported in {0} data base.", new object[]
				{
					base.xY()
				}));
            }
            // Columns come from the target table, and the columns that TempTableHelper.p marks for
            // these options become the key positions for the ON clause.
            ColumnInfo[] columns = this.GetColumns(target.N(), target.Q(), target.m(), null);
            ElementList<string> columnNames = new ElementList<string>();
            ElementList<int> keyIndexes = new ElementList<int>();
            int num = 0;
            int num2 = columns.Length;
            while (num < num2)
            {
                ColumnInfo column = columns[num];
                columnNames.Add(column.l());
                flag = TempTableHelper.p(column, options);
                if (flag)
                {
                    keyIndexes.Add(num);
                }
                num++;
            }
            // Copies the collected positions into a plain array for BuildMergeStatement.
            int[] keys = new int[keyIndexes.fs()];
            for (int i = 0; i < keys.Length; i++)
            {
                keys[i] = keyIndexes.Kf(i);
            }
            // Both names are first shortened to tableNameMaxSize by eV and then rendered by xE.
            string targetName = this.xE(DatabaseMetaDataBase.eV(target, this.tableNameMaxSize));
            string sourceName = this.xE(DatabaseMetaDataBase.eV(source, this.tableNameMaxSize));
            string text = this.BuildMergeStatement(targetName, sourceName, columnNames, keys);
            // PreWrite and PostWrite bracket the MERGE, so the index handling is undone even when
            // the MERGE throws. The source temp table is truncated only after a MERGE that did not
            // throw.
            try
            {
                this.PreWrite(target, options);
                this.e(new CommandRequest(new ResultMetadata(text, null, ColumnKind.Native), 1), null, 0);
            }
            finally
            {
                this.PostWrite(target, options);
            }
            this.TruncateTempTable(source);
        }
        /// <summary>
        /// Restores what PreWrite switched off for this table. It acts only when options.bdw is set
        /// and the table is not a registered temp table with tempTableReady true.
        /// </summary>
        public override void PostWrite(FilterBuilder table, CacheOptions options)
        {
            bool flag = options.bdw;
            if (!flag)
            {
                this.H(DatabaseMetaDataBase.s, "Ignore PostWrite when DisableOracleIndexesOnInsert is set to false. ", new object[0]);
            }
            else
            {
                FilterBuilder tableName = DatabaseMetaDataBase.eV(table, this.tableNameMaxSize);
                // The skip applies only when tempTables exists, holds the shortened name and
                // tempTableReady is true; if any of the three fails, the table is processed.
                flag = (this.tempTables == null || !this.tempTables.Contains(tableName.m()) || !this.tempTableReady);
                if (!flag)
                {
                    this.H(DatabaseMetaDataBase.s, "Ignore PostWrite when the '{0}' table is the temp table. ", new object[]
					{
						tableName.m()
					});
                }
                else
                {
                    // Any failure is logged and swallowed, so a failed restore does not fail the
                    // write; the entries not yet restored stay in disabledIndexes.
                    try
                    {
                        // Walks backward so that removing entry i with X does not shift the
                        // entries still to be visited. This first pass rebuilds the ordinary
                        // indexes, meaning every entry of this table whose type is not 'P'.
                        for (int i = this.disabledIndexes.G() - 1; i >= 0; i--)
                        {
                            IndexInfo index = this.disabledIndexes.C(i);
                            flag = StringUtil2.gM(index.O, tableName.m());
                            if (flag)
                            {
                                flag = !StringUtil2.gM("P", index.x);
                                if (flag)
                                {
                                    this.H(DatabaseMetaDataBase.s, "Enable the '{0}' index.", new object[]
									{
										index.Y
									});
                                    // The entry is removed only after its ALTER has succeeded.
                                    this.e(new CommandRequest(new ResultMetadata("ALTER INDEX " + index.Y + " REBUILD", null, ColumnKind.Native), 1), null, 0);
                                    this.disabledIndexes.X(i);
                                }
                            }
                        }
                        // A second pass, run after all the indexes are rebuilt, re-enables the 'P'
                        // entries by constraint name.
                        for (int j = this.disabledIndexes.G() - 1; j >= 0; j--)
                        {
                            IndexInfo index2 = this.disabledIndexes.C(j);
                            flag = StringUtil2.gM(index2.O, tableName.m());
                            if (flag)
                            {
                                flag = StringUtil2.gM("P", index2.x);
                                if (flag)
                                {
                                    this.H(DatabaseMetaDataBase.s, "Enable the '{0}' primary key. ", new object[]
									{
										index2.J
									});
                                    this.e(new CommandRequest(new ResultMetadata("ALTER TABLE " + this.xE(tableName) + " ENABLE CONSTRAINT " + index2.J, null, ColumnKind.Native), 1), null, 0);
                                    this.disabledIndexes.X(j);
                                }
                            }
                        }
                    }
                    catch (System.Exception ex)
                    {
                        this.H(DatabaseMetaDataBase.awx, "Invoking postWrite is failed, ERROR: {0}", new object[]
						{
							StringUtil2.IY(ex)
						});
                    }
                }
            }
        }
        /// <summary>
        /// Switches off a table's indexes and primary key before a write when options.bdw is set,
        /// skipping registered temp tables by the same test as PostWrite.
        /// </summary>
        public override void PreWrite(FilterBuilder table, CacheOptions options)
        {
            bool flag = options.bdw;
            if (!flag)
            {
                this.H(DatabaseMetaDataBase.s, "Ignore preWrite when DisableOracleIndexesOnInsert is set to false. ", new object[0]);
            }
            else
            {
                FilterBuilder tableName = DatabaseMetaDataBase.eV(table, this.tableNameMaxSize);
                flag = (this.tempTables == null || !this.tempTables.Contains(tableName.m()) || !this.tempTableReady);
                if (!flag)
                {
                    this.H(DatabaseMetaDataBase.s, "Ignore PreWrite when the '{0}' table is the temp table. ", new object[]
					{
						tableName.m()
					});
                }
                else
                {
                    // Builds the WHERE body from the owner and the table name, doubling the single
                    // quotes in each. Example: owner O and table T give i.TABLE_OWNER='O' AND
                    // i.TABLE_NAME='T'; with no owner, only the TABLE_NAME test is written.
                    SqlBuilder sql = new SqlBuilder();
                    flag = !StringUtil2.Ak(tableName.Q());
                    if (flag)
                    {
                        sql.Av(" i.TABLE_OWNER='").Av(tableName.Q().Replace("'", "''")).Av("'");
                    }
                    // AND is added only when an owner condition was already written.
                    flag = (!StringUtil2.Ak(tableName.m()) && sql.k() > 0);
                    if (flag)
                    {
                        sql.Av(" AND ");
                        sql.Av(" i.TABLE_NAME='").Av(tableName.m().Replace("'", "''")).Av("'");
                    }
                    else
                    {
                        flag = (!StringUtil2.Ak(tableName.m()) && sql.k() == 0);
                        if (flag)
                        {
                            sql.Av(" i.TABLE_NAME='").Av(tableName.m().Replace("'", "''")).Av("'");
                        }
                    }
                    // The SELECT is inserted at position 0 once the WHERE body is complete. The
                    // LEFT JOIN keeps indexes that have no matching constraint, and those rows
                    // fall into the non-'P' branch below.
                    sql.fY(0, "SELECT i.INDEX_NAME, c.CONSTRAINT_TYPE, c.CONSTRAINT_NAME FROM ALL_INDEXES i LEFT JOIN USER_CONSTRAINTS c ON i.INDEX_NAME=c.INDEX_NAME AND i.TABLE_OWNER=c.OWNER WHERE ");
                    ResultRow row = null;
                    try
                    {
                        try
                        {
                            row = this.y(sql.ToString(), new ParameterCollection());
                            while (row.u())
                            {
                                // Each row becomes an IndexInfo tagged with the table name, so
                                // that PostWrite can pick out this table's entries.
                                IndexInfo index = new IndexInfo();
                                index.O = tableName.m();
                                index.Y = row.G("INDEX_NAME", "");
                                index.J = row.G("CONSTRAINT_NAME", "");
                                index.x = row.G("CONSTRAINT_TYPE", "");
                                this.disabledIndexes.Add(index);
                            }
                        }
                        finally
                        {
                            bool closeRow = row != null;
                            if (closeRow)
                            {
                                // The row set is closed before any ALTER statement runs.
                                row.y();
                            }
                        }
                        // Disables every recorded entry for this table, including any left over
                        // from an earlier PreWrite that PostWrite did not clear. A 'P' entry has
                        // its constraint disabled; any other entry has its index marked UNUSABLE.
                        for (int i = 0; i < this.disabledIndexes.G(); i++)
                        {
                            IndexInfo index2 = this.disabledIndexes.C(i);
                            flag = StringUtil2.gM(index2.O, tableName.m());
                            if (flag)
                            {
                                flag = StringUtil2.gM("P", index2.x);
                                if (flag)
                                {
                                    this.H(DatabaseMetaDataBase.s, "Disable the '{0}' primary key. ", new object[]
									{
										index2.J
									});
                                    this.e(new CommandRequest(new ResultMetadata("ALTER TABLE " + this.xE(tableName) + " DISABLE CONSTRAINT " + index2.J, null, ColumnKind.Native), 1), null, 0);
                                }
                                else
                                {
                                    this.H(DatabaseMetaDataBase.s, "Disable the '{0}' index.", new object[]
									{
										index2.Y
									});
                                    this.e(new CommandRequest(new ResultMetadata("ALTER INDEX " + index2.Y + " UNUSABLE", null, ColumnKind.Native), 1), null, 0);
                                }
                            }
                        }
                    }
                    catch (System.Exception ex)
                    {
                        this.H(DatabaseMetaDataBase.awx, "Invoking preWrite is failed. ERROR: {0}", new object[]
						{
							StringUtil2.IY(ex)
						});
                    }
                }
            }
        }
        /// <summary>
        /// Creates a global temporary table in the source schema, named after the target table and
        /// given the source table's columns, and then registers its name. Table names go through
        /// IdentifierNormalizer.m, are shortened to tableNameMaxSize by eR, and pass through
        /// StringUtil2.MX when ayh.H() is true. The schema name is not shortened.
        /// </summary>
        public override FilterBuilder CreateTempTable(FilterBuilder source, FilterBuilder target, bool dropExisting, CacheOptions options)
        {
            string text = IdentifierNormalizer.m(source.m(), this.ayh);
            text = DatabaseMetaDataBase.eR(text, this.tableNameMaxSize);
            text = (this.ayh.H() ? StringUtil2.MX(text) : text);
            string text2 = IdentifierNormalizer.m(source.Q(), this.ayh);
            text2 = (this.ayh.H() ? StringUtil2.MX(text2) : text2);
            string text3 = IdentifierNormalizer.m(target.m(), this.ayh);
            text3 = DatabaseMetaDataBase.eR(text3, this.tableNameMaxSize);
            text3 = (this.ayh.H() ? StringUtil2.MX(text3) : text3);
            // Only the schema and table name are set; the catalog is null.
            FilterBuilder tempTable = FilterBuilder.V(null, text2, text3).G();
            bool flag = !dropExisting;
            if (!flag)
            {
                // With dropExisting, any earlier table of the same name is truncated and dropped
                // first.
                this.DropTableIfExists(tempTable);
            }
            try
            {
                // Columns are read from the source table under its normalized name, and an empty
                // or null result stops the create.
                ColumnInfo[] columns = this.GetColumns(source.N(), source.Q(), text, null);
                flag = (columns == null || columns.Length < 1);
                if (flag)
                {
                    throw new System.Exception("Lack of the column information.");
                }
                TempTableHelper.H(this, tempTable, columns, "GLOBAL TEMPORARY", "PRESERVE", options);
                // Set only after TempTableHelper.H has returned without throwing.
                this.tempTableReady = true;
            }
            catch (System.Exception ex)
            {
                // Any failure, including the missing-columns case, is rethrown wrapped with the
                // temp table name, so the name is registered below only on success.
                throw ErrorFactory.w(this.xY(), "Failed to create the temp table '{0}'. Error message: [{1}].", new object[]
				{
					(tempTable == null) ? "" : tempTable.S(),
					StringUtil2.IY(ex)
				});
            }
            flag = (this.tempTables == null);
            if (flag)
            {
                this.tempTables = new ElementList<string>();
            }
            this.tempTables.Add(tempTable.m());
            FilterBuilder result = tempTable;
            return result;
        }
        /// <summary>
        /// Renders a command context as Oracle SQL. The query builder rewrites it first when one
        /// exists, and then BuildPagedQuery adds ROWNUM paging, using an OracleTypeMapping tied to
        /// ayh.
        /// </summary>
        public override string GetSqlText(CommandContext context)
        {
            ResultMetadata query = new ResultMetadata(context);
            TypeConverterFactory builder = this.CreateQueryBuilder();
            bool flag = builder != null;
            if (flag)
            {
                builder.qI(query);
            }
            OracleTypeMapping mapping = new OracleTypeMapping();
            mapping.a(this.ayh);
            string result = this.BuildPagedQuery(query, this.ayh, mapping);
            return result;
        }
        /// <summary>
        /// Builds a reader only on the first call, choosing LogMiner or Flashback from useLogMiner
        /// and a change or snapshot reader from incremental. Every later call returns that first
        /// reader and ignores its arguments.
        /// </summary>
        public override ResultFactory CreateChangeReader(bool incremental, bool includeDeletes, bool includeUpdates)
        {
            bool flag = this.changeReader == null;
            if (flag)
            {
                flag = this.useLogMiner;
                if (flag)
                {
                    flag = incremental;
                    if (flag)
                    {
                        this.changeReader = new LogMinerChangeReader(this, includeDeletes, includeUpdates);
                    }
                    else
                    {
                        this.changeReader = new LogMinerSnapshotReader(this);
                    }
                }
                else
                {
                    flag = incremental;
                    if (flag)
                    {
                        this.changeReader = new FlashbackChangeReader(this, includeDeletes, includeUpdates);
                    }
                    else
                    {
                        this.changeReader = new FlashbackSnapshotReader(this);
                    }
                }
            }
            return this.changeReader;
        }
        /// <summary>
        /// Decides which change-capture mechanism the readers will use. LogMiner is chosen when the
        /// database is in ARCHIVELOG mode and either has all-column supplemental logging, or has
        /// minimal supplemental logging plus an ALL COLUMN LOGGING group on this table. Otherwise
        /// Flashback is used if the table has an enabled flashback archive, and if it has none the
        /// method throws.
        /// </summary>
        public override void ConfigureReplication(FilterBuilder table)
        {
            bool flag = this.LogInfo == null;
            if (flag)
            {
                this.LogInfo = this.QueryLogModeInfo();
            }
            // flag is true when LogMiner cannot be used. Because of short-circuiting,
            // HasFullSupplementalLogging is queried only when archive mode is on, all-column
            // logging is off and minimal logging is on.
            flag = (!this.LogInfo.I || (!this.LogInfo.n && (!this.LogInfo.q || !this.HasFullSupplementalLogging(table))));
            if (!flag)
            {
                this.useLogMiner = true;
            }
            else
            {
                flag = this.IsFlashbackArchiveEnabled(table.m());
                if (flag)
                {
                    this.useLogMiner = false;
                }
                else
                {
                    throw new ProviderException("Replicate", "Please enable the Oracle LogMiner or Oracle Flashback Query when ReplicationType is set to ChangeDataCapture");
                }
            }
        }
        /// <summary>
        /// Wraps a procedure call in braces. If the StringUtil2.Mo form of the trimmed name starts
        /// with '?' or 'call', the name is kept as given; otherwise a CALL is built from the
        /// original name. Example: name P, with two parameters plus one parameter whose y() is 3,
        /// gives {? = CALL P(?,?)}.
        /// </summary>
        protected internal override string FormatProcedureCall(string name, ParameterCollection parameters)
        {
            string text = null;
            string text2 = StringUtil2.Mo(name.Trim());
            bool flag = !text2.StartsWith("?") && !text2.StartsWith("call");
            string result;
            if (flag)
            {
                string text3 = "";
                string text4 = "";
                flag = (parameters != null);
                if (flag)
                {
                    // Each parameter whose y() is 3 sets the '? = ' prefix, and every other
                    // parameter adds one '?,' placeholder.
                    for (int i = 0; i < parameters.i(); i++)
                    {
                        bool flag2 = parameters.r(i).y() == 3;
                        if (flag2)
                        {
                            text3 = "? = ";
                        }
                        else
                        {
                            text4 += "?,";
                        }
                    }
                    flag = !StringUtil2.Ak(text4);
                    if (flag)
                    {
                        // Drops the trailing comma and wraps the placeholders in parentheses; with
                        // no placeholders, empty parentheses are used.
                        text4 = "(" + StringSlicer.G(text4, 0, text4.Length - 1) + ")";
                    }
                    else
                    {
                        text4 = "()";
                    }
                }
                // With null parameters text4 stays as initialised, so the call has no parentheses
                // at all, as in {CALL P}.
                text = text3 + "CALL " + name + text4;
            }
            else
            {
                // A call that is already formatted is kept as given and only braced.
                text = name;
            }
            result = "{" + text + "}";
            return result;
        }
        /// <summary>
        /// Reads procedure rows, keeps those that pass the filters and logs each one kept. The rows
        /// are closed whatever happens, with close errors ignored. Null rows yield an empty array.
        /// </summary>
        protected internal override ProcedureInfo[] GetProcedures(ResultRow rows, string catalog, string schema, string name)
        {
            ElementList<ProcedureInfo> procedures = new ElementList<ProcedureInfo>();
            bool flag = rows != null;
            if (flag)
            {
                try
                {
                    while (rows.u())
                    {
                        // The catalog for each row comes from xP and replaces the argument.
                        catalog = this.xP(rows);
                        ProcedureInfo procedure = this.Yv(rows, catalog, schema);
                        // The schema must match when a schema filter is given, and the name must
                        // match when a name filter is given.
                        flag = (procedure != null && (StringUtil2.Ak(schema) || StringUtil2.gM(procedure.Q(), schema)) && (StringUtil2.Ak(name) || StringUtil2.gM(procedure.m(), name)));
                        if (flag)
                        {
                            this.e(StringUtil2.oY("SpInfo Catalog:{0}, Schema:{1}, Name:{2}", new string[]
							{
								procedure.N(),
								procedure.Q(),
								procedure.m()
							}), DatabaseMetaDataBase.s);
                            procedures.Add(procedure);
                        }
                    }
                }
                finally
                {
                    try
                    {
                        rows.y();
                    }
                    catch (System.Exception)
                    {
                    }
                }
            }
            this.e("Success getProcedures. Count:" + procedures.fs(), DatabaseMetaDataBase.s);
            ProcedureInfo[] result = procedures.m(typeof(ProcedureInfo));
            return result;
        }
        /// <summary>
        /// For sqlType 3, a bool becomes 1 or 0; for sqlType 9, a non-null value becomes its
        /// ToString text. Everything else, including non-bool values for sqlType 3, goes to the
        /// base conversion.
        /// </summary>
        public override object ConvertParameterValue(object value, int sqlType, int scale)
        {
            bool flag = sqlType == 3;
            object result;
            if (flag)
            {
                flag = (value is bool);
                if (flag)
                {
                    result = ((bool)value) ? 1 : 0;
                    return result;
                }
            }
            else
            {
                flag = (value != null && sqlType == 9);
                if (flag)
                {
                    // A null value is left to the base conversion.
                    result = value.ToString();
                    return result;
                }
            }
            result = base.ConvertParameterValue(value, sqlType, scale);
            return result;
        }
        /// <summary>
        /// Collects the m() name of each entry that YJ returns for the filters, in the order
        /// returned.
        /// </summary>
        internal override ElementList<string> GetTableNames(string catalog, string schema, string table)
        {
            PrimaryKeyInfo[] keys = this.YJ(catalog, schema, table);
            ElementList<string> names = new ElementList<string>();
            PrimaryKeyInfo[] array = keys;
            for (int i = 0; i < array.Length; i++)
            {
                PrimaryKeyInfo key = array[i];
                names.Add(key.m());
            }
            return names;
        }
        /// <summary>
        /// Runs a PL/SQL block that truncates and then drops the table. The handler re-raises every
        /// error except SQLCODE -942; an error with that code is swallowed and the call returns
        /// normally.
        /// </summary>
        private void DropTableIfExists(FilterBuilder table)
        {
            string text = "BEGIN\n  EXECUTE IMMEDIATE 'TRUNCATE TABLE {0}';  EXECUTE IMMEDIATE 'DROP TABLE {0}';\n  EXCEPTION\n  WHEN OTHERS THEN\n  IF SQLCODE != -942 THEN\n    RAISE;\n  END IF;\nEND;";
            // The xE-rendered name fills both {0} slots.
            text = StringUtil2.oY(text, new string[]
			{
				this.xE(table)
			});
            CommandRequest executable = new CommandRequest(new ResultMetadata(text, null, ColumnKind.Native), 1);
            this.e(executable, new ParameterCollection(), 0);
        }
        /// <summary>
        /// Truncates the table only if its unshortened name m() is in tempTables; the TRUNCATE
        /// itself uses the shortened, xE-rendered name. Errors are logged, not thrown.
        /// </summary>
        private void TruncateTempTable(FilterBuilder table)
        {
            string text = this.xE(DatabaseMetaDataBase.eV(table, this.tableNameMaxSize));
            bool flag = this.tempTables != null;
            if (flag)
            {
                flag = this.tempTables.Contains(table.m());
                if (flag)
                {
                    try
                    {
                        this.e(new CommandRequest(new ResultMetadata("TRUNCATE TABLE " + text, null, ColumnKind.Native), 1), null, 0);
                    }
                    catch (System.Exception ex)
                    {
                        this.H(DatabaseMetaDataBase.awx, "Truncating table is failed, ERROR: {0}", new object[]
						{
							StringUtil2.IY(ex)
						});
                    }
                }
            }
        }
        /// <summary>
        /// Wraps the query for paging. From the ranges built here, l() is the number of rows to
        /// skip and p() is the number of rows to return. Example: p 10 and l 20 give ROW_NUMBER
        /// &gt; 20 and ROW_NUMBER &lt;= 30. With only l, the upper bound is dropped; with only p, a
        /// plain ROWNUM &lt;= p filter is used; with neither, or with no limit object, the query
        /// text is returned unwrapped.
        /// </summary>
        private string BuildPagedQuery(ResultMetadata query, IdentifierFormatter formatter, SessionHandle session)
        {
            NativeCommand limit = query.l();
            SqlStatementWriter writer = SqlStatementWriter.Q(session);
            writer.V(formatter);
            bool flag = limit != null;
            string result;
            if (flag)
            {
                // The inner select numbers the rows as ROW_NUMBER so the outer filter can test a
                // range, and the outer column list comes from BuildOuterSelectList.
                string text = "SELECT {0} FROM ( SELECT \"SQL\".*, ROWNUM \"ROW_NUMBER\" FROM ({1}) \"SQL\" ) WHERE \"ROW_NUMBER\" {2}";
                flag = (limit.p() > 0 && limit.l() > 0);
                string text3;
                string text2;
                if (flag)
                {
                    text2 = string.Concat(new object[]
					{
						"> ",
						limit.l(),
						" and \"ROW_NUMBER\" <= ",
						limit.p() + limit.l()
					});
                    text = StringUtil2.oY(text, new string[]
					{
						this.BuildOuterSelectList(limit.WL(), writer),
						writer.QW(query.N()),
						text2
					});
                    result = text;
                    return result;
                }
                flag = (limit.p() <= 0 && limit.l() > 0);
                if (flag)
                {
                    text3 = "> " + limit.l();
                    text = StringUtil2.oY(text, new string[]
					{
						this.BuildOuterSelectList(limit.WL(), writer),
						writer.QW(query.N()),
						text3
					});
                    result = text;
                }
                else
                {
                    flag = (limit.l() <= 0 && limit.p() > 0);
                    if (flag)
                    {
                        // Always true here, because the branch above already requires p() > 0.
                        flag = (limit.p() > 0);
                        if (flag)
                        {
                            // No ROW_NUMBER column is added in this form, so the outer select can
                            // use *.
                            text = "SELECT * FROM ( SELECT \"SQL\".* FROM ({0}) \"SQL\" ) WHERE ROWNUM {1}";
                            text2 = "<= " + limit.p();
                            text = StringUtil2.oY(text, new string[]
							{
								writer.QW(query.N()),
								text2
							});
                        }
                        result = text;
                    }
                    else
                    {
                        result = writer.QW(query.N());
                    }
                }
            }
            else
            {
                result = writer.QW(query.N());
            }
            return result;
        }
        /// <summary>
        /// Builds an Oracle MERGE of the source (alias B) into the target (alias A). Key columns go
        /// into the ON clause, all other columns into the UPDATE SET list, and every column into
        /// the INSERT list. Example: columns ID and NAME with key position 0 give ON (A.ID=B.ID)
        /// WHEN MATCHED THEN UPDATE SET A.NAME=B.NAME WHEN NOT MATCHED THEN INSERT (ID,NAME) VALUES
        /// (B.ID,B.NAME), with each name rendered by Tw.
        /// </summary>
        private string BuildMergeStatement(string target, string source, ElementList<string> columns, int[] keyIndexes)
        {
            SqlBuilder onClause = new SqlBuilder();
            SqlBuilder updateClause = new SqlBuilder();
            SqlBuilder insertColumns = new SqlBuilder();
            SqlBuilder insertValues = new SqlBuilder();
            for (int i = 0; i < columns.fs(); i++)
            {
                string text = columns.Kf(i);
                bool flag = insertColumns.k() > 0;
                if (flag)
                {
                    insertColumns.Av(",");
                }
                insertColumns.Av(this.Tw(text));
                bool flag2 = false;
                // A linear search of the key positions; a match sends the column to the ON clause
                // and keeps it out of the update.
                for (int j = 0; j < keyIndexes.Length; j++)
                {
                    flag = (keyIndexes[j] == i);
                    if (flag)
                    {
                        flag2 = true;
                        flag = (onClause.k() > 0);
                        if (flag)
                        {
                            onClause.Av(" AND ");
                        }
                        onClause.Av("A.").Av(this.Tw(text)).Av("=B.").Av(this.Tw(text));
                        break;
                    }
                }
                flag = !flag2;
                if (flag)
                {
                    flag = (updateClause.k() > 0);
                    if (flag)
                    {
                        updateClause.Av(",");
                    }
                    updateClause.Av("A.").Av(this.Tw(text)).Av("=B.").Av(this.Tw(text));
                }
                flag = (insertValues.k() > 0);
                if (flag)
                {
                    insertValues.Av(",");
                }
                insertValues.Av("B.").Av(this.Tw(text));
            }
            // When every column is a key, the UPDATE branch is left out and the statement only
            // inserts unmatched rows.
            string text2 = string.Concat(new string[]
			{
				"MERGE /*+ APPEND */ INTO ",
				target,
				" A USING ",
				source,
				" B ON (",
				onClause.ToString(),
				")",
				(updateClause.k() > 0) ? (" WHEN MATCHED THEN UPDATE SET " + updateClause.ToString()) : "",
				" WHEN NOT MATCHED THEN INSERT (",
				insertColumns.ToString(),
				") VALUES (",
				insertValues.ToString(),
				")"
			});
            return text2;
        }
        /// <summary>
        /// Gathers the log mode, the container details and the NLS formats in three queries, the
        /// second run only on version 12 or later. The supplemental-logging flags are read only
        /// when LOG_MODE is ARCHIVELOG. Any exception is logged and the partly filled info is
        /// returned, so the fields not yet reached keep their defaults.
        /// </summary>
        private LogModeInfo QueryLogModeInfo()
        {
            CommandHandle command = null;
            QueryResult reader = null;
            LogModeInfo info = new LogModeInfo();
            LogModeInfo result;
            try
            {
                string sql = "SELECT LOG_MODE, SUPPLEMENTAL_LOG_DATA_ALL, SUPPLEMENTAL_LOG_DATA_MIN FROM V$DATABASE";
                command = this.JZ(new CommandRequest(ResultMetadata.k(sql), 1));
                reader = this.ExecuteReader(command, null, 0);
                bool flag = reader.qn();
                if (flag)
                {
                    flag = StringUtil2.gM((string)reader.Jn(0, 16), "ARCHIVELOG");
                    if (flag)
                    {
                        info.I = true;
                        flag = StringUtil2.gM((string)reader.Jn(1, 16), "YES");
                        if (flag)
                        {
                            info.n = true;
                        }
                        flag = StringUtil2.gM((string)reader.Jn(2, 16), "YES");
                        if (flag)
                        {
                            info.q = true;
                        }
                    }
                }
                // The version is stored even when the first query returned no row.
                info.O = this.GetServerVersion();
                flag = (info.O.O >= 12);
                if (flag)
                {
                    sql = "SELECT SYS_CONTEXT('USERENV', 'CON_ID') AS container_id,  SYS_CONTEXT('USERENV', 'CON_NAME') AS container_name FROM DUAL";
                    command = this.JZ(new CommandRequest(ResultMetadata.k(sql), 1));
                    reader = this.ExecuteReader(command, null, 0);
                    flag = reader.qn();
                    if (flag)
                    {
                        // Container id 0 clears k. Any other id sets k and stores the container
                        // name in p, with M true only for id 1. Example: id 3 gives k true and M
                        // false.
                        int num = StringUtil2.MW((string)reader.MO(0));
                        flag = (num == 0);
                        if (flag)
                        {
                            info.k = false;
                        }
                        else
                        {
                            info.k = true;
                            info.p = (string)reader.MO(1);
                            flag = (num == 1);
                            if (flag)
                            {
                                info.M = true;
                            }
                            else
                            {
                                flag = (num == 2);
                                if (flag)
                                {
                                    info.M = false;
                                }
                                else
                                {
                                    flag = (num > 2);
                                    if (flag)
                                    {
                                        info.M = false;
                                    }
                                }
                            }
                            this.H(DatabaseMetaDataBase.s, "Currently using multi-tenant Oracle.", new object[0]);
                        }
                    }
                }
                // Reads the session formats: NLS_TIMESTAMP_FORMAT goes into azt,
                // NLS_TIMESTAMP_TZ_FORMAT into t and NLS_DATE_FORMAT into Y. Any other name, or a
                // null name, is skipped.
                sql = "SELECT VALUE, PARAMETER FROM NLS_SESSION_PARAMETERS WHERE PARAMETER IN ('NLS_TIMESTAMP_FORMAT', 'NLS_TIMESTAMP_TZ_FORMAT', 'NLS_DATE_FORMAT')";
                command = this.JZ(new CommandRequest(ResultMetadata.k(sql), 1));
                reader = this.ExecuteReader(command, null, 0);
                while (reader.qn())
                {
                    string parameterName = StringUtil2.MS(reader.MO(1));
                    string text = StringUtil2.MS(reader.MO(0));
                    if (parameterName != null)
                    {
                        if (!(parameterName == "NLS_TIMESTAMP_FORMAT"))
                        {
                            if (!(parameterName == "NLS_TIMESTAMP_TZ_FORMAT"))
                            {
                                if (parameterName == "NLS_DATE_FORMAT")
                                {
                                    info.Y = text;
                                }
                            }
                            else
                            {
                                info.t = text;
                            }
                        }
                        else
                        {
                            info.azt = text;
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                this.e("Failed to check the database log mode : " + StringUtil2.IY(ex), 2);
            }
            finally
            {
                bool flag = reader != null;
                if (flag)
                {
                    try
                    {
                        reader.qE();
                    }
                    catch (System.Exception)
                    {
                    }
                }
                flag = (command != null);
                if (flag)
                {
                    try
                    {
                        command.sL();
                    }
                    catch (System.Exception)
                    {
                    }
                }
            }
            result = info;
            return result;
        }
        /// <summary>
        /// Returns true when any DBA_LOG_GROUPS row for the table's owner and name has the type ALL
        /// COLUMN LOGGING. When the catalog lookup b finds exactly one table, its owner and name
        /// replace the given ones, so the query uses the names as stored. Errors are logged and
        /// give false.
        /// </summary>
        private bool HasFullSupplementalLogging(FilterBuilder table)
        {
            CommandHandle command = null;
            QueryResult reader = null;
            bool result;
            try
            {
                string text = table.Q();
                string text2 = table.m();
                TableInfo[] tables = this.b(table.N(), text, text2, new string[]
				{
					"table"
				});
                bool flag = tables != null && tables.Length == 1;
                if (flag)
                {
                    text = tables[0].r();
                    text2 = tables[0].j();
                }
                string sql = "SELECT LOG_GROUP_TYPE FROM DBA_LOG_GROUPS WHERE OWNER = ? AND TABLE_NAME = ?";
                ParameterCollection parameters = new ParameterCollection();
                // The two values bind to the ? placeholders in order.
                parameters.Add(new QueryParameter("@1", text));
                parameters.Add(new QueryParameter("@2", text2));
                command = this.JZ(new CommandRequest(ResultMetadata.k(sql), 1));
                reader = this.ExecuteReader(command, parameters, 0);
                while (reader.qn())
                {
                    flag = StringUtil2.gM((string)reader.MO(0), "ALL COLUMN LOGGING");
                    if (flag)
                    {
                        result = true;
                        return result;
                    }
                }
            }
            catch (System.Exception ex)
            {
                this.e(StringUtil2.IY(ex), 2);
            }
            finally
            {
                bool flag = reader != null;
                if (flag)
                {
                    try
                    {
                        reader.qE();
                    }
                    catch (System.Exception)
                    {
                    }
                }
                flag = (command != null);
                if (flag)
                {
                    try
                    {
                        command.sL();
                    }
                    catch (System.Exception)
                    {
                    }
                }
            }
            result = false;
            return result;
        }
        /// <summary>
        /// Selects TABLE_NAME from DBA_FLASHBACK_ARCHIVE_TABLES where the name equals tableName and
        /// STATUS is ENABLED. The query is built as an expression tree, rendered by
        /// SqlStatementWriter, and both values are bound as parameters. The result is true when the
        /// first returned name matches tableName by gM; with no row or an error, text keeps its
        /// initial value.
        /// </summary>
        private bool IsFlashbackArchiveEnabled(string tableName)
        {
            QueryResult reader = null;
            CommandHandle command = null;
            string text = "";
            bool result;
            try
            {
                ParameterCollection parameters = new ParameterCollection();
                parameters.Add(new QueryParameter("@p1", 16, tableName));
                parameters.Add(new QueryParameter("@p2", 16, "ENABLED"));
                BinaryExpression2 tableCondition = new BinaryExpression2(new ComputedColumnInfo("TABLE_NAME"), BinaryOperator.Equal, new ColumnSpec("@p1"));
                BinaryExpression2 statusCondition = new BinaryExpression2(new ComputedColumnInfo("STATUS"), BinaryOperator.Equal, new ColumnSpec("@p2"));
                // The two equality tests are joined with AND, so both must hold.
                BinaryExpression condition = new BinaryExpression(tableCondition, BinaryOperator2.And, statusCondition);
                ColumnCollection<ColumnEntry> columns = new ColumnCollection<ColumnEntry>();
                columns.Add(new ComputedColumnInfo("TABLE_NAME", "TABLE_NAME", null));
                SqlTableSchema select = new SqlTableSchema(null);
                select.fR(FilterBuilder.V("", "", "DBA_FLASHBACK_ARCHIVE_TABLES").G());
                select.fn(columns);
                select.fc(condition);
                SqlStatementWriter writer = SqlStatementWriter.w();
                writer.D(select);
                command = this.JZ(new CommandRequest(ResultMetadata.k(writer.a()), 1));
                reader = this.ExecuteReader(command, parameters, 0);
                bool flag = reader.qn();
                if (flag)
                {
                    text = (string)reader.Jn(0, 16);
                }
            }
            catch (System.Exception ex)
            {
                this.e(StringUtil2.IY(ex), 2);
            }
            finally
            {
                bool flag = reader != null;
                if (flag)
                {
                    try
                    {
                        reader.qE();
                    }
                    catch (System.Exception)
                    {
                    }
                }
                flag = (command != null);
                if (flag)
                {
                    try
                    {
                        command.sL();
                    }
                    catch (System.Exception)
                    {
                    }
                }
            }
            result = StringUtil2.gM(text, tableName);
            return result;
        }
        /// <summary>
        /// Static check that a name is non-empty and matches, through gV, the provider name that
        /// GetProviderFactory uses.
        /// </summary>
        public static bool IsOciDriverName(string name)
        {
            bool result = !StringUtil2.Ak(name) && StringUtil2.gV(name, "System.Data.CData.OracleOci");
            return result;
        }
        /// <summary>
        /// Builds the select list of the paging wrapper from the inner query's columns, since the
        /// outer select sees the inner columns only by their output names. A KeyColumnInfo anywhere
        /// replaces the whole list with one new KeyColumnInfo. Function, literal and arithmetic
        /// columns must satisfy i(), or the call throws. These columns, like ordinary ones, are
        /// referenced by e() when i() is true, and ordinary columns are referenced by V()
        /// otherwise.
        /// </summary>
        private string BuildOuterSelectList(ColumnCollection<ColumnEntry> columns, SqlStatementWriter writer)
        {
            ColumnCollection<ColumnEntry> outerColumns = new ColumnCollection<ColumnEntry>(columns.i());
            using (ColumnEnumerator<ColumnEntry> enumerator = columns.N())
            {
                while (enumerator.MoveNext())
                {
                    ColumnEntry current = enumerator.Current;
                    bool flag = current is KeyColumnInfo;
                    if (flag)
                    {
                        // Discards what was gathered so far, and the scan stops here.
                        outerColumns.Clear();
                        outerColumns.Add(new KeyColumnInfo());
                        break;
                    }
                    flag = (current is AliasedColumn);
                    if (flag)
                    {
                        // Aliased columns are passed through as they are.
                        outerColumns.Add(current);
                    }
                    else
                    {
                        flag = (current is FunctionCall2 || current is LiteralColumn || current is ArithmeticColumn);
                        if (flag)
                        {
                            flag = current.i();
                            if (flag)
                            {
                                outerColumns.Add(new ComputedColumnInfo(current.e()));
                            }
                            else
                            {
                                throw new ProviderException("RealDb", "The function column or sub-query column or expression column requires an alias when the query contains a limit or offset clause");
                            }
                        }
                        else
                        {
                            flag = current.i();
                            if (flag)
                            {
                                outerColumns.Add(new ComputedColumnInfo(current.e()));
                            }
                            else
                            {
                                outerColumns.Add(new ComputedColumnInfo(current.V()));
                            }
                        }
                    }
                }
            }
            string result = writer.k(outerColumns);
            return result;
        }
    }
}
