/*
 * Forwards nearly every ITokenReader call to the wrapped target reader, while inheriting the OAuth
 * handling of its base. When target is null, every value-returning method except Clone throws
 * ProviderException with the 'Feature is not supported.' message. The void forwarders simply
 * return without effect in that case. Two calls add behaviour of their own: ReadToken runs
 * EnsureAuthorized before forwarding, and SkipToken sets the Retry request flag and calls itself
 * again after transient failures.
 */
namespace ConnectionProperties {

    internal sealed class DelegatingStorage : OAuthManager, ITokenReader {


        public bool HasNext() {
            bool result;
            
            // With no target the call fails with ProviderException instead of returning false,
            // unlike SetFlag and the other void forwarders, which return silently.
            var me = this.target == null;
            if (!me) {
                result = this.target.HasNext();
            } else {
                throw new ProviderException("", Resources2.GetString("Feature is not supported."));
            }
            return result;
        }

        public void SetFlag(bool value) {
            // A missing target makes this and the other void forwarders a no-op, so the caller
            // gets no sign that the value went nowhere.
            var me = this.target == null;
            if (!me) {
                this.target.SetFlag(value);
            }
        }

        public void MarkToken() {
            var me = this.target == null;
            if (!me) {
                this.target.MarkToken();
            }
        }

        public void CommitToken() {
            var me = this.target == null;
            if (!me) {
                this.target.CommitToken();
            }
        }

        public void RollbackToken() {
            var me = this.target == null;
            if (!me) {
                this.target.RollbackToken();
            }
        }

        /// <summary>
        /// Returns the target reference itself, not a new reader and not this wrapper. Callers
        /// share all state with it, bypass the authorization and retry steps here, and get null
        /// when no target is set.
        /// </summary>
        public ITokenReader Clone() {
            var c = this.target;
            return c;
        }

        /// <summary>
        /// This forwards to the target's depth query, and throws when no target is set.
        /// </summary>
        public int GetDepth() {
            var me = this.target == null;
            if (!me) {
               return this.target.GetDepth();
            }
            throw new ProviderException("", Resources2.GetString("Feature is not supported."));
        }

        public void SeekToken(int position) {
            var me = this.target == null;
            if (!me) {
                this.target.SeekToken(position);
            }
        }

        public void PushToken(CommandHandle handle) {
            var me = this.target == null;
            if (!me) {
                this.target.PushToken(handle);
            }
        }

        /// <summary>
        /// Unlike the other void members, this does not reach the target even when one is set.
        /// </summary>
        public void ResetToken() {
            
        } 

        public CatalogInfo[] GetAllTokens() {
            CatalogInfo[] result;
            
            // This and each query method that follows work like HasNext: they return the target's
            // array unchanged or throw ProviderException when there is no target.
            var me = this.target == null;
            if (!me) {
                result = this.target.GetAllTokens();
            } else {
                throw new ProviderException("", Resources2.GetString("Feature is not supported."));
            }
            return result;
        }

        public SchemaInfo[] GetTokensNamed(string catalog) {
            SchemaInfo[] result;
            
            var me = this.target == null;
            if (!me) {
                result = this.target.GetTokensNamed(catalog);
            } else {
                throw new ProviderException("", Resources2.GetString("Feature is not supported."));
            }
            return result;
        }

        public TableInfo[] GetTokensMatching(string catalog, string schema, string table, string[] types) {
            TableInfo[] result;
            
            var me = this.target == null;
            if (!me) {
                result = this.target.GetTokensMatching(catalog, schema, table, types);
            } else {
                throw new ProviderException("", Resources2.GetString("Feature is not supported."));
            }
            return result;
        }

        public ColumnInfo[] GetTokensPair(string catalog, string schema, string table, string column) {
            ColumnInfo[] result;
            
            var me = this.target == null;
            if (!me) {
                result = this.target.GetTokensPair(catalog, schema, table, column);
            } else {
                throw new ProviderException("", Resources2.GetString("Feature is not supported."));
            }
            return result;
        }

        public PrimaryKeyInfo[] GetTokensTriple(string catalog, string schema, string table) {
            PrimaryKeyInfo[] result;
            
            var me = this.target == null;
            if (!me) {
                result = this.target.GetTokensTriple(catalog, schema, table);
            } else {
                throw new ProviderException("", Resources2.GetString("Feature is not supported."));
            }
            return result;
        }

