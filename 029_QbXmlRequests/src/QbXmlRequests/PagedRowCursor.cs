/*
 * Buffers the rows of one paged query response and links it to the page that follows. A cursor
 * built from an executor, a command and options reads its response stream lazily, the first time
 * rows or a row count are requested. Leading rows marked "@isschema" are split off as schema rows
 * and turned into column descriptors. In modes 0 and 4 a nested observer forwards each incoming
 * row, and a new "rows@next" token makes the cursor run the same command again with that token to
 * build the next page. SetReader must be called before rows are read.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Resources;
using System.IO.Compression;
using System.Media;
namespace QbXmlRequests {
    using Math = System.Math;
    using Char = System.Char;
    using Type = System.Type;
    using UInt64 = System.UInt64;
    using UInt16 = System.UInt16;

    internal class PagedRowCursor {
        private RequestExecutor executor;
        private RequestCommand command;
        private StringSet<CommandParameter> parameters;
        private object state;
        private ListReference options;
        private int mode;
        private PageObserver observer;
        private long offset;
        private ColumnCollection columns;
        private StringSet<ResponseData> rows;
        private bool includeSchema;
        private ResponseStream reader;
        private string nextToken;
        private PendingRequest pendingRequest;
        private PagedRowCursor nextPage;
        private bool loaded;

        /// <summary>
        /// Only modes 0 and 4 get an observer, so in any other mode GetObserver returns null and no
        /// next page is ever fetched. Schema rows are sorted out only when the configured
        /// IncludeSchema value is not empty.
        /// </summary>
        public PagedRowCursor(RequestExecutor executor, RequestCommand command, StringSet<CommandParameter> parameters, object state, ListReference options, int mode) { this.executor = executor; this.command = command; this.parameters = parameters; this.state = state; this.options = options; this.mode = mode; switch( mode) {
                case 0:
                case 4: this.observer = new PageObserver(this); break;
            default: this.observer = null; break; }
            columns = null; rows = null;
            this.includeSchema = ! FlagHelper.IsEmpty(ProviderConfiguration.Current.GetValue(ConnectionProperty.IncludeSchema));
            reader = null; this.nextToken = null;
            pendingRequest = null;
            loaded = false;
        }

        /// <summary>
        /// Wraps rows already in memory and marks them loaded, so Load returns at once and never
        /// touches the null reader or command.
        /// </summary>
        public PagedRowCursor(StringSet < ResponseData > rows) {
            executor = null; command = null; parameters = null; state = null; options = null; mode = 0;
            columns = null; this.rows = rows; this.includeSchema = false; reader = null; this.nextToken = null;
            this.observer = null; pendingRequest = null; loaded = true;
        }

        public RequestCommand GetCommand() {
            RequestCommand result = command;
            return result;
        }

        public string GetNextToken() {
            return this.nextToken;
        }

        public long GetOffset() {
            long result = this.offset;
            return result;
        }

        public StringSet < ResponseData > GetRows() {
            Load();
            StringSet < ResponseData > result = rows;
            return result;
        }

        public int GetRowCount() {
            Load();
            if (rows != null) {
                return rows.Count();
            } else {
                return 0;
            }

        }

        public PagedRowCursor GetNextPage() {
            return this.nextPage;
        }

        internal void SetOffset(long value) {
            this.offset = value;
        }

        internal void SetReader(ResponseStream value) {
            reader = value;
        }

        internal IPageObserver GetObserver() {
            IPageObserver result = this.observer;
            return result;
        }

        private void Load() {
            if (loaded) {
                return;
            }
            // The flag is set before the stream is read, so a later call does not read again even
            // if this one throws part way.
            loaded = true;
            TableIdentifier table = null;
            // The table comes from the statement's table reference, or from its raw table text for
            // command type 4, with "DUMMY" as a last resort. It only supplies the name when no
            // schema row gives a TableName.
            if (command.GetStatement().GetTableReference() != null) {
                table = command.GetStatement().GetTableReference().ToIdentifier();
            } else
            if (command.GetCommandType() == 4) {
                table = new TableIdentifier(command.GetStatement().GetTableText());
            }

            if (table == null) {
                table = new TableIdentifier("DUMMY");
            }

            StringSet < ResponseData > schemaRows = new StringSet < ResponseData > ();
            rows = new StringSet < ResponseData > ();
            bool schemaPending = this.includeSchema;
            string tableName = null;
            while (!reader.IsEnd() && reader.Read(-1)) {
                ResponseData row = reader.GetCurrent();
                // The first schema row that carries a TableName decides the name; every schema row
                // is kept for BuildColumns.
                if (schemaPending && row.GetValue("@isschema") != null) {
                    if (tableName == null) {
                        tableName = row.GetValue("TableName");
                    }

                    schemaRows.Add(row);
                    continue;
                }

                // Schema detection ends at the first data row that follows at least one schema
                // row. Rows S,S,D,S give two schema rows and data D,S, but rows D,S leave
                // detection on, so that S counts as schema.
                if (schemaPending && schemaRows.Count() > 0) {
                    schemaPending = false;
                }

                rows.Add(row);
            }
            if (FlagHelper.IsEmpty(tableName)) {
                tableName = table.GetName();
            }

            columns = BuildColumns(executor.GetSettings(), tableName, schemaRows);
            return ;
        }

        /// <summary>
        /// Does nothing once a next page exists. It also ignores an empty token and this page's own
        /// token, which would only fetch this page again.
        /// </summary>
        private void OnRowReceived(ResponseRow row) {
            if (this.nextPage != null || row == null) {
                return;
            }

            string token = row.GetValue("rows@next");
            if (token == null || token.Equals("") || this.nextToken != null && token.Equals(this.nextToken)) {
                return;
            }

            FetchNextPage(token);
            return ;
        }

        /// <summary>
        /// Options are copied so the token is set on the new request without changing this page's
        /// option list. The new page records the token that produced it, so its own observer will
        /// not follow that token a second time.
        /// </summary>
        private void FetchNextPage(string token) {
            try {
                if (pendingRequest != null) {
                    pendingRequest.Abort();
                }
                ListReference nextOptions = CopyOptions(options);
                nextOptions.Set("rows@next", token);
                this.nextPage = executor.ExecuteRequest(command, parameters, 0, state, nextOptions, mode, RequestMode.NextPage);
                this.nextPage.nextToken = token;
            } catch (Exception ex) {
                // The failure is logged at level 0 and then raised again as a ProviderException
                // with a formatted message.
                Log("Error: " + FlagHelper.GetMessage(ex), 0);
                throw new ProviderException("", ErrorMessageFormatter.Format(ex));
            }

            return ;
        }

        private void Log(string message, int level) {
            IConnectionSettings settings = executor.GetSettings();
            // The message is dropped unless the settings are a ConnectionSettings instance.
            if (settings is ConnectionSettings) {
                ((ConnectionSettings) settings).Log(message, level);
            }

            return ;
        }

        /// <summary>
        /// Pairs column i with schema row i: the descriptor gets ordinal i, and the row's
        /// BaseColumnName is used when present, otherwise the reader's own value. With no schema
        /// rows the result is an empty collection, not null.
        /// </summary>
        private static ColumnCollection BuildColumns(IConnectionSettings settings, string tableName, StringSet < ResponseData > schemaRows) {
            ColumnCollection result;
            if (schemaRows != null && schemaRows.Count() > 0) {
                SchemaReader schemaReader = new SchemaReader(null);
                schemaReader.SetSettings(settings);
                ColumnDescriptor[] source = schemaReader.ReadColumns(tableName, schemaRows, false);
                ColumnDescriptor[] descriptors = new ColumnDescriptor[source.Length];
                int i;
                for (i = 0; i < source.Length; i += 1) {
                    ColumnDescriptor column = source[i];
                    string baseColumnName = schemaRows.Get(i).GetValue("BaseColumnName");
                    if (baseColumnName == null) {
                        baseColumnName = column.GetBaseColumnName();
                    }

                    descriptors[i] = new ColumnDescriptor(i, column.GetName(), column.GetDataType(), baseColumnName, column.GetSize(), column);
                }

                result = new ColumnCollection(descriptors);
            } else {
                result = new ColumnCollection(new ColumnDescriptor[0]);
            }

            return result;
        }

        /// <summary>
        /// A null source gives an empty list; otherwise every key and its value are set into a new
        /// list.
        /// </summary>
        private static ListReference CopyOptions(ListReference source) {
            ListReference result;
            if (source == null) {
                result = new ListReference();
            } else {
                ListReference copy = new ListReference();
                IConnectionCursor keys;
                for (keys = source.GetKeys(); keys.MoveNext(); ) {
                    object key = keys.GetKey();
                    copy.Set(key, source.Get(key));
                }

                result = copy;
            }

            return result;
        }

        /// <summary>
        /// Adapter that hands each loaded row to the owner's private OnRowReceived; the response
        /// source argument is not used.
        /// </summary>
        internal sealed class PageObserver : IPageObserver {
            private PagedRowCursor owner;

            public PageObserver(PagedRowCursor owner) {
                this.owner = owner;
            }

            public void OnPageLoaded(ResponseSource source, ResponseRow row) {
                owner.OnRowReceived(row);
                return ;
            }
        }
    }
}
