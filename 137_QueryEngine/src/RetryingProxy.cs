/*
 * Wraps an inner execution source and puts an authentication step before most calls. When a call
 * fails because of a lost connection, it refreshes the token and tries the call again. Each
 * guarded method authenticates and then forwards to the inner source, if there is one. On a
 * CdcException caused by ConnectionFault, with a non-zero initiate mode, it marks the token fresh
 * and calls itself again. With no inner source, calls return an empty array, null, -1 or true
 * instead of throwing. Some calls, such as Bind, Flush, OpenStatement, Execute and the sequence
 * lookups, forward without authentication or retry.
 */
namespace QueryEngine
{
    internal sealed class RetryingProxy : OAuthManager, IExecutionSource, IVisitor2, ISchemaHandlerSource
    {
        // Fields
        private IExecutionSource r;

        // Methods
        public RetryingProxy(IResultSource source, IExecutionSource inner) : base(source)
        {
            this.r = inner;
        }

        public bool HasMore()
        {
            // Authentication runs before the try block, so a failure here is not caught by the
            // retry logic and reaches the caller directly.
            this.AuthenticateWith(AuthMode.Metadata);
            try
            {
                if (this.r != null)
                {
                    return this.r.HasMore();
                }
            }
            catch (CdcException exception)
            {
                // The double negation means: retry only when StringUtil.IsCausedBy links the
                // exception to ConnectionFault and the initiate mode is non-zero. For example, a
                // ConnectionFault with mode 0, or a CdcException for any other cause, is rethrown.
                // Exceptions that are not CdcException are never caught here.
                if (!(!StringUtil.IsCausedBy(exception, typeof(ConnectionFault)) || (this.GetInitiateMode() == 0)))
                {
                    // The retry is a recursive call, so it authenticates again before forwarding.
                    // No counter limits it, so each further connection fault leads to another
                    // refresh and another call.
                    this.SetTokenFresh();
                    return this.HasMore();
                }
                throw;
            }
            // With no inner source, reports that more is available.
            return true;
        }

        public void SetAutoCommit(bool value)
        {
            // SetAutoCommit, BeginTransaction, Commit, Close and SetIsolationLevel follow the same
            // pattern as HasMore: they authenticate in metadata mode and do nothing when there is
            // no inner source.
            this.AuthenticateWith(AuthMode.Metadata);
            try
            {
                if (this.r != null)
                {
                    this.r.SetAutoCommit(value);
                }
            }
            catch (CdcException exception)
            {
                if (!(!StringUtil.IsCausedBy(exception, typeof(ConnectionFault)) || (this.GetInitiateMode() == 0)))
                {
                    this.SetTokenFresh();
                    // The retry passes the same value again, so the setting requested does not
                    // change across attempts.
                    this.SetAutoCommit(value);
                    return;
                }
                throw;
            }
        }

        public void BeginTransaction()
        {
            this.AuthenticateWith(AuthMode.Metadata);
            try
            {
                if (this.r != null)
                {
                    this.r.BeginTransaction();
                }
            }
            catch (CdcException exception)
            {
                if (!(!StringUtil.IsCausedBy(exception, typeof(ConnectionFault)) || (this.GetInitiateMode() == 0)))
                {
                    this.SetTokenFresh();
                    this.BeginTransaction();
                    return;
                }
                throw;
            }
        }

        public void Commit()
        {
            this.AuthenticateWith(AuthMode.Metadata);
            try
            {
                if (this.r != null)
                {
                    this.r.Commit();
                }
            }
            catch (CdcException exception)
            {
                if (!(!StringUtil.IsCausedBy(exception, typeof(ConnectionFault)) || (this.GetInitiateMode() == 0)))
                {
                    this.SetTokenFresh();
                    this.Commit();
                    return;
                }
                throw;
            }
        }

        public void Close()
        {
            // Closing also authenticates first and is retried on connection faults, like the other
            // transactional calls.
            this.AuthenticateWith(AuthMode.Metadata);
            try
            {
                if (this.r != null)
                {
                    this.r.Close();
                }
            }
            catch (CdcException exception)
            {
                if (!(!StringUtil.IsCausedBy(exception, typeof(ConnectionFault)) || (this.GetInitiateMode() == 0)))
                {
                    this.SetTokenFresh();
                    this.Close();
                    return;
                }
                throw;
            }
        }

        /// <summary>
        /// Returns the wrapped source, which may be null.
        /// </summary>
        public IExecutionSource GetInner()
        {
            return this.r;
        }

        /// <summary>
        /// Returns -1 when there is no inner source.
        /// </summary>
        public int ReadNext()
        {
            this.AuthenticateWith(AuthMode.Metadata);
            try
            {
                if (this.r != null)
                {
                    return this.r.ReadNext();
                }
            }
            catch (CdcException exception)
            {
                if (!(!StringUtil.IsCausedBy(exception, typeof(ConnectionFault)) || (this.GetInitiateMode() == 0)))
                {
                    this.SetTokenFresh();
                    // A retried read runs ReadNext again from the start, including authentication.
                    return this.ReadNext();
                }
                throw;
            }
            return -1;
        }

