/*
 * Forwards connection operations to a target connection held in v and handles OAuth authentication
 * around connect. The methods fall into two groups. Those that return data (metadata queries,
 * cursors, prepare, execute, IsEnabled, FailNotSupported) throw a NotSupported error when v is
 * null. The state-changing void calls (read-only flag, commit, rollback, close, fetch size,
 * cursor, disconnect, shutdown) silently do nothing when v is null. ConnectWithRetry authenticates
 * first, then connects the target and retries once after a network failure; Reset does nothing,
 * and GetTarget exposes v as is.
 */
using System.Data.Common;
using System.Xml.Serialization;
using System.Security.Cryptography;
using System.Runtime.CompilerServices;

namespace Archiving {
    internal sealed partial class DelegatingProxy : OAuthTokenManager, ConnectionCore {
        /// <summary>
        /// A missing target is reported as a NotSupported error rather than answered with false.
        /// </summary>
        public bool IsEnabled() {
            bool result;
            if (this.v != null) {
                result = this.v.IsEnabled();
            } else {
                throw ErrorFactory3.I(ErrorCode.NotSupported, "Feature is not supported.", new object[0]);
            }
            return result;
        }

        /// <summary>
        /// The proxy keeps no copy of the flag; when v is null the call has no effect.
        /// </summary>
        public void SetReadOnly(bool enabled) {
            if (this.v != null) {
                this.v.SetReadOnly(enabled);
            }
        }

        /// <summary>
        /// Commit and Rollback return normally without a target, so a caller cannot tell from the
        /// call alone whether anything was committed.
        /// </summary>
        public void Commit() {
            if (this.v != null) {
                this.v.Commit();
            }
        }

        public void Rollback() {
            if (this.v != null) {
                this.v.Rollback();
            }
        }

        public void Close() {
            if (this.v != null) {
                this.v.Close();
            }
        }

        /// <summary>
        /// May return null; callers that need the target should check it before use instead of
        /// relying on the NotSupported errors thrown by other members.
        /// </summary>
        public ConnectionCore GetTarget() {
            return this.v;
        }

        /// <summary>
        /// This returns the wrapped connection's value, and throws NotSupported when v is not set.
        /// </summary>
        public int FailNotSupported() {
            if (this.v != null) {
                return this.v.FailNotSupported();
            }
            throw ErrorFactory3.I(ErrorCode.NotSupported, "Feature is not supported.", new object[0]);
        }

        public void SetFetchSize(int fetchSize) {
            if (this.v != null) {
                this.v.SetFetchSize(fetchSize);
            }
        }

        public void SetCursor(QueryRequest request) {
            if (this.v != null) {
                this.v.SetCursor(request);
            }
        }

        /// <summary>
        /// Not forwarded to v: resetting the proxy leaves the target untouched.
        /// </summary>
        public void Reset() {
        }

        /// <summary>
        /// Each metadata getter from here through GetFunctionParameters passes its arguments
        /// unchanged to v and returns v's array as is.
        /// </summary>
        public NamedValueSet[] GetCatalogs() {
            NamedValueSet[] result;
            if (this.v != null) {
                result = this.v.GetCatalogs();
            } else {
                throw ErrorFactory3.I(ErrorCode.NotSupported, "Feature is not supported.", new object[0]);
            }
            return result;
        }

        public RoutineInfo[] GetSchemas(string catalog) {
            RoutineInfo[] result;
            if (this.v != null) {
                result = this.v.GetSchemas(catalog);
            } else {
                throw ErrorFactory3.I(ErrorCode.NotSupported, "Feature is not supported.", new object[0]);
            }
            return result;
        }

        public TableInfo[] GetTables(string catalog, string schema, string table, string[] types) {
            TableInfo[] result;
            if (this.v != null) {
                result = this.v.GetTables(catalog, schema, table, types);
            } else {
                throw ErrorFactory3.I(ErrorCode.NotSupported, "Feature is not supported.", new object[0]);
            }
            return result;
        }

        public ColumnDefinition[] GetColumns(string catalog, string schema, string table, string column) {
            ColumnDefinition[] result;
            if (this.v != null) {
                result = this.v.GetColumns(catalog, schema, table, column);
            } else {
                throw ErrorFactory3.I(ErrorCode.NotSupported, "Feature is not supported.", new object[0]);
            }
            return result;
        }

        public KeyInfo[] GetPrimaryKeys(string catalog, string schema, string table) {
            KeyInfo[] result;
            if (this.v != null) {
                result = this.v.GetPrimaryKeys(catalog, schema, table);
            } else {
                throw ErrorFactory3.I(ErrorCode.NotSupported, "Feature is not supported.", new object[0]);
            }
            return result;
        }

        public ColumnMetadata2[] GetForeignKeys(string primary_catalog, string primary_schema, string primary_table, int foreignKeyIndex) {
            ColumnMetadata2[] result;
            if (this.v != null) {
                result = this.v.GetForeignKeys(primary_catalog, primary_schema, primary_table, foreignKeyIndex);
            } else {
                throw ErrorFactory3.I(ErrorCode.NotSupported, "Feature is not supported.", new object[0]);
            }
            return result;
        }

