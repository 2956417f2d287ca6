/*
 * Runs UPDATE, DELETE, UPSERT, INSERT, query and execute statements against a provider connection.
 * For updates and deletes it chooses between sending the statement as written and rewriting it
 * around the target table's key columns. PrepareSchema binds parameters, rewrites the query, sets
 * schemaInfo and may store a Mode from ResolveMode. BuildStatement then reads Mode: 0 executes the
 * statement unchanged, 1 fetches the target rows and stages them in a DbSession batch, and any
 * other value fetches the target rows and issues one statement per row with a WHERE clause built
 * from that row's values. Target rows come from an in-memory plan built from an IN list on a
 * single key column, or else from a SELECT of the key columns that keeps the original filter.
 * Subclasses swap in their own permission checks, target-source lookups, bulk switches and SQL
 * builders, while QueryStatement2 either builds a local SelectPlan for paging or opens a reader
 * through the session.
 */
using System;
namespace DataProviderSettings
{
    /// <summary>
    /// Base for the update, delete, upsert and insert statements; used directly, it behaves as the
    /// update, since its permission error names UPDATE and its bulk switch looks for BULK_UPDATE.
    /// The Mode value set during PrepareSchema is what hands the chosen strategy over to
    /// BuildStatement.
    /// </summary>
    internal class DmlStatement : InsertCommand2
    {
        /// <summary>
        /// Option key read through each column's sg() in ResolveMode; a column that is not a QM()
        /// column but has this option set true may appear in an equality filter without pushing the
        /// statement off mode 0.
        /// </summary>
        public static string IsValidInWhereOption = "IsValidInWhere";

