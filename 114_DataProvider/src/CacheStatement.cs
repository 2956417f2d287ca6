/*
 * Runs cache commands carried by the request's CacheRequest: opening, committing or rolling back
 * named transactions, renaming a table, reading rows for a SourceNode2 scope into a cache table,
 * and the Yl scope handled by DeleteFromCache. Initialize builds CacheSettings from connection and
 * request flags. The base Execute then calls ValidateQuery and PrepareCache, which picks the
 * target Database, before CreateResult routes the request. ProcessResult logs the row count and
 * registers a CommandContext. Named transactions live in the static openTransactions map, which
 * every method here locks before use, so one statement can open a transaction that later
 * statements fill, commit or roll back.
 */
namespace DataProvider
{
    using System;

    /// <summary>
    /// 缓存执行类
    /// </summary>
    internal class CacheStatement : StatementBase
    {
        /// <summary>
        /// Gets or sets the cache options.
        /// </summary>
        public BatchOptions CacheSettings;

        /// <summary>
        /// Set by SetDataAccess or by PrepareCache from a named transaction. When present, it wins
        /// over bulkTransfer in both GetBulkTransfer and GetDataAccess.
        /// </summary>
        private Database dataAccess;
        /// <summary>
        /// Driver created by PrepareCache when no transaction is named. This statement owns it, and
        /// Release closes it through Va.
        /// </summary>
        private ISchemaProvider bulkTransfer;
        /// <summary>
        /// Optional caller-supplied sink. BuildTransform places it ahead of any RowWindowTransform.
        /// </summary>
        private IRowSink transform;

        /// <summary>
        /// Initializes a new instance of the CacheStatement class.
        /// </summary>
        public CacheStatement() { }

        /// <summary>
        /// Sets the original data access.
        /// </summary>
        public void SetDataAccess(Database p0) { dataAccess = p0; }

        /// <summary>
        /// Sets the original data filter.
        /// </summary>
        public void SetTransform(IRowSink p0)
        {
            transform = p0;
        }

        /// <summary>
        /// Does not call base.PrepareCache, so ApplyDateFormat and ApplyRules are not run for this
        /// statement. When jX.te() holds, no target is prepared at all.
        /// </summary>
        protected internal override void PrepareCache()
        {
            CacheRequest jX = this.Request.bR();
            String text = jX.td();
            if (!jX.te())
            {
                if (NameUtil.qp(text))
                {
                    // A driver is created only when none was injected and none was made before, so
                    // repeated preparation reuses one driver per statement.
                    if (dataAccess == null && bulkTransfer == null)
                    {
                        Database cacheDriver = Session.CreateCacheDriver(true);
                        bulkTransfer = (ISchemaProvider) cacheDriver;
                        cacheDriver.VL();
                    }
                }
                else
                {
                    // The text names a transaction opened earlier by OpenTransaction, possibly on
                    // another statement. Its Database becomes the target, so writes go into that
                    // transaction until it is committed or rolled back.
                    dataAccess = this.FindTransaction(text);
                    if (dataAccess == null)
                    {
                        throw CacheErrors.W("ExecutionException", "The transaction [{0}] does not exist.", text);
                    }
                }
            }
        }

        /// <summary>
        /// The first matching test wins: the u, B and M flags come before the tf rename flag, which
        /// comes before the scope type. The temp file is acquired before any branch and released in
        /// finally on every path, including throws.
        /// </summary>
        protected internal override IRecordCursor CreateResult()
        {
            CacheRequest jX = this.ExpandRequest();
            CacheScope op = jX.tt();
            String tX = jX.td();
            String query = this.AcquireTempFile();
            try {
                if (jX.u()) {
                    return OpenTransaction(tX);
                }
                if (jX.B()) {
                    return CommitTransaction(tX);
                }
                if (jX.M()) {
                    return RollbackTransaction(tX);
                }
                if (jX.tf()) {
                    return this.RenameTable(jX.ic(), jX.tA());
                }
                // Only scopes that ValidateQuery accepted reach these two tests. Any other scope
                // falls through to the error below.
                if (op is SourceNode2) {
                    return UpdateCache();
                }
                if (op is Yl) {
                    return this.DeleteFromCache();
                }
                throw CacheErrors.W("CacheStatement", "Unsupported cache query: {0}", new object[1] { StatementBase.CreateCacheProvider().BuildTableReference(jX.tt()) });
            }
            finally
            {
                this.ReleaseTempFile(query);
            }
        }

