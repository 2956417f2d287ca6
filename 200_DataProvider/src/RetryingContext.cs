/*
 * Sits in a chain of statement builders linked through GetInner and forwards each call to the next
 * builder. Transaction, timeout and metadata calls authenticate in Metadata mode; CreateTable,
 * Open and the dictionary-store calls use Query mode; Initialize uses AuthenticateIfRequired.
 * Attach, GetIndexes, GetProcedures, CreateTableHandle, BeginScope and Close forward with no
 * authentication and no retry. Without an inner builder, calls return neutral values such as true,
 * -1, empty arrays or null.
 */
namespace DataProvider
{
    /// <summary>
    /// Wraps an inner statement builder. Most calls authenticate first. If a call throws a
    /// ConnectorException while InitiateOAuth mode is nonzero, the wrapper requests a token refresh
    /// and retries the call once. A second failure is thrown to the caller.
    /// </summary>
    internal sealed class RetryingContext : OAuthTokenManager, IStatementBuilder, IConnectionHandler, IDictionaryStore
    {
        /// <summary>
        /// The wrapped builder may be null; each forwarding method then skips the call.
        /// </summary>
        private IStatementBuilder inner;
        public RetryingContext(IDatabase database, IStatementBuilder innerBuilder)
        : base(database)
        {
            inner = innerBuilder;
        }

        /// <summary>
        /// Starts at the context's header builder and follows GetInner links until it finds a
        /// RetryingContext. It returns the first one found, or null at the end of the chain, so the
        /// chain must end in null for the loop to stop.
        /// </summary>
        public static RetryingContext FindWrapper(ConnectionContext context)
        {
            IStatementBuilder current;
            current = context.GetHeaderInfo();
            while (current != null)
            {
                if (current is RetryingContext)
                {
                    RetryingContext wrapper;
                    wrapper = (RetryingContext)(current);
                    return wrapper;
                }

                current = current.GetInner();
            }

            return null;
        }

        public bool IsRoot()
        {
            // Authentication sits outside the try, so a failure there reaches the caller with no
            // refresh or retry.
            AuthenticateWithMode(AccessMode.Metadata);
            try
            {
                if (inner != null)
                {
                    return inner.IsRoot();
                }
            }
            catch (DetailedException ex)
            {
                // The catch is reached only when inner was non-null and threw, which is why the
                // retry calls inner without a null check. StringUtil.CU must accept ex against
                // ConnectorException and GetInitiateOAuthMode must be nonzero; otherwise the
                // original exception is rethrown. For example, with mode 1 and a matching failure,
                // the code refreshes, authenticates in Metadata mode and returns the result of one
                // more IsRoot call.
                if (StringUtil.CU(ex, typeof(ConnectorException)) && GetInitiateOAuthMode() != 0)
                {
                    RequestRefresh();
                    AuthenticateWithMode(AccessMode.Metadata);
                    return inner.IsRoot();
                }

                throw;
            }

            // Reached only when inner is null, so a missing inner builder is reported as root.
            return true;
        }

        public void SetAutoCommit(bool autoCommit)
        {
            AuthenticateWithMode(AccessMode.Metadata);
            try
            {
                if (inner != null)
                {
                    inner.SetAutoCommit(autoCommit);
                }
            }
            catch (DetailedException ex)
            {
                // The methods that return a value rethrow after the if, but the void methods need
                // this explicit else to rethrow. Without it, a non-matching exception would be
                // swallowed.
                if (StringUtil.CU(ex, typeof(ConnectorException)) && GetInitiateOAuthMode() != 0)
                {
                    // The refresh, the second authentication and the retried call run in this
                    // order, and the retry uses the same Metadata mode as the first attempt.
                    RequestRefresh();
                    AuthenticateWithMode(AccessMode.Metadata);
                    inner.SetAutoCommit(autoCommit);
                }
                else
                {
                    throw;
                }
            }
        }

        public void BeginTransaction()
        {
            // Transaction control authenticates in Metadata mode, the same as the schema lookups.
            AuthenticateWithMode(AccessMode.Metadata);
            try
            {
                if (inner != null)
                {
                    inner.BeginTransaction();
                }
            }
            catch (DetailedException ex)
            {
                if (StringUtil.CU(ex, typeof(ConnectorException)) && GetInitiateOAuthMode() != 0)
                {
                    RequestRefresh();
                    AuthenticateWithMode(AccessMode.Metadata);
                    inner.BeginTransaction();
                }
                else
                {
                    throw;
                }
            }
        }

