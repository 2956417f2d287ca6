/*
 * Runs the cache statements: it opens, commits or rolls back named transactions held in a static
 * dictionary shared by every instance, renames a table, or streams a source result set through a
 * chain of wrapping readers into a bulk transfer, and reports the outcome as a one-row status
 * result. Initialize clears Settings, Prepare rebuilds it from the query parameters, Validate
 * checks the target and the sizes, EnsureTransaction picks the connection, and Execute dispatches
 * on the statement context. A temporary storage name is created for each Execute and removed
 * either in Execute's finally or, after BeginExecute, in Close. ColumnMappedResultSet and
 * ChainedResultFilter carry the column name normalization: filters write renamed columns into a
 * ColumnSet, and the mapped reader redirects each value read to the matching inner column.
 */
using System;
using System.Data;

namespace QueryRewriting
{
    /// <summary>
    /// Executes the cache statements of the driver.
    /// </summary>
    internal class CacheStatement : EvdeFenStatement
    {
        /// <summary>
        /// Built by ParseParameters and reset to null by Initialize; Validate,
        /// CreateTempConnection, Close and the transformation steps dereference it, so Prepare must
        /// have run after the last Initialize before any of them.
        /// </summary>
        public CacheSettings Settings;

        /// <summary>
        /// The reference to the source data context for cache operation.
        /// </summary>
        private IBaseConnection sourceAccess;

        /// <summary>
        /// The reference to the destination data context for cache operation.
        /// </summary>
        private IBaseConnection destinationAccess;

        /// <summary>
        /// The bulk transfer context opened when no transaction is named.
        /// </summary>
        private IBulkTransfer bulkTransfer;

        /// <summary>
        /// The custom filter used to normalize column names.
        /// </summary>
        private ResultFilter resultFilter;

        /// <summary>
        /// Handed unchanged to CachingResultSet in CacheResults; stays null unless SetCacheItems is
        /// called.
        /// </summary>
        private global::ItemList<CacheItem> cacheItems = null;

        /// <summary>
        /// Constructs a caching operation object.
        /// </summary>
        public CacheStatement() : this(true)
        {
        }

        /// <summary>
        /// The table metadata keyed by the normalized table name.
        /// </summary>
        private ContextVariableDictionary<string, SettingValue> tableMetadata = new ContextVariableDictionary<string, SettingValue>();

        /// <summary>
        /// Indicates if the source/destination table is Live or not.
        /// </summary>
        private bool isLive;

        /// <summary>
        /// Indicates whether the execution was started through BeginExecute.
        /// </summary>
        private bool executionBegun = false;

        /// <summary>
        /// Constructs a caching operation object.
        /// </summary>
        /// <param name="enforceCheck">True to check that caching is available on the connection before executing.</param>
        public CacheStatement(bool enforceCheck)
        {
            // Read in Validate: when true and p.rw(RS.I) returns false, the error built by MH is
            // thrown before any other check.
            i = enforceCheck;
        }

        /// <summary>
        /// Sets the source data context for cache operation.
        /// </summary>
        /// <param name="source">The source data context.</param>
        public void SetDataAccess(IBaseConnection source)
        {
            // A connection set here wins over bulkTransfer in GetBulkTransfer and GetDataAccess,
            // and it stops EnsureTransaction from opening its own connection when no transaction
            // is named.
            sourceAccess = source;
        }

        /// <summary>
        /// Sets the filter used to normalize the column name.
        /// </summary>
        /// <param name="filter">The filter.</param>
        public void SetResultFilter(ResultFilter filter)
        {
            // Used as the starting filter in BuildResultFilter; when trimming or identifier
            // filters are added, this one is chained in front of them.
            resultFilter = filter;
        }

        /// <summary>
        /// Sets the items passed on to the caching result set.
        /// </summary>
        /// <param name="items">A collection of <see cref="CacheItem"/> instances.</param>
        public void SetCacheItems(global::ItemList<CacheItem> items)
        {
            cacheItems = items;
        }

        /// <summary>
        /// Sets the SQL query for the caching operation.
        /// </summary>
        /// <param name="statement">The query.</param>
        public override void Initialize(SqlParser statement)
        {
            base.Initialize(statement);
            // ParseParameters returns early while Settings is non-null, so clearing it here makes
            // the next Prepare parse the new statement's parameters instead of keeping the old
            // ones.
            this.Settings = null;
        }

        /// <summary>
        /// Initializes the object and prepares it for execution.
        /// </summary>
        public override void Prepare()
        {
            base.Prepare();
            // parse query parameters from Parameters collection
            ParseParameters();
        }

        /// <summary>
        /// Clean up the resources, close the temporary table etc.
        /// </summary>
        public override void Close()
        {
            // Only the connection that EnsureTransaction opened is held in bulkTransfer;
            // connections registered in Transactions are not closed here, so they stay open for a
            // later commit or rollback.
            if (bulkTransfer is IBaseConnection)
            {
                ((IBaseConnection)bulkTransfer).qx();
            }
            bulkTransfer = null;
            // After BeginExecute, Execute's finally skips the removal, so the temporary name
            // recorded in Settings.S by CreateTempConnection is removed here instead.
            if (executionBegun)
            {
                RemoveTempConnection(this.Settings.S);
            }
            base.Close();
        }

        /// <summary>
        /// Begins the execution of the statement.
        /// </summary>
        /// <returns></returns>
        public override IStatement BeginExecute()
        {
            // Set before the base call so that Execute, wherever it runs, leaves the temporary
            // name for Close to remove.
            executionBegun = true;

            return base.BeginExecute();
        }

