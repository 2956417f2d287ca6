/*
 * Runs statements against temporary tables and buffers result rows in reusable string pages.
 * ConnectionSettingsWrapper passes each settings and connection call on to a wrapped target.
 * TempTableCommandBase reads the connection, query and parameters from a request. It creates any
 * table the query names that the provider lacks, runs the query, and lets each subclass either
 * stream rows into the request output or record an affected-row count. CachedMetadataProvider
 * answers index and procedure lookups from a cache before calling G. PageBufferPool and
 * QueryPageBuffer form a bounded producer/consumer hand-off: pages come from a free list, are
 * filled row by row, are queued as ready and read, and are then handed back for reuse.
 */
using System;
using System.Collections;
using System.Threading;

using MelmeTro;
using System.Collections.Generic;

namespace QueryEngine
{
    /// <summary>
    /// Decorator over an IConnectionSettings: each member calls the same-named member of target
    /// with its arguments unchanged and returns that result. Members reached through AdapterOptions
    /// cast target first, so a target that does not implement AdapterOptions throws
    /// InvalidCastException on those calls only. Most members are virtual, so a subclass can
    /// override just the calls it needs to change.
    /// </summary>
    internal class ConnectionSettingsWrapper : IConnectionSettings, AdapterOptions, IConnectionEvents
    {

        /// <summary>
        /// Each member uses this without a null check, so it must be assigned before the first call
        /// or a NullReferenceException results.
        /// </summary>
        protected internal IConnectionSettings target;

        public virtual BaseProvider He()
        {
            return target.He();
        }

        public virtual BaseProvider HN()
        {
            return target.HN();
        }

        public virtual TransactionPool HU()
        {
            return target.HU();
        }

        public virtual ConnectionOptions2 He(bool reuse)
        {
            return target.He(reuse);
        }

        public virtual SchemaInfo Hz()
        {
            return target.Hz();
        }

        public virtual String Hb()
        {
            return ((AdapterOptions)target).Hb();
        }

        public virtual String Hw()
        {
            return ((AdapterOptions)target).Hw();
        }

        /// <summary>
        /// This member and Kj(IQueryNode) are not virtual, so a subclass cannot replace them.
        /// </summary>
        public TypedList<String> HD()
        {
            return ((AdapterOptions)target).HD();
        }

        public virtual String Hb(String name)
        {
            return target.Hb(name);
        }

        public virtual void Ve(String name, String value)
        {
            target.Ve(name, value);
        }

        public virtual TypeNameKey[] Hc()
        {
            return ((AdapterOptions)target).Hc();
        }

        public virtual NamedDescriptor[] Hw(String name)
        {
            return ((AdapterOptions)target).Hw(name);
        }

        public virtual CacheKey[] yQ(String catalog, String schema, String table)
        {
            return target.yQ(catalog, schema, table);
        }

        public virtual CacheKey[] ye(String catalog, String schema, String table)
        {
            return target.ye(catalog, schema, table);
        }

        public virtual ColumnMetadata[] yN(String catalog, String schema, String table)
        {
            return target.yN(catalog, schema, table);
        }

        public virtual ModuleDescriptor[] yU(String catalog, String schema, String table)
        {
            return target.yU(catalog, schema, table);
        }

        public virtual ScanSettings[] yz(String catalog, String schema, String table)
        {
            return target.yz(catalog, schema, table);
        }

        public virtual Object HD(SettingKey key)
        {
            return ((AdapterOptions)target).HD(key);
        }

        public virtual void Hc(FunctionDefinition function)
        {
            ((AdapterOptions)target).Hc(function);
        }

        public virtual bool Vz(String name, bool defaultValue)
        {
            return target.Vz(name, defaultValue);
        }

        public virtual int Gj(String name, int defaultValue)
        {
            return target.Gj(name, defaultValue);
        }

        public virtual Object HN(SettingKey key)
        {
            return target.HN(key);
        }