        /// <summary>
        /// num comes from BulkInserter.C on the cursor. It is logged at level 1 when the request
        /// carries a CacheRequest; otherwise it goes to BulkInserter.l only when the session's
        /// offline setting is true. The cursor is returned unchanged after being set as the
        /// pre-command of a CommandContext that becomes the session's event sink.
        /// </summary>
        protected internal override IRecordCursor ProcessResult(IRecordCursor p0)
        {

            long num = BulkInserter.C(p0);
            if (Request.bR() != null)
            {
                Session.Log(String.Format("Cache: {0} rows inserted or updated.", num), 1);
            }
            else if (Session.GetBoolSetting("offline", false))
            {
                BulkInserter.l(Session, Request, Offset, num, StartTicks);
            }

            p0 = base.ProcessResult(p0);
            CommandContext val;
            // The cache key is computed again here, not read from CacheKey, so it reflects the
            // Request as it stands after execution.
            val = new CommandContext(Session, this.ComputeCacheKey(), Request);
            val.SetPreCommand(p0);
            Session.SetEventSink(val);
            IRecordCursor result = p0;
            return result;
        }

        /// <summary>
        /// base.Initialize must run first because InitializeSettings reads Session and Request.
        /// </summary>
        public override void Initialize(MongoConnection p0, CommandText p1, int p2)
        {
            base.Initialize(p0, p1, p2);
            InitializeSettings();
        }

        /// <summary>
        /// A missing request, or one without a CacheRequest, is rejected. A CacheRequest without a
        /// scope passes only for rename (tf) or te. Scopes of type SourceNode2 or Yl must carry
        /// valid sizes; for example, MaxBatch 0 fails with "Invalid batch size: [0]". Any other
        /// scope type is refused.
        /// </summary>
        protected internal override void ValidateQuery()
        {
            if (this.Request == null)
            {
                throw CacheErrors.W("ExecutionException", "Invalid query [{0}].", new object[1] {"<NULL>"});
            }
            if (this.Request.bR() == null)
            {
                throw CacheErrors.W("ExecutionException", "Invalid query [{0}].", new object[1] {this.Request.q()});
            }
            CacheRequest jX = this.Request.bR();
            CacheScope op = jX.tt();
            if (op == null)
            {
                if (jX.tf() || jX.te()) return;
                throw CacheErrors.W("ExecutionException", "Invalid query [{0}].", new object[1] {this.Request.q()});
            }
            if (op is SourceNode2 || op is Yl)
            {
                if (this.CacheSettings.MaxBatch < 1)
                {
                    throw new System.Exception(String.Format("Invalid batch size: [{0}].", this.CacheSettings.MaxBatch));
                }
                if (this.CacheSettings.Enabled && this.CacheSettings.MaxLength < -1)
                {
                    throw new System.Exception(String.Format("Invalid transaction size: [{0}].", this.CacheSettings.MaxLength));
                }
                return;
            }
            throw CacheErrors.W("ExecutionException", "Unsupported cache query: {0}", new object[1] {StatementBase.CreateCacheProvider().BuildTableReference(op)});
        }

        /// <summary>
        /// Only the self-created driver is closed here. A Database taken from openTransactions is
        /// closed by CommitTransaction or RollbackTransaction instead.
        /// </summary>
        public override void Release()
        {
            if (this.bulkTransfer is Database)
            {
                ((Database) this.bulkTransfer).Va();
            }
            this.bulkTransfer = null;
            base.Release();
		}