        public void SetIsolationLevel(int level)
        {
            this.AuthenticateWith(AuthMode.Metadata);
            try
            {
                if (this.r != null)
                {
                    this.r.SetIsolationLevel(level);
                }
            }
            catch (CdcException exception)
            {
                if (!(!StringUtil.IsCausedBy(exception, typeof(ConnectionFault)) || (this.GetInitiateMode() == 0)))
                {
                    this.SetTokenFresh();
                    this.SetIsolationLevel(level);
                    return;
                }
                throw;
            }
        }

        public void Bind(IResultCursor cursor)
        {
            // Binding forwards without authentication or retry and is skipped when there is no
            // inner source.
            if (this.r != null)
            {
                this.r.Bind(cursor);
            }
        }

        /// <summary>
        /// Does nothing; the inner source is not reset.
        /// </summary>
        public void Reset()
        {
        }

        public DataTypeEntry[] GetTables()
        {
            // The metadata lookups from here through GetConstraints share the guard. Each one
            // returns an empty array of its element type when no inner source exists.
            this.AuthenticateWith(AuthMode.Metadata);
            try
            {
                if (this.r != null)
                {
                    return this.r.GetTables();
                }
            }
            catch (CdcException exception)
            {
                if (!(!StringUtil.IsCausedBy(exception, typeof(ConnectionFault)) || (this.GetInitiateMode() == 0)))
                {
                    this.SetTokenFresh();
                    return this.GetTables();
                }
                throw;
            }
            // The result is an empty array rather than null, so callers can iterate it without a
            // null check.
            return new DataTypeEntry[0];
        }

        public IIndexInfo[] GetColumns(string name)
        {
            this.AuthenticateWith(AuthMode.Metadata);
            try
            {
                if (this.r != null)
                {
                    return this.r.GetColumns(name);
                }
            }
            catch (CdcException exception)
            {
                if (!(!StringUtil.IsCausedBy(exception, typeof(ConnectionFault)) || (this.GetInitiateMode() == 0)))
                {
                    this.SetTokenFresh();
                    return this.GetColumns(name);
                }
                throw;
            }
            return new IIndexInfo[0];
        }

        public ITableEntry[] GetIndexes(string catalog, string schema, string table, string[] types)
        {
            this.AuthenticateWith(AuthMode.Metadata);
            try
            {
                if (this.r != null)
                {
                    return this.r.GetIndexes(catalog, schema, table, types);
                }
            }
            catch (CdcException exception)
            {
                if (!(!StringUtil.IsCausedBy(exception, typeof(ConnectionFault)) || (this.GetInitiateMode() == 0)))
                {
                    this.SetTokenFresh();
                    return this.GetIndexes(catalog, schema, table, types);
                }
                throw;
            }
            return new ITableEntry[0];
        }

        public IColumnInfo[] GetProcedures(string catalog, string schema, string name, string pattern)
        {
            this.AuthenticateWith(AuthMode.Metadata);
            try
            {
                if (this.r != null)
                {
                    return this.r.GetProcedures(catalog, schema, name, pattern);
                }
            }
            catch (CdcException exception)
            {
                if (!(!StringUtil.IsCausedBy(exception, typeof(ConnectionFault)) || (this.GetInitiateMode() == 0)))
                {
                    this.SetTokenFresh();
                    return this.GetProcedures(catalog, schema, name, pattern);
                }
                throw;
            }
            return new IColumnInfo[0];
        }

        public ColumnRef[] GetSequences(string catalog, string schema, string table)
        {
            // Unlike the other lookups, the sequence calls skip authentication and retry. They
            // return null, not an empty array, when there is no inner source.
            if (this.r != null)
            {
                return this.r.GetSequences(catalog, schema, table);
            }
            return null;
        }

        public IForeignKeyInfo[] GetSequenceValues(string catalog, string schema, string name, int count)
        {
            if (this.r != null)
            {
                return this.r.GetSequenceValues(catalog, schema, name, count);
            }
            return null;
        }

        public IIndexEntry[] GetViewColumns(string catalog, string schema, string table)
        {
            this.AuthenticateWith(AuthMode.Metadata);
            try
            {
                if (this.r != null)
                {
                    return this.r.GetViewColumns(catalog, schema, table);
                }
            }
            catch (CdcException exception)
            {
                if (!(!StringUtil.IsCausedBy(exception, typeof(ConnectionFault)) || (this.GetInitiateMode() == 0)))
                {
                    this.SetTokenFresh();
                    return this.GetViewColumns(catalog, schema, table);
                }
                throw;
            }
            return new IIndexEntry[0];
        }

        public IProcedureInfo[] GetKeys(string catalog, string schema, string table)
        {
            this.AuthenticateWith(AuthMode.Metadata);
            try
            {
                if (this.r != null)
                {
                    return this.r.GetKeys(catalog, schema, table);
                }
            }
            catch (CdcException exception)
            {
                if (!(!StringUtil.IsCausedBy(exception, typeof(ConnectionFault)) || (this.GetInitiateMode() == 0)))
                {
                    this.SetTokenFresh();
                    return this.GetKeys(catalog, schema, table);
                }
                throw;
            }
            return new IProcedureInfo[0];
        }

