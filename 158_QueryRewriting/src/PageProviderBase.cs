/*
 * Abstract base for result sources that arrive in pages, where a subclass supplies FetchPage,
 * TryAdvance and the continuation-token methods. The constructor stores the request objects and
 * passes "pageprovider" and itself to context.lR. It also derives reader, settings and
 * supportsPaging. GetRows calls FetchPage, and through TryAdvance more pages, until one is
 * non-empty. It then splits off schema rows or builds an output column map, and caches the outcome
 * in bufferedRows according to fetchMode. Helpers run requests under RetryPolicy and throw the
 * first collected error; ReleaseResources drops the cache and reports rowsFetched to the
 * connection.
 */
using System;
using System.Collections;

using EvdeFen.Sql;

namespace QueryRewriting
{
    internal abstract class PageProviderBase : IPageSource, IRowReader, ICursor
    {
        protected internal readonly IRuleSet reader;
        protected internal readonly DataStatementConfig settings;
        /// <summary>
        /// Copied from settings.GetIgnoreKeyNotFound(); when true, errors that ExceptionFactory.fv
        /// recognises are stored in pendingError instead of thrown.
        /// </summary>
        protected internal readonly bool supportsPaging;
        protected internal MetadataProviderBase command;
        protected internal DataConnection connection;
        protected internal ColumnEncodings parameters;
        protected internal IFileSystemView context;
        protected internal object stateKey;
        protected internal ISqlContext pagingOptions;
        protected internal IOptions queryDescriptor;
        protected internal int fetchMode;
        /// <summary>
        /// Running row total kept by subclasses; ReleaseResources hands it to the connection.
        /// </summary>
        protected internal int rowsFetched;
        protected internal long lastFetchTicks;
        protected internal long startTicks;
        /// <summary>
        /// Error deferred by GetRows or a subclass when supportsPaging allows it; read through
        /// GetPendingError.
        /// </summary>
        protected internal System.Exception pendingError;
        /// <summary>
        /// When false on entry to GetRows, the first non-empty page is classified; when true, empty
        /// pages are only skipped.
        /// </summary>
        protected internal bool isDone;
        /// <summary>
        /// Cache returned by GetRows; null means the next GetRows call fetches again.
        /// </summary>
        protected internal ValueList<IStringList> bufferedRows;
        protected internal ValueList<IStringList> schemaRows;

        protected internal ParameterMasker stateHandle = null;
        protected internal ColumnMapping outputMap;
        protected internal bool isActive = true;
        /// <summary>
        /// Continuation tokens waiting to be used for later page requests; filled by EnqueueToken
        /// and by subclasses.
        /// </summary>
        protected internal System.Collections.Generic.Queue<string> pendingTokens;


        public abstract bool TryAdvance();


        public abstract string GetNextToken();


        protected internal abstract ValueList<IStringList> FetchPage();


        public abstract void EnqueueToken(string iterator);


        protected internal PageProviderBase(MetadataProviderBase command, DataConnection connection, IFileSystemView context, ColumnEncodings resultProps, ISqlContext ops, IOptions result, object connobj, int format)
        {
            this.command = command;
            this.connection = connection;
            parameters = resultProps;
            pagingOptions = ops;
            queryDescriptor = result;
            fetchMode = format;
            this.context = context;
            stateKey = connobj;
            isDone = false;
            startTicks = ArrayUtil.h();
            pendingTokens = new System.Collections.Generic.Queue<string>();
            this.context.lR("pageprovider", this);
            // CreateReader is virtual and runs from this constructor, so an override executes
            // before any subclass constructor body has assigned that subclass's fields.
            reader = this.CreateReader((ConfigReader) connection, ops);
            // stateHandle is set only when pagingOptions is a BoundRequest whose t() is not null.
            bool flag = !(this.pagingOptions is BoundRequest) || ((BoundRequest) this.pagingOptions).t() == null;
            if (!flag)
            {
                this.stateHandle = ((BoundRequest) this.pagingOptions).t().iN();
            }
            // Without an ISqlContext, settings are built from the connection through
            // DataStatementConfig.CreateBuilder.
            settings = ops == null ? DataStatementConfig.CreateBuilder((ConfigReader) connection).G() : ops.pf();
            supportsPaging = settings.GetIgnoreKeyNotFound();
        }


        /// <summary>
        /// Returns null unless raw connection property 108 is set; a value that is not a
        /// ReadFlagsPolicy makes the cast throw InvalidCastException.
        /// </summary>
        public virtual IRuleSet CreateReader(ConfigReader con, ISqlContext ops)
        {
            ReadFlagsPolicy policy = (ReadFlagsPolicy) con.ReadRawProperty((ConnectionFlag) 108);
            if (policy != null)
                return policy.CreateRuleSet(con, ops);
            return null;
        }