        /// <summary>
        /// Runs only while CacheSettings is null and a Session exists, so a later Initialize keeps
        /// the first settings. A request without a CacheRequest gets new CacheRequest(null), so the
        /// flag calls below have an instance to read.
        /// </summary>
        private void InitializeSettings()
        {
            if (this.CacheSettings == null && this.Session != null)
            {
                CacheOptions connectionProperty = Session.GetConnectionInfo();
                CacheRequest cacheFunction = Request.bR();
                if (cacheFunction == null)
                {
                    cacheFunction = new CacheRequest(null);
                }
                CacheScope func = cacheFunction.tt();
                this.CacheSettings = new BatchOptions();
                // LogMask is set by scope type only when f() is false; otherwise it keeps the
                // BatchOptions default. UpdateCache later reads it to choose the query offset.
                if (cacheFunction.f() == false)
                {
                    if (func is SourceNode2)
                    {
                        this.CacheSettings.LogMask = 3;
                    }
                    else if (func is Yl)
                    {
                        this.CacheSettings.LogMask = 4;
                    }
                    else
                    {
                        this.CacheSettings.LogMask = 0;
                    }
                }
                // The base value 58 applies only when W() is false and the connection's P is true.
                // Bit 1 is then added from request Y() or connection W; for example, W() false, P
                // true and Y() true gives 58 | 1 = 59.
                if ((cacheFunction.W() == false) && connectionProperty.P)
                {
                    this.CacheSettings.MergeMask = 58;
                }
                else
                {
                    this.CacheSettings.MergeMask = 0;
                }

                if ((cacheFunction.Y() == true) || connectionProperty.W)
                {
                    this.CacheSettings.MergeMask |= 1;
                }
                // FailMask gets bit 1 from request A() or connection L, bit 2 from S and bit 4
                // from C. When all three hold, the value is 7.
                this.CacheSettings.FailMask = 0;
                if ((cacheFunction.A() == true) || connectionProperty.L)
                {
                    this.CacheSettings.FailMask |= 1;
                }
                if ((connectionProperty.S == true))
                {
                    this.CacheSettings.FailMask |= 2;
                }
                if ((connectionProperty.C == true))
                {
                    this.CacheSettings.FailMask |= 4;
                }
                // bdv takes precedence over bdw: bdv gives 1, bdw alone gives 2, and neither gives
                // 0.
                if ((connectionProperty.bdv == true))
                {
                    this.CacheSettings.Retries = 1;
                }
                else if (connectionProperty.bdw == true)
                {
                    this.CacheSettings.Retries = 2;
                }
                else
                {
                    this.CacheSettings.Retries = 0;
                }
                this.CacheSettings.UseTransactions = ((cacheFunction.I() == true) || connectionProperty.Q);
                this.CacheSettings.IgnoreErrors = false;
                // MaxBatch, MaxLength and MaxRows come straight from the connection. The first two
                // are range-checked later in ValidateQuery, and MaxRows above 0 makes
                // BuildTransform add a RowWindowTransform.
                this.CacheSettings.MaxBatch = connectionProperty.bdq;
                this.CacheSettings.MaxLength = connectionProperty.bdx;
                this.CacheSettings.Timeout = connectionProperty.i;
                // AcquireTempFile tests this Schema value with NameUtil.qp before creating a temp
                // file.
                this.CacheSettings.Schema = null;
                // Verbose is the inverse of connection K. When true, BuildTransform adds a
                // RowWindowTransform even if MaxRows is 0.
                this.CacheSettings.Verbose = !connectionProperty.K;
                this.CacheSettings.MaxRows = connectionProperty.bds;
                // Uses the same NameUtil.qp test on td() that PrepareCache uses to choose a fresh
                // driver over a named transaction, so MaxLength is checked only on that path.
                this.CacheSettings.Enabled = NameUtil.qp(cacheFunction.td());
            }
        }