        public virtual String GA(SettingKey key, String defaultValue)
        {
            return target.GA(key, defaultValue);
        }

        public virtual String[] GT(SettingKey key, String[] defaultValue)
        {
            return target.GT(key, defaultValue);
        }

        public virtual bool Gy(SettingKey key, bool defaultValue)
        {
            return target.Gy(key, defaultValue);
        }

        public virtual int GV(SettingKey key, int defaultValue)
        {
            return target.GV(key, defaultValue);
        }

        public virtual bool HU(String name)
        {
            return target.HU(name);
        }

        public virtual String Kj()
        {
            return target.Kj();
        }

        public virtual ConnectionInfo KA()
        {
            return target.KA();
        }

        public virtual DataValueConverter KT()
        {
            return target.KT();
        }

        public virtual DataValueConverter Ky()
        {
            return target.Ky();
        }

        public virtual Lookup HQ(IQueryNode node)
        {
            return target.HQ(node);
        }

        public virtual ILogSink HQ()
        {
            return ((AdapterOptions)target).HQ();
        }

        public virtual IScopeProvider KV()
        {
            return target.KV();
        }

        public virtual ExtraProperties KG()
        {
            return target.KG();
        }

        public virtual EvaluationContext KI()
        {
            return target.KI();
        }

        public virtual Configuration Kl()
        {
            return target.Kl();
        }

        public virtual Session Kr()
        {
            return target.Kr();
        }

        public virtual Object Hz(Type type)
        {
            return target.Hz(type);
        }

        public virtual void Tl(String message, int level, String category, String detail)
        {
            target.Tl(message, level, category, detail);
        }

        public virtual void KP()
        {
            target.KP();
        }

        public virtual void Vj(String catalog, String schema, String table)
        {
            target.Vj(catalog, schema, table);
        }

        public SynchronizedTable<String, ColumnCollection2> Kj(IQueryNode node)
        {
            return target.Kj(node);
        }

        public virtual ConnectionEvents KH()
        {
            return target.KH();
        }

        public virtual uint KK()
        {
            return target.KK();
        }

        public virtual DataConnection Ko()
        {
            return target.Ko();
        }

        public virtual void Km()
        {
            target.Km();
        }

        public virtual Diagnostics2 Ks()
        {
            return target.Ks();
        }

        public virtual TypedList<String> KA(String name)
        {
            return target.KA(name);
        }

        public virtual void VN(String message, int level)
        {
            target.VN(message, level);
        }

        public virtual void VU(Exception error, int level)
        {
            target.VU(error, level);
        }

    }
    
    /// <summary>
    /// Template for a temp-table command: oz fixes the order Initialize, OnBeforeExecute,
    /// EnsureTables, run the statement, ProcessResult, and subclasses supply only ProcessResult.
    /// The fields below hold per-request state that each oz call overwrites, so two concurrent oz
    /// calls on one instance would share them.
    /// </summary>
    internal abstract class TempTableCommandBase : ICommand
    {

        protected internal RequestContext2 context;
        /// <summary>
        /// Read from the request under "connection"; its He(false) result becomes provider.
        /// </summary>
        protected internal DataConnection connection;
        /// <summary>
        /// EnsureTables walks the node from its B() call to find the tables to create.
        /// </summary>
        protected internal SqlText query;
        /// <summary>
        /// Bound only to the main statement; table-creation statements run with null parameters.
        /// </summary>
        protected internal DataValueCollection parameters;
        protected internal BaseProvider provider;
        /// <summary>
        /// Rebuilt for each request; EnsureTable reads column metadata from it for tables it must
        /// create.
        /// </summary>
        protected internal ScriptedMetadataProvider metadata;

        /// <summary>
        /// Receives the open result of the main statement; after this returns, oz calls HH() on it
        /// and then KU() on the handle.
        /// </summary>
        protected internal abstract void ProcessResult(DbConnection2 result);

