/*
 * Wraps one ADO.NET connection, the current command, its queued parameters, an optional
 * transaction and the latest reader, so callers follow a fixed cycle: Open, then PrepareCommand,
 * PrepareStoredProcedure or SetCommand, then AddParameter, then ExecuteReader or ExecuteNonQuery,
 * then Read and GetValue or GetRowsAffected. Each prepare step first resets the previous command,
 * which closes the reader and clears queued parameters, and it needs Open to have run. Execute
 * turns queued QueryParameter values into provider-typed DbParameters named with the dialect
 * prefix, and binds the transaction started by SetAutoCommit(false). The remaining methods ask the
 * chosen DataProvider2 for SQL text: quoted and qualified names, column type declarations and
 * rename-table statements.
 */
using System;
using System.Data;
using System.Data.Common;

namespace DataProvider
{
    /// <remarks>数据库访问层，提供该包下增删改数据表的一级接口实现。</remarks>
    internal class CacheAdapter
    {
        /// <summary>
        /// Shorthand DbType values for AddParameter; SqlHelper.InsertRow, for instance, passes
        /// DbTypeString for every value.
        /// </summary>
        public static DbType DbTypeString = DbType.String;
        public static DbType DbTypeInt32 = DbType.Int32;
        public static DbType DbTypeDouble = DbType.Double;
        public static DbType DbTypeInt64 = DbType.Int64;
        public static DbType DbTypeDateTime = DbType.DateTime;
        public static DbType DbTypeDecimal = DbType.Decimal;
        public static DbType DbTypeTime = DbType.Time;

        private DbConnection connection = null;
        private DbDataReader reader = null;
        /// <summary>
        /// -1 means no non-query has run since the last reset or reader execution; GetRowsAffected
        /// returns it unchanged.
        /// </summary>
        private int rowsAffected = -1;
        private DbCommand command = null;
        private CacheOptions options = null;

        /// <summary>
        /// Chosen once in the constructor; every connection, type name, quoting rule and value
        /// conversion comes from it.
        /// </summary>
        private DataProvider2 provider = null;
        private string connectionString = null;
        private string schema = null;

        /// <summary>
        /// Keeps the argument exactly as given, even null or empty, before the constructor
        /// substitutes a default name.
        /// </summary>
        private string providerName = null;
        /// <summary>
        /// Used only by ExecuteReader and put back to Default by every prepare, so
        /// SetCommandBehavior must be called after preparing.
        /// </summary>
        private CommandBehavior commandBehavior;
        /// <summary>
        /// Filled in call order by AddParameter; emptied by ResetCommand and after a successful
        /// Execute.
        /// </summary>
        private ItemList<QueryParameter> parameters = new ItemList<QueryParameter>();
        /// <summary>
        /// True when the command came from SetCommand; ResetCommand then does not dispose it.
        /// </summary>
        private Boolean externalCommand = false;
        /// <summary>
        /// Non-null only between SetAutoCommit(false) and CommitTransaction or RollbackTransaction;
        /// Execute attaches it to every command run in that span.
        /// </summary>
        private DbTransaction transaction = null;

        /// <summary>
        /// Shorthand that selects the CacheDbType.Sqlite kind and no schema.
        /// </summary>
        public CacheAdapter(string b, string e, CacheOptions g) : this(b, e, CacheDbType.Sqlite, g)
        {
        }

        public CacheAdapter(string b, string e, CacheDbType g, CacheOptions t) : this(b, e, g, t, null)
        {
        }