        /// <summary>
        /// Configures an Np with the session's cachecatalog and cacheschema settings and passes it
        /// a CommandText wrapping the request's CacheRequest as a scope. It returns the same
        /// CacheRequest instance read from Request.
        /// </summary>
        private CacheRequest ExpandRequest()
        {
            CacheRequest val = (CacheRequest) this.Request.bR();
            Np bdfExpander = new Np();
            bdfExpander.M(Session.GetSetting("cachecatalog"));
            bdfExpander.K(Session.GetSetting("cacheschema"));
            bdfExpander.j(7);
            CommandText b = new CommandText((string) null, (CacheScope) val, (SqlTypeCode) 7);
            bdfExpander.s(b);
            return val;
        }

        /// <summary>
        /// Key normalization through NameUtil.qT, the duplicate check and the insert all happen
        /// under one lock, so two statements cannot both register the same key. Opening "t1" twice
        /// throws "already open" on the second call. The new driver gets VL and then Vi before it
        /// is stored, and the result is CacheResult(0).
        /// </summary>
        private IRecordCursor OpenTransaction(String p0)
        {
            IRecordCursor val;
            if (NameUtil.qp(p0))
            {
                throw CacheErrors.W("ExecutionException", "Transaction Id was missing.", new object[0]);
            }
            lock (CacheStatement.openTransactions) {
                String tS = NameUtil.qT(p0);
                if (openTransactions.ContainsKey(tS))
                {
                    throw CacheErrors.W("ExecutionException", "Transaction [{0}] is already open.", p0);
                }
                
                Database transfer = Session.CreateCacheDriver(true);
                transfer.VL();
                transfer.Vi();
                openTransactions.Replace(tS, transfer);
            }
            if (Trace != null)
            {
                Trace.Fd(3, NameUtil.qX, String.Format("The transaction '{0}' is opened.", p0));
            }
            val = new CacheResult(0);
            return val;
        }

        /// <summary>
        /// Looks up the transaction under the same qT key used by OpenTransaction. It calls Vd and
        /// then Va on it and removes the entry, so the same id can be opened again. An unknown id
        /// throws "does not exist".
        /// </summary>
        private IRecordCursor CommitTransaction(String p0)
        {
            Database instance;
            String key;
            IRecordCursor val;
            if (NameUtil.qp(p0))
            {
                throw CacheErrors.W("ExecutionException", "Transaction Id was missing.", new object[0]);
            }
            lock (CacheStatement.openTransactions) {
                key = NameUtil.qT((string) p0);
                if (openTransactions.ContainsKey(key))
                {
                    instance = openTransactions.Lookup(key);
                }
                else
                {
                    throw CacheErrors.W("ExecutionException", "The transaction [{0}] does not exist.", p0);
                }
                instance.Vd();
                instance.Va();
                openTransactions.RemoveKey(key);
            }
            if (Trace != null)
            {
                Trace.Fd(3, NameUtil.qX, String.Format("The transaction '{0}' is committed.", p0));
            }
            val = new CacheResult(0);
            return val;
        }

        /// <summary>
        /// Mirrors CommitTransaction but calls Ve before Va, then removes the entry under the lock.
        /// </summary>
        private IRecordCursor RollbackTransaction(String p0)
        {
            Database instance;
            String key;
            IRecordCursor val;
            if (NameUtil.qp(p0))
            {
                throw CacheErrors.W("ExecutionException", "Transaction Id was missing.", new object[0]);
            }
            lock (CacheStatement.openTransactions) {
                key = NameUtil.qT((string) p0);
                if (openTransactions.ContainsKey(key))
                {
                    instance = openTransactions.Lookup(key);
                }
                else
                {
                    throw CacheErrors.W("ExecutionException", "The transaction [{0}] does not exist.", p0);
                }
                instance.Ve();
                instance.Va();
                openTransactions.RemoveKey(key);
            }
            if (Trace != null)
            {
                Trace.Fd(3, NameUtil.qX, String.Format("The transaction '{0}' is rollbacked.", p0));
            }
            val = new CacheResult(0);
            return val;
        }