        public ValueList<IStringList> GetSchemaRows()
        {
            ValueList<IStringList> local = this.schemaRows;
            return local;
        }


        public ColumnMapping GetOutputMap()
        {
            ColumnMapping local = this.outputMap;
            return local;
        }


        /// <summary>
        /// While bufferedRows is non-null, later calls return it without fetching; only a null
        /// cache makes this method fetch again.
        /// </summary>
        public ValueList<IStringList> GetRows()
        {
            if (this.bufferedRows != null)
                return this.bufferedRows;

            ValueList<IStringList> rows = null;
            try
            {
                rows = this.FetchPage();
            }
            catch (CodedException ex)
            {
                // A recognised error is deferred only when paging is supported: the first page
                // becomes empty and the error is kept for GetPendingError. Any other error
                // propagates unchanged.
                if (ExceptionFactory.fv(ex) != null && this.supportsPaging)
                {
                    rows = new ValueList<IStringList>();
                    this.pendingError = ex;
                }
                else
                    throw;
            }

            if (!this.isDone)
            {
                while (!this.isDone)
                {
                    ValueList<IStringList> dataRows = rows;
                    // In this branch no schema split happens. outputMap is cleared when any row
                    // carries "@isschema"; otherwise it is built from the MappingSpec chosen
                    // below, falling back to one for "DUMMY".
                    if (DataTypeConverter.z(this.queryDescriptor, this.connection))
                    {
                        MappingSpec spec;
                        // Prefer the MappingSpec from queryDescriptor.k().j(); otherwise use the
                        // "SpName" entry.
                        if (this.queryDescriptor.k().j() == null)
                            spec = (MappingSpec) this.queryDescriptor.j().t("SpName");
                        else
                            spec = this.queryDescriptor.k().j().Rn();
                        if (spec == null)
                            spec = MappingSpec.P("DUMMY").v();
                        if (this.HasDataRows(rows))
                            this.outputMap = null;
                        else
                            this.outputMap = this.BuildOutputMap(spec.j(), spec.L(), spec.M(), rows);
                    }
                    else if (this.HasDataRows(rows))
                    {
                        // Schema rows are collected only until the first non-schema row that
                        // follows at least one schema row. Example: [S1, S2, D1, S3] gives
                        // schemaRows [S1, S2] and data [D1, S3]. [D0, S1, D1] gives schemaRows
                        // [S1] and data [D0, D1], because no schema row had been seen when D0
                        // arrived.
                        bool leadingSchema = true;
                        this.schemaRows = new ValueList<IStringList>();
                        ValueList<IStringList> remaining = new ValueList<IStringList>();
                        for (int index = 0; index < rows.lK(); ++index)
                        {
                            IStringList row = rows.RX(index);
                            if (leadingSchema && row.Hg("@isschema") != null)
                            {
                                this.schemaRows.Add(row);
                            }
                            else
                            {
                                if (this.schemaRows.lK() > 0)
                                    leadingSchema = false;
                                remaining.Add(row);
                            }
                        }
                        dataRows = remaining;
                    }

                    // Flag two caches an empty list. Flag eight caches only the first data row and
                    // leaves bufferedRows null when there is none. Otherwise all data rows are
                    // cached.
                    if (FlagTests.HasFlagTwo(this.fetchMode))
                    {
                        this.bufferedRows = new ValueList<IStringList>();
                    }
                    else if (FlagTests.HasFlagEight(this.fetchMode))
                    {
                        if (dataRows != null && dataRows.lK() > 0)
                        {
                            ValueList<IStringList> firstRow = new ValueList<IStringList>();
                            firstRow.Add(dataRows.RX(0));
                            this.bufferedRows = firstRow;
                        }
                    }
                    else
                    {
                        this.bufferedRows = dataRows;
                    }

                    // A non-empty page ends the loop. An empty one asks the subclass to advance
                    // and fetches again; this FetchPage is outside the try above, so its errors
                    // are not deferred.
                    if (rows != null && rows.lK() > 0)
                        this.isDone = true;
                    else if (this.TryAdvance())
                        rows = this.FetchPage();
                    else
                        this.isDone = true;
                }
            }
            else
            {
                // Already done: skip empty or null pages while the subclass can advance, then
                // cache whatever the last fetch returned, which may be empty.
                while (rows == null || rows.lK() == 0)
                {
                    if (!this.TryAdvance())
                        break;
                    rows = this.FetchPage();
                }
                this.bufferedRows = rows;
            }
            // Can be null, for example with flag eight when no data row was ever fetched.
            return this.bufferedRows;
        }