        /// <summary>
        /// Validates the information provided to perform query execution.
        /// </summary>
        protected internal override void Validate()
        {
            base.Validate();

            if (this.i && !p.rw(RS.I))
            {
                throw MH("CacheStatement", "CACHE");
            }

            // A missing statement is reported with the literal "<NULL>", since there is no query
            // text to show.
            if (this.a == null)
            {
                throw MessageFormatter.D("ExecutionException", "Invalid query [{0}].", "<NULL>");
            }
            if (this.a.lf() == null)
            {
                throw MessageFormatter.D("ExecutionException", "Invalid query [{0}].", a.j());
            }

            StatementContext liveAndCacheStatement = a.lf();
            ConnectionProperty aeI = liveAndCacheStatement.aN();
            // A context with no target is accepted only when aG() or ak() is true; Execute sends
            // aG() to RenameTable, and EnsureTransaction returns early for ak().
            if (aeI == null)
            {
                if (!liveAndCacheStatement.aG() && !liveAndCacheStatement.ak())
                {
                    throw MessageFormatter.D("ExecutionException", "Invalid query [{0}].", a.j());
                }
            }
            else if (aeI is DeletedRowsTarget || aeI is LiveTableTarget)
            {
                // Settings.d comes from the csq parameter; a batch size of 0 or any negative value
                // fails, while 1 passes.
                if (this.Settings.d < 1)
                {
                    throw new System.Exception(MessageFormatter.D("Invalid batch size: [{0}]", this.Settings.d));
                }

                // Settings.h is true when the statement names no transaction; in that case -1 is
                // still accepted as a transaction size, while -2 is rejected.
                if (this.Settings.h && this.Settings.M < -1)
                {
                    throw new System.Exception(MessageFormatter.D("Invalid transaction size: [{0}]", this.Settings.M));
                }
            }
            else if (!(aeI is NamedTableTarget))
            {
                // Any target other than the deleted-rows, live-table or named-table kinds is
                // rejected here before a connection is opened.
                throw MessageFormatter.D("ExecutionException", "Unsupported cache query: {0}", EvdeFenStatement.b().bM(aeI));
            }
        }

        /// <summary>
        /// Checks if the connection is valid and gets the data context accordingly
        /// </summary>
        protected internal override void EnsureTransaction()
        {
            StatementContext cacheStatement = a.lf();

            string sNAME = cacheStatement.@as();
            // When ak() is true no connection is acquired, neither a named transaction nor a new
            // one.
            if (cacheStatement.ak())
            {
                return;
            }

            // With no transaction name, one connection from p.Ms(true) is opened and kept in
            // bulkTransfer, unless sourceAccess is set or an earlier call already stored one; the
            // cast throws InvalidCastException if that object is not an IBulkTransfer.
            if (ImportHelpers.dG(sNAME))
            {
                if (sourceAccess == null && bulkTransfer == null)
                {
                    IBaseConnection connection = p.Ms(true);
                    bulkTransfer = (IBulkTransfer)connection;
                    connection.qa();
                }
            }
            // reuse the connection of the named transaction
            else
            {
                // With a name, the connection registered by an earlier BeginTransaction is reused,
                // looked up under the same dC-normalized key; an unknown name fails here instead
                // of at transfer time.
                sourceAccess = FindTransaction(sNAME);

                if (sourceAccess == null)
                {
                    throw MessageFormatter.D("ExecutionException", "The transaction [{0}] does not exist.", sNAME);
                }
            }
        }

        /// <summary>
        /// Executes the cache statement.
        /// </summary>
        /// <returns></returns>
        protected internal override EvdeFenReader Execute()
        {
            // PrepareChangeCapture returns the same context it is given, so cache and a.lf() refer
            // to one object.
            StatementContext cache = PrepareChangeCapture(a.lf());
            ConnectionProperty aeI = cache.aN();
            string sNAME = cache.@as();
            // Yields null when Settings.S already holds a name, and RemoveTempConnection then does
            // nothing for this call.
            string dBTempConnName = this.CreateTempConnection();

            PJ.O("Execute Cache", a.j());
            try
            {
                // Transaction control is checked first, then rename, and only then the target
                // kind, so a transaction statement never reaches the transfer code.
                if (cache.aC())
                {
                    return this.BeginTransaction(sNAME);
                }
                if (cache.ar())
                {
                    return CommitTransaction(sNAME);
                }
                if (cache.at())
                {
                    return RollbackTransaction(sNAME);
                }
                if (cache.aG())
                {
                    return RenameTable(cache.Vs(), cache.aV());
                }

                // Live and named-table targets share the transfer pipeline in CacheResults;
                // deleted-row targets go through GetDeletedRows.
                if (aeI is LiveTableTarget || aeI is NamedTableTarget)
                {
                    return this.CacheResults();
                }
                if (aeI is DeletedRowsTarget)
                {
                    return this.GetDeletedRows();
                }

                throw MessageFormatter.D("CacheStatement", "Unsupported cache query: {0}", EvdeFenStatement.b().bM(cache.aN()));
            }
            finally
            {
                // Without BeginExecute the temporary name is removed as soon as execution ends,
                // whether it returned or threw.
                if (!executionBegun)
                {
                    RemoveTempConnection(dBTempConnName);
                }
            }
        }

        /// <summary>
        /// Logs the affected rows and raises the result event.
        /// </summary>
        protected internal override EvdeFenReader ProcessResult(EvdeFenReader reader)
        {
            // With a statement context the affected-row count is written to the log; without one,
            // the DbTypeConverter.L path runs only when p.rG() is true.
            long k = reader.GetAffectedRows();
            if (a.lf() != null)
            {
                p.EM(1, LogCategories.c, global::MessageFormatter.S("Cache: {0} rows inserted or updated.", k));
            }
            else if (p.rG())
            {
                DbTypeConverter.L((ConnectionBase2)p, a, cgz, k, chm);
            }

            reader = base.ProcessResult(reader);

            // The notification on p.Mx() receives the reader returned by the base ProcessResult,
            // not the one passed in.
            IConnectionSource liveEventsManager = p.Mx();
            liveEventsManager.A(A(), a, reader);

            return reader;
        }

        /// <summary>
        /// Cancels the asynchronous Execute or ExecuteSql method.
        /// </summary>
        public override void Cancel()
        {
            // With no destinationAccess the base cancellation runs; otherwise, when a prepared
            // statement C exists, W is set and C is passed to destinationAccess.fo.
            if (I != null)
            {
                I.s(4, LogCategories.e.qp(p.ri()), "Cancel SQL: '{0}'.", a.j());
            }

            if (destinationAccess == null)
            {
                base.Cancel();
                return;
            }
            else if (C != null)
            {
                W = true;
                destinationAccess.fo(C);
            }
        }
        #region Assistants