        /// <summary>
        /// Both the source table name and the new name are required. Each "]" in the new name is
        /// doubled inside brackets; for example, a]b becomes [a]]b]. The SQL runs on GetDataAccess,
        /// so it targets a named transaction when one is set. Errors are traced at level 1 and
        /// rethrown.
        /// </summary>
        private IRecordCursor RenameTable(TableRef p0, String p1)
        {
            if ((p0 == null) || NameUtil.qp(p0.GetTableName()) || NameUtil.qp(p1))
            {
                throw new System.Exception("Lack of the original table name or the new rename table for renaming table.");

            }
            TextBuilder strBd = new TextBuilder();
            strBd.tx("ALTER TABLE ").tx(p0.BuildQualifiedName('[', ']')).tx(" ");
            strBd.tx("RENAME TO [").tx(p1.Replace("]", "]]")).tx("]");
            CommandRequest cmd = new CommandRequest(CommandText.r(strBd.ToString()), 1);
            if (Trace != null)
            {
                Trace.Fd(4, NameUtil.qX, "Executing SQL: '" + cmd.j().q() + "'.");
            }
            try
            {
                IRecordCursor rst = this.GetDataAccess().n(cmd, new QueryParameters(), 0);
                if (Trace != null)
                {
                    Trace.Fd(3, NameUtil.qX, "Executed SQL: '" + cmd.j().q() + "'.");
                }
                return rst;
            }
            catch (System.Exception exce)
            {
                if (Trace != null)
                {
                    Trace.Fd(1, NameUtil.qX, "Error: " + NameUtil.Ag(exce));
                }
                throw exce;
            }
        }

        /// <summary>
        /// Reads the source rows through a fresh statement built by CommandFactory for the same
        /// session, so they pass through the normal Execute pipeline. p2 becomes that statement's
        /// offset, and an AutoCacheStatement gets cache level 1.
        /// </summary>
        private IRecordCursor RunQuery(String p0, QueryParameters p1, int p2)
        {
            StatementBase content = new CommandFactory().FL(Session, 1, p0);
            if (content is AutoCacheStatement)
            {
                ((AutoCacheStatement) content).SetCacheLevel(1);
            }
            content.SetOffset(p2);
            IRecordCursor val = content.Execute(p1);
            return val;
        }

        /// <summary>
        /// The target is resolved first, so a missing target throws before any query runs. The read
        /// statement comes from the SourceNode2 scope using the default dialect with the session's
        /// parameter marker. When LogMask is 0 or 1, the query runs with offset 2 instead of this
        /// statement's Offset.
        /// </summary>
        private IRecordCursor UpdateCache()
        {
            ISchemaProvider transfer = GetBulkTransfer();
            CacheRequest jX = this.Request.bR();
            SourceNode2 sourceNode = (SourceNode2) jX.tt();
            int batchSize = Offset;
            if (CacheSettings.LogMask <= 1)
            {
                batchSize = 2;
            }
            SqlDialect2 instance = SqlDialect2.CreateDefault();
            instance.ApplyProfile(Session.GetParameterMarker());
            instance.ApplyTableReference(sourceNode);
            String text = instance.GetStatement();
            IRecordCursor result = RunQuery(text, Arguments, batchSize);
            // When a sink exists, the source rows are wrapped in a TransformResultSet, so renamed
            // columns and transformed rows reach transfer.d. The totals are then turned into a
            // one-row summary by CreateSummary.
            IRowSink oon = BuildTransform();
            if (oon != null)
            {
                CommandText oNLookup = new CommandText(text, sourceNode, (SqlTypeCode) 1);
                result = new TransformResultSet(oon, oNLookup, result);
            }
            try
            {
                BatchTotals rs = transfer.d(result, jX.ic(), CacheSettings);
                return CreateSummary(rs, Session);
            }
            catch (System.Exception exce)
            {
                if (Trace != null)
                {
                    Trace.Fd(0, NameUtil.qX, "Cache failed: " + NameUtil.Ag(exce));
                }
                throw exce;
            }
            finally
            {
                // Errors from closing the cursor are swallowed, so they cannot replace the
                // returned summary or the exception already being thrown.
                try
                {
                    if (result != null)
                    {
                        result.Close();
                    }
                }
                catch (System.Exception ignored) { }
            }
        }