        /// <summary>
        /// Runs the provider through RetryPolicy.ExecuteWithRetry and throws the first collected
        /// error, so only the first of several errors reaches the caller.
        /// </summary>
        protected internal static void RunAndThrowOnError(DataConnection connection, IRowProvider socketres)
        {
            RetryPolicy policy = new RetryPolicy((ConfigReader) connection, socketres);
            policy.ExecuteWithRetry();
            ValueList<CodedException> errors = policy.GetErrors();
            if (errors.lK() > 0)
                throw errors.RX(0);
        }


        /// <summary>
        /// Same contract as RunAndThrowOnError for a caller-built RetryPolicy, returning its result
        /// when no error was collected.
        /// </summary>
        protected internal ValueList<IStringList> ReadResult(RetryPolicy rcin)
        {
            ValueList<IStringList> result = rcin.ExecuteForResultWithRetry();
            ValueList<CodedException> errors = rcin.GetErrors();
            if (errors.lK() > 0)
                throw errors.RX(0);
            return result;
        }


        /// <summary>
        /// Builds a new ColumnEncodings by passing each key from rsp.k() with rsp.i(key) to u; null
        /// input yields an empty instance, never null. StreamingPageSource calls u("rows@next",
        /// ...) on this result rather than on its shared parameters.
        /// </summary>
        protected internal static ColumnEncodings CloneParameters(ColumnEncodings rsp)
        {
            ColumnEncodings slt1;
            if (rsp == null)
            {
                slt1 = new ColumnEncodings();
            }
            else
            {
                ColumnEncodings slt2 = new ColumnEncodings();
                IStreamSource keys = rsp.k();
                while (keys.cb())
                {
                    object key = keys.cI();
                    slt2.u(key, rsp.i(key));
                }
                slt1 = slt2;
            }
            return slt1;
        }


        /// <summary>
        /// Also calls ya on any "statestore" entry in the context and passes rowsFetched to
        /// connection.GetFlags().j; StreamingPageSource runs it from a finally block.
        /// </summary>
        public virtual void ReleaseResources()
        {
            if (this.bufferedRows != null)
                this.bufferedRows = null;
            IResultWriter store = (IResultWriter) this.context.HV("statestore");
            if (store != null)
                store.ya();
            this.connection.GetFlags().j(this.rowsFetched);
        }


        public virtual void Deactivate()
        {
            // Only clears the flag; no resources are released here.
            this.isActive = false;
        }


        public Exception GetPendingError()
        {
            Exception local = this.pendingError;
            return local;
        }


        protected internal bool HasDataRows(ValueList<IStringList> socketres)
        {
            if (socketres != null && socketres.lK() > 0)
            {
                int index = 0;
                while (index < socketres.lK())
                {
                    IStringList row = socketres.RX(index);
                    try
                    {
                        if (row.Hg("@isschema") != null)
                            return true;
                    }
                    catch (CodedException)
                    {
                    }
                    ++index;
                }
            }
            return false;
        }