        /// <summary>
        /// Dispatches on Mode: 0 runs the statement through ExecuteReader untouched, 1 goes to
        /// ExecuteBulk and every other value goes to ExecuteRowByRow; only the non-zero modes need
        /// the target rows from FetchTargetRows first.
        /// </summary>
        protected internal override IRowSet BuildStatement()
        {
            IRowSet source, result;
            if (Mode == 0)
            {
                result = this.ExecuteReader();
            }
            else
            {
                source = null;
                try
                {
                    source = FetchTargetRows();
                    // Mode 1 is the bulk path; 2, or any value other than 0 and 1, falls to the
                    // row-by-row path.
                    if (Mode == 1)
                    {
                        result = this.ExecuteBulk(source);
                    }
                    else
                    {
                        result = ExecuteRowByRow(source, null);
                    }
                }
                finally
                {
                    // Closing in finally releases the fetched rows even when the bulk or row path
                    // throws; ExecuteBulk may hand this same source on to ExecuteRowByRow, which
                    // reads it before this close runs.
                    if (source != null)
                    {
                        source.CloseSource();
                    }
                }
            }
            return result;
        }
        protected internal override void ValidateQuery()
        {
            base.ValidateQuery();
            // The operation is refused only when all three hold: allowOperation is set, the
            // connection lacks the DQ.I permission, and the query has a procedure model; any one
            // of them failing lets the statement through.
            bool allowed = !allowOperation || connection.HasPermission(DQ.I) || query.AsProcedureModel() == null;
            if (!allowed)
            {
                string source = "UpdateStatement";
                string message = "The provider does not allow the \"{0}\" operation.";
                object[] args = new object[1];
                // The operation name fills the {0} placeholder of the message, so the text ends
                // with "UPDATE" in quotes.
                args[0] = "UPDATE";
                throw ErrorFactory.h(source, message, args);
            }
        }
        /// <summary>
        /// Passthrough connections skip every step, so Mode keeps whatever value it already had.
        /// Otherwise the order matters: parameters are bound before RewriteQuery, and schemaInfo is
        /// set from GetCatalogName only when the rewrite reports success, which ResolveMode needs
        /// before it can pick anything but mode 0.
        /// </summary>
        protected internal override void PrepareSchema()
        {
            if (!connection.IsQueryPassthrough())
            {
                BindParameters();
                if (RewriteQuery())
                {
                    schemaInfo = GetCatalogName();
                }
                // Runs on every non-passthrough prepare whatever the
                // AllowNonKeyColumnInWhereClause setting; it does nothing when the metadata holds
                // no entry for the update's target.
                CheckReadOnlyColumns(connection, query.AsProcedureModel(), columnMetadata);
                // Defaults to true, so unless the connection turns the setting off the mode is
                // resolved in the else branch below.
                bool allowNonKeyColumns = connection.GetBoolSetting("AllowNonKeyColumnInWhereClause", true);
                if (!allowNonKeyColumns)
                {
                    // columnMetadata is normally already loaded by RewriteQuery above; this reload
                    // only covers a null left behind.
                    if (null == columnMetadata)
                    {
                        columnMetadata = connection.GetMetadataMap(query.GetStatement());
                    }
                    // When the Lz check on the query holds, the query is replaced; nothing in this
                    // branch assigns Mode.
                    if (new Lz(columnMetadata, GetCatalogName(), true).v(query))
                    {
                        ReplaceQuery(query);
                    }
                }
                else
                {
                    // The schema cache serves as the parameter source that ResolveMode passes to
                    // BuildParameters, and the parsed statement supplies the filter and columns it
                    // inspects.
                    Mode = ResolveMode(GetSchemaCache(), query.GetStatement());
                }
            }
        }
        /// <summary>
        /// Loads the column metadata map at most once per statement (only while it is null),
        /// applies the column list, then defers to the base rewrite, whose result decides in
        /// PrepareSchema whether schemaInfo gets set.
        /// </summary>
        public override bool RewriteQuery()
        {
            bool rewritten = false;
            if (null == columnMetadata)
            {
                columnMetadata = connection.GetMetadataMap(query.GetStatement());
            }
            ApplyColumnList(query);
            rewritten = base.RewriteQuery();
            return rewritten;
        }
        public override void ApplyColumnList(ParsedStatement statement)
        {
            base.ApplyColumnList(statement);
        }
        protected internal override bool HasTarget()
        {
            bool hasTarget = false;
            // Requires the whole chain of query, procedure model and its b() to be non-null;
            // ResolveMode returns mode 0 whenever this is true.
            hasTarget = query != null && query.AsProcedureModel() != null && query.AsProcedureModel().b() != null;
            return hasTarget;
        }
        protected internal override ClientInfo GetTargetSource()
        {
            ClientInfo target = null;
            // Uses the same null checks as HasTarget, so this returns null exactly when HasTarget
            // is false and otherwise returns the sK() of that b() value.
            if (query != null && query.AsProcedureModel() != null && query.AsProcedureModel().b() != null)
            {
                RestrictionBag source;
                source = query.AsProcedureModel().b();
                target = source.sK();
            }
            return target;
        }
        protected internal override bool IsBulkInsert()
        {
            // True when UpdateMode passes the nF test against "General" or the ny test finds
            // BULK_UPDATE in the statement's bulk operations; ResolveMode tests the General case
            // before calling this, so there only the BULK_UPDATE test can lead to mode 1.
            bool bulk = KeywordHelper.nF("General", connection.GetStringOption(CacheFeature.UpdateMode)) || KeywordHelper.ny(connection.GetBulkOperations(query.GetStatement()), "BULK_UPDATE");
            return bulk;
        }
        /// <summary>
        /// Used by ExecuteBulk when more than one row was staged. The column text is built once,
        /// each key column is appended in brackets, and that single list serves both the target and
        /// the inner SELECT; for example, if A returns "[Price]" and the only key column is Id, the
        /// list becomes "[Price], [Id]".
        /// </summary>
        protected internal override string BuildInsertSelect(ColumnList<CommandNode> columns, ColumnInfo[] keyColumns)
        {
            RequestSender builder = RequestSender.M();
            string columnList = builder.A(columns);
            StringBuffer buffer = new StringBuffer(columnList);
            foreach (ColumnInfo column in keyColumns)
            {
                buffer.PC(", [").PC(column.X()).PC("]");
            }
            columnList = buffer.ToString();
            buffer.u(0);
            string tableName, sql;
            tableName = builder.dg(schemaInfo);
            // The target table text comes from schemaInfo and the SELECT source from
            // ExpressionHelper.f(schemaInfo), both rendered through dg.
            buffer.PC("UPDATE ").PC(tableName).PC(" (").PC(columnList).PC(") (SELECT ").PC(columnList).PC(" FROM ").PC(builder.dg(ExpressionHelper.f(schemaInfo))).PC(")");
            sql = buffer.ToString();
            return sql;
        }
        /// <summary>
        /// Returns 0 without inspecting columns when schemaInfo is null, when its v() passes the Qk
        /// test, when HasTarget is true, when SkipKeyResolution is on, or when the authenticator
        /// scope's state is DataSourceKind.None. Otherwise the columns from BuildParameters are
        /// split into QM() columns and IsValidInWhere columns, and the shape of the filter decides
        /// between modes 0, 1 and 2.
        /// </summary>
        protected internal override int ResolveMode(IParameterSource source, CommandBase statement)
        {
            IEntryScope scope;
            ColumnList<CommandNode> keyColumns, filterColumns;
            ColumnInfo[] columns;
            string name;
            bool validInWhere;
            Expression filter;
            int mode = 0;
            if (schemaInfo != null && !KeywordHelper.Qk(schemaInfo.v()))
            {
                if (!HasTarget())
                {
                    if (!connection.GetBoolOption(CacheFeature.SkipKeyResolution, false))
                    {
                        // The scope comes from the connection's authenticator for a request built
                        // from the current query and parameter mode, and its state gates whether
                        // key resolution happens at all.
                        scope = connection.CreateAuthenticator().Ut(new CommandRequest(query, parameterMode, (string)null, (string)null));
                        if (DataSourceKind.None != scope.GetState())
                        {
                            keyColumns = new ColumnList<CommandNode>();
                            filterColumns = new ColumnList<CommandNode>();
                            columns = BuildParameters(source);
                            // A QM() column goes only to keyColumns even if it also carries
                            // IsValidInWhere, and a column with neither is left out of both lists.
                            foreach (ColumnInfo column in columns)
                            {
                                name = column.X();
                                validInWhere = KeywordHelper.nT(column.sg(IsValidInWhereOption), false);
                                if (column.QM())
                                {
                                    keyColumns.Add(new ColumnNode(name, name));
                                }
                                else if (validInWhere)
                                {
                                    filterColumns.Add(new ColumnNode(name, name));
                                }
                            }
                            filter = statement.sQ();
                            // A filter of equality comparisons joined only by And, over the key
                            // columns plus allowed filter columns, keeps mode 0; first
                            // ValidateKeyFilter may throw for an update or delete whose metadata
                            // fails its key check.
                            if (this.IsKeyEqualityFilter(filter, keyColumns, filterColumns))
                            {
                                if (null == columnMetadata)
                                {
                                    columnMetadata = connection.GetMetadataMap(query.GetStatement());
                                }
                                ValidateKeyFilter(query.AsProcedureModel(), columnMetadata);
                                mode = 0;
                            }
                            else if (KeywordHelper.nF("General", connection.GetStringOption(CacheFeature.UpdateMode)))
                            {
                                mode = 2;
                            }
                            else if (IsBulkInsert() && this.AllColumnsLinked(statement))
                            {
                                mode = 1;
                            }
                            else
                            {
                                // Every remaining case falls back to the row-by-row mode.
                                mode = 2;
                            }
                        }
                    }
                }
            }
            return mode;
        }
        /// <summary>
        /// Produces the statement head that ExecuteRowByRow extends by appending " WHERE " and
        /// per-row conditions directly, fed here with the update command and the given columns.
        /// </summary>
        protected internal virtual string BuildWhereClause(ColumnList<CommandNode> columns)
        {
            UpdateCommand update = GetQuery().AsProcedureModel();
            RequestSender builder = RequestSender.M();
            builder.u(update);
            builder.b(columns);
            builder.J(null);
            string sql = builder.q();
            return sql;
        }
        /// <summary>
        /// Builds a SELECT of the key columns from schemaInfo and reuses the original statement's
        /// sQ() expression as its filter when there is one. The exception fires when keyColumns.W()
        /// is 0.
        /// </summary>
        protected internal virtual string BuildKeyQuery(ColumnList<CommandNode> keyColumns)
        {
            Expression filter;
            QueryCommand select;
            RequestSender builder;
            string sql;
            if (keyColumns.W() == 0)
            {
                throw new System.Exception("This update, delete or upsert operation requires a primary key.");
            }
            filter = GetQuery().GetStatement().sQ();
            select = new QueryCommand((ServiceContext)null);
            select.ND(keyColumns);
            select.NQ(schemaInfo);
            if (filter != null)
            {
                select.Na(filter);
            }
            builder = RequestSender.M();
            builder.f(select);
            sql = builder.q();
            return sql;
        }
        /// <summary>
        /// True only when every column in the statement's se() list has a non-null HI() link whose
        /// Hj() holds; a null statement or null column list yields true, and the finally block
        /// disposes the enumerator on every exit, the early false included.
        /// </summary>
        private bool AllColumnsLinked(CommandBase statement)
        {
            ColumnList<CommandNode> columns;
            if (statement != null)
            {
                columns = statement.se();
                if (columns != null)
                {
                    RowValueEnumerator<CommandNode> enumerator = columns.M();
                    try
                    {
                        while (enumerator.MoveNext())
                        {
                            CommandNode column;
                            EntityLink link;
                            column = enumerator.Current;
                            link = column.HI();
                            if (link == null || !link.Hj())
                            {
                                return false;
                            }
                        }
                    }
                    finally
                    {
                        if (enumerator != null)
                        {
                            ((System.IDisposable)enumerator).Dispose();
                        }
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// Prefers the in-memory lookup from BuildKeyLookup; only when that returns null is the key
        /// query run through ExecuteInsertStatement, with the statement's parameters because the
        /// key query carries the original filter.
        /// </summary>
        private IRowSet FetchTargetRows()
        {
            IRowSet lookup = this.BuildKeyLookup(query.GetStatement());
            IRowSet rows = null;
            if (null != lookup)
            {
                rows = lookup;
            }
            else
            {
                rows = this.ExecuteInsertStatement(BuildKeyQueryStatement(), parameters);
            }
            return rows;
        }
        /// <summary>
        /// Shortcut for a filter of the form key column In constant list: when keyColumns.G() is 1
        /// and the filter's left node names that column, each list item becomes one row holding
        /// that value, and a SelectPlan over those rows stands in for a server query. Any other
        /// filter shape leaves rows empty, and the method returns null.
        /// </summary>
        private IRowSet BuildKeyLookup(CommandBase statement)
        {
            ColumnSet keyColumns = new ColumnSet();
            ColumnInfo[] columns = BuildParameters(GetSchemaCache());
            foreach (ColumnInfo column in columns)
            {
                if (column.QM())
                {
                    keyColumns.h(column);
                }
            }
            SelectPlan plan;
            plan = null;
            RowList<IValueTree> rows;
            Expression filter;
            ColumnList<CommandNode> selectColumns;
            rows = new RowList<IValueTree>();
            filter = statement.sQ();
            // The checks are ordered so each cast is guarded: null first, then BinaryExpression,
            // then a ColumnNode from L(), then the In operator.
            if (null != filter && filter is BinaryExpression && ((BinaryExpression)filter).L() is ColumnNode && ((BinaryExpression)filter).i() == ComparisonOperator.In)
            {
                BinaryExpression comparison = (BinaryExpression)filter;
                ColumnNode keyNode = (ColumnNode)comparison.L();
                // With G() other than 1 the shortcut is skipped; the name check compares the left
                // node's L() with X() of the single key column.
                if (keyColumns.G() == 1 && keyNode.L().Equals(((ColumnCollection<ColumnInfo>)keyColumns).X(0).X()))
                {
                    EntityLink right = comparison.y();
                    // Only a ConstantExpression right side is expanded; any other right side
                    // leaves rows empty.
                    if (right is ConstantExpression)
                    {
                        ConstantExpression valueList = (ConstantExpression)right;
                        EntityLink[] items = valueList.n();
                        foreach (EntityLink item in items)
                        {
                            // Each item is cast to ValueExpression, so an item of another kind
                            // throws InvalidCastException here; a list of three values yields
                            // three rows, each with one entry under the key node's L() name.
                            ValueExpression value = (ValueExpression)item;
                            IValueTree row = RowFactory.L();
                            row.ga(keyNode.L(), value.X());
                            rows.Add(row);
                        }
                    }
                }
            }
            if (rows.sB() > 0)
            {
                // The plan reads from a table named "dummy", so the metadata registers all the
                // table's columns under that same name, letting the plan resolve the selected key
                // column.
                ColumnMap<string, ColumnSet> metadata = new ColumnMap<string, ColumnSet>();
                metadata.L("dummy", new ColumnSet(columns));
                ColumnInfo key = keyColumns.d(0);
                CommandBase select;
                ClientInfo table;
                select = new QueryCommand((ServiceContext)null);
                table = new ClientInfo("dummy");
                select.NQ(table);
                selectColumns = new ColumnList<CommandNode>();
                ColumnNode keyColumn = new ColumnNode(table, key.X());
                selectColumns.Add(keyColumn);
                select.ND(selectColumns);
                plan = new SelectPlan(connection, select, rows);
                plan.NV(metadata);
            }
            return plan;
        }
        /// <summary>
        /// Collects the QM() columns from the schema cache as same-named ColumnNode entries and
        /// parses the SQL from BuildKeyQuery back into a ParsedStatement, so BuildKeyQuery's
        /// exception for zero key columns surfaces through here.
        /// </summary>
        private ParsedStatement BuildKeyQueryStatement()
        {
            ColumnList<CommandNode> keyColumns = new ColumnList<CommandNode>();
            ColumnInfo[] columns = BuildParameters(GetSchemaCache());
            string sql;
            foreach (ColumnInfo column in columns)
            {
                string name = column.X();
                if (column.QM())
                {
                    keyColumns.Add(new ColumnNode(name, name));
                }
            }
            sql = BuildKeyQuery(keyColumns);
            ParsedStatement statement = ParsedStatement.Parse(sql);
            return statement;
        }
        /// <summary>
        /// Applies only to an UpdateCommand without b() or a DeleteCommand without c(); anything
        /// else, or a null argument, passes silently. With no sQ() filter it throws fu.W(405); with
        /// a filter but no metadata entry for the lowercased G() name it returns without checking.
        /// </summary>
        private static void ValidateKeyFilter(CommandBase statement, ColumnMap<string, ColumnSet> metadata)
        {
            if (statement != null && metadata != null)
            {
                if (!(statement is UpdateCommand && ((UpdateCommand)statement).b() != null) && !(statement is DeleteCommand && ((DeleteCommand)statement).c() != null))
                {
                    if (statement is UpdateCommand || statement is DeleteCommand)
                    {
                        ColumnSet columns;
                        columns = metadata.L(statement.G().ToLower());
                        if (statement.sQ() != null)
                        {
                            if (columns == null)
                            {
                                return;
                            }
                            int keyCount;
                            bool allPresent;
                            keyCount = 0;
                            allPresent = true;
                            // Counts the columns whose dd() holds and requires each such name to
                            // pass J() on the same set, stopping at the first failure; a set where
                            // no column passes dd() also throws, even though nothing was reported
                            // missing.
                            for (int index = 0; index < columns.G(); index++)
                            {
                                if (columns.dd(index))
                                {
                                    keyCount++;
                                    string name = columns.L(index);
                                    if (!((ColumnCollection<ColumnInfo>)columns).J(name))
                                    {
                                        allPresent = false;
                                        break;
                                    }
                                }
                            }
                            if (keyCount == 0 || !allPresent)
                            {
                                throw fu.W(405);
                            }
                        }
                        else
                        {
                            throw fu.W(405);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// For an update without b() whose target, looked up by lowercased G(), has metadata,
        /// passes each column of the update's se() list to StatementBase.CheckReadOnly along with
        /// that column set; when the lookup finds nothing, no column is checked.
        /// </summary>
        private static void CheckReadOnlyColumns(SageConnection sageConnection, UpdateCommand update, ColumnMap<string, ColumnSet> metadata)
        {
            if (update != null && metadata != null && null == update.b())
            {
                ColumnSet columns;
                columns = metadata.L(update.G().ToLower());
                if (columns != null)
                {
                    RowValueEnumerator<CommandNode> enumerator = update.se().M();
                    try
                    {
                        while (enumerator.MoveNext())
                        {
                            CommandNode column;
                            column = enumerator.Current;
                            StatementBase.CheckReadOnly(sageConnection, column, columns);
                        }
                    }
                    finally
                    {
                        if (enumerator != null)
                        {
                            ((System.IDisposable)enumerator).Dispose();
                        }
                    }
                }
            }
        }
        /// <summary>
        /// True when every LogicalExpression reached through T() and y() uses op; a non-logical
        /// node, null included, counts as true and ends that branch, so an And holding a nested
        /// logical node with another operator returns false.
        /// </summary>
        private static bool IsUniformLogical(EntityLink node, LogicalOperator op)
        {
            LogicalExpression logical;
            bool result = true;
            if (node is LogicalExpression)
            {
                logical = (LogicalExpression)node;
                if (logical.i() != op)
                {
                    return false;
                }
                else
                {
                    if (!IsUniformLogical(logical.T(), op) || !IsUniformLogical(logical.y(), op))
                    {
                        return false;
                    }
                    else
                    {
                        return true;
                    }
                }
            }
            else
            {
                return result;
            }
        }
        /// <summary>
        /// Walks the same logical tree and requires every BinaryExpression it meets to use op; it
        /// does not look at which logical operators join them, which IsUniformLogical covers, and
        /// treats other node kinds and null as passing.
        /// </summary>
        private static bool AllComparisonsUse(EntityLink node, ComparisonOperator op)
        {
            LogicalExpression logical;
            BinaryExpression comparison;
            bool result = true;
            if (node is LogicalExpression)
            {
                logical = (LogicalExpression)node;
                if (!AllComparisonsUse(logical.T(), op) || !AllComparisonsUse(logical.y(), op))
                {
                    return false;
                }
            }
            else if (node is BinaryExpression)
            {
                comparison = (BinaryExpression)node;
                if (comparison.i() != op)
                {
                    return false;
                }
            }
            return result;
        }
        /// <summary>
        /// Every join must be And and every comparison Equal, every key column must appear among
        /// the nodes vkb.A returns for the filter, and the final count check rejects extra columns
        /// not listed in filterColumns. A null filter passes both tree checks, so with
        /// keyColumns.W() at 0 it returns true.
        /// </summary>
        private bool IsKeyEqualityFilter(Expression filter, ColumnList<CommandNode> keyColumns, ColumnList<CommandNode> filterColumns)
        {
            RowList<CommandNode> referenced;
            ColumnMap<string, CommandNode> byName;
            if (!IsUniformLogical(filter, LogicalOperator.And))
            {
                return false;
            }
            if (!AllComparisonsUse(filter, ComparisonOperator.Equal))
            {
                return false;
            }
            if (keyColumns.W() == 0)
            {
                return true;
            }
            // The nodes are indexed by lowercased L(), so repeated references to one column
            // collapse into a single entry of byName.
            referenced = vkb.A(filter);
            if (referenced != null && referenced.sB() != 0)
            {
                byName = new ColumnMap<string, CommandNode>();
                ColumnEnumerator<CommandNode> references = referenced.k();
                try
                {
                    while (references.MoveNext())
                    {
                        CommandNode column = references.Current;
                        string name;
                        name = column.L();
                        byName.L(name.ToLower(), column);
                    }
                }
                finally
                {
                    if (references != null)
                    {
                        ((System.IDisposable)references).Dispose();
                    }
                }
                RowValueEnumerator<CommandNode> keys = keyColumns.M();
                try
                {
                    while (keys.MoveNext())
                    {
                        CommandNode key = keys.Current;
                        // Both sides are lowercased, so a filter naming Id matches a key column
                        // named ID.
                        if (!byName.ContainsKey(key.L().ToLower()))
                        {
                            return false;
                        }
                    }
                }
                finally
                {
                    if (keys != null)
                    {
                        ((System.IDisposable)keys).Dispose();
                    }
                }
                int matched;
                matched = 0;
                RowValueEnumerator<CommandNode> others = filterColumns.M();
                try
                {
                    while (others.MoveNext())
                    {
                        CommandNode other = others.Current;
                        if (byName.ContainsKey(other.L().ToLower()))
                        {
                            matched++;
                        }
                    }
                }
                finally
                {
                    if (others != null)
                    {
                        ((System.IDisposable)others).Dispose();
                    }
                }
                // The comparison sets keyColumns.W() plus matched against byName.v(). With filter
                // columns {Region} and byName holding id and region, matched is 1; adding a third
                // referenced column that is in neither list raises byName's entries without
                // raising the left side.
                return keyColumns.W() + matched == byName.v();
            }
            // With at least one key column, a null or empty reference list returns false.
            return false;
        }
        /// <summary>
        /// Walks the table's columns in table order: QM() columns go to keys, and the others are
        /// kept only when some statement column matches their name through StringHelper2.L;
        /// ordered.y(keys) then combines the two lists before conversion to a ColumnInfo array. A
        /// null statement list keeps only the QM() columns.
        /// </summary>
        private ColumnInfo[] OrderColumnsForInsert(ColumnList<CommandNode> columns, ColumnInfo[] tableColumns)
        {
            RowList<ColumnInfo> ordered = new RowList<ColumnInfo>();
            RowList<ColumnInfo> keys = new RowList<ColumnInfo>();
            ColumnInfo[] result;
            foreach (ColumnInfo column in tableColumns)
            {
                if (column.QM())
                {
                    keys.Add(column);
                }
                else if (columns != null)
                {
                    RowValueEnumerator<CommandNode> enumerator = columns.M();
                    try
                    {
                        while (enumerator.MoveNext())
                        {
                            string name = enumerator.Current.L();
                            if (StringHelper2.L(name, column.X()))
                            {
                                ordered.Add(column);
                                break;
                            }
                        }
                    }
                    finally
                    {
                        if (enumerator != null)
                        {
                            ((System.IDisposable)enumerator).Dispose();
                        }
                    }
                }
            }
            ordered.y(keys);
            result = ordered.R(typeof(ColumnInfo));
            return result;
        }
        /// <summary>
        /// Fills a shared ordinal map and a value template. Statement columns come first, keyed by
        /// lowercased name, with the converter's hw text of their mapping's E() or the literal
        /// "NULL" when there is no mapping. Source columns follow under their X() names as
        /// returned, with no value added. ExecuteBulk clones the template and appends the source
        /// values, so they land at the ordinals assigned here; for example, statement column Price
        /// and source column Id give price at 0 and Id at 1.
        /// </summary>
        private void BuildRowTemplate(ColumnList<CommandNode> columns, ColumnInfo[] sourceColumns, ConfigSection ordinals, RowValues values)
        {
            int index = 0;
            ValueConverter converter;
            if (columns != null)
            {
                converter = connection.GetNumberFormatter();
                RowValueEnumerator<CommandNode> enumerator = columns.M();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        CommandNode column = enumerator.Current;
                        ColumnMapping mapping;
                        mapping = column.v();
                        string text = mapping == null ? "NULL" : converter.hw(mapping.E());
                        ordinals.d(column.L().ToLower(), index++);
                        values.Add(text);
                    }
                }
                finally
                {
                    if (enumerator != null)
                    {
                        ((System.IDisposable)enumerator).Dispose();
                    }
                }
            }
            if (sourceColumns != null)
            {
                foreach (ColumnInfo sourceColumn in sourceColumns)
                {
                    ordinals.d(sourceColumn.X(), index++);
                }
            }
        }
        /// <summary>
        /// Drops the statement columns whose names match any excluded column through
        /// StringHelper2.L; it returns null both for null input and when nothing remains, never an
        /// empty list.
        /// </summary>
        private ColumnList<CommandNode> ExcludeColumns(ColumnList<CommandNode> columns, ColumnInfo[] excluded)
        {
            ColumnList<CommandNode> remaining;
            if (columns == null)
            {
                return null;
            }
            remaining = new ColumnList<CommandNode>();
            RowValueEnumerator<CommandNode> enumerator = columns.M();
            try
            {
                while (enumerator.MoveNext())
                {
                    CommandNode column = enumerator.Current;
                    string name;
                    bool found = false;
                    name = column.L();
                    foreach (ColumnInfo info in excluded)
                    {
                        found = StringHelper2.L(name, info.X());
                        if (found)
                        {
                            break;
                        }
                    }
                    if (found)
                    {
                        continue;
                    }
                    remaining.Add(column);
                }
            }
            finally
            {
                if (enumerator != null)
                {
                    ((System.IDisposable)enumerator).Dispose();
                }
            }
            return remaining.W() == 0 ? null : remaining;
        }
        /// <summary>
        /// Stages every source row in the DbSession batch under schemaInfo, then picks by row
        /// count: none returns a result built with J(0), exactly one goes through ExecuteRowByRow,
        /// and more runs the SQL from BuildInsertSelect. The finally block calls
        /// batch.u(schemaInfo) and batch.b() on every exit.
        /// </summary>
        private IRowSet ExecuteBulk(IRowSet source)
        {
            DbSession batch = connection.GetCommandBuilder();
            try
            {
                ColumnInfo[] sourceColumns = source.GetColumns();
                ColumnList<CommandNode> columns;
                // With ExcludeSourceColumns on, columns the source already supplies are removed
                // from the statement columns, which can leave null.
                if (!connection.GetBoolOption(CacheFeature.ExcludeSourceColumns, false))
                {
                    columns = GetQuery().GetStatement().se();
                }
                else
                {
                    columns = ExcludeColumns(GetQuery().GetStatement().se(), sourceColumns);
                }
                ColumnInfo[] tableColumns;
                // Table columns are read fresh from the connection using schemaInfo's f(), R() and
                // v() parts.
                tableColumns = OrderColumnsForInsert(columns, connection.GetColumns(schemaInfo.f(), schemaInfo.R(), schemaInfo.v()));
                batch.A(schemaInfo, tableColumns);
                ValueConverter converter;
                converter = connection.GetNumberFormatter();
                ConfigSection ordinals;
                RowValues template;
                ordinals = new ConfigSection();
                template = new RowValues();
                this.BuildRowTemplate(columns, sourceColumns, ordinals, template);
                RowList<object> lastRow = new RowList<object>();
                int count = 0;
                while (source.MoveNext())
                {
                    // lastRow holds only the current row's values, so after the loop it has the
                    // final row, which is the only row when count is 1.
                    lastRow.Clear();
                    IValueTree row = RowFactory.L();
                    row.tP(true);
                    // Each row starts from a clone of the template, so appending the source values
                    // never grows the template shared by later rows.
                    RowValues values = (RowValues)template.Clone();
                    for (int index = 0; index < source.GetColumnCount(); index++)
                    {
                        object value = source.GetValue(index);
                        lastRow.Add(value);
                        string text = converter.hw(value);
                        values.Add(text);
                    }
                    row.tw(ordinals);
                    row.tD(values);
                    batch.S(schemaInfo, row);
                    count++;
                }
                if (count == 0)
                {
                    return new ResultBuilder(connection, null).J(0).O();
                }
                else if (count == 1)
                {
                    // The source is already exhausted here, so ExecuteRowByRow receives the single
                    // row through lastRow rather than reading the source again.
                    batch.u(schemaInfo);
                    return ExecuteRowByRow(source, lastRow);
                }
                else
                {
                    string sql;
                    IRowSet result;
                    // The source columns are passed as the key column list appended after the
                    // statement columns.
                    sql = BuildInsertSelect(columns, sourceColumns);
                    CloseSession();
                    result = this.ExecuteInsertStatement(ParsedStatement.Parse(sql), null);
                    return result;
                }
            }
            finally
            {
                batch.u(schemaInfo);
                batch.b();
            }
        }
        /// <summary>
        /// Buffers all rows first (firstRow, then whatever the source still yields), then for each
        /// row runs the BuildWhereClause text plus a WHERE clause matching every source column, and
        /// sums GetSourceRowCount across those executions into the summary it returns.
        /// </summary>
        private IRowSet ExecuteRowByRow(IRowSet source, RowList<object> firstRow)
        {
            ColumnInfo[] sourceColumns = source.GetColumns();
            ColumnList<CommandNode> columns;
            string updateSql;
            int affected = 0;
            // These are the statement's own parameters; each row copies them into a fresh binder,
            // so per-row values never accumulate in the shared one.
            ColumnBinder baseParameters = parameters;
            RowList<object[]> rows;
            if (!connection.GetBoolOption(CacheFeature.ExcludeSourceColumns, false))
            {
                columns = query.GetStatement().se();
            }
            else
            {
                columns = ExcludeColumns(GetQuery().GetStatement().se(), sourceColumns);
            }
            updateSql = BuildWhereClause(columns);
            rows = new RowList<object[]>();
            // Added only when non-null and non-empty, which is ExecuteBulk's single-row case.
            if (firstRow != null && firstRow.sB() > 0)
            {
                rows.Add(firstRow.J());
            }
            while (source.MoveNext())
            {
                object[] row = new object[sourceColumns.Length];
                for (int index = 0; index < sourceColumns.Length; index++) row[index] = source.GetValue(index);
                rows.Add(row);
            }
            for (int rowIndex = 0; rowIndex < rows.sB(); rowIndex++)
            {
                StringBuffer sql = new StringBuffer(updateSql).PC(" WHERE ");
                ColumnBinder rowParameters = new ColumnBinder();
                // Row parameters are numbered after the base ones: if baseParameters.W() returns
                // 2, the row's first non-null value becomes @3 and the next @4, while null values
                // take no number.
                int nextParameter = baseParameters.W() + 1;
                RowValueEnumerator<ColumnValue> enumerator = baseParameters.M();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        ColumnValue parameter = enumerator.Current;
                        rowParameters.Add(parameter);
                    }
                }
                finally
                {
                    if (enumerator != null)
                    {
                        ((System.IDisposable)enumerator).Dispose();
                    }
                }
                object[] values = rows.Nx(rowIndex);
                for (int index = 0; index < source.GetColumnCount(); index++)
                {
                    object value = values[index];
                    if (index > 0)
                    {
                        sql.PC(" AND ");
                    }
                    // When Qk does not flag the column's d() text, it is written in brackets as a
                    // qualifier before the name; both parts pass through vuz.L with the bracket
                    // characters.
                    if (!KeywordHelper.Qk(sourceColumns[index].d()))
                    {
                        sql.PC("[").PC(vuz.L(sourceColumns[index].d(), "[", "]")).PC("].");
                    }
                    sql.PC("[").PC(vuz.L(sourceColumns[index].X(), "[", "]")).PC("]");
                    // A null value is written as IS NULL because an SQL equality against null
                    // never matches; for example, Id 7 and Code null with two base parameters give
                    // " WHERE [Id]=@3 AND [Code] IS NULL".
                    if (value == null)
                    {
                        sql.PC(" IS NULL");
                    }
                    else
                    {
                        int number = nextParameter++;
                        string name;
                        ColumnValue valueParameter;
                        name = number.ToString();
                        valueParameter = new ColumnValue(name, sourceColumns[index].b(), value);
                        rowParameters.Add(valueParameter);
                        sql.PC("=").PC("@" + name);
                    }
                }
                string statement;
                IRowSet result = null;
                statement = sql.ToString();
                try
                {
                    // Each row's result is closed in finally whether or not its count was read.
                    result = this.ExecuteInsertStatement(ParsedStatement.Parse(statement), rowParameters);
                    affected += result.GetSourceRowCount();
                }
                finally
                {
                    if (result != null)
                    {
                        result.CloseSource();
                    }
                }
            }
            IRowSet summary;
            // The summary carries only the total affected count, built through J.
            summary = new ResultBuilder(connection, null).J(affected).O();
            return summary;
        }
    }
    /// <summary>
    /// Delete variant: its own permission check runs after the base one, the target source comes
    /// from AsLoadStatement().c(), bulk uses a key subquery, the row path uses a bare DELETE FROM
    /// head, and the bulk switch looks for BULK_DELETE.
    /// </summary>
    internal sealed class DeleteStatement : DmlStatement
    {
        protected internal override void ValidateQuery()
        {
            // base.ValidateQuery also runs DmlStatement's UPDATE check, so a delete must pass both
            // permission checks.
            base.ValidateQuery();
            bool allowed = !allowOperation || connection.HasPermission(DQ.T) || query.AsLoadStatement() == null;
            if (!allowed)
            {
                string source = "DeleteStatement";
                string message = "The provider does not allow the \"{0}\" operation.";
                object[] args = new object[1];
                args[0] = "DELETE";
                throw ErrorFactory.h(source, message, args);
            }
        }
        protected internal override int ResolveMode(IParameterSource source, CommandBase statement)
        {
            int mode;
            // An unfiltered delete goes direct (mode 0) only when AllowUnfilteredDelete is on.
            // Otherwise, unless it has a nested source, it fails with error 405 without a WHERE
            // clause.
            if (query.GetStatement().sQ() == null && !connection.GetBoolOption(CacheFeature.AllowUnfilteredDelete, false) && !HasTarget())
            {
                throw fu.W(405);
            }
            // Also reached when HasTarget is true, there is no filter and the option is off; the
            // base then returns 0 because HasTarget is true.
            if (query.GetStatement().sQ() != null || !connection.GetBoolOption(CacheFeature.AllowUnfilteredDelete, false))
            {
                mode = base.ResolveMode(source, statement);
            }
            else
            {
                mode = 0;
            }
            return mode;
        }
        protected internal override bool HasTarget()
        {
            bool hasTarget = false;
            hasTarget = query != null && query.AsLoadStatement() != null && query.AsLoadStatement().c() != null;
            return hasTarget;
        }
        protected internal override ClientInfo GetTargetSource()
        {
            ClientInfo target = null;
            if (query != null && query.AsLoadStatement() != null && query.AsLoadStatement().c() != null)
            {
                RestrictionBag source;
                source = query.AsLoadStatement().c();
                target = source.sK();
            }
            return target;
        }
        /// <summary>
        /// Builds DELETE FROM schemaInfo with a subquery that selects the key columns from a table
        /// with the same f() and R() parts and "#Temp" appended to v().
        /// </summary>
        protected internal override string BuildInsertSelect(ColumnList<CommandNode> columns, ColumnInfo[] keyColumns)
        {
            ColumnList<CommandNode> keyNodes = new ColumnList<CommandNode>();
            foreach (ColumnInfo column in keyColumns)
            {
                keyNodes.Add(new ColumnNode(column.X()));
            }
            QueryCommand select;
            DeleteCommand delete;
            RequestSender builder;
            select = new QueryCommand((ServiceContext)null);
            select.NQ(new ClientInfo(schemaInfo.f(), schemaInfo.R(), schemaInfo.v() + "#Temp"));
            select.ND(keyNodes);
            delete = new DeleteCommand((ServiceContext)null);
            delete.NQ(schemaInfo);
            delete.L(select);
            builder = RequestSender.M();
            builder.f(delete);
            string sql;
            sql = builder.q();
            return sql;
        }
        /// <summary>
        /// Returns only "DELETE FROM " and the table text; ExecuteRowByRow appends the WHERE clause
        /// for each row.
        /// </summary>
        protected internal override string BuildWhereClause(ColumnList<CommandNode> columns)
        {
            RequestSender builder = RequestSender.M();
            string tableName = builder.dg(schemaInfo);
            StringBuffer buffer = new StringBuffer();
            buffer.PC("DELETE FROM ").PC(tableName);
            string sql = buffer.ToString();
            return sql;
        }
        protected internal override bool IsBulkInsert()
        {
            // Same switch as the update's, except that the ny test looks for BULK_DELETE.
            bool bulk = KeywordHelper.nF("General", connection.GetStringOption(CacheFeature.UpdateMode)) || KeywordHelper.ny(connection.GetBulkOperations(query.GetStatement()), "BULK_DELETE");
            return bulk;
        }
    }
    /// <summary>
    /// Upsert variant whose ResolveMode always returns 0 and whose PrepareSchema neither checks for
    /// passthrough nor assigns Mode.
    /// </summary>
    internal sealed class UpsertStatement : DmlStatement
    {
        protected internal override void PrepareSchema()
        {
            // Parameters are bound before the rewrite, and schemaInfo is set only when the rewrite
            // reports success.
            BindParameters();
            bool rewritten;
            rewritten = RewriteQuery();
            if (!rewritten) return;
            schemaInfo = GetCatalogName();
        }
        protected internal override void ValidateQuery()
        {
            base.ValidateQuery();
            // Same rule as the update check, but with the DQ.S permission and the query's execute
            // model.
            bool allowed = !allowOperation || connection.HasPermission(DQ.S) || query.AsExecuteModel() == null;
            if (!allowed)
            {
                string source = "UpsertStatement";
                string message = "The provider does not allow the \"{0}\" operation.";
                object[] args = new object[1];
                args[0] = "UPSERT";
                throw ErrorFactory.h(source, message, args);
            }
        }
        protected internal override bool IsBulkInsert()
        {
            // Unlike the update and delete switches, General mode turns bulk off here: BULK_UPSERT
            // must be listed and UpdateMode must fail the General test.
            bool bulk = KeywordHelper.ny(connection.GetBulkOperations(query.GetStatement()), "BULK_UPSERT") && !KeywordHelper.nF("General", connection.GetStringOption(CacheFeature.UpdateMode));
            return bulk;
        }
        protected internal override int ResolveMode(IParameterSource source, CommandBase statement)
        {
            int mode = 0;
            return mode;
        }
        protected internal override bool HasTarget()
        {
            bool hasTarget = false;
            hasTarget = query != null && query.AsExecuteModel() != null && query.AsExecuteModel().J() != null;
            return hasTarget;
        }
        protected internal override ClientInfo GetTargetSource()
        {
            ClientInfo target = null;
            if (query != null && query.AsExecuteModel() != null && query.AsExecuteModel().J() != null)
            {
                RestrictionBag source;
                source = query.AsExecuteModel().J();
                target = source.sK();
            }
            return target;
        }
        protected internal override string BuildKeyQuery(ColumnList<CommandNode> keyColumns)
        {
            string sql = null;
            return sql;
        }
        protected internal override string BuildInsertSelect(ColumnList<CommandNode> columns, ColumnInfo[] keyColumns)
        {
            string sql = null;
            return sql;
        }
        protected internal override string BuildWhereClause(ColumnList<CommandNode> columns)
        {
            string sql = null;
            return sql;
        }
    }
    /// <summary>
    /// Prepares like the upsert, except that passthrough connections skip preparation entirely, and
    /// it never reports a target.
    /// </summary>
    internal sealed class InsertStatement : DmlStatement
    {
        protected internal override void PrepareSchema()
        {
            bool passthrough;
            passthrough = connection.IsQueryPassthrough();
            if (!passthrough)
            {
                BindParameters();
                bool rewritten = RewriteQuery();
                if (!rewritten) return;
                schemaInfo = GetCatalogName();
            }
        }
        protected internal override bool HasTarget()
        {
            bool hasTarget = false;
            return hasTarget;
        }
    }
    /// <summary>
    /// Query statement that only binds parameters in PrepareSchema and then either pages locally or
    /// reads through the session.
    /// </summary>
    internal sealed class QueryStatement2 : QueryBuilderBase
    {
        protected internal override void PrepareSchema()
        {
            BindParameters();
        }
        /// <summary>
        /// When Gk.L(offset) holds and DisableLocalPaging is off, this returns a SelectPlan built
        /// locally over an empty row list instead of querying; otherwise it opens a reader through
        /// CreateStatement.
        /// </summary>
        protected internal override IRowSet BuildStatement()
        {
            bool pageable = Gk.L(offset);
            ParsedStatement statement;
            if (pageable && !connection.GetBoolOption(CacheFeature.DisableLocalPaging, false))
            {
                statement = query;
                ClientInfo table;
                table = GetCatalogName();
                ColumnMap<string, ColumnSet> metadata;
                metadata = new ColumnMap<string, ColumnSet>();
                IRowSet result;
                // With a named table that has QM() columns, the plan's statement becomes a SELECT
                // of those columns from schemaInfo, and the metadata registers the table's columns
                // under its lowercased name; otherwise the original query is used with empty
                // metadata.
                if (table != null && table.v() != null)
                {
                    QueryOptions options = new QueryOptions();
                    options.k = false;
                    options.X = false;
                    options.R = false;
                    options.l = false;
                    ColumnInfo[] columns = connection.GetColumnRows(table.f(), table.R(), table.v(), options);
                    ColumnList<CommandNode> keyColumns = new ColumnList<CommandNode>();
                    for (int index = 0; index < columns.Length; index++)
                    {
                        if (columns[index].QM())
                        {
                            keyColumns.Add(new ColumnNode(columns[index].X()));
                        }
                    }
                    // No QM() columns leaves statement as the original query and metadata empty.
                    if (keyColumns.W() > 0)
                    {
                        QueryCommand select = new QueryCommand((ServiceContext)null);
                        select.ND(keyColumns);
                        select.NQ(schemaInfo);
                        statement = new ParsedStatement(select);
                        metadata.L(table.v().ToLower(), new ColumnSet(columns));
                    }
                }
                SelectPlan plan;
                plan = new SelectPlan(connection, statement.GetStatement(), new RowList<IValueTree>());
                plan.NV(metadata);
                result = plan;
                return result;
            }
            else
            {
                return CreateStatement();
            }
        }
        /// <summary>
        /// Empty override: no column list is applied to query statements.
        /// </summary>
        public override void ApplyColumnList(ParsedStatement statement)
        {
        }
        /// <summary>
        /// Sends the current query with its parameter mode through the session's Vm, keeps the
        /// reader in the dataReader field, and wraps it with VI using the parameters and the offset
        /// from GetOffset.
        /// </summary>
        protected internal override IRowSet CreateStatement()
        {
            ProviderContext context;
            context = GetSession();
            CommandRequest request = new CommandRequest(query, this.GetParameterMode(), (string)null, (string)null);
            int start = this.GetOffset();
            dataReader = context.Vm(request);
            IRowSet result = context.VI(dataReader, parameters, start);
            return result;
        }
    }
    /// <summary>
    /// Execute statement that does no schema preparation and returns a result assembled by
    /// ResultBuilder from an empty column set and empty row values, passing the parsed statement to
    /// M.
    /// </summary>
    internal sealed class ExecuteStatement : StatementBase
    {
        protected internal override void PrepareSchema()
        {
        }
        protected internal override IRowSet BuildStatement()
        {
            IRowSet result = new ResultBuilder(connection, null).T(new ColumnInfo[0], new RowValues()).M(new ui(), null, query.GetStatement(), true).O();
            return result;
        }
    }
}