        /// <summary>
        /// If the array returned by GetDataAccess().x for the table's database, schema and name is
        /// empty, or that lookup throws, the method returns CacheResult(0) without resolving the
        /// target or running a query. Otherwise it works like UpdateCache, but with no transform,
        /// this statement's Offset and a plain CacheResult of RowCount.
        /// </summary>
        public IRecordCursor DeleteFromCache()
        {
            CacheRequest jX = this.Request.bR();
            try
            {
                TableRef p0 = jX.ic();
                int hashCode = GetDataAccess().x(p0.GetDatabase(), p0.GetSchema(), p0.GetTableName()).Length;
                if (hashCode < 1) return new CacheResult(0);
            }
            catch (System.Exception exce)
            {
                return new CacheResult(0);
            }
            ISchemaProvider transfer = GetBulkTransfer();
            Yl op = (Yl) jX.tt();
            SqlDialect2 instance = SqlDialect2.CreateDefault();
            instance.ApplyProfile(Session.GetParameterMarker());
            instance.ApplyTableReference(op);
            String text = instance.GetStatement();
            IRecordCursor result = RunQuery(text, Arguments, Offset);
            try
            {
                BatchTotals rs = transfer.d(result, jX.ic(), CacheSettings);
                return new CacheResult(rs.RowCount);
            }
            catch (System.Exception exce)
            {
                if (Trace != null)
                {
                    Trace.Fd(0, NameUtil.qX, "Delete from Cache failed: " + NameUtil.Ag(exce));
                }
                throw exce;
            }
            finally
            {
                try
                {
                    if (result != null)
                    {
                        result.Close();
                    }
                }
                catch (System.Exception ignored) { }
            }
        }

        /// <summary>
        /// Creates a path through RowLimiter.p with DateFormatter.A() and passes it to RowLimiter.W
        /// only when NameUtil.qp(Schema) holds; otherwise returns null. CreateResult passes the
        /// result to ReleaseTempFile in its finally block.
        /// </summary>
        private String AcquireTempFile()
        {
            if (NameUtil.qp(CacheSettings.Schema))
            {
                String tempFile = RowLimiter.p(this, DateFormatter.A());
                RowLimiter.W(tempFile, true);
                return tempFile;
            }
            return null;
        }

        /// <summary>
        /// Calls RowLimiter.q only when NameUtil.qp(p0) is false.
        /// </summary>
        private void ReleaseTempFile(string p0)
        {
            if (NameUtil.qp(p0) == false)
            {
                RowLimiter.q(p0);
            }
        }

        /// <summary>
        /// dataAccess wins and must implement ISchemaProvider. Otherwise bulkTransfer is used, and
        /// if neither is set an exception is thrown.
        /// </summary>
        private ISchemaProvider GetBulkTransfer()
        {
            ISchemaProvider val;
            if (dataAccess != null)
            {
                if (dataAccess is ISchemaProvider)
                {
                    val = (ISchemaProvider) dataAccess;
                }
                else
                {
                    throw new System.Exception("Unable to cast the DataContext to IBulkTransfer.");
                }
            }
            else if (this.bulkTransfer == null)
            {
                throw new System.Exception("Unable to cast the DataContext to IBulkTransfer.");
            }
            else
            {
                val = this.bulkTransfer;
            }
            return val;
        }