        /// <summary>
        /// Columns come first from procedure parameters whose C(index) is 3, or 4 when the
        /// connection setting "MapResultColumnsAsOutParameters" is true. Unless wildcard output is
        /// in effect, one string column follows per result field name not yet present.
        /// </summary>
        private ColumnMapping BuildOutputMap(string catalog, string schema, string spName, ValueList<IStringList> socketres)
        {
            ParameterList procedureParameters = this.connection.B(catalog, schema, spName);
            bool flag = this.connection.GetBoolSetting("MapResultColumnsAsOutParameters", false);
            ValueList<ColumnDescriptor> columns = new ValueList<ColumnDescriptor>();
            ValueList<string> names = new ValueList<string>();
            if (procedureParameters.j() > 0)
            {
                for (int index = 0; index < procedureParameters.j(); ++index)
                {
                    if (procedureParameters.C(index) == 3 || flag && procedureParameters.C(index) == 4)
                    {
                        string databaseName = procedureParameters.o(index);
                        string schemaName = procedureParameters.D(index);
                        string input = procedureParameters.G(index);
                        string typneName = procedureParameters.i(index);
                        int dataType = procedureParameters.Y(index);
                        int ss = procedureParameters.W(index);
                        int position = procedureParameters.A(index);
                        string xsdType = DefaultValues2.k(procedureParameters.P(index));
                        columns.Add(DefaultValues2.c(databaseName, schemaName, input, typneName, string.Concat((object) dataType), position, xsdType, false, true, null, "", "", string.Concat((object) ss), false, null, false));
                        names.Add(typneName);
                    }
                }
            }
            // Connection flag 201 turns wildcard output on. When DefaultValues2.r(spName) is false
            // and procedures are found, the first one's "WildcardOutput" value read through
            // StringUtil.nw decides instead: a true value turns it off.
            bool wildcardOutput = this.connection.GetBoolProperty((ConnectionFlag) 201, false);
            if (wildcardOutput && !DefaultValues2.r(spName))
            {
                ProcedureInfo[] procedures = this.connection.GetProcedures(catalog, schema, spName);
                if (procedures.Length > 0)
                    wildcardOutput = !StringUtil.nw(procedures[0].be("WildcardOutput"), false);
            }
            string catalog1 = catalog;
            // A null catalog or schema falls back to GetCatalogName() and GetSchemaName() for the
            // added result columns; parameter columns keep their own names.
            if (catalog1 == null)
            {
                catalog1 = this.connection.GetCatalogName();
            }

            string schema1 = schema;
            if (schema1 == null)
             {
                schema1 = this.connection.GetSchemaName();
             }

            // Running position for added result columns, starting at 0 and increased once per
            // added column.
            int maxLength = 0;

            Hashtable hashtable = null;
            if (!wildcardOutput)
            {
                // Requires the first row to be a CachedRowSource, or the cast throws
                // InvalidCastException; when cK() holds, the table from cd() supplies the field
                // names.
                if (socketres != null && socketres.lK() > 0 && ((CachedRowSource) socketres.RX(0)).cK())
                {
                    hashtable = ((CachedRowSource) socketres.RX(0)).cd();
                }
                if (hashtable != null)
                {
                    TokenSplitter splitter = new TokenSplitter(hashtable);
                    splitter.x();
                    int index = 0;
                    while (index < splitter.j())
                    {
                        string fieldName = splitter.o(index);
                        if (!this.ContainsName(names, fieldName))
                        {
                            columns.Add(DefaultValues2.c(catalog1, schema1, spName, splitter.o(index), "2000", maxLength++, "string", false, true, null, "", "", "", false, null, false));
                            names.Add(fieldName);
                        }
                        ++index;
                    }
                }
                else if (socketres != null)
                {
                    Enumerator2<IStringList> rowEnumerator = socketres.M();
                    try
                    {
                        while (rowEnumerator.MoveNext())
                        {
                            IStringList bm = rowEnumerator.get_Current();
                            string[] fields = bm.cV();
                            int index1 = 0;
                            while (index1 < fields.Length)
                            {
                                string field = fields[index1];
                                // hashtable is null in this branch, so the count comes from
                                // bm.Hy(field). When connection.F() holds, the count is clamped to
                                // 0 or 1.
                                int num = hashtable == null ? bm.Hy(field) : 1;
                                if (this.connection.F())
                                {
                                    num = num > 0 ? 1 : 0;
                                }
                                // A field counted more than once becomes a base column "field#"
                                // plus one column per occurrence. Example: "addr" with count 3
                                // adds "addr#" and then "addr#" joined with StringUtil.Gs(1),
                                // Gs(2) and Gs(3). A count of 1 adds "addr", and a count of 0 adds
                                // nothing.
                                if (num > 1)
                                {
                                    string fieldName = field + "#";
                                    if (!this.ContainsName(names, fieldName))
                                    {
                                        columns.Add(DefaultValues2.c(catalog1, schema1, spName, fieldName, "2000", maxLength++, "string", false, true, null, "", "", "", false, null, false));
                                        names.Add(fieldName);
                                    }
                                }
                                for (int index2 = 0; index2 < num; ++index2)
                                {
                                    string fieldName = num > 1 ? field + "#" + StringUtil.Gs(index2 + 1) : field;
                                    // "rows@next" is never mapped, and names already present under
                                    // StringUtil.nk are skipped, so each name appears once.
                                    if (!StringUtil.nk(fieldName, "rows@next") && !this.ContainsName(names, fieldName))
                                    {
                                        columns.Add(DefaultValues2.c(catalog1, schema1, spName, fieldName, "2000", maxLength++, "string", false, true, null, "", "", "", false, null, false));
                                        names.Add(fieldName);
                                    }
                                }
                                ++index1;
                            }
                        }
                    }
                    finally
                    {
                        if (rowEnumerator != null)
                            ((IDisposable) rowEnumerator).Dispose();
                    }
                }
            }
            return new ColumnMapping(columns.D(typeof (ColumnDescriptor)));
        }


        /// <summary>
        /// Linear scan comparing with StringUtil.nk, so building a mapping of n names costs on the
        /// order of n squared comparisons.
        /// </summary>
        private bool ContainsName(ValueList<string> fill, string field)
        {
            Enumerator2<string> nameEnumerator = fill.M();
            try
            {
                while (nameEnumerator.MoveNext())
                {
                    if (StringUtil.nk(nameEnumerator.get_Current(), field))
                        return true;
                }
            }
            finally
            {
                if (nameEnumerator != null)
                    ((IDisposable) nameEnumerator).Dispose();
            }
            return false;
        }
    }
}