        /// <summary>
        /// Parses the cache options from the Parameters collection.
        /// </summary>
        private void ParseParameters()
        {
            // Keeps parsed settings until Initialize clears them, and does nothing when p is null.
            if (this.Settings != null || p == null)
            {
                return;
            }

            TableOptions hVLParam = null;

            try
            {
                // Parameter names are lower-cased by GetParameterNames before matching; any parse
                // failure is rethrown as a plain Exception carrying only the message text from
                // ImportHelpers.oV.
                hVLParam = TableOptions.S(p.Mr(), GetParameterNames(a.lf().aW()), null);
            }
            catch (Exception ex)
            {
                throw new Exception(ImportHelpers.oV(ex));
            }

            // An empty or missing temporary table option falls back to "evdefen_c_temp", which is
            // later copied into Settings.w.
            if (ImportHelpers.dG(hVLParam.a))
            {
                hVLParam.a = "evdefen_c_temp";
            }

            StatementContext buff = a.lf();
            // A missing context is replaced by a blank one so the flag reads below need no null
            // checks.
            buff = (buff == null) ? new StatementContext(null) : buff;

            ConnectionProperty aeI = buff.aN();

            this.Settings = new CacheSettings();

            // Settings.u is 1 whenever aE() is true, whatever the target; otherwise it is 3 for
            // live or named tables, 4 for deleted rows and 0 for any other kind. CacheResults uses
            // u <= 1 to pick flags value 2.
            if (!buff.aE())
            {
                if (aeI is LiveTableTarget || aeI is NamedTableTarget)
                {
                    this.Settings.u = 3;
                }
                else if (aeI is DeletedRowsTarget)
                {
                    this.Settings.u = 4;
                }
                else
                {
                    this.Settings.u = 0;
                }
            }
            else
            {
                this.Settings.u = 1;
            }

            // Settings.q is a bit mask: 58 (bits 2, 8, 16 and 32) when af() is false and M is set,
            // else 0; bit 1 is then added for au() or K, so both cases together give 59.
            if (!buff.af() && hVLParam.M)
            {
                this.Settings.q = 58;
            }
            else
            {
                this.Settings.q = 0;
            }

            if (buff.au() || hVLParam.K)
            {
                this.Settings.q |= 1;
            }

            // Settings.E collects four independent bits: 1, 2, 4 and 8; for example cte together
            // with csp gives 9.
            this.Settings.E = 0;
            if (buff.Vz() || hVLParam.cte)
            {
                this.Settings.E |= 1;
            }

            if (hVLParam.cso)
            {
                this.Settings.E |= 2;
            }

            if (hVLParam.csy)
            {
                this.Settings.E |= 4;
            }

            if (hVLParam.csp)
            {
                this.Settings.E |= 8;
            }

            // ctb takes precedence over r, so f is 1 even when both are set.
            if (hVLParam.ctb)
            {
                this.Settings.f = 1;
            }
            else if (hVLParam.r)
            {
                this.Settings.f = 2;
            }
            else
            {
                this.Settings.f = 0;
            }

            this.Settings.N = false;
            this.Settings.d = hVLParam.csq;
            this.Settings.M = hVLParam.ctd;
            this.Settings.o = hVLParam.k;

            this.Settings.S = null;


            // K is the inverse of cst, and a true K alone is enough for BuildResultFilter to add
            // its trimming filter.
            this.Settings.K = !hVLParam.cst;
            this.Settings.t = hVLParam.h;
            // h is true when no transaction name is present; Validate checks the transaction size
            // only in that case.
            this.Settings.h = ImportHelpers.dG(buff.@as());
            this.Settings.s = hVLParam.I ? 0 : 1;

            this.Settings.bhj = hVLParam.ctg;
            this.Settings.k = hVLParam.cth;
            this.Settings.V = hVLParam.csr;

            this.Settings.B = true;

            this.Settings.w = hVLParam.a;

            this.Settings.bhk = hVLParam.csx;
            this.Settings.Y = hVLParam.ctj;
            this.Settings.bhl = hVLParam.ctk;

            this.Settings.v = hVLParam.ctf;

            this.Settings.bhm = hVLParam.W;
            this.Settings.bhp = hVLParam.H;
            this.Settings.R = hVLParam.CC;

            this.Settings.bhz = hVLParam.yE;
            this.Settings.bhy = hVLParam.t;

            try
            {
                // Each option maps to a tri-state value: 0 when empty, 1 when ImportHelpers.CN
                // returns true, otherwise 2. A conversion error is swallowed, and if G's
                // conversion throws, W is not assigned.
                this.Settings.G = ImportHelpers.dG(hVLParam.yy) ? 0 : ImportHelpers.CN(hVLParam.yy, false) ? 1 : 2;
                this.Settings.W = ImportHelpers.dG(hVLParam.yo) ? 0 : ImportHelpers.CN(hVLParam.yo, false) ? 1 : 2;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Replaces the given field names with the names of the matching columns.
        /// </summary>
        /// <param name="columns"></param>
        /// <param name="names"></param>
        /// <returns></returns>
        private static string[] MapColumnNames(ProcedureInfo[] columns, string[] names)
        {
            // Rewrites the array in place and returns it: each name takes ar() from the first
            // column whose K() matches through ImportHelpers.Cr, and names with no match stay as
            // they are. For example, ["a","b"] with one column whose K() is "a" and ar() is "x"
            // becomes ["x","b"].
            if (names == null)
            {
                return null;
            }
            for (int j = 0; j < names.Length; j++)
            {
                int k;
                for (k = 0; k < columns.Length; k++)
                {
                    if (ImportHelpers.Cr(names[j], columns[k].K()))
                    {
                        break;
                    }
                }

                if (k < columns.Length)
                {
                    names[j] = columns[k].ar();
                }
            }
            return names;
        }

        /// <summary>
        /// Prepares the statement for change data capture.
        /// </summary>
        /// <param name="statement"></param>
        private StatementContext PrepareChangeCapture(StatementContext statement)
        {
            // The builder is configured from p and given a parser over the statement in Update
            // mode; the statement itself is returned unchanged and the builder is not kept.
            CommandBuilder hNA = new CommandBuilder();
            hNA.S(p.mL());
            hNA.K(p.mr());

            hNA.P(7); // flags

            SqlParser hd = new SqlParser(null, statement, ImportOption.Update);
            hNA.ds(hd);

            return statement;
        }

        /// <summary>
        /// Begins Transaction
        /// </summary>
        /// <param name="sNAME">TransactionID</param>
        /// <returns></returns>
        private EvdeFenReader BeginTransaction(string sNAME)
        {
            // Opening a transaction needs a name; the check-then-add runs under the lock on the
            // static Transactions dictionary, so two statements cannot register the same
            // normalized name.
            if (ImportHelpers.dG(sNAME))
            {
                throw MessageFormatter.D("ExecutionException", "Transaction Id was missing.");
            }

            lock (Transactions)
            {
                string conectionId = ImportHelpers.dC(sNAME);
                if (Transactions.ContainsKey(conectionId))
                {
                    throw MessageFormatter.D("ExecutionException", "Transaction [{0}] is already open.", sNAME);
                }

                // The new connection is opened with qa and qk before it is registered; it stays
                // open until CommitTransaction or RollbackTransaction closes it.
                IBaseConnection transaction = p.Ms(true);
                transaction.qa();
                transaction.qk();

                Transactions.D(conectionId, transaction);
            }

            if (I != null)
            {
                I.s(3, LogCategories.bb.qp(p.ri()), "The transaction '{0}' is opened.", sNAME);
            }

            // Transaction control statements answer with an empty result set rather than a status
            // row.
            return new EmptyResultSet(p, null).m(0).D();
        }

        /// <summary>
        /// Commits Transaction
        /// </summary>
        /// <param name="sNAME">TransactionID</param>
        /// <returns></returns>
        private EvdeFenReader CommitTransaction(string sNAME)
        {
            // Commit finds the connection under the lock, calls qW and then qx, and removes the
            // entry last; if either call throws, the entry stays registered.
            if (ImportHelpers.dG(sNAME))
            {
                throw MessageFormatter.D("ExecutionException", "Transaction Id was missing.");
            }

            lock (Transactions)
            {
                IBaseConnection transaction;
                string connectionName = ImportHelpers.dC(sNAME);
                if (Transactions.ContainsKey(connectionName))
                {
                    transaction = Transactions.m(connectionName);
                }
                else
                {
                    throw MessageFormatter.D("ExecutionException", "The transaction [{0}] does not exist.", sNAME);
                }

                transaction.qW();
                transaction.qx();
                Transactions.j(connectionName);
            }


            if (I != null)
            {
                I.s(3, LogCategories.bb.qp(p.ri()), "The transaction '{0}' is committed.", sNAME);
            }

            return new EmptyResultSet(p, null).m(0).D();
        }

        /// <summary>
        /// Rollbacks Transaction
        /// </summary>
        /// <param name="sNAME">TransactionID</param>
        /// <returns></returns>
        private EvdeFenReader RollbackTransaction(string sNAME)
        {
            // Same steps as CommitTransaction, with qp in place of qW before the connection is
            // closed with qx and the entry removed.
            if (ImportHelpers.dG(sNAME))
            {
                throw MessageFormatter.D("ExecutionException", "Transaction Id was missing.");
            }

            lock (Transactions)
            {
                IBaseConnection transaction;
                string connectionId = ImportHelpers.dC(sNAME);
                if (Transactions.ContainsKey(connectionId))
                {
                    transaction = Transactions.m(connectionId);
                }
                else
                {
                    throw MessageFormatter.D("ExecutionException", "The transaction [{0}] does not exist.", sNAME);
                }

                transaction.qp();
                transaction.qx();
                Transactions.j(connectionId);
            }


            if (I != null)
            {
                I.s(3, LogCategories.bb.qp(p.ri()), "The transaction '{0}' is rollbacked.", sNAME);
            }

            return new EmptyResultSet(p, null).m(0).D();
        }

        /// <summary>
        /// Renames a Table
        /// </summary>
        /// <param name="originalName"></param>
        /// <param name="newName"></param>
        private EvdeFenReader RenameTable(ColumnSpec2 originalName, string newName)
        {
            // Both the original table name and the new name must be non-empty before any SQL is
            // built.
            if (originalName == null || ImportHelpers.dG(originalName.e()) || ImportHelpers.dG(newName))
            {
                throw new System.Exception("Cannot rename table without original name and new name");
            }

            // The new name is parsed through ColumnSpec2.w and wrapped as a literal name for the
            // rename clause.
            TableNameBase renameTableName = new TableNameLiteral(ColumnSpec2.w(newName).L());

            RenameStatement renameTableClause = new RenameStatement(null);
            renameTableClause.R(renameTableName);
            renameTableClause.NM(originalName);

            QueryBuilder ddlRename = QueryBuilder.VJ();
            ddlRename.g(renameTableClause);


            StatementRequest rsql = new StatementRequest(SqlParser.h(ddlRename.au()), 1);


            if (I != null)
            {
                I.s(4, LogCategories.e.qp(p.ri()), "Executing SQL: '{0}'.", rsql.b().j());
            }


            try
            {
                // The prepared statement is stored in C so Cancel can reach it while the rename
                // runs.
                this.C = this.GetDataAccess().fq(rsql);
                EvdeFenReader renameResult = this.GetDataAccess().Ea(this.C, new BatchOptions(), 0);


                if (I != null)
                {
                    I.s(3, LogCategories.e.qp(p.ri()), "Executed SQL: '{0}'.", rsql.b().j());
                }


                return renameResult;
            }
            catch (System.Exception exc)
            {
                if (I != null)
                {
                    I.s(1, LogCategories.bb.qp(p.ri()), "Error: " + ImportHelpers.oV(exc));
                }


                // The error is logged and then rethrown with its stack intact.
                throw;
            }
        }

        /// <summary>
        /// Executes the source query.
        /// </summary>
        /// <param name="hVL">The query text.</param>
        /// <param name="hVd">The batch options.</param>
        /// <param name="k">The flags.</param>
        /// <param name="bSchema">True to execute the text as a table statement.</param>
        /// <returns></returns>
        private EvdeFenReader ExecuteSource(string hVL, BatchOptions hVd, int k, bool bSchema)
        {
            // Without destinationAccess a new statement object is built and run; otherwise the
            // text is prepared directly on destinationAccess and stored in C, which is where
            // Cancel looks for it.
            EvdeFenStatement op;
            if (destinationAccess == null)
            {
                // bSchema is true for named-table targets, whose text is run as a TableStatement;
                // other text goes through AuxCommand.
                if (bSchema)
                {
                    op = new TableStatement();
                    ((TableStatement)op).L(p);
                    op.Initialize(new SqlParser(hVL));
                    ((TableStatement)op).K(1);
                    ((TableStatement)op).Prepare();
                }
                else
                {
                    op = new AuxCommand().fC(p, 1, hVL);
                    if (op is ParameterizedResultSet)
                    {
                        ((ParameterizedResultSet)op).L(1);
                    }
                }

                // Settings.o, taken from the k parameter, is applied on both paths, here through
                // op.S and below through C.Mp.
                op.S(this.Settings.o);
                op.y(k);
                return op.sk(hVd);
            }
            else
            {
                if (bSchema)
                {
                    this.C = destinationAccess.fq(new StatementRequest(new SqlParser(hVL), 1));
                }
                else
                {
                    this.C = destinationAccess.fq(new StatementRequest(SqlParser.h(hVL), 1));
                }

                this.C.Mp(this.Settings.o);

                // With isLive set and a Jl destination, reading goes through EB with the
                // soft-delete settings D, bhv and bhw; otherwise the plain Ea call is used.
                if (isLive && destinationAccess is Jl)
                {
                    return ((Jl)destinationAccess).EB(this.Settings.D, this.Settings.bhv, this.Settings.bhw).qI(this.C, hVd);
                }
                return destinationAccess.Ea(this.C, hVd, k);
            }
        }
        #endregion

        #region Query Transformation

        /// <summary>
        /// Applies the normal transfer mechanism that Cache supports.
        /// </summary>
        /// <returns></returns>
        private EvdeFenReader CacheResults()
        {
            // Runs the source query and wraps the reader in layers: ResultSetWrapper,
            // CachingResultSet, an optional ColumnMappedResultSet, the delete handling layer,
            // TableNameResultSet, an optional LimitedResultSet and finally TrackedResultSet, which
            // is handed to the bulk transfer.
            long startTime = ArrayCopier.S();

            #region Cache Preparations

            IBulkTransfer hNI = this.GetBulkTransfer();
            StatementContext cache = a.lf();

            string sourceTableName = "";
            // Flags start from cgz; a live target switches them to 2 when Settings.u is 0 or 1.
            int flags = cgz;



            SettingValue aliases = null;



            // A schema-only execution.
            bool bSchema = false;


            ConnectionProperty aeI = cache.aN();
            bool useAlias = true;
            ColumnSpec2 table = aeI.Vs();
            // The table key is normalized with ImportHelpers.@do and stays null when the target
            // has no table.
            string tableKey = table == null ? null : ImportHelpers.@do(table.m());
            if (aeI is LiveTableTarget)
            {
                if (this.Settings.u <= 1)
                {
                    flags = 2;
                }

                // Aliases are turned off for a QueryRequest3 whose L().U() is 1, unless it is a
                // ViewTarget; the table metadata is then passed as the aliases.
                if (aeI is QueryRequest3 && ((QueryRequest3)aeI).L().U() == 1 && !(aeI is ViewTarget))
                {
                    useAlias = false;
                }

                // keep the metadata of the table for the column mapping
                if (!tableMetadata.ContainsKey(tableKey))
                {
                    // Metadata is fetched once per key and kept in this instance's tableMetadata,
                    // so repeated executions of the same statement reuse it.
                    if (destinationAccess == null)
                    {
                        tableMetadata.D(tableKey, new SettingValue(p.qV(table.D(), table.Q(), table.e())));
                    }
                    else
                    {
                        tableMetadata.D(tableKey, new SettingValue(destinationAccess.V(table.D(), table.Q(), table.e(), null)));
                    }
                }

                if (!useAlias)
                {
                    aliases = tableMetadata.m(tableKey);
                }

                QueryBuilder querySpec = QueryBuilder.VJ();


                querySpec.bd(p.rw());

                querySpec.g(aeI);

                // The live source is sent as generated SQL text, while a named table below is sent
                // by its name.
                sourceTableName = querySpec.au();
            }
            else
            {
                NamedTableTarget hVL = (NamedTableTarget)aeI;
                sourceTableName = hVL.L();

                bSchema = true;
            }


            #endregion

            #region Cache Execution
            // The elapsed time logged next covers everything from the start of this method to the
            // return of the source reader.
            EvdeFenReader result = ExecuteSource(sourceTableName, cgw, flags, bSchema);
            long schemaTime = ArrayCopier.S();
            if (I != null)
                I.s(2, LogCategories.c.qp(p.ri()), "Retrieving the live ResultSet is finished. Elapsed time: {0}ms", (schemaTime - startTime));
            result = new ResultSetWrapper(result);
            #endregion

            #region Applies Transformations

            #region Column/Table Name Convert

            SettingValue columnAliases = aliases;
            // When bhq and bhr are both set, no aliases reach CachingResultSet.
            if (this.Settings.bhq && this.Settings.bhr)
            {
                columnAliases = null;
            }
            result = new CachingResultSet(result, columnAliases, cacheItems, this.Settings, useAlias);

            ResultFilter idPattern = BuildResultFilter(hNI);

            if (idPattern != null)
            {
                SqlParser q = new SqlParser(sourceTableName, cache.aN(), ImportOption.Query);
                // After remapping, Settings.bhu is rewritten so the configured column names follow
                // the normalized names that the transfer will see.
                result = new ColumnMappedResultSet(idPattern, q, result);

                // Update the column mappings
                this.Settings.bhu = MapColumnNames(result.GetColumns(), this.Settings.bhu);
            }

            // The delete layer depends on X, isLive and D: live change capture batches rows when
            // bhq and bhr are set, non-live X uses SoftDeleteResultSet when D is set and
            // DeleteFilterResultSet otherwise; without X, D selects SoftDeleteResultSet and a bhm
            // of "SoftDelete" selects DeleteFilterResultSet.
            if (this.Settings.X)
            {
                if (isLive)
                {
                    if (this.Settings.bhq && this.Settings.bhr)
                    {
                        result = new BatchedResultSet(result, this.Settings.bht);
                    }

                    // Fall back to soft_delete always for change data capture
                    if (I != null)
                    {
                        I.s(2, LogCategories.c.qp(p.ri()), "Change data capture is always employing the soft_delete mechanism whatever the ReplicateOption is set to");
                    }
                }
                else
                {
                    if (this.Settings.D)
                    {
                        result = new SoftDeleteResultSet(result, this.Settings.bhv, this.Settings.l, this.Settings.N, false, this.Settings.bhw);
                        ((SoftDeleteResultSet)result).c(this.Settings.A);
                    }
                    else
                    {
                        result = new DeleteFilterResultSet(result);
                    }
                }
            }
            else
            {
                if (this.Settings.D)
                {
                    result = new SoftDeleteResultSet(result, this.Settings.bhv, this.Settings.l, this.Settings.N, true, this.Settings.bhw);
                }
                else if (ImportHelpers.Cr(this.Settings.bhm, "SoftDelete"))
                {
                    result = new DeleteFilterResultSet(result);
                }
            }

            #endregion

            long endTime = ArrayCopier.S();
            if (I != null)
                I.s(2, LogCategories.c.qp(p.ri()), "Transforming ResultSet is finished. Elapsed time: {0}ms", (endTime - schemaTime));
            // TableNameResultSet is added only when metadata was stored for the key, which happens
            // in the live-table branch.
            if (tableKey != null && tableMetadata.m(tableKey) != null)
            {
                result = new TableNameResultSet(result, tableMetadata.m(tableKey), this.Settings.bhu, I);
            }
            #endregion

            #region Cache
            try
            {
                // A positive p.Y caps the rows passed on; 0 or less leaves the reader unlimited.
                if (p.Y > 0)
                {
                    result = new LimitedResultSet(result, p.Y);
                }

                // TrackedResultSet must stay the outermost layer, because its L() and m() are read
                // after the transfer and become LAST_RECORD_MAX_TIME and LAST_PRIMARY_KEY in the
                // status row.
                result = new TrackedResultSet(result, Settings, isLive);

                ChangeSummary cachedResult = hNI.Ex(result, cache.Vs(), this.Settings);
                return CreateStatusResult(cachedResult, p, ((TrackedResultSet)result).L(), ((TrackedResultSet)result).m());
            }
            catch (System.Exception exc)
            {
                if (I != null)
                {
                    I.s(0, LogCategories.c.qp(p.ri()), "Cache failed: " + ImportHelpers.oV(exc));
                }


                throw;
            }
            finally
            {
                try
                {
                    // Disposing the outermost reader is expected to release the whole chain;
                    // errors from Dispose are swallowed so they cannot replace the result or the
                    // original exception.
                    if (result != null)
                        result.Dispose();
                }
                catch (System.Exception)
                {
                }


                // Measured from startTime, so this figure spans the whole method, including the
                // failure path.
                long cacheTime = ArrayCopier.S();
                if (I != null)
                    I.s(2, LogCategories.c.qp(p.ri()), "Caching is finished. Elapsed time: {0}ms", (cacheTime - startTime));
            }
            #endregion
        }
        /// <summary>
        /// Runs the queries for delete operations
        /// </summary>
        public EvdeFenReader GetDeletedRows()
        {
            // Looks up the destination columns first; a lookup error or an empty column list
            // counts as a missing table and yields a status row built from an empty summary, with
            // no query run.
            StatementContext cacheStatement = a.lf();

            ProcedureInfo[] cols;
            try
            {
                ColumnSpec2 table = cacheStatement.Vs();
                cols = this.GetDataAccess().V(table.D(), table.Q(), table.e(), null);
            }
            catch (System.Exception)
            {
                cols = null;
            }


            if (cols == null || cols.Length == 0)
            {
                if (I != null)
                {
                    I.s(2, LogCategories.c.qp(p.ri()), "Skipping GetDeleted: The Destination table does not exist.");
                }


                return CreateStatusResult(new ChangeSummary(), p, null, null);
            }

            IBulkTransfer hNI = this.GetBulkTransfer();
            DeletedRowsTarget aRB = (DeletedRowsTarget)cacheStatement.aN();


            QueryBuilder querySpec = QueryBuilder.VJ();


            querySpec.bd(p.rw());

            querySpec.g(aRB);

            string queryText = querySpec.au();

            EvdeFenReader result = ExecuteSource(queryText, cgw, cgz, false);
            try
            {
                // Tracking is applied right away, so the last-record values in the status row come
                // from the rows read here.
                result = new TrackedResultSet(result, Settings, isLive);


                // The flag is toggled only for this transfer so the deleted rows are written with
                // the opposite mode, then restored, also when Ex throws.
                int iWriteOnly = Settings.C;
                // XOR flips only bit 0 of Settings.C, so 0 becomes 1, 1 becomes 0 and 2 becomes 3,
                // and the saved value is put back in finally.
                Settings.C ^= 1;
                ChangeSummary cachedResult;
                try
                {
                    cachedResult = hNI.Ex(result, cacheStatement.Vs(), this.Settings);
                }
                finally
                {
                    Settings.C = iWriteOnly;
                }


                return CreateStatusResult(cachedResult, p, ((TrackedResultSet)result).L(), ((TrackedResultSet)result).m());
            }
            catch (System.Exception exc)
            {
                if (I != null)
                {
                    I.s(0, LogCategories.c.qp(p.ri()), "Delete from Cache failed: " + ImportHelpers.oV(exc));
                }


                throw;
            }
            finally
            {
                try
                {
                    if (result != null)
                    {
                        result.Dispose();
                    }
                }
                catch (System.Exception)
                {
                }
            }
        }
        #endregion

        #region Other Assistants

        /// <summary>
        /// Creates the temporary connection name when none is set.
        /// </summary>
        /// <returns></returns>
        private string CreateTempConnection()
        {
            // A name is generated only when none is set; it is registered with TempStorage.i and
            // stored in Settings.S, and a null return tells Execute that nothing was created.
            if (ImportHelpers.dG(this.Settings.S))
            {
                string data = TempStorage.L(this, EvdeFenDateTime.P());
                TempStorage.i(data, true);
                this.Settings.S = data;
                return data;
            }
            return null;
        }

        /// <summary>
        /// Removes the temporary connection.
        /// </summary>
        /// <param name="name"></param>
        private void RemoveTempConnection(string name)
        {
            if (ImportHelpers.dG(name))
            {
                return;
            }

            // Settings.S is cleared after removal, so the next CreateTempConnection generates a
            // fresh name.
            TempStorage.m(name);
            this.Settings.S = null;
        }

        /// <summary>
        /// A connection set through SetDataAccess must itself be an IBulkTransfer; otherwise the
        /// one opened by EnsureTransaction is used, and having neither is an error.
        /// </summary>
        private IBulkTransfer GetBulkTransfer()
        {
            if (sourceAccess != null)
            {
                if (sourceAccess is IBulkTransfer)
                {
                    return (IBulkTransfer)sourceAccess;
                }
                throw new Exception("Unable to cast the DataContext to IBulkTransfer");
            }

            if (bulkTransfer == null)
            {
                throw new Exception("Unable to cast the DataContext to IBulkTransfer");
            }

            return bulkTransfer;
        }

        /// <summary>
        /// Prefers sourceAccess and otherwise requires the held bulk transfer object to also be an
        /// IBaseConnection.
        /// </summary>
        private IBaseConnection GetDataAccess()
        {
            if (sourceAccess != null)
            {
                return sourceAccess;
            }

            if (!(bulkTransfer is IBaseConnection))
            {
                throw new Exception("Unable to cast the Transfer to IDataAccess");
            }
            return (IBaseConnection)bulkTransfer;
        }


        /// <summary>
        /// Gets the data context by the specified transaction ID.
        /// </summary>
        /// <param name="sNAME"></param>
        /// <returns></returns>
        private IBaseConnection FindTransaction(string sNAME)
        {
            // Returns null for an empty name or an unregistered one; the name is normalized with
            // dC exactly as BeginTransaction does, so lookups match.
            if (!ImportHelpers.dG(sNAME))
            {
                string conectionId = ImportHelpers.dC(sNAME);
                lock (Transactions)
                {
                    if (Transactions.ContainsKey(conectionId))
                    {
                        return Transactions.m(conectionId);
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Builds the filter used to normalize the column names.
        /// </summary>
        /// <param name="dxd"></param>
        /// <returns></returns>
        private ResultFilter BuildResultFilter(IBulkTransfer dxd)
        {
            // Returns resultFilter unchanged unless trimming is configured or the transfer is an
            // my; otherwise an AOW filter is appended to it.
            ResultFilter idPattern = resultFilter;

            // Trimming counts as requested when t is positive or K is true.
            bool hasTrim = this.Settings.t > 0 || this.Settings.K;

            bool isM2M = dxd is my;

            if (hasTrim || isM2M)
            {
                AOW commont = new AOW();

                if (hasTrim)
                {
                    commont.D(this.Settings.t);
                    commont.Q(this.Settings.K);
                }

                if (isM2M)
                {
                    string pattern = null;
                    // The identifier pattern is read from the server's SYS_SQLINFO table on the
                    // transfer's own connection.
                    string identifierPatternQuery = "SELECT [VALUE] FROM [SYS_SQLINFO] WHERE [NAME] = 'IDENTIFIER_PATTERN'";

                    StatementRequest sqlRequest = new StatementRequest(SqlParser.h(identifierPatternQuery), 1);

                    IStatement identifierPatternStatement = null;
                    EvdeFenReader identifierPatternResults = null;
                    try
                    {
                        identifierPatternStatement = ((my)dxd).fq(sqlRequest);

                        identifierPatternResults = ((my)dxd).Ea(identifierPatternStatement, null, 0);
                        if (identifierPatternResults.HasRows())
                        {
                            // The pattern is taken from the first column; any failure is logged
                            // and leaves it null, so normalization goes ahead without it.
                            pattern = (string)identifierPatternResults.GetValueAt(0, 16);
                        }
                    }
                    catch (Exception ex)
                    {
                        if (I != null)
                        {
                            I.s(3, LogCategories.c.qp(p.ri()), " Unable to get the identifier pattern to normalize the column name, error: {0}", ImportHelpers.oV(ex));
                        }
                    }
                    finally
                    {
                        try
                        {
                            if (identifierPatternResults != null)
                            {
                                identifierPatternResults.Dispose();
                            }
                        }
                        catch (Exception)
                        {
                        }

                        try
                        {
                            if (identifierPatternStatement != null)
                            {
                                identifierPatternStatement.or();
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }

                    // An empty pattern is not applied to the filter.
                    if (!ImportHelpers.dG(pattern))
                    {
                        commont.e(pattern);
                    }
                }


                // The configured filter runs first and the new AOW filter second; a Jl transfer's
                // own fM() filter, when present, is chained after both.
                idPattern = (idPattern != null) ? new ChainedResultFilter(idPattern, commont) : commont;
                // The transfer's own filter is added only when the transfer is a Jl.
                if (dxd is Jl && ((Jl)dxd).fM() != null)
                {
                    idPattern = new ChainedResultFilter(idPattern, ((Jl)dxd).fM());
                }
            }
            return idPattern;
        }

        /// <summary>
        /// Wraps the caching summary into a single-row result set.
        /// </summary>
        /// <param name="cachingResult"></param>
        /// <param name="orgManager"></param>
        /// <param name="orgEventManager"></param>
        /// <param name="identifierPattern"></param>
        /// <returns></returns>
        private static EvdeFenReader CreateStatusResult(ChangeSummary cachingResult, ConnectionCore orgManager, object orgEventManager, string identifierPattern)
        {
            // Values are added in the column order below: the tracked value, the affected row
            // count, the tracked string, then the error code and message.
            RowData table = new RowData();
            table.Add(orgEventManager);
            table.Add(cachingResult.u);
            table.Add(identifierPattern);

            // When the summary carries an error, the code column holds an empty string and the
            // message holds the text from ImportHelpers.oV; otherwise both are null.
            if (cachingResult.r != null)
            {
                table.Add("");
                table.Add(ImportHelpers.oV(cachingResult.r));
            }
            else
            {
                table.Add(null);
                table.Add(null);
            }

            ProcedureInfo[] columnInfos = new ProcedureInfo[5];

            int c = 0;
            columnInfos[c++] = CreateColumn(0, "LAST_RECORD_MAX_TIME", 6, 0);
            columnInfos[c++] = CreateColumn(1, "AFFECTED_ROWS", 11, 0);
            columnInfos[c++] = CreateColumn(2, "LAST_PRIMARY_KEY", 16, 2000);
            columnInfos[c++] = CreateColumn(3, "LAST_ERROR_CODE", 16, 50);
            columnInfos[c++] = CreateColumn(4, "LAST_ERROR_MESSAGE", 16, 2000);

            RecordList<RowData> rowSet = new RecordList<RowData>();
            rowSet.Add(table);
            StatusResultSet results = new StatusResultSet((ConnectionBase2)orgManager, columnInfos, rowSet);
            // The affected row count is also set on the result itself, so the count read in
            // ProcessResult matches the AFFECTED_ROWS column.
            results.P(cachingResult.u);
            results.S();

            return results;
        }

        private static ColumnSpec CreateColumn(int index, string name, int type, int size)
        {
            // Builds column metadata with an empty catalog, schema and table, and the same value
            // for both name fields.
            return new ColumnSpec(index, "", "", "", "", name, name, type, 0, size, 0, 0, false, false, false, true, true, false, false, null, null, null);
        }

        /// <summary>
        /// Maps the lower-cased parameter names to their values.
        /// </summary>
        /// <param name="parameters"></param>
        /// <returns></returns>
        private static ContextVariableDictionary<string, string> GetParameterNames(global::ItemList<ConfigEntry> parameters)
        {
            // Returns null for a null or empty list; otherwise keys are lower-cased names, and
            // each value is taken through Vk().L("").
            if(parameters != null && parameters.U() > 0)
            {
                ContextVariableDictionary<string, string> sqlNames = new ContextVariableDictionary<string, string>();
                using (var e = parameters.n())
                {
                    while(e.MoveNext())
                    {
                        ConfigEntry parameter = e.get_Current();
                        sqlNames.D(parameter.S().ToLower(), parameter.b().Vk().L(""));
                    }
                }
                return sqlNames;
            }

            return null;
        }
        #endregion

        /// <summary>
        /// Static and shared by every statement instance; all reads and writes shown here lock on
        /// the dictionary itself.
        /// </summary>
        public static ContextVariableDictionary<string, IBaseConnection> Transactions = new ContextVariableDictionary<string, IBaseConnection>();
    }

    /// <summary>
    /// This class is used to replace alias name with original name through columns name which are returned from the server.
    /// </summary>
    internal sealed class ColumnMappedResultSet : EvdeFenReader
    {
        private SqlParser query;

        private ResultFilter filter;

        private EvdeFenReader inner;

        private ProcedureInfo[] columns;

        private ColumnSet columnSet;

        /// <summary>
        /// Maps a position in the exposed columns to a position in the inner reader; filled by
        /// GetColumns.
        /// </summary>
        private int[] columnIndexes;
        public ColumnMappedResultSet(ResultFilter filter, SqlParser query, EvdeFenReader inner)
        {
            this.query = query;
            this.filter = filter;
            this.inner = inner;
            // The index map has one slot per column of the inner reader.
            columnSet = new ColumnSet(this.query, this.inner.GetColumns());
            columnIndexes = new int[columnSet.csj.Length];
        }
        public bool IsClosed()
        {
            bool result = false;
            return result;
        }

        public bool HasRows()
        {
            bool result = inner.HasRows();
            return result;
        }

        public bool IsNull(int index)
        {
            bool result = false;
            return result;
        }

        public void Dispose()
        {
            inner.Dispose();
        }

        /// <summary>
        /// Computed once: the filter runs on the column set, and when it renames nothing the inner
        /// columns are exposed in order. Otherwise each renamed column is matched by K() to the
        /// first inner column with the same name; a renamed column with no match keeps index 0.
        /// </summary>
        public ProcedureInfo[] GetColumns()
        {
            if (columns == null)
            {
                filter.ApplyTo(columnSet);
                if (columnSet.r == null)
                {
                    columns = inner.GetColumns();
                    for (int index = 0; index < columnSet.csj.Length; index++)
                    {
                        columnIndexes[index] = index;
                    }
                    return columns;
                }
                columns = columnSet.r;
                for (int index = 0; index < columnSet.r.Length; index++)
                {
                    string name = columnSet.r[index].K();
                    for (int source = 0; source < columnSet.csj.Length; source++)
                    {
                        if (ImportHelpers.Cr(name, columnSet.csj[source].K()))
                        {
                            columnIndexes[index] = source;
                            break;
                        }
                    }
                }
            }
            return columns;
        }
        public Object GetValue(int index)
        {
            // Reads go through the index map, so GetColumns must have run first; until then every
            // slot is 0 and every index reads the first inner column.
            Object value = inner.GetValue(columnIndexes[index]);
            return value;
        }

        public Object GetValueAt(int index, int type)
        {
            Object value = inner.GetValueAt(columnIndexes[index], type);
            return value;
        }

        public int GetColumnCount()
        {
            try
            {
                // Any error while computing the columns is reported as zero columns.
                return GetColumns().Length;
            }
            catch (System.Exception)
            {
                return 0;
            }
        }

        public int GetAffectedRows()
        {
            int result = inner.GetAffectedRows();
            return result;
        }

        public void ApplyHints(FetchHints hints)
        {

        }
    }

    /// <summary>
    /// Applies several result filters in turn.
    /// </summary>
    internal sealed class ChainedResultFilter : ResultFilter
    {
        /// <summary>
        /// Holds exactly two filters, in the order they were given to the constructor.
        /// </summary>
        private ItemList<ResultFilter> filters;

        public ChainedResultFilter(ResultFilter first, ResultFilter second)
        {
            filters = new ItemList<ResultFilter>();
            filters.Add(first);
            filters.Add(second);
        }

        /// <summary>
        /// Each filter sees the previous filter's output as its source columns. columns.r ends as
        /// the last non-null rename: if the first filter renames a column to X and the second
        /// renames nothing, r holds X, and if neither renames, r stays null.
        /// </summary>
        public void ApplyTo(ColumnSet columns)
        {
            if (filters == null)
            {
                return;
            }

            ProcedureInfo[] names = null;
            ColumnSet tableRefFields = new ColumnSet(columns.L, columns.csj);
            using (ItemEnumerator<ResultFilter> enumerator = filters.m())
            {
                while (enumerator.MoveNext())
                {
                    ResultFilter filter = enumerator.get_Current();
                    filter.ApplyTo(tableRefFields);
                    if (tableRefFields.r != null)
                    {
                        names = tableRefFields.r;
                        tableRefFields = new ColumnSet(columns.L, names);
                    }
                    else
                    {
                        tableRefFields = new ColumnSet(columns.L, tableRefFields.csj);
                    }
                }
            }
            columns.r = names;
        }
    }
}
