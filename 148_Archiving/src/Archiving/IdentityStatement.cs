/*
 * Answers an identity query in one of two ways. If the connection's metadata reports a
 * SCOPE_IDENTITY function, it runs the statement through a nested StatementBase. Otherwise it
 * returns an empty, column-less typed reader. Prepare must run before Build, because it sets the
 * flag Build reads.
 */
namespace Archiving {
    internal sealed class IdentityStatement : CacheStatementBase
    {
        public override void Prepare() {
            // The lookup is for a zero-argument call to SCOPE_IDENTITY, and only its IsAvailable
            // result is kept.
            ColumnMatch scopeIdentity = connection.GetMetadata().FindFunction(new FunctionCall("SCOPE_IDENTITY", new BufferList<Expression>()));
            supportsScopeIdentity = scopeIdentity.IsAvailable();
        }
        
        public override CacheReader Build() {
            StatementBase inner;
            CacheReader empty;
            CommandCursor cursor;
            TypedRowReader reader;
            CacheReader result;
            bool condition = !supportsScopeIdentity;
            if (!condition) {
                // The nested statement gets this connection and statement at nesting level 1, then
                // is initialized before Build.
                inner = new StatementBase();
                inner.SetConnection(connection);
                inner.ResetState(statement);
                inner.SetNestingLevel(1);
                inner.Initialize();
                result = inner.Build();
            }
            else {
                // The fallback is an empty result with no columns, wrapped in a typed reader over
                // a column-less cursor with paging disabled.
                empty = new CommandResultBuilder(connection, null).SetColumns(new ColumnDefinition[0], new CookieCollection()).ToResult();
                cursor = new CommandCursor(connection, null, new ColumnDefinition[0]);
                cursor.SetOption(ContextKey.Paging, "Disable");
                reader = new TypedRowReader(connection, statement.GetNode(), empty);
                reader.SetNameResolver(new FieldFactory(empty.GetColumns()));
                reader.SetCursor(cursor);
                reader.SetUseColumnName(false);
                reader.Initialize();
                result = reader;
            }
            return result;
        }
        
        /// <summary>
        /// Stays false until Prepare runs, so Build without Prepare takes the empty-result path.
        /// </summary>
        private bool supportsScopeIdentity = false;
    }
}