        public IProcedureParameter[] GetConstraints(string catalog, string schema, string table)
        {
            this.AuthenticateWith(AuthMode.Metadata);
            try
            {
                if (this.r != null)
                {
                    return this.r.GetConstraints(catalog, schema, table);
                }
            }
            catch (CdcException exception)
            {
                if (!(!StringUtil.IsCausedBy(exception, typeof(ConnectionFault)) || (this.GetInitiateMode() == 0)))
                {
                    this.SetTokenFresh();
                    return this.GetConstraints(catalog, schema, table);
                }
                throw;
            }
            return new IProcedureParameter[0];
        }

        public IResultCursor OpenStatement(DbRequest request)
        {
            // Opening and executing statements forward directly, so a connection fault here
            // reaches the caller without a token refresh.
            if (this.r != null)
            {
                return this.r.OpenStatement(request);
            }
            return null;
        }

        public IRemoteHandle Execute(IResultCursor cursor)
        {
            if (this.r != null)
            {
                return this.r.Execute(cursor);
            }
            return null;
        }

        public DataReader Query(IResultCursor cursor, ExecutionContext context, int maxRows)
        {
            // Query authenticates in data mode, unlike the metadata-mode calls above.
            this.AuthenticateWith(AuthMode.Data);
            try
            {
                if (this.r != null)
                {
                    DataReader reader = this.r.Query(cursor, context, maxRows);
                    // A null reader is returned unchanged. Only a non-null reader is given this
                    // proxy through ApplyFilter.
                    if (reader != null)
                    {
                        reader.ApplyFilter(this);
                    }
                    return reader;
                }
            }
            catch (CdcException exception)
            {
                if (!(!StringUtil.IsCausedBy(exception, typeof(ConnectionFault)) || (this.GetInitiateMode() == 0)))
                {
                    this.SetTokenFresh();
                    // The retry reissues the query with the same cursor, context and row limit.
                    return this.Query(cursor, context, maxRows);
                }
                throw;
            }
            // Returns null, not an empty reader, when there is no inner source.
            return null;
        }

        public void Begin()
        {
            // Begin authenticates in data mode, like Query, while the transaction calls above use
            // metadata mode.
            this.AuthenticateWith(AuthMode.Data);
            try
            {
                if (this.r != null)
                {
                    this.r.Begin();
                }
            }
            catch (CdcException exception)
            {
                if (!(!StringUtil.IsCausedBy(exception, typeof(ConnectionFault)) || (this.GetInitiateMode() == 0)))
                {
                    this.SetTokenFresh();
                    this.Begin();
                    return;
                }
                throw;
            }
        }

        public void End()
        {
            // End calls AuthenticateIfNeeded instead of naming a mode.
            this.AuthenticateIfNeeded();
            try
            {
                if (this.r != null)
                {
                    this.r.End();
                }
            }
            catch (CdcException exception)
            {
                if (!(!StringUtil.IsCausedBy(exception, typeof(ConnectionFault)) || (this.GetInitiateMode() == 0)))
                {
                    this.SetTokenFresh();
                    this.End();
                    return;
                }
                throw;
            }
        }

        public void Flush()
        {
            // Flush forwards without authentication or retry.
            if (this.r != null)
            {
                this.r.Flush();
            }
        }

        public void Visit(object item)
        {
            // Authenticates unless the _nextpage_ensureoauth setting parses as false; true is the
            // default passed to ParseBool. The visited item is ignored.
            if (StringUtil.ParseBool(this.GetSetting("_nextpage_ensureoauth"), true))
            {
                this.Authenticate();
            }
        }

        /// <summary>
        /// Does nothing for a NextRowsToken.
        /// </summary>
        public void VisitNode(NextRowsToken token)
        {
        }

        public DataReader GetSchemaHandler(string name)
        {
            this.AuthenticateWith(AuthMode.Data);
            // Authentication happens even when the inner source does not implement
            // ISchemaHandlerSource, and null is then returned. These handler calls are not retried
            // on connection faults.
            if (this.r is ISchemaHandlerSource)
            {
                return ((ISchemaHandlerSource) this.r).GetSchemaHandler(name);
            }
            return null;
        }

        public DataReader OpenSchemaHandler(string name)
        {
            this.AuthenticateWith(AuthMode.Data);
            if (this.r is ISchemaHandlerSource)
            {
                return ((ISchemaHandlerSource) this.r).OpenSchemaHandler(name);
            }
            return null;
        }

        public void CloseSchemaHandler(string name)
        {
            // Closing a schema handler likewise authenticates first and is skipped when the inner
            // source cannot supply handlers.
            this.AuthenticateWith(AuthMode.Data);
            if (this.r is ISchemaHandlerSource)
            {
                ((ISchemaHandlerSource) this.r).CloseSchemaHandler(name);
            }
        }
    }
}
