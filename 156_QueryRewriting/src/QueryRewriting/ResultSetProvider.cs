/*
 * Base for statements that return procedure rows, where subclasses supply HasRows to advance,
 * BuildResults to produce the current rows, GetSql and MarkItem. The constructor records the
 * request data, registers the instance in the request context under pageprovider, creates an
 * optional pager and opens a cursor for a connected cache request with a source. GetParameters
 * builds rows lazily and caches them, separating rows flagged with @isschema into schema results
 * and optionally building column metadata through BuildSchema; GetResults and GetReader then
 * return what it stored. Execute drops the cached rows and releases the session state before a new
 * run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;

namespace QueryRewriting
{
    internal abstract class ResultSetProvider : IStatement, IReaderSource, IMarker
    {
        protected internal ProviderBase2 settings;

        protected internal Connection connection;

        protected internal PropertyMap parameters;

        protected internal RequestContext registry;

        protected internal object state;

        protected internal CacheRequest options;

        protected internal ConnectionSource procedure;

        protected internal int mode;

        protected internal int stateId;

        protected internal long startTicks;

        protected internal long createdTicks;

        /// <summary>
        /// Set when a protocol error is turned into an empty result instead of being thrown;
        /// GetError returns it.
        /// </summary>
        protected internal System.Exception lastError2;

        /// <summary>
        /// Becomes true once the first complete load in GetParameters finishes, and Execute does
        /// not reset it, so later loads take the shorter path that skips schema handling and mode
        /// flags.
        /// </summary>
        protected internal bool resultsLoaded;

        /// <summary>
        /// Cached data rows; null until GetParameters loads them and again after Execute.
        /// </summary>
        protected internal ResultList<ResultRow> results;

        protected internal ResultList<ResultRow> schemaResults;

        /// <summary>
        /// Column metadata from BuildSchema, or null when the rows already carry schema rows or
        /// BuildSchema has not run.
        /// </summary>
        protected internal ColumnList2 schema;

        protected internal System.Collections.Generic.Queue<string> pendingNames;

        /// <summary>
        /// Null when the host has no PagerFactory option.
        /// </summary>
        protected internal readonly PagingConfig pager;

        public abstract bool HasRows();

        public abstract string GetSql();

        protected internal abstract ResultList<ResultRow> BuildResults();

        public abstract void MarkItem(string name);

        protected internal PageCursor cursor = null;

        protected internal bool hasMore = true;

        protected internal ResultSetProvider(ProviderBase2 provider, Connection connection, RequestContext context, PropertyMap parameters, CacheRequest request, ConnectionSource source, object state, int mode) : base()
        {
            this.settings = provider;
            this.connection = connection;
            this.parameters = parameters;
            this.options = request;
            this.procedure = source;
            this.mode = mode;
            this.registry = context;
            this.state = state;
            this.resultsLoaded = false;
            this.createdTicks = ArrayCopier.GetTicks();
            this.pendingNames = new System.Collections.Generic.Queue<string>();
            this.registry.SetItem("pageprovider", this);
            this.pager = this.CreatePager((IConnectionHost) connection, request);
            // A cursor is opened only when the request is a ConnectedCacheRequest that has a
            // source; otherwise cursor stays null.
            bool flag = this.options as ConnectedCacheRequest != null && ((ConnectedCacheRequest) this.options).GetSource() != null;
            if (flag)
            {
                this.cursor = ((ConnectedCacheRequest) this.options).GetSource().OpenCursor();
            }
        }

        /// <summary>
        /// Looks up a PagerFactory among the host options; without one null is returned.
        /// </summary>
        public virtual PagingConfig CreatePager(IConnectionHost host, CacheRequest request)
        {
            PagerFactory factory = (PagerFactory) host.GetOption(OptionKey.PagerFactory);
            PagingConfig result;
            bool flag = factory != null;
            if (flag)
            {
                result = factory.Create(host, request);
            }
            else
            {
                result = null;
            }

            return result;
        }

        public ResultList<ResultRow> GetResults()
        {
            ResultList<ResultRow> result = this.schemaResults;
            return result;
        }

        public ColumnList2 GetReader()
        {
            ColumnList2 result = this.schema;
            return result;
        }

        /// <summary>
        /// Returns the cached rows when present. Otherwise it builds them, turning a LogException
        /// with a protocol error kind into an empty result plus a stored error unless
        /// ThrowsKeyNotFound is set, and lets any other exception escape.
        /// </summary>
        public ResultList<ResultRow> GetParameters()
        {
            bool flag = this.results != null;
            ResultList<ResultRow> result;
            if (flag)
            {
                result = this.results;
            }
            else
            {
                ResultList<ResultRow> rows = null;
                try
                {
                    rows = this.BuildResults();
                }
                catch (LogException ex)
                {
                    bool flag2 = ExceptionConverter.FindProtocolErrorKind(ex) != null;
                    bool flag3 = flag2 && !this.connection.GetSettingBool("ThrowsKeyNotFound", false);
                    if (flag3)
                    {
                        rows = new ResultList<ResultRow>();
                        this.lastError2 = ex;
                    }
                    else
                    {
                        throw;
                    }
                }

                // First load: loops until rows arrive or HasRows reports no more. Each pass
                // chooses between procedure-schema handling and schema-row splitting, then applies
                // the mode flags to the rows it has.
                bool flag4 = this.resultsLoaded;
                if (!flag4)
                {
                    while (!this.resultsLoaded)
                    {
                        flag4 = ColumnMapRewriter.UsesProcedureSchema(this.procedure, this.connection);
                        if (flag4)
                        {
                            SelectQuery query = null;
                            // The procedure's table comes from the SpName property when there is
                            // no statement, otherwise from the statement's FROM; with neither, a
                            // query built from the name DUMMY is used so BuildSchema still gets a
                            // name.
                            flag4 = this.procedure.GetCommand().GetStatement() == null;
                            if (flag4)
                            {
                                query = (SelectQuery) this.procedure.GetProperties().GetValue("SpName");
                            }
                            else
                            {
                                query = this.procedure.GetCommand().GetStatement().GetFrom();
                            }

                            flag4 = query == null;
                            if (flag4)
                            {
                                query = SelectQuery.StartBuilder("DUMMY").Build();
                            }

                            // When the rows already include schema rows no metadata is built and
                            // schema is cleared.
                            flag4 = this.HasSchemaRows(rows);
                            if (flag4)
                            {
                                this.schema = null;
                            }
                            else
                            {
                                this.schema = this.BuildSchema(query.GetCatalog(), query.GetSchema(), query.GetName(), rows);
                            }

                            // Mode flags: HasBitTwo gives an empty result and wins over
                            // HasBitEight, which keeps only the first row; with neither all rows
                            // are kept. With HasBitEight and no rows, results keeps whatever it
                            // held before.
                            flag4 = CacheFlagTests.HasBitTwo(this.mode);
                            if (flag4)
                            {
                                this.results = new ResultList<ResultRow>();
                            }
                            else
                            {
                                flag4 = CacheFlagTests.HasBitEight(this.mode);
                                if (flag4)
                                {
                                    flag4 = rows != null && rows.Count() > 0;
                                    if (flag4)
                                    {
                                        ResultList<ResultRow> first = new ResultList<ResultRow>();
                                        first.Add(rows.ItemAt(0));
                                        this.results = first;
                                    }
                                }
                                else
                                {
                                    this.results = rows;
                                }
                            }
                        }
                        else
                        {
                            flag4 = this.HasSchemaRows(rows);
                            if (flag4)
                            {
                                // Only schema rows before the first data row that follows a schema
                                // row go to schemaResults. Example: flags S S D S give
                                // schemaResults S S and data D S, while D S gives schemaResults S
                                // and data D, because leading turns false only after some schema
                                // row was kept.
                                bool leading = true;
                                this.schemaResults = new ResultList<ResultRow>();
                                ResultList<ResultRow> dataRows = new ResultList<ResultRow>();
                                for (int i = 0; i < rows.Count(); i++)
                                {
                                    ResultRow row = rows.ItemAt(i);
                                    flag4 = leading && row.GetValue("@isschema") != null;
                                    if (flag4)
                                    {
                                        this.schemaResults.Add(row);
                                    }
                                    else
                                    {
                                        flag4 = this.schemaResults.Count() > 0;
                                        if (flag4)
                                        {
                                            leading = false;
                                        }

                                        dataRows.Add(row);
                                    }
                                }

                                flag4 = CacheFlagTests.HasBitTwo(this.mode);
                                if (flag4)
                                {
                                    this.results = new ResultList<ResultRow>();
                                }
                                else
                                {
                                    flag4 = CacheFlagTests.HasBitEight(this.mode);
                                    if (flag4)
                                    {
                                        flag4 = dataRows != null && dataRows.Count() > 0;
                                        if (flag4)
                                        {
                                            ResultList<ResultRow> first = new ResultList<ResultRow>();
                                            first.Add(dataRows.ItemAt(0));
                                            this.results = first;
                                        }
                                    }
                                    else
                                    {
                                        this.results = dataRows;
                                    }
                                }
                            }
                            else
                            {
                                flag4 = CacheFlagTests.HasBitTwo(this.mode);
                                if (flag4)
                                {
                                    this.results = new ResultList<ResultRow>();
                                }
                                else
                                {
                                    flag4 = CacheFlagTests.HasBitEight(this.mode);
                                    if (flag4)
                                    {
                                        flag4 = rows != null && rows.Count() > 0;
                                        if (flag4)
                                        {
                                            ResultList<ResultRow> first = new ResultList<ResultRow>();
                                            first.Add(rows.ItemAt(0));
                                            this.results = first;
                                        }
                                    }
                                    else
                                    {
                                        this.results = rows;
                                    }
                                }
                            }
                        }

                        // A non-empty batch ends the load; an empty one asks HasRows for more and
                        // builds again, and with nothing left the load ends with the results set
                        // above.
                        flag4 = rows != null && rows.Count() > 0;
                        if (flag4)
                        {
                            this.resultsLoaded = true;
                        }
                        else
                        {
                            flag4 = this.HasRows();
                            if (flag4)
                            {
                                rows = this.BuildResults();
                            }
                            else
                            {
                                this.resultsLoaded = true;
                            }
                        }
                    }
                }
                else
                {
                    // Later loads fetch batches until one is non-empty or HasRows is false, and
                    // store that batch as is, without schema splitting or mode flags.
                    while (rows == null || rows.Count() == 0)
                    {
                        flag4 = !this.HasRows();
                        if (flag4)
                        {
                            break;
                        }

                        rows = this.BuildResults();
                    }

                    this.results = rows;
                }

                result = this.results;
            }

            return result;
        }

        /// <summary>
        /// Runs the operation and, when the executor collected any LogException, throws only the
        /// first one.
        /// </summary>
        protected internal static void RunOperation(Connection connection, OperationBase operation)
        {
            RequestExecutor executor = new RequestExecutor((IConnectionHost) connection, operation);
            executor.Run();
            ResultList<LogException> errors = executor.GetErrors();
            bool flag = errors.Count() > 0;
            if (flag)
            {
                throw errors.ItemAt(0);
            }
        }

        /// <summary>
        /// Errors take precedence: if the executor collected any, the first is thrown and the rows
        /// are not returned.
        /// </summary>
        protected internal ResultList<ResultRow> CollectRows(RequestExecutor executor)
        {
            ResultList<ResultRow> rows = executor.GetRows();
            ResultList<LogException> errors = executor.GetErrors();
            bool flag = errors.Count() > 0;
            if (flag)
            {
                throw errors.ItemAt(0);
            }

            return rows;
        }

        /// <summary>
        /// A null map gives a new empty map; otherwise every key the cursor yields is set in a new
        /// map with the source's value for it.
        /// </summary>
        protected internal static PropertyMap CopyProperties(PropertyMap source)
        {
            bool flag = source == null;
            PropertyMap result;
            if (flag)
            {
                result = new PropertyMap();
            }
            else
            {
                PropertyMap copy = new PropertyMap();
                Cursor keys = source.GetCursor();
                while (keys.MoveNext())
                {
                    object key = keys.GetKey();
                    copy.Set(key, source.Get(key));
                }

                result = copy;
            }

            return result;
        }

        /// <summary>
        /// Prepares for a new run: cached rows are dropped so GetParameters builds again, handlers
        /// in the statestore item are cleared when present, and the session releases this
        /// provider's stateId.
        /// </summary>
        public virtual void Execute()
        {
            bool flag = this.results != null;
            if (flag)
            {
                this.results = null;
            }

            IHandlerRegistry handlers = (IHandlerRegistry) this.registry.GetItem("statestore");
            flag = handlers != null;
            if (flag)
            {
                handlers.ClearHandlers();
            }

            this.connection.GetSession2().Release(this.stateId);
        }

        public virtual void Stop()
        {
            this.hasMore = false;
        }

        public System.Exception GetError()
        {
            System.Exception result = this.lastError2;
            return result;
        }

        protected internal bool HasSchemaRows(ResultList<ResultRow> rows)
        {
            bool flag = rows != null;
            if (flag)
            {
                flag = rows.Count() > 0;
                if (flag)
                {
                    for (int i = 0; i < rows.Count(); i++)
                    {
                        ResultRow row = rows.ItemAt(i);
                        try
                        {
                            flag = row.GetValue("@isschema") != null;
                            if (flag)
                            {
                                bool result = true;
                                return result;
                            }
                        }
                        catch (LogException)
                        {
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Builds column metadata for a procedure. Parameters from QueryRows whose GetPrecision is
        /// 3, or also 4 when MapResultColumnsAsOutParameters is set, become columns with their own
        /// metadata. Unless wildcard output applies, string columns typed 2000 are added from the
        /// first row's attributes or from the names found in the rows, skipping any name already
        /// listed, compared ignoring case.
        /// </summary>
        private ColumnList2 BuildSchema(string catalog, string schemaName, string procedureName, ResultList<ResultRow> rows)
        {
            ParameterList parameterList = this.connection.QueryRows(catalog, schemaName, procedureName);
            bool mapResultColumns = this.connection.GetSettingBool("MapResultColumnsAsOutParameters", false);
            ResultList<ColumnInfo2> columns = new ResultList<ColumnInfo2>();
            ResultList<string> names = new ResultList<string>();
            bool flag2 = parameterList.Count() > 0;
            if (flag2)
            {
                for (int i = 0; i < parameterList.Count(); i++)
                {
                    bool flag3 = parameterList.GetPrecision(i) != 3 && (!mapResultColumns || parameterList.GetPrecision(i) != 4);
                    if (!flag3)
                    {
                        string text = parameterList.GetCatalogName(i);
                        string text2 = parameterList.AddItem(i);
                        string table = parameterList.RemoveItem(i);
                        string text3 = parameterList.GetColumnName(i);
                        int dataType = parameterList.IndexOfItem(i);
                        int position = parameterList.GetOrdinal(i);
                        int scale = parameterList.GetScale(i);
                        string typeName = TypeMapper.GetTypeName(parameterList.GetItemAt(i));
                        columns.Add(TypeMapper.CreateColumn(text, text2, table, text3, string.Concat(dataType), scale, typeName, false, true, null, "", "", string.Concat(position), false, null, false));
                        names.Add(text3);
                    }
                }
            }

            // The WildcardOutput connection option turns wildcard mode on; for a procedure
            // TypeMapper does not report as built in, the first entry from GetForeignKeys then
            // decides the flag through its own WildcardOutput text.
            bool wildcard = this.connection.GetBoolOptionOr(OptionKey.WildcardOutput, false);
            flag2 = wildcard && !TypeMapper.IsBuiltIn(procedureName);
            if (flag2)
            {
                ProcedureInfo[] infos = this.connection.GetForeignKeys(catalog, schemaName, procedureName);
                flag2 = infos.Length > 0;
                if (flag2)
                {
                    wildcard = !StringUtil2.ParseBool(infos[0].ResolveText("WildcardOutput"), false);
                }
            }

            // Added columns use the connection's default catalog and schema when none were given;
            // parameter columns keep their own.
            string a = catalog;
            bool flag4 = a == null;
            if (flag4)
            {
                a = this.connection.GetDefaultCatalog();
            }

            string a2 = schemaName;
            bool flag5 = a2 == null;
            if (flag5)
            {
                a2 = this.connection.GetDefaultSchema();
            }

            // num numbers only the added columns, starting at 0, separately from the parameter
            // ordinals.
            int num = 0;
            Hashtable attributes = null;
            bool flag8 = wildcard;
            if (!flag8)
            {
                // Attributes are read from the first row only, and that row is cast to RowResult.
                // When present, their keys are sorted and each new key becomes a column.
                bool flag9 = rows != null && rows.Count() > 0 && ((RowResult) rows.ItemAt(0)).HasAttributes();
                if (flag9)
                {
                    attributes = ((RowResult) rows.ItemAt(0)).GetAttributes();
                }

                flag9 = attributes != null;
                if (flag9)
                {
                    HashtableKeyComparer keys = new HashtableKeyComparer(attributes);
                    keys.Sort();
                    for (int i = 0; i < keys.Count(); i++)
                    {
                        string text4 = keys.KeyAt(i);
                        bool flag3 = this.ContainsName(names, text4);
                        if (!flag3)
                        {
                            columns.Add(TypeMapper.CreateColumn(a, a2, procedureName, keys.KeyAt(i), "2000", num++, "string", false, true, null, "", "", "", false, null, false));
                            names.Add(text4);
                        }
                    }
                }
                else if (rows != null)
                {
                    using (RowEnumerator<ResultRow> enumerator = rows.GetItems())
                    {
                        while (enumerator.MoveNext())
                        {
                            ResultRow current = enumerator.Current;
                            string[] array2 = current.GetNames();
                            for (int i = 0; i < array2.Length; i++)
                            {
                                string name = array2[i];
                                // Each name yields one column per value. Example: a name with
                                // three values gives the name followed by #, then the name with #
                                // and FormatNumber of 1, 2 and 3; one value gives the plain name
                                // and zero values give nothing. A read-only connection caps the
                                // count at 1, so every present name maps to a single plain column.
                                int count = (attributes == null) ? current.GetValueCount(name) : 1;
                                bool readOnly = this.connection.IsReadOnly();
                                if (readOnly)
                                {
                                    count = ((count > 0) ? 1 : 0);
                                }

                                flag9 = count <= 1;
                                if (!flag9)
                                {
                                    string text4 = name + "#";
                                    bool flag3 = this.ContainsName(names, text4);
                                    if (!flag3)
                                    {
                                        columns.Add(TypeMapper.CreateColumn(a, a2, procedureName, text4, "2000", num++, "string", false, true, null, "", "", "", false, null, false));
                                        names.Add(text4);
                                    }
                                }

                                for (int index = 0; index < count; index++)
                                {
                                    flag9 = count <= 1;
                                    string text;
                                    if (!flag9)
                                    {
                                        text = name + "#" + StringUtil2.FormatNumber(index + 1);
                                    }
                                    else
                                    {
                                        text = name;
                                    }

                                    // A name equal to rows@next, ignoring case, never becomes a
                                    // column.
                                    bool flag10 = StringUtil2.EqualsIgnoreCase(text, "rows@next");
                                    if (!flag10)
                                    {
                                        string text4 = text;
                                        bool flag3 = this.ContainsName(names, text4);
                                        if (!flag3)
                                        {
                                            columns.Add(TypeMapper.CreateColumn(a, a2, procedureName, text, "2000", num++, "string", false, true, null, "", "", "", false, null, false));
                                            names.Add(text4);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            ColumnList2 result = new ColumnList2(columns.ToArray(typeof(ColumnInfo2)));
            return result;
        }

        /// <summary>
        /// Linear scan comparing names ignoring case, used so added columns skip names already
        /// listed.
        /// </summary>
        private bool ContainsName(ResultList<string> names, string name)
        {
            using (RowEnumerator<string> enumerator = names.GetItems())
            {
                while (enumerator.MoveNext())
                {
                    string current = enumerator.Current;
                    bool flag = StringUtil2.EqualsIgnoreCase(current, name);
                    if (flag)
                    {
                        return true;
                    }
                }
            }

            return false;
        }
    }
}