        public ForeignKeyInfo[] GetTokensIndexed(string catalog, string schema, string table, int kind) {
            ForeignKeyInfo[] result;
            
            var me = this.target == null;
            if (!me) {
                result = this.target.GetTokensIndexed(catalog, schema, table, kind);
            } else {
                throw new ProviderException("", Resources2.GetString("Feature is not supported."));
            }
            return result;
        }

        public ColumnInfo2[] GetTokensQuad(string catalog, string schema, string table) {
            ColumnInfo2[] result;
            
            var me = this.target == null;
            if (!me) {
                result = this.target.GetTokensQuad(catalog, schema, table);
            } else {
                throw new ProviderException("", Resources2.GetString("Feature is not supported."));
            }
            return result;
        }

        public ProcedureInfo[] GetTokensFirst(string catalog, string schema, string procedure) {
            ProcedureInfo[] result;
            
            var me = this.target == null;
            if (!me) {
                result = this.target.GetTokensFirst(catalog, schema, procedure);
            } else {
                throw new ProviderException("", Resources2.GetString("Feature is not supported."));
            }
            return result;
        }

        public ProcedureParameterInfo[] GetTokensLast(string catalog, string schema, string procedure) {
            ProcedureParameterInfo[] result;
            
            var me = this.target == null;
            if (!me) {
                result = this.target.GetTokensLast(catalog, schema, procedure);
            } else {
                throw new ProviderException("", Resources2.GetString("Feature is not supported."));
            }
            return result;
        }

        public ProcedureInfo[] GetTokensAlt(string catalog, string schema, string procedure) {
            ProcedureInfo[] result;
            
            var me = this.target == null;
            if (!me) {
                result = this.target.GetTokensAlt(catalog, schema, procedure);
            } else {
                throw new ProviderException("", Resources2.GetString("Feature is not supported."));
            }
            return result;
        }

        public ProcedureParameterInfo[] GetTokensAltLast(string catalog, string schema, string procedure) {
            ProcedureParameterInfo[] result;
            
            var me = this.target == null;
            if (!me) {
                result = this.target.GetTokensAltLast(catalog, schema, procedure);
            } else {
                throw new ProviderException("", Resources2.GetString("Feature is not supported."));
            }
            return result;
        }

        public CommandHandle AdvanceToken(CommandRequest request) {
            CommandHandle result;
            
            var me = this.target == null;
            if (!me) {
                result = this.target.AdvanceToken(request);
            } else {
                throw new ProviderException("", Resources2.GetString("Feature is not supported."));
            }
            return result;
        }

        public RewriteResult GetTokenValue(CommandHandle handle) {
            RewriteResult result;
            
            var me = this.target == null;
            if (!me) {
                result = this.target.GetTokenValue(handle);
            } else {
                throw new ProviderException("", Resources2.GetString("Feature is not supported."));
            }
            return result;
        }

        /// <summary>
        /// Parameters and count are handed to the target as given; no check on count is made here.
        /// </summary>
        public QueryResult GetTokenRange(CommandHandle handle, ParameterCollection parameters, int count) {
            QueryResult result;
            
            var me = this.target == null;
            if (!me) {
                result = this.target.GetTokenRange(handle, parameters, count);
            } else {
                throw new ProviderException("", Resources2.GetString("Feature is not supported."));
            }
            return result;
        }

        public void SkipToken() {
            // The Retry flag is set on the base before every attempt, including each recursive
            // retry.
            base.SetRequestFlags(RequestFlags.Retry);
            try {
                var me = this.target == null;
                if (!me) {
                    this.target.SkipToken();
                }
            } catch (ProviderException @object) {
                // A retry happens only when the failure is a TransientException and
                // GetRetryCount() is non-zero; anything else is rethrown with 'throw;', keeping
                // the original stack trace.
                var me = !StringUtil2.IsInstanceOf(@object, typeof(TransientException)) || this.GetRetryCount() == 0;
                if (!me) {
                    // 'oauthexpiresin' is set to "1" in ConfigStore before the retry. The
                    // recursion stops only when the target call succeeds, a non-transient error
                    // occurs, or GetRetryCount returns 0.
                    ConfigStore.Set("oauthexpiresin", (object)"1");
                    this.SkipToken();
                } else {
                    throw;
                }
            }
        }

        public void ReadToken() {
            // Authorization is ensured even when no target is set, so its exceptions surface
            // before any forwarding.
            this.EnsureAuthorized();
            var me = this.target == null;
            if (!me) {
                this.target.ReadToken();
            }
        }

        public void PeekToken() {
            var me = this.target == null;
            if (!me) {
                this.target.PeekToken();
            }
        }
    }
}