        public void Commit()
        {
            AuthenticateWithMode(AccessMode.Metadata);
            try
            {
                if (inner != null)
                {
                    // Commit and Rollback are retried like the other calls, so after a matching
                    // failure inner receives the same call twice.
                    inner.Commit();
                }
            }
            catch (DetailedException ex)
            {
                if (StringUtil.CU(ex, typeof(ConnectorException)) && GetInitiateOAuthMode() != 0)
                {
                    RequestRefresh();
                    AuthenticateWithMode(AccessMode.Metadata);
                    inner.Commit();
                }
                else
                {
                    throw;
                }
            }
        }

        public void Rollback()
        {
            AuthenticateWithMode(AccessMode.Metadata);
            try
            {
                if (inner != null)
                {
                    inner.Rollback();
                }
            }
            catch (DetailedException ex)
            {
                if (StringUtil.CU(ex, typeof(ConnectorException)) && GetInitiateOAuthMode() != 0)
                {
                    RequestRefresh();
                    AuthenticateWithMode(AccessMode.Metadata);
                    inner.Rollback();
                }
                else
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Exposes the wrapped builder so that FindWrapper can walk the chain through it.
        /// </summary>
        public IStatementBuilder GetInner()
        {
            return inner;
        }

        public int GetTransactionDepth()
        {
            AuthenticateWithMode(AccessMode.Metadata);
            try
            {
                if (inner != null)
                {
                    return inner.GetTransactionDepth();
                }
            }
            catch (DetailedException ex)
            {
                if (StringUtil.CU(ex, typeof(ConnectorException)) && GetInitiateOAuthMode() != 0)
                {
                    RequestRefresh();
                    AuthenticateWithMode(AccessMode.Metadata);
                    // When the retry succeeds, its depth is returned as if the first attempt had
                    // worked, so the caller cannot tell that a refresh took place.
                    return inner.GetTransactionDepth();
                }

                throw;
            }

            // -1 here stands only for a missing inner builder.
            return -1;
        }

        public void SetTimeout(int timeout)
        {
            AuthenticateWithMode(AccessMode.Metadata);
            try
            {
                if (inner != null)
                {
                    inner.SetTimeout(timeout);
                }
            }
            catch (DetailedException ex)
            {
                if (StringUtil.CU(ex, typeof(ConnectorException)) && GetInitiateOAuthMode() != 0)
                {
                    RequestRefresh();
                    AuthenticateWithMode(AccessMode.Metadata);
                    inner.SetTimeout(timeout);
                }
                else
                {
                    throw;
                }
            }
        }

        public void Attach(EvdeFenStatement statement)
        {
            // Attach forwards without authenticating or retrying, so it cannot trigger a token
            // refresh.
            if (inner != null)
            {
                inner.Attach(statement);
            }
        }

        public void Reset3()
        {
        }

        public ProviderEntry[] GetDatabases()
        {
            AuthenticateWithMode(AccessMode.Metadata);
            try
            {
                if (inner != null)
                {
                    return inner.GetDatabases();
                }
            }
            catch (DetailedException ex)
            {
                if (StringUtil.CU(ex, typeof(ConnectorException)) && GetInitiateOAuthMode() != 0)
                {
                    RequestRefresh();
                    AuthenticateWithMode(AccessMode.Metadata);
                    return inner.GetDatabases();
                }

                throw;
            }

            // The metadata lookups return empty arrays when there is no inner builder, so callers
            // can iterate without a null check. GetIndexes and GetProcedures differ and return
            // null instead.
            return new ProviderEntry[0];
        }

        public FieldGroup[] GetSchemas(string catalog)
        {
            AuthenticateWithMode(AccessMode.Metadata);
            try
            {
                if (inner != null)
                {
                    return inner.GetSchemas(catalog);
                }
            }
            catch (DetailedException ex)
            {
                if (StringUtil.CU(ex, typeof(ConnectorException)) && GetInitiateOAuthMode() != 0)
                {
                    RequestRefresh();
                    AuthenticateWithMode(AccessMode.Metadata);
                    return inner.GetSchemas(catalog);
                }

                throw;
            }

            return new FieldGroup[0];
        }

        public ColumnKey[] GetTables(string catalog, string schema, string table, string[] types)
        {
            AuthenticateWithMode(AccessMode.Metadata);
            try
            {
                if (inner != null)
                {
                    return inner.GetTables(catalog, schema, table, types);
                }
            }
            catch (DetailedException ex)
            {
                if (StringUtil.CU(ex, typeof(ConnectorException)) && GetInitiateOAuthMode() != 0)
                {
                    RequestRefresh();
                    AuthenticateWithMode(AccessMode.Metadata);
                    // The retry passes the same catalog, schema, table and types arguments, and
                    // its result replaces that of the failed first call.
                    return inner.GetTables(catalog, schema, table, types);
                }

                throw;
            }

            return new ColumnKey[0];
        }

        public ConnectionSettings5[] GetColumns(string catalog, string schema, string table, string column)
        {
            AuthenticateWithMode(AccessMode.Metadata);
            try
            {
                if (inner != null)
                {
                    // Arguments reach inner unchanged on both attempts, and this wrapper does not
                    // filter the returned columns.
                    return inner.GetColumns(catalog, schema, table, column);
                }
            }
            catch (DetailedException ex)
            {
                if (StringUtil.CU(ex, typeof(ConnectorException)) && GetInitiateOAuthMode() != 0)
                {
                    RequestRefresh();
                    AuthenticateWithMode(AccessMode.Metadata);
                    return inner.GetColumns(catalog, schema, table, column);
                }

                throw;
            }

            return new ConnectionSettings5[0];
        }

        public ConnectionDescriptor[] GetIndexes(string catalog, string schema, string table)
        {
            // There is no authentication or retry here, so any exception from inner reaches the
            // caller directly.
            if (inner != null)
            {
                return inner.GetIndexes(catalog, schema, table);
            }

            return null;
        }

        public ColumnDescriptor3[] GetProcedures(string catalog, string schema, string procedure, int kind)
        {
            if (inner != null)
            {
                return inner.GetProcedures(catalog, schema, procedure, kind);
            }

            return null;
        }

        public ParameterDescriptor[] GetKeys(string catalog, string schema, string table)
        {
            AuthenticateWithMode(AccessMode.Metadata);
            try
            {
                if (inner != null)
                {
                    return inner.GetKeys(catalog, schema, table);
                }
            }
            catch (DetailedException ex)
            {
                if (StringUtil.CU(ex, typeof(ConnectorException)) && GetInitiateOAuthMode() != 0)
                {
                    RequestRefresh();
                    AuthenticateWithMode(AccessMode.Metadata);
                    return inner.GetKeys(catalog, schema, table);
                }

                throw;
            }

            return new ParameterDescriptor[0];
        }

        /// <summary>
        /// GetSequences and GetTriggers share the SchemaEntry element type and return an empty
        /// SchemaEntry array when there is no inner builder.
        /// </summary>
        public SchemaEntry[] GetSequences(string catalog, string schema, string table)
        {
            AuthenticateWithMode(AccessMode.Metadata);
            try
            {
                if (inner != null)
                {
                    return inner.GetSequences(catalog, schema, table);
                }
            }
            catch (DetailedException ex)
            {
                if (StringUtil.CU(ex, typeof(ConnectorException)) && GetInitiateOAuthMode() != 0)
                {
                    RequestRefresh();
                    AuthenticateWithMode(AccessMode.Metadata);
                    return inner.GetSequences(catalog, schema, table);
                }

                throw;
            }

            return new SchemaEntry[0];
        }

        public ColumnInfo2[] GetConstraints(string catalog, string schema, string table)
        {
            AuthenticateWithMode(AccessMode.Metadata);
            try
            {
                if (inner != null)
                {
                    return inner.GetConstraints(catalog, schema, table);
                }
            }
            catch (DetailedException ex)
            {
                if (StringUtil.CU(ex, typeof(ConnectorException)) && GetInitiateOAuthMode() != 0)
                {
                    RequestRefresh();
                    AuthenticateWithMode(AccessMode.Metadata);
                    return inner.GetConstraints(catalog, schema, table);
                }

                throw;
            }

            return new ColumnInfo2[0];
        }

        public SchemaEntry[] GetTriggers(string catalog, string schema, string table)
        {
            AuthenticateWithMode(AccessMode.Metadata);
            try
            {
                if (inner != null)
                {
                    return inner.GetTriggers(catalog, schema, table);
                }
            }
            catch (DetailedException ex)
            {
                if (StringUtil.CU(ex, typeof(ConnectorException)) && GetInitiateOAuthMode() != 0)
                {
                    RequestRefresh();
                    AuthenticateWithMode(AccessMode.Metadata);
                    return inner.GetTriggers(catalog, schema, table);
                }

                throw;
            }

            return new SchemaEntry[0];
        }

        public ColumnInfo2[] GetUniqueKeys(string catalog, string schema, string table)
        {
            AuthenticateWithMode(AccessMode.Metadata);
            try
            {
                if (inner != null)
                {
                    return inner.GetUniqueKeys(catalog, schema, table);
                }
            }
            catch (DetailedException ex)
            {
                if (StringUtil.CU(ex, typeof(ConnectorException)) && GetInitiateOAuthMode() != 0)
                {
                    RequestRefresh();
                    AuthenticateWithMode(AccessMode.Metadata);
                    return inner.GetUniqueKeys(catalog, schema, table);
                }

                throw;
            }

            return new ColumnInfo2[0];
        }

        public EvdeFenStatement CreateTableHandle(NamedItem item)
        {
            // Creating a table handle and beginning a scope neither authenticate nor retry, and
            // both return null without an inner builder.
            if (inner != null)
            {
                return inner.CreateTableHandle(item);
            }

            return null;
        }

        public DescriptorSet BeginScope(EvdeFenStatement statement)
        {
            if (inner != null)
            {
                return inner.BeginScope(statement);
            }

            return null;
        }

        public ResultSet CreateTable(EvdeFenStatement statement, TypedValueList parameters, int behavior)
        {
            // Query mode is used here, unlike the metadata calls above.
            AuthenticateWithMode(AccessMode.Query);
            try
            {
                if (inner != null)
                {
                    ResultSet fu;
                    fu = inner.CreateTable(statement, parameters, behavior);
                    // Both a first-attempt result and a retried result are passed this wrapper
                    // through VD before being returned; a null result skips that call.
                    if (fu != null)
                    {
                        fu.VD(this);
                    }

                    return fu;
                }
            }
            catch (DetailedException ex)
            {
                if (StringUtil.CU(ex, typeof(ConnectorException)) && GetInitiateOAuthMode() != 0)
                {
                    RequestRefresh();
                    AuthenticateWithMode(AccessMode.Query);
                    ResultSet retried = inner.CreateTable(statement, parameters, behavior);
                    if (retried != null)
                    {
                        retried.VD(this);
                    }

                    return retried;
                }

                throw;
            }

            return null;
        }

        public void Open()
        {
            // Open uses Query mode like CreateTable and is retried once in the same way.
            AuthenticateWithMode(AccessMode.Query);
            try
            {
                if (inner != null)
                {
                    inner.Open();
                }
            }
            catch (DetailedException ex)
            {
                if (StringUtil.CU(ex, typeof(ConnectorException)) && GetInitiateOAuthMode() != 0)
                {
                    RequestRefresh();
                    AuthenticateWithMode(AccessMode.Query);
                    inner.Open();
                }
                else
                {
                    throw;
                }
            }
        }

        public void Initialize()
        {
            // Initialize goes through AuthenticateIfRequired instead of a fixed mode, both before
            // the first attempt and before the retry.
            AuthenticateIfRequired();
            try
            {
                if (inner != null)
                {
                    inner.Initialize();
                }
            }
            catch (DetailedException ex)
            {
                if (StringUtil.CU(ex, typeof(ConnectorException)) && GetInitiateOAuthMode() != 0)
                {
                    RequestRefresh();
                    AuthenticateIfRequired();
                    inner.Initialize();
                }
                else
                {
                    throw;
                }
            }
        }

        public void Close()
        {
            // Close forwards without authentication or retry, so a failure while closing reaches
            // the caller unchanged.
            if (inner != null)
            {
                inner.Close();
            }
        }

        public void EnsureAuthorization(object state)
        {
            // Authenticate is called only when StringUtil.tX holds for the _nextpage_ensureoauth
            // setting value with true as its second argument.
            if (StringUtil.tX(GetSettingValue("_nextpage_ensureoauth"), true))
            {
                Authenticate();
            }
        }

        public void HandleNotification(ValueHolder value)
        {
        }

        public ResultSet ResolvePrimary(string key)
        {
            // The dictionary-store calls authenticate in Query mode even when inner does not
            // implement IDictionaryStore, and then return null or do nothing. None of them
            // retries.
            AuthenticateWithMode(AccessMode.Query);
            if (inner is IDictionaryStore)
            {
                return ((IDictionaryStore)(inner)).ResolvePrimary(key);
            }

            return null;
        }

        public ResultSet ResolveSecondary(string key)
        {
            AuthenticateWithMode(AccessMode.Query);
            if (inner is IDictionaryStore)
            {
                return ((IDictionaryStore)(inner)).ResolveSecondary(key);
            }

            return null;
        }

        public void SwitchRoute(string key)
        {
            AuthenticateWithMode(AccessMode.Query);
            if (inner is IDictionaryStore)
            {
                ((IDictionaryStore)(inner)).SwitchRoute(key);
            }
        }
    }
}
