/*
 * Runs a parsed SQL SELECT as SuiteQL, one page per call, and requires an OAuth access token. On
 * the first call the query is rewritten and its columns resolved, and an ORDER BY on the key may
 * be added. The call then either hands the query to RangeQueryPlanner to write in chunks, or runs
 * one page and registers a continuation row. Later calls get a "rows@next" token of the form sql,
 * "_evdefen_separator_", offset, "_evdefen_separator_", flag, and run the page it names.
 * HandleRecord writes each returned row, and rowsWritten and maxRows cap the total across pages.
 */
using System.Data.Common;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml.Serialization;
using System.Security;
using System.Data.Odbc;
namespace NetSuiteConnector
{
    internal class SuiteQlQuery : NetSuiteRequest, IRecordHandler, IResultSink
    {
        /// <summary>
        /// Two candidate JSON paths each for an error message and an error code in a SuiteQL error
        /// response.
        /// </summary>
        public static string[] ErrorMessagePaths;
        public static string[] ErrorCodePaths;
        static SuiteQlQuery() {
            SuiteQlQuery.ErrorMessagePaths = new string[2];
            SuiteQlQuery.ErrorMessagePaths[0] = "/json/o:errorDetails/[1]/detail";
            SuiteQlQuery.ErrorMessagePaths[1] = "/json/title";
            SuiteQlQuery.ErrorCodePaths = new string[2];
            SuiteQlQuery.ErrorCodePaths[0] = "/json/o:errorDetails/[1]/o:errorCode";
            SuiteQlQuery.ErrorCodePaths[1] = "/json/o:errorCode";
        }
        public string GetText() {
            string text = "";
            return text;
        }
        public virtual void ExecuteQuery(ConfigSource context) {
            this.Initialize(context);
            if (StringUtil.Ot(this.Connection.DD("oauthaccesstoken"))) {
                throw new ConnectorException2("OAuth", "SuiteQL requires OAuth authentication.");
            }
            string nextPage = context.nn("rows@next");
            StateStore stateStore = (StateStore) context.nB("statestore");
            int pageSize = this.Connection.LY(ProviderConstants2.PageSizeSetting, 1000);
            if (pageSize <= 0 || pageSize > 1000) {
                pageSize = 1000;
            }
            int offset = 0;
            if (!StringUtil.Ot(nextPage)) {
                // A continuation token carries its page offset as the second separated part.
                offset = StringUtil.hF(StringUtil.fo(nextPage, "_evdefen_separator_")[1]);
            }
            int limit = 0;
            // When Query.f().A() is positive it becomes limit, and on the first call it also sets
            // the offset; a positive Query.f().y() sets maxRows.
            if (this.Query.f() != null) {
                if (this.Query.f().A() > 0) {
                    if (offset == 0) {
                        offset = this.Query.f().A();
                    }
                    limit = this.Query.f().A();
                }
                if (this.Query.f().y() > 0) {
                    this.maxRows = this.Query.f().y();
                }
            }
            // A limit below the page size shrinks the page. A larger limit gets the largest page
            // size that divides it. For example, a limit of 300 gives 300; a limit of 2500 with a
            // page size of 1000 gives 625; a prime limit of 1009 keeps 1000.
            if (limit != 0 && limit < pageSize) {
                pageSize = limit;
            }
            if (limit != 0 && limit > pageSize) {
                pageSize = this.LargestDivisorAtMost(limit, pageSize);
            }
            // Example: offset 3000 with limit 1000 starts rowsWritten at 2000, so the maxRows cap
            // in HandleRecord counts rows that earlier pages already wrote.
            if (offset > limit) {
                this.rowsWritten = offset - limit;
            }
            if (StringUtil.Ot(nextPage)) {
                ColumnCatalog catalog = new ColumnCatalog();
                bool useInternalNames = this.Connection.Wz(ProviderConstants2.UseInternalNamesForCustomizationsSetting, true);
                if (StringUtil.yW(this.Connection.DD(ProviderConstants2.UseInternalNamesForCustomizationsSetting), "none")) {
                    useInternalNames = false;
                }
                string customizationMode = this.Connection.DD(ProviderConstants2.UseInternalNamesForCustomizationsSetting);
                // Label mode matches the rules in MetadataCatalogReader, and "TablesOnly" also
                // applies here; only in label mode is the column catalog fetched for the rewriter.
                bool useLabels = (!useInternalNames && this.Connection.Wz("LabelBypass", false)) || StringUtil.yW("TablesAndColumns", customizationMode) || StringUtil.yW("TablesOnly", customizationMode);
                if (useLabels) {
                    catalog = this.Connection.e(this.Connection.az(), this.Connection.DY(), (string) null);
                }
                ColumnCollection columns = new ColumnCollection();
                try {
                    // The columns of every table are merged into one collection, and any failure
                    // surfaces as a "500" ConnectorException2.
                    LookupTable<string, ColumnCollection> tableColumns = this.Connection.Dh(this.Query.K());
                    string[] tableNames = StringUtil.hq<ColumnCollection>(tableColumns);
                    for (int i = 0; i < tableNames.Length; i++) {
                        columns.jL(tableColumns.w(tableNames[i]));
                    }
                } catch (Exception ex) {
                    throw new ConnectorException2("500", StringUtil.kl(ex));
                }
                LookupTable<string, string> formats = new LookupTable<string, string>();
                formats.J(ProviderConstants2.SuiteQLDatetimeFormatSetting, this.Connection.DD(ProviderConstants2.SuiteQLDatetimeFormatSetting));
                formats.J(ProviderConstants2.SuiteQLDateFormatSetting, this.Connection.DD(ProviderConstants2.SuiteQLDateFormatSetting));
                formats.J(ProviderConstants2.SuiteQLDatetimeFormulaSetting, this.Connection.DD(ProviderConstants2.SuiteQLDatetimeFormulaSetting));
                Formula keyColumn = RangeQueryPlanner.FindPrimaryKeyColumn(this.Query, columns);
                SqlParser rewrittenQuery = QueryHelpers.BuildDeletedRecordQuery(this.Query);
                // The ORDER BY is added to the rewritten query before the formula rewriter runs,
                // so the rewriter sees the key column in it.
                this.AddOrderByColumn(rewrittenQuery, this.Query.f().tg().O(), keyColumn);
                SuiteQLFormulaRewriter rewriter = new SuiteQLFormulaRewriter(catalog, columns, useLabels, formats, this.Context);
                rewriter.SetReplacementFormula(keyColumn);
                rewriter.SetSourceColumns((ParameterCache) context.nB("parameters"));
                rewriter.RunWrapped(rewrittenQuery);
                RangeQueryPlanner planner = new RangeQueryPlanner(this.Connection, (PageProvider) context.nB("pageprovider"));
                planner.SetKeepGoing(useLabels);
                bool useChunks = planner.ShouldUseAnalytics(new RangeQueryPlanner.SuiteQlRunner(this.Context, this.Record, this.Connection), keyColumn, rewrittenQuery);
                if (useChunks) {
                    planner.WriteChunks(rewrittenQuery, new RangeQueryPlanner.SuiteQlRunner(this.Context, this.Record, this.Connection), keyColumn, this.maxRows, offset, pageSize);
                } else {
                    string sql = this.PrepareQuery(planner.GetLastFilter(), pageSize, offset);
                    QueryResponseReader reader = this.RunPage(context);
                    // The warning is logged only when the page succeeded, the reported total is
                    // over the API count limit and the planner cannot batch.
                    if (reader.lastException == null && reader.GetTotalRows() > QueryHelpers.GetCountLimit(this.Connection) && !planner.IsEnabled()) {
                        this.LogMessage(context, "Warning: The number of rows generated by the query is greater than the API defined limit of " + QueryHelpers.GetCountLimit(this.Connection) + " and client side batching is not possible for this table. Please consider modifying your query to result in less data.");
                    }
                    this.SetNextPage(context, reader, pageSize, offset, limit, sql);
                    // Runs after the continuation is registered, and adds the zero count row only
                    // when the result is empty.
                    this.WriteZeroCountIfEmpty(reader);
                }
            } else {
                string[] pageParts = StringUtil.fo(nextPage, "_evdefen_separator_");
                string sql = this.PrepareQuery(pageParts[0], pageSize, StringUtil.hF(pageParts[1]));
                // Once an earlier page has recorded an out-of-bounds offset, every remaining
                // continuation returns without a request.
                if (stateStore.qY("offsetExceptionItem") != null) {
                    return;
                }
                try {
                    QueryResponseReader reader = this.RunPage(context);
                    // The third token part decides whether this page may register a further
                    // continuation.
                    if (StringUtil.yV(pageParts[2], true)) {
                        this.SetNextPage(context, reader, pageSize, offset, limit, sql);
                    }
                } catch (ConnectorException2 ex) {
                    // An out-of-bounds offset is recorded in the state store instead of being
                    // thrown, so the rows already read stand and later pages are skipped.
                    if (StringUtil.kl(ex).Contains("The specified query parameter 'offset' is out of bounds.")) {
                        this.offsetExceptionMarker = new OffsetExceptionMarker();
                        stateStore.aP("offsetExceptionItem", this.offsetExceptionMarker);
                    } else {
                        // A "500 Internal Server Error." message is rethrown wrapped in Fu unless
                        // it is already a Fu; other errors pass through as they are.
                        if (!(ex is Fu) && StringUtil.kl(ex).Contains("500 Internal Server Error.")) {
                            throw new Fu(ex);
                        }
                        throw;
                    }
                }
            }
        }
        /// <summary>
        /// For a single-item COUNT query with no rows, writes one row with count "0" so the query
        /// still returns a result.
        /// </summary>
        private void WriteZeroCountIfEmpty(QueryResponseReader reader) {
            if (!this.HasAggregateSelect() || reader.GetTotalRows() != 0 || this.Query.K().tt().H() != 1) {
                return;
            }
            if (StringUtil.yW(this.Query.K().tt().C(0).A(), "COUNT")) {
                this.Context.Pj().qB("count", "0");
                this.Context.Pc();
            }
        }
        private QueryResponseReader RunPage(ConfigSource context) {
            QueryResponseReader reader = new QueryResponseReader();
            this.ExecuteSync(reader, context, this.Record, this);
            return reader;
        }
        /// <summary>
        /// Registers the next page only when the reader reports more results and the page came back
        /// full. It stops once offset plus pageSize reaches maxRows plus limit; for example,
        /// maxRows 2000, limit 0, page 1000 and offset 1000 give 2000, so no page follows.
        /// </summary>
        private void SetNextPage(ConfigSource context, QueryResponseReader reader, int pageSize, int offset, int limit, string sql) {
            PageProvider pageProvider = (PageProvider) context.nB("pageprovider");
            if (!reader.IsComplete() || reader.GetRowCount() != pageSize) {
                return;
            }
            if (this.maxRows != 0 && offset + pageSize >= this.maxRows + limit) {
                return;
            }
            // The next offset is the page reader's index plus the rows it returned, and the flag
            // is set to true so that the next page can continue the chain.
            pageProvider.WS(QueryHelpers.BuildEvdefenRow(sql, reader.GetIndex() + reader.GetRowCount(), true));
        }
        /// <summary>
        /// Puts the SQL into the request body at "/json/q", sets the paged URL and returns the SQL
        /// unchanged for the continuation token.
        /// </summary>
        private string PrepareQuery(string sql, int pageSize, int offset) {
            string body = new WE("/json/q", sql, NodeKinds<KindTag>.O, false).ToString();
            QueryHelpers.ConfigureRequest(this.Record, (Connection) this.Connection, body);
            this.Record.qB("url", QueryHelpers.BuildSuiteQlUrl(this.Connection.DD(ProviderConstants2.AccountIdSetting), pageSize, offset));
            return sql;
        }
        /// <summary>
        /// Only for non-aggregate queries on transaction or transactionLine with a known key
        /// column: the key is appended to statement.vW() unless an entry there already has its
        /// name.
        /// </summary>
        private void AddOrderByColumn(SqlParser query, string tableName, Formula keyColumn) {
            if (this.HasAggregateSelect()) {
                return;
            }
            if (keyColumn == null) {
                return;
            }
            if (!StringUtil.yW(tableName, "transactionLine") && !StringUtil.yW(tableName, "transaction")) {
                return;
            }
            ColumnReference column = new ColumnReference(keyColumn.A());
            dZu orderItem = new dZu(column, default(dVq), true, false);
            kYt statement = query.f();
            bool found = false;
            for (int i = 0; i < statement.vW().H(); i++) {
                if (StringUtil.yW(statement.vW().C(i).d(), keyColumn.A())) {
                    found = true;
                }
            }
            if (!found) {
                statement.vW().Add(orderItem);
            }
        }
        /// <summary>
        /// True when any selected FunctionCall has an A() found in the aggregate list.
        /// </summary>
        private bool HasAggregateSelect() {
            ExpressionList<Formula> selected = this.Query.K().tt();
            string[] aggregates = new string[7];
            aggregates[0] = "COUNT";
            aggregates[1] = "AVG";
            aggregates[2] = "MAX";
            aggregates[3] = "MIN";
            aggregates[4] = "SUM";
            aggregates[5] = "COUNT_WILDCARD";
            aggregates[6] = "MEDIAN";
            ColumnEnumerator<Formula> enumerator = selected.K();
            try {
                while (enumerator.MoveNext()) {
                    Formula item = enumerator.Current;
                    if (item is FunctionCall && StringUtil.XF(aggregates, item.A(), true)) {
                        return true;
                    }
                }
            } finally {
                if (enumerator != null) {
                    ((IDisposable) enumerator).Dispose();
                }
            }
            return false;
        }
        /// <summary>
        /// Counts down from maximum to 2 and returns the first exact divisor; with none, maximum
        /// comes back unchanged.
        /// </summary>
        private int LargestDivisorAtMost(int value, int maximum) {
            for (int divisor = maximum; divisor >= 2; divisor--) {
                if ((value % divisor) == 0) {
                    return divisor;
                }
            }
            return maximum;
        }
        protected override void OnInitialize(ConfigSource context) {
            return;
        }
        /// <summary>
        /// Once rowsWritten reaches a nonzero maxRows, every further row is dropped.
        /// </summary>
        public virtual void HandleRecord(SearchRow row) {
            if (this.maxRows != 0 && this.rowsWritten >= this.maxRows) {
                return;
            }
            this.Context.Pj().Fq(true);
            this.Context.Pj().Fc(row.Pn());
            this.Context.Pj().Fg(row.PF());
            this.Context.Pc();
            this.rowsWritten++;
            return;
        }
        private int rowsWritten;
        private int maxRows;
        private OffsetExceptionMarker offsetExceptionMarker;
        public SuiteQlQuery() {
            this.rowsWritten = 0;
            this.maxRows = 0;
            this.offsetExceptionMarker = null;
            return;
        }
    }
}