        /// <summary>
        /// A null connection string throws at once; a provider is looked up by name and, if none
        /// matches, taken by kind g. No connection is opened here; Open must be called before any
        /// command.
        /// </summary>
        public CacheAdapter(string b, string e, CacheDbType g, CacheOptions t, string w)
        {
            if (e == null)
            {
                throw new InvalidOperationException(CacheErrors.T("Connection string cannot be null."));
            }

            connectionString = e;

            providerName = b;

            // A null or empty provider name is replaced by the Sqlite client connection class name
            // before the lookup.
            if (b == null || b.Length <= 0)
            {
                b = "Community.CsharpSqlite.SQLiteClient.SqliteConnection";
            }

            provider = DataProvider2.GetProviderByName(b);

            // Fallback path: the provider for kind g is used, and the name argument is then handed
            // to its SetConnectionString.
            if (provider == null)
            {
                provider = DataProvider2.GetProviderByKind(g);
                provider.SetConnectionString(b);
            }

            options = t;

            // When non-null, the schema is put in front of names by QuoteColumnName and, for
            // OracleDialect2, in BuildEqualityCondition.
            this.schema = w;
        }

        public string GetConnectionString()
        {
            return connectionString;
        }

        /// <remarks> Return a boolean value indicates whether the connection is
        /// closed.
        /// </remarks>
        /// <returns>即数据库连接是否关闭，true为关闭</returns>
        public Boolean IsClosed()
        {
            // A null connection counts as closed, so this is true before the first Open and after
            // Dispose.
            if (connection == null || connection.State == ConnectionState.Closed)
            {
                return true;
            }

            return false;
        }

        /// <remarks>
        /// Open the connection, if Method "IsClosed" return false (that is,
        /// the connection is already open), the program directly returns. If you
        /// want to reopen or create a new connection, explicitly call method
        /// "Dispose" first.
        /// </remarks>
        public void Open()
        {
            if (!IsClosed())
            {
                return;
            }

            connection = provider.CreateConnection2(connectionString);

            // The provider may hand back a connection that is already open, so Open is called only
            // on a closed one.
            if (connection.State == ConnectionState.Closed)
            {
                connection.Open();
            }

            // Must follow the open, because its setting statements run through PrepareCommand,
            // which needs the connection.
            CustomizeConnection();
        }

