/*
 * Shared query statement for the metadata-cache provider. Validate, EnsureReady and ProcessValues
 * reload or invalidate the connection's metadata cache when its cached flag is off or the
 * statement was replaced. Prepare binds names, then collects index columns from the first
 * ScriptMetadataProvider in the core chain and passes them to ResultWriter. BuildResult reuses or
 * builds a request, and CompleteExecution registers each result in the metadata cache under the
 * target name.
 */
namespace Archiving {
    using System;
    
    internal class StatementBase: QueryStatement
    {
        public StatementBase() : base() {
        }
        
        public override void Validate() {
            // Statements without a query block, and selects, get the base validation; other query
            // blocks skip it.
            bool condition = statement.AsQueryBlock() == null;
            if (!condition) {
                condition = statement.AsSelect() != null;
            }
            if (condition) {
                base.Validate();
            }
            else {
                // For those non-select query blocks, the cache is invalidated only when the
                // connection's cached flag is off.
                condition = !connection.HasCachedFlag();
                if (condition) {
                    InvalidateCache();
                }
            }
        }
        
        protected internal override void EnsureReady() {
            bool condition = !connection.HasCachedFlag();
            if (condition) {
                // Reloads the metadata cache whenever the connection's cached flag is off.
                ReloadMetadataCache();
            }
        }        
        
        public override void Prepare() {
            base.Prepare();
            // Nothing beyond the base Prepare runs in batch mode.
            bool condition = batchMode.IsActive();
            if (!condition) {
                // Only query block, delete, drop table, update, create table and use statements
                // continue.
                condition = statement.AsQueryBlock() == null && statement.AsDelete() == null && statement.AsDropTable() == null && statement.AsUpdate() == null && statement.AsCreateTable() == null && statement.AsUse() == null;
                if (!condition) {
                    new StatementBinder(dataConnection).Apply(statement);
                    ConnectionCore core = GetConnectionCore();
                    KeyedStore<string, ColumnCollection> tables = new KeyedStore<string, ColumnCollection>();
                    // Walks the core chain through GetSource and stops at the first
                    // ScriptMetadataProvider; a chain without one leaves tables empty.
                    while (core != null) {
                        condition = core is ScriptMetadataProvider;
                        if (condition) {
                            try {
                                // Index data comes from a new ScriptMetadataProvider on
                                // dataConnection, not from the core instance found.
                                ScriptMetadataProvider provider = new ScriptMetadataProvider(dataConnection, null);
                                BufferList<ObjectName> referencedTables = NameValidator.GetReferencedTables(statement.GetNode());
                                condition = referencedTables != null;
                                if (condition) {
                                    BufferEnumerator<ObjectName> elements = referencedTables.GetIterator();
                                    try {
                                        while (elements.MoveNext()) {
                                            ObjectName cur = elements.Current;
                                            ColumnDefinition[] tableAndColumns = provider.GetIndexes(cur.GetCatalog(), cur.GetSchema(), cur.GetName(), null);
                                            condition = tableAndColumns != null;
                                            if (condition) {
                                                // Tables are keyed by name only; catalog and schema
                                                // are dropped, and null index results are skipped.
                                                tables.Add(cur.GetName(), new ColumnCollection(tableAndColumns));
                                            }
                                        }
                                    }
                                    finally {
                                        condition = elements == null;
                                        if (!condition) {
                                            ((IDisposable)elements).Dispose();
                                        }
                                    }
                                }
                            }
                            catch (Exception) {
                            }
                            break ;
                        }
                        core = core.GetSource();
                    }
                    // ResultWriter always runs for these statement kinds, even with an empty table
                    // map.
                    new ResultWriter(dataConnection, tables).Apply(statement);
                }
            }
        }
        
        protected internal override CacheReader CompleteExecution(CacheReader result) {
            result = base.CompleteExecution(result);
            ResultSet cache = dataConnection.GetMetadataCache();
            // Every result is registered under targetName and the statement after the base
            // completion step.
            cache.Register(targetName, statement, result);
            CacheReader c = result;
            return c;
        }
        
        protected internal override CacheReader BuildResult() {
            int mode = GetExecutionMode();
            ConnectionCore core = GetConnectionCore();
            PlanOwner owner;
            KeyedStore<string, object> properties;
            CacheReader result;
            // The existing request is reused only when a cached plan exists and the owning
            // statement's source text equals this statement's text. Otherwise a fresh plan owner
            // is built, carrying DataMetadata in its properties.
            bool condition = request == null || cachedPlan == null || !String.Equals(request.GetOwner().GetStatement().GetSourceText(), statement.GetSourceText(), StringComparison.Ordinal);
            if (!condition) {
                result = core.CreateCommand(request, parameters, mode);
            }
            else {
                owner = new PlanOwner(statement, GetNestingLevel(), null, null);
                properties = new KeyedStore<string, object>();
                // The data metadata travels in the plan owner's properties under the key
                // DataMetadata.
                properties.Add("DataMetadata", GetDataMetadata());
                owner.SetProperties(properties);
                request = CreateMetadata(core, owner);
                result = core.CreateCommand(request, parameters, mode);
            }
            return result;
        }
        
