using System;

namespace App.Keyed {
    /// <summary>
    /// The results for a single query.
    /// </summary>
    internal class PagedReader
    {
    /// <summary>
    /// The provider that runs the command.
    /// </summary>

    private DataProvider provider; 

    /// <summary>
    /// The query which produced this result set.
    /// </summary>
    private Statement2 statement;

    private ParameterList<Parameter> parameters;
    private Object context;
    private ConnectionDictionary properties;
    private int commandType;

    private RowHandler rowHandler;

    /// <summary>
    /// The offset.
    /// </summary>
    private long offset;

    /// <summary>
    /// The command result. 
    /// </summary>
    private ColumnSet columns;

    /// <summary>
    /// The result rows.
    /// </summary>
    private ParameterList<FilterItem> rows;

    /// <summary>
    /// true iff this is a schema query.
    /// </summary>
    private bool isSchemaQuery;

    /// <summary>
    /// The record source for this query.
    /// </summary>
    private RecordSource source;

    internal sealed class RowHandler : IRowHandler {
    private PagedReader reader;

    public RowHandler(PagedReader owner) {
        reader = owner;
    }

    public void OnRowReceived(PageInfo page, RowContext row) {
        reader.HandleRow(row);
    }
}

    /// <summary>
    /// Creates the results of a single query.
    /// </summary>
    public PagedReader(DataProvider provider, Statement2 statement, ParameterList<Parameter> parameters, Object context, ConnectionDictionary properties, int commandType) {
        this.provider = provider;
        this.statement = statement;
        this.parameters = parameters;
        this.context = context;
        this.properties = properties;
        this.commandType = commandType;
        // The row handler is only created for command type 0 or 4; any other command type leaves
        // it null, so no further pages are fetched for it.
        bool s = commandType != 0 && !(commandType == 4);
        if (!s) {
            this.rowHandler = new PagedReader.RowHandler(this);
        } else {
            this.rowHandler = null;
        }
        columns = null;
        rows = null;
        isSchemaQuery = !StringSplitter.lt(ConnectorRegistry.Settings.b(SettingKey.SchemaQuery));
        source = null;
        this.continuationToken = null;
        lease = null;
        evaluated = false;
    }

    /// <summary>
    /// Creates a query results for a schema query.
    /// </summary>
    public PagedReader(ParameterList<FilterItem> resultRows) {
        provider = null;
        statement = null;
        parameters = null;
        context = null;
        properties = null;
        commandType = 0;
        columns = null;
        rows = resultRows;
        isSchemaQuery = false;
        source = null;
        this.continuationToken = null;
        this.rowHandler = null;
        lease = null;
        evaluated = true;
    }

    /// <summary>
    /// Gets the command.
    /// </summary>
    public Statement2 GetCommand() {
        Statement2 c = statement;
        return c;
    }

    /// <summary>
    /// Gets the continuation token of this page.
    /// </summary>
    public String GetContinuationToken() {
        string c = this.continuationToken;
                return c;
            }

    /// <summary>
    /// Gets the offset.
    /// </summary>
    public long GetOffset() {
        long c = offset;
                return c;
            }

    /// <summary>
    /// Gets the results in the form of rows.
    /// </summary>
    public ParameterList<FilterItem> GetRows() {
        Evaluate();
        ParameterList<FilterItem> c = rows;
                return c;
            }

    /// <summary>
    /// Gets the number of results in this result set.
    /// </summary>
    public int GetRowCount() {
        Evaluate();
        int c;
        // Rows stay null only if evaluation threw before creating the list; that reads as zero
        // rows.
        bool f = rows == null;
        if (!f) {
            c = rows.O();
        } else {
            c = 0;
        }
                return c;
            }

    /// <summary>
    /// Gets the next result set (if any).
    /// </summary>
    public PagedReader GetNext() {
        PagedReader c = next;
                return c;
            }

    /// <summary>
    /// Sets the offset.
    /// </summary>
    internal void SetOffset(long value) {
        offset = value;
    }

    /// <summary>
    /// Sets the associated record source.
    /// </summary>
    internal void SetSource(RecordSource value) {
        source = value;
    }

    /// <summary>
    /// Gets the remote next result callback.
    /// </summary>
    internal IRowHandler GetRowSink() {
        IRowHandler c = rowHandler;
                return c;
            }