        /// <summary>
        /// Customize each type of database.
        /// </summary>
        private void CustomizeConnection()
        {
            if (provider != null)
            {
                if (provider is PostgresDialect)
                {
                    // Any failing setting is swallowed so that Open still succeeds.
                    try
                    {
                        ExecuteSetting("PRAGMA journal_mode = OFF;");
                        ExecuteSetting("PRAGMA synchronous = OFF;");
                        ExecuteSetting("PRAGMA auto_vacuum = 1;");
                        ExecuteSetting("PRAGMA count_changes = 0;");
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Use OleDbType.Date for date-time parameters when the Jet OLE DB
        /// provider is used.
        /// </summary>
        public static void SetParameterDbType(DataProvider2 b, DbParameter e)
        {
            // Called by Execute after DbType has been set, so only DateTime parameters under
            // JetOleDbProvider are changed.
            if (e.DbType == DbType.DateTime && b is JetOleDbProvider)
            {
                (e as System.Data.OleDb.OleDbParameter).OleDbType = System.Data.OleDb.OleDbType.Date;
            }
        }

        private void ExecuteSetting(string b)
        {
            // Goes through the normal prepare path, so any command and parameters prepared before
            // Open are discarded.
            PrepareCommand(b, false);
            ExecuteNonQuery();
        }

        /// <remarks>
        /// If autoCommit is true, then every statement is automatically
        /// committed, otherwise, it is to be committed by explicitly calling
        /// CommitTransaction.
        /// </remarks>
        public void SetAutoCommit(Boolean b)
        {
            // Passing true does nothing: an open transaction stays open until CommitTransaction or
            // RollbackTransaction ends it.
            if (!b)
            {
                BeginTransaction();
            }
        }

        /// <remarks>Commit explicitly.</remarks>
        public void CommitTransaction()
        {
            // The reader is closed before committing; clearing the field afterwards stops Execute
            // from attaching the finished transaction.
            CloseReader();

            if (transaction != null)
            {
                transaction.Commit();
                transaction = null;
            }
        }

        public void RollbackTransaction()
        {
            CloseReader();

            if (transaction != null)
            {
                transaction.Rollback();
                transaction = null;
            }
        }

        private void BeginTransaction()
        {
            // Only checks that Open has run; the transaction is created on the current connection.
            EnsureConnectionOpen();

            transaction = connection.BeginTransaction();
        }

        public void SetCommandBehavior(CommandBehavior b)
        {
            commandBehavior = b;
        }

        /// <remarks>
        ///     Clear resource in statements and connection.
        /// </remarks>
        public void Dispose()
        {
            // Each resource is released in its own try block, so a failure in one does not leave
            // the later ones held; afterwards IsClosed is true and Open builds a new connection.
            CloseReader();

            try
            {
                if (command != null)
                {
                    command.Dispose();
                    command = null;
                }
            }
            catch (Exception b)
            {
            }

            try
            {
                if (connection != null)
                {
                    connection.Close();
                    connection.Dispose();
                    connection = null;
                }
            }
            catch (Exception b)
            {
            }

            try
            {
                if (transaction != null)
                {
                    transaction.Dispose();
                    transaction = null;
                }
            }
            catch (Exception b)
            {
            }
        }

        /// <summary>Clear the resources tied to (used by) the last SQL executed.</summary>
        /// <exception cref="InvalidOperationException">
        /// Thrown if the connection isn't open.
        /// </exception>
        private void ResetCommand()
        {
            // Throws before anything is cleared when Open has not run.
            EnsureConnectionOpen();
            CloseReader();

            parameters.Clear();
            rowsAffected = -1;
            commandBehavior = CommandBehavior.Default;

            // Commands supplied through SetCommand stay owned by the caller and are not disposed
            // here; the field itself is replaced by the caller right after.
            if (command != null && !externalCommand)
            {
                try
                {
                    command.Dispose();
                }
                catch (Exception b)
                {
                }
            }
        }

        public void PrepareCommand(string b, Boolean e)
        {
            ResetCommand();

            // A fresh command, created on the connection, replaces the one just reset.
            command = CreateCommand(b, e);
            externalCommand = false;
        }

        public void PrepareStoredProcedure(string b)
        {
            ResetCommand();

            command = CreateCommand(b, false);
            // The procedure name becomes the command text; parameters are still bound in queue
            // order by Execute.
            command.CommandType = CommandType.StoredProcedure;

            externalCommand = false;
        }

        /// <summary>
        /// The supplied command is not disposed by later resets, but Dispose does dispose it.
        /// </summary>
        public void SetCommand(DbCommand b)
        {
            ResetCommand();

            command = b;
            externalCommand = true;
        }

        public DbCommand CreateCommand(string b, Boolean e)
        {
            DbCommand g = null;
            g = connection.CreateCommand();
            // The timeout comes from the options; the transaction is not set here, Execute
            // attaches it.
            g.CommandTimeout = options.i;
            g.CommandText = b;

            return g;
        }

        /// <summary>
        /// Every time before executing, we need to reset this.
        /// </summary>
        public void CloseReader()
        {
            // The field is nulled even when Close throws, so EnsureReader fails until the next
            // ExecuteReader.
            try
            {
                if (reader != null)
                {
                    reader.Close();
                }
            }
            catch (Exception b)
            {
            }
            finally
            {
                reader = null;
            }
        }

        public void ExecuteNonQuery()
        {
            Execute(false);
        }

        public void ExecuteReader()
        {
            Execute(true);
        }

        public void AddParameter(DbType b, object e)
        {
            // The value is converted at once by QueryParameter to match the type; the parameter is
            // unnamed, so Execute gives it a positional name.
            parameters.Add(new QueryParameter(b, e));
        }

        public void AddParameterItem(QueryParameter b)
        {
            parameters.Add(b);
        }

        public IDataReader GetDataReader()
        {
            // Throws when the last execution was a non-query or the reader has been closed.
            EnsureReader();

            return reader;
        }

        /// <summary>
        /// b selects ExecuteReader (true) or ExecuteNonQuery (false); the queued parameters are
        /// rebuilt on the command on every call.
        /// </summary>
        private void Execute(Boolean b)
        {
            if (command == null)
            {
                throw new InvalidOperationException(CacheErrors.T("No prepared statement to execute."));
            }

            string e = GetParameterPrefix();

            // Clearing first keeps a reused or external command from carrying parameters from an
            // earlier run.
            command.Parameters.Clear();

            if (transaction != null)
            {
                command.Transaction = transaction;
            }

            CloseReader();

            rowsAffected = -1;

            int g = 0;

            // Unnamed parameters are numbered only among themselves: with prefix ':' and the queue
            // unnamed, named "id", unnamed, the names are ":p0", ":id", ":p1".
            for (int t = 0; t < parameters.G(); t++)
            {
                QueryParameter w = parameters.iJ(t);

                // The provider may map the type to another DbType; the mapped type drives both the
                // value conversion and the parameter's DbType.
                DbType x = provider.MapDbType(w.GetDbType());

                object y = w.GetValue();

                if (y is DateFormatter)
                {
                    // DateFormatter values are replaced by the result of their tf() before the
                    // provider converts them.
                    y = ((DateFormatter)y).tf();
                }

                object ae = provider.ConvertParameterValue(y, x);

                DbParameter af = command.CreateParameter();

                if (w.HasParameterName())
                {
                    af.ParameterName = e + w.GetParameterName();
                }
                else
                {
                    af.ParameterName = e + "p" + g++;
                }

                af.DbType = x;

                SetParameterDbType(provider, af);

                // A null value after conversion is sent as DBNull.Value, which ADO.NET uses for
                // SQL NULL.
                af.Value = ae == null ? DBNull.Value : ae;

                command.Parameters.Add(af);
            }

            try
            {
                if (b)
                {
                    reader = command.ExecuteReader(commandBehavior);
                }
                else
                {
                    rowsAffected = command.ExecuteNonQuery();
                }
            }
            catch (Exception ai)
            {
                // Any provider error is rethrown as a plain Exception with the text from
                // GetErrorMessage; the queued parameters are not cleared on this path.
                throw new Exception(GetErrorMessage(ai));
            }

            // Cleared only after success, so executing the same command again without new
            // AddParameter calls binds no parameters.
            parameters.Clear();
        }

        private string GetErrorMessage(Exception b)
        {
            // The fixed texts apply only when the exception message is empty; every other case
            // uses NameUtil.Ag.
            if (string.IsNullOrEmpty(b.Message))
            {
                if (b is DatabaseLockedException)
                {
                    return "The database file is locked.";
                }

                if (b is CodedLabelSet)
                {
                    return "Internal execution error occurred. Please check your log file.";
                }
            }

            return NameUtil.Ag(b);
        }

        /// <summary>Get the current provider.</summary>
        /// <returns></returns>
        internal DataProvider2 GetProvider()
        {
            return provider;
        }

        public Boolean Read()
        {
            EnsureReader();
            // Advances the current reader; throws if no reader is available.
            return reader.Read();
        }

        public int GetRowsAffected()
        {
            return rowsAffected;
        }

        public object GetValue(int b)
        {
            EnsureReader();
            return reader.GetValue(b);
        }

        public string GetQuotedName(string b)
        {
            return FormatName(b, true);
        }

        public string FormatName(string b, Boolean e)
        {
            if (e)
            {
                // With quoting requested the dialect's own quoting is used and no case folding
                // happens.
                return provider.GetDialect().v(b);
            }

            if (provider.SupportsReturningId())
            {
                b = b.ToUpper();
            }

            // Lower-casing runs after upper-casing, so a provider supporting both ends with lower
            // case; if the dialect format were "\"{0}\"" and only SupportsLimit held, "Orders"
            // would give "\"orders\"".
            if (provider.SupportsLimit())
            {
                b = b.ToLower();
            }

            return string.Format(provider.GetDialect().f(), b);
        }

        public string GetColumnName(CommandText b)
        {
            return provider.FormatStatement(b);
        }

        public string GetTypeDeclaration(string b, int e)
        {
            // Passes 6 as the scale that reaches GetDecimalTypeName for decimal columns.
            return BuildTypeDeclaration(false, b, e, 6);
        }

        public string GetTypeDeclarationNullable(bool b, string e, int g)
        {
            return BuildTypeDeclaration(b, e, g, 6);
        }

        /// <summary>
        /// Maps the type code e to a provider type name; t and w reach only the decimal case, and
        /// code 5 picks DateTypeName or GetDateTypeDisplay by options.A.
        /// </summary>
        public string GetNativeType(Boolean b, int e, int g, int t, int w)
        {
            int x = GetCharacterSizeFactor();
            string y;

            switch (e)
            {
                case 2:
                    y = provider.SmallIntTypeName();
                    break;

                case 3:
                    y = provider.BitTypeName();
                    break;

                case 11:
                    y = provider.IntegerTypeName();
                    break;

                case 12:
                    y = provider.BigIntTypeName();
                    break;

                case 8:
                case 15:
                    y = provider.DoubleTypeName();
                    break;

                case 7:
                    y = provider.GetDecimalTypeName(t, w);
                    break;

                case 5:
                    if (options.A)
                    {
                        y = provider.DateTypeName();
                    }
                    else
                    {
                        y = provider.GetDateTypeDisplay();
                    }
                    break;

                case 6:
                    y = provider.DateTypeName();
                    break;

                case 17:
                    y = provider.TimeTypeName();
                    break;

                default:
                    // Any unlisted code falls to the string type, whose length is g times the
                    // character factor: g 50 with factor 3 gives 150.
                    y = provider.StringTypeName(b, g * x);

                    break;
            }

            return y;
        }

        private int GetCharacterSizeFactor()
        {
            int b = 1;

            // Oracle managed providers keep a factor of 1; all other providers take it from the
            // options.
            if (!(provider is OracleManagedProvider))
            {
                b = options.f;
            }

            return b;
        }

        /// <summary>
        /// The type name e is resolved to a CLR Type, which picks the provider column type; g is
        /// the length for strings and the precision for decimals, with t as the scale.
        /// </summary>
        public string BuildTypeDeclaration(Boolean b, string e, int g, int t)
        {
            if (e == null || e.Length <= 0)
            {
                // A null or empty type name is handled as "string".
                e = "string";
            }

            int w = GetCharacterSizeFactor();
            Type x = BulkInserter.H(e);

            if (x == typeof(byte))
            {
                return provider.SmallIntTypeName();
            }

            if (x == typeof(bool))
            {
                return provider.BitTypeName();
            }

            if (x == typeof(int))
            {
                return provider.IntegerTypeName();
            }

            if (x == typeof(long))
            {
                return provider.BigIntTypeName();
            }

            if (x == typeof(double))
            {
                return provider.DoubleTypeName();
            }

            if (x == typeof(DateTime))
            {
                return provider.DateTypeName();
            }

            if (x == typeof(Decimal))
            {
                return provider.GetDecimalTypeName(g, t);
            }

            if (x == typeof(TimeSpan))
            {
                return provider.TimeTypeName();
            }

            // Unmatched types, including string, become a string column sized g times the
            // character factor.
            return provider.StringTypeName(b, g * w);
        }

        public string[] GetTableNames(string b)
        {
            // Reads the table list straight from the connection, so Open must have run.
            return SqlHelper.ReadTableNames(connection, b);
        }

        /// <remarks>
        /// Return the parameter marker depends on current dialect type.
        /// </remarks>
        /// <returns></returns>
        public string GetParameterPrefix()
        {
            string b = provider.GetParameterPrefix();

            // A prefix accepted by NameUtil.qp is returned as-is; any other goes through
            // ColumnDefinitionBuilder.W with 0 and 1.
            if (NameUtil.qp(b))
            {
                return b;
            }

            return ColumnDefinitionBuilder.W(b, 0, 1);
        }

        /// <summary>
        /// Returns the provider's rename-table SQL turning table b into alias e.
        /// </summary>
        public string BuildEqualityCondition(TableRef b, TableRef e)
        {
            if (provider is OracleDialect2)
            {
                string g = this.schema;

                if (g == null)
                {
                    g = b.GetSchema();
                }

                string t = b.GetAlias();

                if (g != null)
                {
                    t = g + "." + t;
                }

                // For OracleDialect2 both names go in as quoted string literals: adapter schema
                // "APP" and alias "O'X" give 'APP.O''X'.
                t = "'" + EscapeLiteral(t) + "'";
                string w = provider.GetRenameTableSql(t, "'" + EscapeLiteral(e.GetAlias()) + "'");

                return w;
            }

            // Other providers get the qualified old name and the new alias quoted only where the
            // provider needs it.
            return provider.GetRenameTableSql(GetQualifiedName(b), provider.QuoteIfNeeded(e.GetAlias()));
        }

        private static string EscapeLiteral(string b)
        {
            // Doubles each single quote; null passes through.
            return b == null ? null : b.Replace("'", "''");
        }

        public Boolean SupportsBatchCommands()
        {
            return provider.SupportsTransactions();
        }

        public Boolean IsCaseSensitive()
        {
            return provider.SupportsNamedParameters();
        }

        public Boolean UsesLegacyProvider()
        {
            return GetProvider() is OracleManagedProvider;
        }

        /// <summary>
        /// Make sure the connection is open.
        /// </summary>
        /// <exception cref="InvalidOperationException">
        /// Thrown if the connection isn't open.
        /// </exception>
        private void EnsureConnectionOpen()
        {
            if (connection == null)
            {
                // Only null is checked; Dispose nulls the field, so commands issued after Dispose
                // throw here.
                throw new InvalidOperationException(CacheErrors.T("Commands could not be executed because the Java DB is not open."));
            }
        }

        /// <summary>Make sure we have a result set.</summary>
        /// <exception cref="InvalidOperationException">
        /// Thrown if there's no current result set for this
        /// statement.
        /// </exception>
        private void EnsureReader()
        {
            if (reader == null)
            {
                throw new InvalidOperationException(CacheErrors.T("No result set is currently available."));
            }
        }

        public string GetQualifiedName(TableRef b)
        {
            return BuildQualifiedName(b, false);
        }

        /// <summary>
        /// e true wraps each part in square brackets; false formats each part through FormatName
        /// without quoting.
        /// </summary>
        public string BuildQualifiedName(TableRef b, Boolean e)
        {
            string g = "";

            // For SqliteAdoProvider the database and schema of the table are left out.
            Boolean t = provider is SqliteAdoProvider;

            if (b.GetDatabase() != null && !t)
            {
                g = (e ? "[" + b.GetDatabase() + "]" : FormatName(b.GetDatabase(), false)) + ".";
            }

            if (b.GetSchema() != null && !t)
            {
                g = g + (e ? "[" + b.GetSchema() + "]" : FormatName(b.GetSchema(), false)) + "." + (e ? "[" + b.GetAlias() + "]" : FormatName(b.GetAlias(), false));
            }
            else
            {
                // Without a table schema the alias goes through QuoteColumnName, so the adapter
                // schema may be put in front: database "Main", adapter schema "app", e true gives
                // "[Main].[app].[Orders]".
                g = g + QuoteColumnName(b.GetAlias(), e);
            }

            return g;
        }

        public string QuoteColumnName(string b, Boolean e)
        {
            // Matching ignores case; for "APP.Orders" with schema "app" the position passed is 0 +
            // 3 + 1 = 4, just past the dot.
            if (this.schema != null && b.ToLower().Contains(this.schema.ToLower() + "."))
            {
                b = ColumnDefinitionBuilder.E(b, b.ToLower().IndexOf(this.schema.ToLower()) + this.schema.Length + 1);
            }

            // An empty schema is treated like null, and the name is then formatted alone.
            if (this.schema != null && !this.schema.Equals(""))
            {
                b = (e ? "[" + this.schema + "]" : FormatName(this.schema, false)) + "." + (e ? "[" + b + "]" : FormatName(b, false));
            }
            else
            {
                b = e ? "[" + b + "]" : FormatName(b, false);
            }

            return b;
        }
    }
}