        public TableSchema[] GetIndexes(string catalog, string schema, string table) {
            TableSchema[] result;
            if (this.v != null) {
                result = this.v.GetIndexes(catalog, schema, table);
            } else {
                throw ErrorFactory3.I(ErrorCode.NotSupported, "Feature is not supported.", new object[0]);
            }
            return result;
        }

        public ProcedureInfo[] GetProcedures(string catalog, string schema, string procedure) {
            ProcedureInfo[] result;
            if (this.v != null) {
                result = this.v.GetProcedures(catalog, schema, procedure);
            } else {
                throw ErrorFactory3.I(ErrorCode.NotSupported, "Feature is not supported.", new object[0]);
            }
            return result;
        }

        public ParameterInfo2[] GetProcedureParameters(string catalog, string schema, string procedure) {
            ParameterInfo2[] result;
            if (this.v != null) {
                result = this.v.GetProcedureParameters(catalog, schema, procedure);
            } else {
                throw ErrorFactory3.I(ErrorCode.NotSupported, "Feature is not supported.", new object[0]);
            }
            return result;
        }

        public ProcedureInfo[] GetFunctions(string catalog, string schema, string function) {
            ProcedureInfo[] result;
            if (this.v != null) {
                result = this.v.GetFunctions(catalog, schema, function);
            } else {
                throw ErrorFactory3.I(ErrorCode.NotSupported, "Feature is not supported.", new object[0]);
            }
            return result;
        }

        public ParameterInfo2[] GetFunctionParameters(string catalog, string schema, string function) {
            ParameterInfo2[] result;
            if (this.v != null) {
                result = this.v.GetFunctionParameters(catalog, schema, function);
            } else {
                throw ErrorFactory3.I(ErrorCode.NotSupported, "Feature is not supported.", new object[0]);
            }
            return result;
        }

        /// <summary>
        /// OpenCursor, Prepare and ExecuteQuery form the query path; all three need v and throw
        /// NotSupported without it.
        /// </summary>
        public QueryRequest OpenCursor(PlanOwner plan) {
            QueryRequest result;
            if (this.v != null) {
                result = this.v.OpenCursor(plan);
            } else {
                throw ErrorFactory3.I(ErrorCode.NotSupported, "Feature is not supported.", new object[0]);
            }
            return result;
        }

        public QueryResult Prepare(QueryRequest request) {
            QueryResult result;
            if (this.v != null) {
                result = this.v.Prepare(request);
            } else {
                throw ErrorFactory3.I(ErrorCode.NotSupported, "Feature is not supported.", new object[0]);
            }
            return result;
        }

        /// <summary>
        /// The parameters and limit are passed through untouched; no check of limit happens at this
        /// level.
        /// </summary>
        public CacheReader ExecuteQuery(QueryRequest request, CommandParameterList parameters, int limit) {
            CacheReader result;
            if (this.v != null) {
                result = this.v.ExecuteQuery(request, parameters, limit);
            } else {
                throw ErrorFactory3.I(ErrorCode.NotSupported, "Feature is not supported.", new object[0]);
            }
            return result;
        }

        /// <summary>
        /// True only while the nested retry call in ConnectWithRetry runs. It stops that inner call
        /// from retrying again, so a network failure leads to at most one extra attempt per outer
        /// call.
        /// </summary>
        private bool connectRetrying;

        /// <summary>
        /// Authentication runs before the target connects, and it runs again on the single
        /// retry after a network failure.
        /// </summary>
        public void ConnectWithRetry() {
            // This runs even when v is null; in that case the method ends right after
            // authenticating.
            this.Authenticate(AuthRequestMode.Connect);
            if (this.v != null) {
                try {
                    this.v.ConnectWithRetry();
                } catch (LogException ex) {
                    // All three conditions must hold for a retry: the failure wraps a network
                    // exception, GetInitiateMode returns non-zero, and this call is not already
                    // the retry. Any other LogException is rethrown unchanged.
                    if (ExceptionFactory.GetNetworkException(ex) != null && this.GetInitiateMode() != 0 && !this.connectRetrying) {
                        // The stored token expiry is set to 1 so that the following Authenticate
                        // call treats the token as expired and fetches a new one before
                        // reconnecting. If the retry fails again, that error is thrown.
                        this.connection.SetProperty("oauthexpiresin", "1");
                        this.connectRetrying = true;
                        try {
                            this.ConnectWithRetry();
                        } finally {
                            // Cleared in finally so that a later outer call may retry again,
                            // whether this retry succeeded or threw.
                            this.connectRetrying = false;
                        }
                    } else {
                        throw;
                    }
                }
            }
        }

        public void Disconnect() {
            // Connect on this proxy runs before the target is disconnected, and it runs even when
            // v is null.
            this.Connect();
            if (this.v != null) {
                this.v.Disconnect();
            }
        }

        public void Shutdown() {
            if (this.v != null) {
                this.v.Shutdown();
            }
        }
    }
}