        /// <summary>
        /// Returns true when the statement changed in some way, including changes reported by the
        /// base ProcessValues.
        /// </summary>
        public override bool ProcessValues() {
            var flag = false;
            bool condition = statement.AsQueryBlock() == null;
            if (!condition) {
                NameValidator.Normalize(statement.AsQueryBlock());
            }
            // The original node reference is kept so a later replacement can be detected and
            // trigger a cache reload.
            SqlStatement2 originalNode = statement.GetNode();
            PrepareStatement(statement);
            // Rewriting needs a named, non-temporary target, the RewriteQueries setting, and no
            // batch mode; a rewrite equal to the statement counts as no change.
            condition = targetName != null && !StringUtil.IsBlank(targetName.GetName()) && !targetName.IsTemporary() && dataConnection.GetBoolSettingOr(ContextKey.RewriteQueries, false) && !batchMode.IsActive();
            if (condition)
            {
                SqlStatement rewritten = StatementRewriter.Rewrite(statement, this);
                condition = rewritten.Equals(statement);
                if (!condition)
                {
                    flag = true;
                    SetStatement(rewritten);
                }
            }
            condition = CanPushDownLimit();
            if (condition)
            {
                AggregateCall limit = statement.AsQueryBlock().GetLimitClause().GetConstant();
                // Only a parameter limit is handled here. If it cannot be resolved, executionMode
                // becomes 2; if it can, the limit clause is removed and the statement is reset.
                condition = limit.GetKind() == ValueKind.Parameter;
                if (condition)
                {
                    condition = limit.TryResolve(true);
                    if (!condition)
                    {
                        executionMode = 2;
                    }
                    else
                    {
                        statement.AsQueryBlock().SetLimitClause(null);
                        SetStatement(statement);
                        flag = true;
                    }
                }
            }
            condition = statement.AsQueryBlock() == null;
            if (!condition)
            {
                // A query block starting at position 0 also sets executionMode to 2.
                condition = !(statement.AsQueryBlock().StartPosition() == 0);
                if (!condition)
                {
                    executionMode = 2;
                }
            }
            // Reference comparison: any replacement of the node marks a change and reloads the
            // metadata cache.
            condition = ReferenceEquals(originalNode, statement.GetNode());
            if (!condition)
            {
                flag = true;
                ReloadMetadataCache();
            }
            flag |= base.ProcessValues();
            bool result = flag;
            return result;
        }
        
        public override bool RequiresRefresh() {
            bool alwaysRefresh = dataConnection.GetBoolSettingOr(ContextKey.AlwaysRefresh, false);
            // True in batch mode, with AlwaysRefresh, for non-query statements, or when the
            // query's table name fails NameValidator.IsValid. A query block with no table returns
            // false.
            bool condition = batchMode.IsActive() || alwaysRefresh || statement.AsQueryBlock() == null || (statement.AsQueryBlock().GetTable() != null && !NameValidator.IsValid(statement.AsQueryBlock().GetTable().GetName()));
            bool result;
            if (condition)
            {
                result = true;
            }
            else
            {
                result = false;
            }
            return result;
        }
        
        /// <summary>
        /// PushDownLimit defaults to true. The statement also needs a query block with a limit
        /// clause, a table that is not a resolved temporary table, and no offset. Example: LIMIT 10
        /// on a regular table passes; LIMIT 10 OFFSET 5 does not.
        /// </summary>
        private bool CanPushDownLimit() {
            QueryBlock queryBlock;
            bool result;
            bool condition = dataConnection.GetBoolSettingOr(ContextKey.PushDownLimit, true);
            if (!condition) {
                result = false;
            }
            else {
                queryBlock = statement.AsQueryBlock();
                condition = queryBlock != null && queryBlock.GetLimitClause() != null;
                if (!condition) {
                    result = false;
                }
                else {
                    condition = queryBlock.GetTable() == null || queryBlock.GetTable().GetResolved() == null || !queryBlock.GetTable().GetResolved().IsTemporary();
                    if (!condition) {
                        result = false;
                    }
                    else {
                        result = !queryBlock.GetLimitClause().HasOffset();
                    }
                }
            }
            return result;
        }
    }
}