    /**
     * Forces lazy evaluation.
     */
    private void Evaluate() {
        bool q = !evaluated;
        if (!q) {
            return;
        }
        // Set before reading so the source is consumed at most once, even if a later step throws.
        evaluated = true;

        // Make sure we have a connection context.
        ConnectionContext connection = null;
        q = statement.E().b() == null;
        if (!q) {
            connection = statement.E().b().Ud();
        } else if (statement.j() == 4) {
            connection = new ConnectionContext(statement.E().E());
        }
        q = !(connection == null);
        if (!q) {
            // Falls back to a placeholder context so a table name can still be derived when the
            // statement carries none.
            connection = new ConnectionContext("DUMMY");
        }

        ParameterList<FilterItem> schemaRows = new ParameterList<FilterItem>();
        rows = new ParameterList<FilterItem>();

        bool inSchema = isSchemaQuery;
        String tableName = null;
            // Reads until the source reports end or no row is available; source must be set
            // through SetSource before the first GetRows or GetRowCount, or this throws.
            while (!source.u() && source.X(-1)) {
                FilterItem row = source.W();

                // A row counts as schema only while still in the schema section and it carries an
                // "@isschema" value; the first such row supplies the table name.
                q = !inSchema || row.KQ("@isschema") == null;
                if (!q) {
                    if (tableName == null) {
                        tableName = row.KQ("TableName");
                    }
                    schemaRows.Add(row);
                } else {
                    // The first data row that follows at least one schema row ends the schema
                    // section, so later rows with "@isschema" are kept as data.
                    q = !inSchema || !(schemaRows.O() > 0);
                    if (!q) {
                        inSchema = false;
                    }
                    rows.Add(row);
                }
            }

            // When no schema row gave a table name, the connection's name is used instead.
            q = !StringSplitter.lt(tableName);
            if (!q) {
                tableName = connection.l();
            }

            columns = BuildColumns(provider.GB(), tableName, schemaRows);
            }

    private void HandleRow(RowContext row) {
        // Only one follow-up page is ever requested per reader, and a null row is ignored.
        bool f = next != null || row == null;
        if (!f) {
            string token = row.D("rows@next");
            // An empty token, or one equal to the token that produced this page, stops paging;
            // this prevents re-requesting the same page forever.
            f = token == null || token.Equals("") || continuationToken != null && token.Equals(continuationToken);
            if (!f) {
                FetchNext(token);
            }
        }
    }

    private void FetchNext(String token) {
        try {
            bool f = lease == null;
            if (!f) {
                lease.GZ();
            }
            // The original properties are copied so adding "rows@next" does not change this page's
            // settings.
            ConnectionDictionary nextProperties = CopyProperties(properties);
            nextProperties.h("rows@next", token);

            next = provider.L(statement, parameters, 0, context, nextProperties, commandType, FetchMode.NextPage);
            // The new page remembers its token so its own handler can detect a repeated token.
            next.continuationToken = token;
        } catch (Exception ex) {
            Trace("Error: " + StringSplitter.vP(ex), 0);
            // Any failure while fetching the next page is traced and rethrown as a
            // ConnectorException.
            throw new ConnectorException("", ExceptionFormatter.u(ex));
        }
    }


    /// <summary>
    /// Display a trace message, if in trace mode.
    /// </summary>
    /// <param name="message"> The trace message. </param>
    /// <param name="level"> The trace level. </param>
    private void Trace(String message, int level) {
        ConnectionSettings settings = provider.GB();
        bool i = !(settings is ConnectionInfo);
        if (!i) {
            ((ConnectionInfo)settings).Nt(message, level);
        }
    }

    private static ColumnSet BuildColumns(ConnectionSettings settings, String tableName, ParameterList<FilterItem> schemaRows) {
        // Without schema rows the column set is empty rather than null.
        bool z = schemaRows == null || !(schemaRows.O() > 0);
        if (!z) {
            BaseDataSource dataSource = new BaseDataSource(null);
            dataSource.GS(settings);
            ColumnInfo[] found = dataSource.h(tableName, schemaRows, false);
            ColumnInfo[] result = new ColumnInfo[found.Length];
            for (int s = 0; s < found.Length; s++) {
                ColumnInfo t = found[s];
                // Schema rows and found columns are matched by position, so found must not be
                // longer than schemaRows; a missing "BaseColumnName" falls back to the column's
                // own name.
                String baseName = schemaRows.Ma(s).KQ("BaseColumnName");
                if (baseName == null) {
                    baseName = t.j();
                }
                result[s] = new ColumnInfo(s, t.F(), t.X(), baseName, t.l(), t);
            }

            ColumnSet w = new ColumnSet(result);
            return w;
        } else {
            ColumnSet u = new ColumnSet(new ColumnInfo[0]);
            return u;
        }
    }

    /**
         * Copies the properties for fetching the next page.
         */
    private static ConnectionDictionary CopyProperties(ConnectionDictionary original) {
        // A null original yields an empty dictionary, so the next-page request still gets the
        // token.
        bool q = !(original == null);
        if (!q) {
            ConnectionDictionary l = new ConnectionDictionary();
            return l;
        } else {
            ConnectionDictionary copy = new ConnectionDictionary();
            KeyCursor cursor = original.T();
            while (cursor.dG()) {
                object key = cursor.dy();
                copy.h(key, original.X(key));
            }
            ConnectionDictionary v = copy;
            return v;
        }
    }

    private string continuationToken;
    private ConnectionLease lease;
    private PagedReader next;
    private bool evaluated;

    }
}