        public String ms()
        {
            String result = null;
            return result;
        }

        /// <summary>
        /// Initialize and EnsureTables sit outside the try, so their own SinkExceptions are not
        /// wrapped a second time. Any failure in the main statement, including one from
        /// ProcessResult, becomes a SinkException with category "Core" and the text from
        /// StringUtil.vb. Cleanup calls HH() on the result before KU() on the handle. Each call has
        /// its own try, so an error while closing neither hides the original exception nor skips
        /// the other step.
        /// </summary>
        public void oz(RequestContext2 request)
        {
            Initialize(request);
            OnBeforeExecute();
            // Runs before the main statement, so a query against a missing table finds it already
            // created.
            EnsureTables();
            ConnectionHandle handle = null;
            DbConnection2 result = null;
            try
            {
                SessionContext session = new SessionContext(query, 1);
                handle = provider.Pj(session);
                result = provider.CreateStatement(handle, parameters, 0);
                ProcessResult(result);
            }
            catch (Exception ex)
            {
                throw new SinkException("Core", StringUtil.vb(ex), ex);
            }
            finally
            {
                if (result != null)
                {
                    try
                    {
                        result.HH();
                    }
                    catch (Exception)
                    {
                    }
                }
                if (handle != null)
                {
                    try
                    {
                        handle.KU();
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Hook that runs after Initialize has set the request fields and before any table is
        /// created. It is empty by default, and none of the four sealed subclasses override it.
        /// </summary>
        protected internal virtual void OnBeforeExecute()
        {
        }

        /// <summary>
        /// The three casts run outside the try, so a request value of the wrong type surfaces as an
        /// unwrapped InvalidCastException. Only a failure from connection.He(false) is wrapped in a
        /// SinkException.
        /// </summary>
        protected internal void Initialize(RequestContext2 request)
        {
            context = request;
            connection = (DataConnection)request.eG("connection");
            query = (SqlText)request.eG("query");
            parameters = (DataValueCollection)request.eG("parameters");
            metadata = new ScriptedMetadataProvider(connection, null);
            try
            {
                provider = connection.He(false);
            }
            catch (Exception ex)
            {
                throw new SinkException("Core", StringUtil.vb(ex), ex);
            }
        }

        /// <summary>
        /// A QueryBlock node contributes each field in its field list; any other node contributes
        /// only its primary field. Tables are created one at a time in list order. The first
        /// failure stops the loop, and tables created before it remain.
        /// </summary>
        protected internal void EnsureTables()
        {
            IQueryNode node = query.B();
            if (node is QueryBlock)
            {
                ColumnList<QueryField> fields = ((QueryBlock)node).GetFieldList();
                ItemSequence<QueryField> enumerator = fields.n();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        QueryField field = enumerator.Current;
                        EnsureTable(field);
                    }
                }
                finally
                {
                    if (enumerator != null)
                    {
                        ((IDisposable)enumerator).Dispose();
                    }
                }
            }
            else
            {
                EnsureTable(node.GetPrimaryField());
            }
        }

        /// <summary>
        /// Streams each row of a select result into the request output. A null result or null
        /// column metadata writes nothing, not even headers. Each value comes from result.VD(j, 16)
        /// and is cast to String, so that call must give a string or null for every column or the
        /// cast throws.
        /// </summary>
        protected internal void ReadRows(DbConnection2 result)
        {
            if (result == null)
            {
                return;
            }
            ColumnMetadata[] columns = result.HK();
            if (columns == null)
            {
                return;
            }
            // A single header maps each lowercased column text to its position, and that position
            // is also the cell index used for every row.
            HeaderCollection headers = new HeaderCollection();
            for (int i = 0; i < columns.Length; i++)
            {
                ColumnMetadata column = columns[i];
                String text = column.GetTableName().ToLower();
                headers.C(text, i);
            }
            ColumnSpec2 output = context.Ns();
            output.eb(true);
            while (result.HP())
            {
                CellBatch row = new CellBatch(headers.M());
                row.u(headers.M());
                output.ew(headers);
                for (int j = 0; j < columns.Length; j++)
                {
                    String value = (String)result.VD(j, 16);
                    row.p(j, value);
                }
                output.eD(row);
                context.Nb();
            }
        }

        protected internal void ReportAffectedRows(DbConnection2 result)
        {
            if (result == null)
            {
                return;
            }
            int affectedRows = result.Hm();
            context.HA("@affectedrows", affectedRows.ToString());
            context.Nb();
        }

        /// <summary>
        /// Returns at once when TableHelper.TableExists reports the table. Otherwise it requests
        /// column metadata using the connection's Hb() and Hw() with the field's GetColumnName() as
        /// the table. It turns the metadata into CREATE TABLE text, parses that with SqlText.g and
        /// runs it without parameters. Errors are wrapped and the statement is closed the same way
        /// as in oz: result first, then handle.
        /// </summary>
        private void EnsureTable(QueryField table)
        {
            if (TableHelper.TableExists(provider, table))
            {
                return;
            }
            ConnectionHandle handle = null;
            DbConnection2 result = null;
            try
            {
                ColumnMetadata[] columns = metadata.GetIndexes(connection.Hb(), connection.Hw(), table.GetColumnName());
                string input = BuildCreateTableSql(table, columns);
                SqlText statement = SqlText.g(input);
                handle = provider.Pj(new SessionContext(statement, 1));
                result = provider.CreateStatement(handle, null, 0);
            }
            catch (Exception ex)
            {
                throw new SinkException("Core", StringUtil.vb(ex), ex);
            }
            finally
            {
                if (result != null)
                {
                    try
                    {
                        result.HH();
                    }
                    catch (Exception)
                    {
                    }
                }
                if (handle != null)
                {
                    try
                    {
                        handle.KU();
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Prints a CreateTableStatement2 with no dialect, the target field, and one
        /// ColumnDefinition2 per metadata entry in the same order. Each definition takes the
        /// column's display name, max length and store index as strings, the type DataTypeMapper.n
        /// gives for its precision, and its hidden and unique flags. An empty columns array gives
        /// the printer an empty definition list.
        /// </summary>
        private static string BuildCreateTableSql(QueryField table, ColumnMetadata[] columns)
        {
            FormulaPrinter printer = FormulaPrinter.C();
            printer.R(new CreateTableStatement2((SqlDialect2)null));
            printer.MB(table);
            ColumnList<ColumnDefinition2> definitions = new ColumnList<ColumnDefinition2>();
            for (int i = 0; i < columns.Length; i++)
            {
                ColumnMetadata column = columns[i];
                ColumnDefinition2 definition = new ColumnDefinition2();
                definition.u = column.GetDisplayName();
                definition.o = column.GetMaxLength().ToString();
                definition.i = column.GetStoreIndex().ToString();
                definition.fey = DataTypeMapper.n(column.GetPrecision());
                definition.G = column.IsHidden();
                definition.fez = column.IsUnique();
                definitions.Add(definition);
            }
            printer.f(definitions);
            return printer.p();
        }

    }

    /// <summary>
    /// Select variant: streams result rows into the request output.
    /// </summary>
    internal sealed class TempTableSelectCommand : TempTableCommandBase
    {

        protected internal override void ProcessResult(DbConnection2 result)
        {
            ReadRows(result);
        }

    }

    /// <summary>
    /// Insert variant: records the affected-row count, as the update and delete variants below also
    /// do.
    /// </summary>
    internal sealed class TempTableInsertCommand : TempTableCommandBase
    {

        protected internal override void ProcessResult(DbConnection2 result)
        {
            ReportAffectedRows(result);
        }

    }

    internal sealed class TempTableUpdateCommand : TempTableCommandBase
    {

        protected internal override void ProcessResult(DbConnection2 result)
        {
            ReportAffectedRows(result);
        }

    }
    
    internal sealed class TempTableDeleteCommand : TempTableCommandBase
    {

        protected internal override void ProcessResult(DbConnection2 result)
        {
            ReportAffectedRows(result);
        }

    }

    /// <summary>
    /// The cache is consulted only when StringUtil.yv(p_table) is false. Otherwise the call goes
    /// straight to G with the arguments unchanged, or returns an empty array when G is null.
    /// </summary>
    internal class CachedMetadataProvider : MetadataProviderBase
    {

        private IConnectionSettings settings;

        private Fll cache;

        /// <summary>
        /// Read once from FeatureSwitches.Current2 in the constructor, so later switch changes do
        /// not reach an existing instance. When false, fallback procedure lookups pass null instead
        /// of the table.
        /// </summary>
        private bool passTableToProcedures;

        public CachedMetadataProvider(IConnectionSettings connectionSettings, BaseProvider provider, Fll metadataCache)
            : base(connectionSettings, provider)
        {
            settings = connectionSettings;
            cache = metadataCache;
            passTableToProcedures = FeatureSwitches.Current2.GetBoolOrDefault(SettingKey.FilterProceduresByTable, false);
        }

        /// <summary>
        /// Catalog and schema first pass through StringUtil.Qs with the settings' Hb() and Hw();
        /// those values are used both for cache.j and for the later G call. A null from the cache
        /// is a miss and falls through, while an empty array from the cache counts as a hit.
        /// </summary>
        public override ColumnMetadata[] GetIndexes(string p_catalog, string p_schema, string p_table)
        {
            if (!StringUtil.yv(p_table))
            {
                p_catalog = StringUtil.Qs(p_catalog, ((AdapterOptions)settings).Hb());
                p_schema = StringUtil.Qs(p_schema, ((AdapterOptions)settings).Hw());
                ColumnMetadata[] array = cache.j(p_catalog, p_schema, p_table);
                if (array != null)
                {
                    return array;
                }
            }
            if (G != null)
            {
                return G.GetIndexes(p_catalog, p_schema, p_table);
            }
            return new ColumnMetadata[0];
        }

        /// <summary>
        /// A cached entry is returned as a one-element array only when p_procedure is null or
        /// StringUtil.QI accepts it against the entry's alias. For example, with p_procedure null
        /// any cached entry for the table is returned, while a list that QI rejects goes to G even
        /// though the cache held an entry.
        /// </summary>
        public override CacheKey[] GetProcedures(string p_catalog, string p_schema, string p_table, string[] p_procedure)
        {
            if (!StringUtil.yv(p_table))
            {
                p_catalog = StringUtil.Qs(p_catalog, ((AdapterOptions)settings).Hb());
                p_schema = StringUtil.Qs(p_schema, ((AdapterOptions)settings).Hw());
                CacheKey val = cache.v(p_catalog, p_schema, p_table);
                if (val != null && (p_procedure == null || StringUtil.QI(p_procedure, val.GetAlias())))
                {
                    CacheKey[] array = new CacheKey[1];
                    array[0] = val;
                    return array;
                }
            }
            if (G != null)
            {
                return G.GetProcedures(p_catalog, p_schema, (!passTableToProcedures) ? null : p_table, p_procedure);
            }
            return new CacheKey[0];
        }

    }

    /// <summary>
    /// Ib must run before xV, sD or sc, because it creates both queues. Two locks guard the free
    /// list and the ready queue separately, so taking a page for filling never waits on a reader of
    /// ready pages.
    /// </summary>
    internal class PageBufferPool : FlM
    {
        private int rowsPerPage = 0;
        private string[] columnNames;
        private Queue freePages = null;
        private DataConnection connection = null;
        private Queue readyPages = null;
        /// <summary>
        /// Number of ready pages that makes sD wait; the constructor sets 500 when given zero or a
        /// negative count.
        /// </summary>
        private readonly int maxReadyPages = 0;
        /// <summary>
        /// freeLock guards freePages; readyLock guards readyPages and is also the monitor that the
        /// 20 ms waits use.
        /// </summary>
        private readonly object freeLock = new object();
        private readonly object readyLock = new object();

        public PageBufferPool(int maxPages, DataConnection owner)
        {
            maxReadyPages = ((maxPages > 0) ? maxPages : 500);
            connection = owner;
        }

        /// <summary>
        /// rowsPerPage is totalRows divided by the column count using integer division; for
        /// example, 1000 and 3 names give 333. With no names it is 0, so each page created
        /// afterwards throws on its first FU call.
        /// </summary>
        public void Ib(int totalRows, String[] names)
        {
            freePages = new Queue();
            columnNames = names;
            if (names.Length > 0)
            {
                rowsPerPage = totalRows / names.Length;
            }
            else
            {
                rowsPerPage = 0;
            }
            readyPages = new Queue(maxReadyPages);
        }

        /// <summary>
        /// Gives the producer an empty page: a recycled one after xj clears it, or a new
        /// QueryPageBuffer owned by this pool when the free list is empty.
        /// </summary>
        public Flk xV()
        {
            lock (freeLock)
            {
                if (freePages.Count == 0)
                {
                    return new QueryPageBuffer(this, columnNames, rowsPerPage);
                }
                Flk page = (Flk)freePages.Dequeue();
                page.xj();
                return page;
            }
        }

        public void sD(Flk page)
        {
            WaitForSpace();
            lock (readyLock)
            {
                EnqueueReadyPage(page);
            }
        }

        /// <summary>
        /// Returns the next ready page or null. A timeout of 0 checks once. A positive timeout
        /// retries until Clock.O() passes the deadline set on entry; for example, 100 gives a
        /// deadline of the start value plus 100. A negative timeout retries until a page appears.
        /// </summary>
        public StringGrid sc(int timeout)
        {
            long deadline = Clock.O() + timeout;
            StringGrid page;
            while (true)
            {
                page = TakeReadyPage();
                if (page != null)
                {
                    return page;
                }
                if (timeout == 0)
                {
                    return null;
                }
                if ((timeout > 0) && (Clock.O() > deadline))
                {
                    return null;
                }
                // Monitor.Wait requires owning readyLock, which is why WaitOn runs inside the
                // lock. The wait releases the lock so sD can enqueue meanwhile, and the 20 ms
                // bound forces a re-check even without a pulse.
                lock (readyLock)
                {
                    WaitOn(readyLock, 20);
                }
            }
        }

        /// <summary>
        /// Clears the page before queuing it, so the free list only holds empty pages;
        /// QueryPageBuffer.FN calls this.
        /// </summary>
        public void sQ(Flk page)
        {
            page.xj();
            lock (freeLock)
            {
                freePages.Enqueue(page);
            }
        }

        /// <summary>
        /// The null checks let this run even before Ib has created the queues.
        /// </summary>
        public void xG()
        {
            lock (freeLock)
            {
                if (freePages != null)
                {
                    freePages.Clear();
                }
            }
            lock (readyLock)
            {
                if (readyPages != null)
                {
                    readyPages.Clear();
                }
            }
        }

        /// <summary>
        /// The cast succeeds for QueryPageBuffer, which implements both Flk and StringGrid.
        /// </summary>
        private StringGrid TakeReadyPage()
        {
            lock (readyLock)
            {
                if (readyPages.Count == 0)
                {
                    return null;
                }
                return (StringGrid)readyPages.Dequeue();
            }
        }

        private void EnqueueReadyPage(Flk page)
        {
            readyPages.Enqueue(page);
        }

        /// <summary>
        /// Keeps sD waiting while the ready queue holds maxReadyPages or more, waking every 20 ms
        /// to re-check. Only the first wait logs a suspend message at level 5. Once space appears,
        /// one resume message is logged, such as "[Download resume] 499/500(pages)". A call that
        /// never waits logs nothing.
        /// </summary>
        private void WaitForSpace()
        {
            bool suspended = false;
            TextBuilder message = new TextBuilder();
            while (readyPages.Count >= maxReadyPages)
            {
                lock (readyLock)
                {
                    WaitOn(readyLock, 20);
                }
                if (!suspended)
                {
                    message.f(0);
                    message.NV("[Download suspend] ").NV(readyPages.Count).NV("/").NV(maxReadyPages).NV("(pages)");
                    connection.VN(message.ToString(), 5);
                }
                suspended = true;
            }
            if (suspended)
            {
                message.f(0);
                message.NV("[Download resume] ").NV(readyPages.Count).NV("/").NV(maxReadyPages).NV("(pages)");
                connection.VN(message.ToString(), 5);
            }
        }

        private void WaitOn(object monitor, int milliseconds)
        {
            Monitor.Wait(monitor, milliseconds);
        }
    }

    /// <summary>
    /// String cells stored row by row in one array of capacity × column count entries. Writers call
    /// FU to open the next row and then Is to set cells in it; readers use Fe and Im; FN hands the
    /// page back to its pool.
    /// </summary>
    internal sealed class QueryPageBuffer : Flk, StringGrid
    {
        private FlM pool;
        private string[] cells;
        private int rowCount;
        private int capacity;
        private string[] columnNames;

        public QueryPageBuffer(FlM owner, string[] names, int maxRows)
        {
            pool = owner;
            columnNames = names;
            capacity = maxRows;
            // FQ() already works here because columnNames is assigned above; for example, 250 rows
            // and 4 columns give 1000 cells.
            cells = new string[maxRows * FQ()];
        }

        /// <summary>
        /// Throws once capacity rows are open, so a full page, where Fz is true, must be published
        /// and replaced before more rows are added.
        /// </summary>
        public void FU()
        {
            if (rowCount >= capacity)
            {
                throw ErrorFactory.q("QueryPageBuffer", "Too many rows added to the page.", new object[0]);
            }
            rowCount++;
        }

        /// <summary>
        /// Writes only into the most recently opened row, so FU must come first. The cell index is
        /// row × column count + column; for example, with 3 columns, column 1 of row 2 is cell 7.
        /// </summary>
        public void Is(int column, string value)
        {
            if ((column < 0) || (column >= FQ()))
            {
                throw ErrorFactory.q("QueryPageBuffer", "Invalid column index", new object[0]);
            }
            if (rowCount <= 0)
            {
                throw ErrorFactory.q("QueryPageBuffer", "Invalid row.", new object[0]);
            }
            int row = rowCount - 1;
            cells[(row * FQ()) + column] = value;
        }

        public bool Fz()
        {
            return rowCount == capacity;
        }

        public void xj()
        {
            rowCount = 0;
            Array.Clear(cells, 0, cells.Length);
        }

        public string[] Fc()
        {
            return columnNames;
        }

        public int FQ()
        {
            return columnNames.Length;
        }

        public int Fe()
        {
            return rowCount;
        }

        /// <summary>
        /// Only rows opened with FU are readable; a cell in an opened row that was never set
        /// returns null.
        /// </summary>
        public string Im(int row, int column)
        {
            if ((row < 0) || (row >= rowCount))
            {
                throw ErrorFactory.q("QueryPageBuffer", "Invalid row index", new object[0]);
            }
            if ((column < 0) || (column >= FQ()))
            {
                throw ErrorFactory.q("QueryPageBuffer", "Invalid column index", new object[0]);
            }
            return cells[(row * FQ()) + column];
        }

        public void FN()
        {
            pool.sQ(this);
        }
    }
}