        /// <summary>
        /// dataAccess wins. Otherwise bulkTransfer is accepted only if it is a Database, which
        /// holds for the driver PrepareCache creates.
        /// </summary>
        private Database GetDataAccess()
        {
            Database val;
            if (dataAccess != null)
            {
                val = dataAccess;
            }
            else if (!(this.bulkTransfer is Database))
            {
                throw new System.Exception("Unable to cast the Transfer to IDataAccess.");
            }
            else
            {
                val = (Database) this.bulkTransfer;
            }
            return val;
        }

        /// <summary>
        /// Uses the same NameUtil.qT key as OpenTransaction. It returns null when NameUtil.qp(p0)
        /// holds or the key is absent, and PrepareCache turns that null into an error.
        /// </summary>
        private Database FindTransaction(String p0)
        {
            if (NameUtil.qp(p0) == false)
            {
                String text = NameUtil.qT(p0);
                lock (CacheStatement.openTransactions) {
                    if (openTransactions.ContainsKey(text))
                    {
                        Database result = openTransactions.Lookup(text);
                        return result;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// The result is the injected sink alone, a RowWindowTransform alone, both chained with the
        /// injected sink first, or null when neither applies. For example, with no injected sink
        /// and MaxRows 30, it returns RowWindowTransform(30, Verbose).
        /// </summary>
        private IRowSink BuildTransform()
        {
            IRowSink val = transform;
            if ((CacheSettings.MaxRows > 0) || CacheSettings.Verbose)
            {
                RowWindowTransform res = new RowWindowTransform(CacheSettings.MaxRows, CacheSettings.Verbose);
                val = val != null ? new ChainedTransform(val, res) : res;
            }
            return val;
        }

        /// <summary>
        /// Builds a one-row result with four columns. AFFECTED_ROWS holds RowCount as text, and
        /// LAST_RECORD_MAX_TIME is null when Context is null. The error columns are written only
        /// when Error is set.
        /// </summary>
        private static CachedResultSet CreateSummary(BatchTotals p0, MongoConnection p1)
        {
            // Schema
            CacheScope js = new SelectStatement(null);
            Collection<ColumnDefinition> columns = new Collection<ColumnDefinition>();
            columns.Add(CreateColumn("LAST_RECORD_MAX_TIME", 6, 0));
            columns.Add(CreateColumn("AFFECTED_ROWS", 11, 0));
            columns.Add(CreateColumn("LAST_ERROR_CODE", 16, 50));
            columns.Add(CreateColumn("LAST_ERROR_MESSAGE", 16, 2000));
            js.SetColumns(columns);
            // acquire row.
            ItemList<IPropertyBag> dataset = new ItemList<IPropertyBag>();
            IPropertyBag row = RowFactory.C();
            row.ac("LAST_RECORD_MAX_TIME", p0.Context == null ? null : p0.Context.ss(""));
            row.ac("AFFECTED_ROWS", p0.RowCount + "");
            if (p0.Error != null)
            {
                row.ac("LAST_ERROR_CODE", "");
                row.ac("LAST_ERROR_MESSAGE", NameUtil.Ag(p0.Error));
            }
            dataset.Add(row);
            CachedResultSet val = new CachedResultSet(dataset, js, p1, null);
            return val;
        }

        /// <summary>
        /// The one name p0 is used for the mapping, the ColumnInfo and ColumnRef.K; p1 and p2 go
        /// unchanged into ColumnInfo.
        /// </summary>
        private static ColumnDefinition CreateColumn(String p0, int p1, int p2)
        {
            SourceMapping val = new SourceMapping(p0);
            ColumnRef res = new ColumnRef(new ColumnInfo(p0, p1, p2));
            res.K = p0;
            val.SetScope(res);
            return val;
        }

        /// <summary>
        /// Shared by every CacheStatement in the process. This class locks the map object itself on
        /// each access, adds entries only in OpenTransaction and removes them only on commit or
        /// rollback.
        /// </summary>
        public static TypedHashtable<string, Database> openTransactions = new TypedHashtable<string, Database>();
    }
}
