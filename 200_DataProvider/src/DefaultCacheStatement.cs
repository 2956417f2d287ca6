/*
 * Concrete cached statement that fills in the caching hooks: parameter setup binds cached column
 * metadata into the query, ApplyRewrites applies permission rewrites and limit handling,
 * CreateCachedPlan builds or reuses a prepared command, and WrapResult registers each result with
 * the session's change tracker.
 */
using System;

namespace DataProvider {

internal class DefaultCacheStatement : CachedStatementBase {
    protected internal override void OnStart() {
        // Parameters are bound at start only when the database is not deferred.
        bool skip = Database.IsDeferred();
        if (!skip) {
            this.BindQueryParameters();
        }
    }

    protected internal override void InitializeParameters() {
        base.InitializeParameters();
        bool skip = Features.IsNativeQuery();
        if (!skip) {
            // Column binding applies only to non-native queries that are a select, where, case,
            // from, table reference or subquery.
            skip = Query.AsSelect() == null && Query.AsWhere() == null && Query.AsCase() == null && Query.AsFrom() == null && Query.AsTableRef() == null && Query.AsSubquery() == null;
            if (!skip) {
                new ReadNormalizer(Session).VisitNode(Query);
                IStatementBuilder builder = this.GetCommandFactory();
                ConnectionProperties<string, ColumnInfoCollection> cachedColumns = new ConnectionProperties<string, ColumnInfoCollection>();
                // Walks the command factory chain through GetInner and stops at the first
                // CachedSchemaProvider; a new provider for the session then supplies columns per
                // table, keyed by table name alone, so same-named tables in different schemas
                // overwrite each other. Any exception keeps what was collected, and the binder
                // runs even on an empty map.
                while (builder != null) {
                    skip = !(builder is CachedSchemaProvider);
                    if (!skip) {
                        try {
                            CachedSchemaProvider provider = new CachedSchemaProvider(Session, null);
                            ItemList2<QualifiedName> tables = SqlTypeMapper.CollectAllColumns(Query.GetNode());
                            skip = tables == null;
                            if (!skip) {
                                foreach (QualifiedName table in tables) {
                                    ConnectionSettings5[] columns = provider.GetColumns(table.GetCatalog(), table.GetSchema(), table.GetName(), null);
                                    skip = columns == null;
                                    if (!skip) {
                                        cachedColumns.Put(table.GetName(), new ColumnInfoCollection(columns));
                                    }
                                }
                            }
                        }
                        catch (Exception) {
                        }
                        break;
                    }
                    builder = builder.GetInner();
                }
                new CachedColumnBinder(Session, cachedColumns).VisitNode(Query);
            }
        }
    }

    protected internal override ResultSet WrapResult(ResultSet result) {
        result = base.WrapResult(result);
        // Each wrapped result is tracked against SchemaInfo and the current query before it is
        // returned.
        ChangeTracker tracker = Session.GetChangeTracker();
        tracker.Track(SchemaInfo, Query, result);
        ResultSet wrapped = result;
        return wrapped;
    }

    protected internal override ResultSet CreateCachedPlan() {
        int mode = ExecutionMode();
        IStatementBuilder builder = this.GetCommandFactory();
        // The prepared command is reused only when a handle exists and its target text matches the
        // current query text, case included.
        bool skip = PreparedCommand == null || CommandHandle == null || !String.Equals(PreparedCommand.GetItem().GetTarget().GetText(), Query.GetText(), StringComparison.Ordinal);
        ResultSet result;
        if (!skip) {
            result = builder.CreateTable(PreparedCommand, Parameters2, mode);
        }
        else {
            // Otherwise a new command is created with the provider exposed as DataMetadata and
            // stored in PreparedCommand, so a later call with the same query text can reuse it.
            NamedItem item = new NamedItem(Query, this.GetOptions(), null, null);
            ConnectionProperties<string, object> properties = new ConnectionProperties<string, object>();
            properties.Put("DataMetadata", GetProvider());
            item.SetProperties(properties);
            PreparedCommand = CreateCommand(builder, item);
            result = builder.CreateTable(PreparedCommand, Parameters2, mode);
        }
        return result;
    }

    public override bool ApplyRewrites() {
        bool changed = false;
        bool skip = Query.AsSelect() == null;
        if (!skip) {
            SqlTypeMapper.CollectTreeColumns(Query.AsSelect());
        }
        // The node reference is kept so any replacement of the query tree below can be detected
        // and parameters rebound.
        ColumnSchemaRow node = Query.GetNode();
        ApplyFields(Query);
        // Permission rewriting needs a named SchemaInfo without options, the ApplyPermissions flag
        // and a non-native query; a rewrite equal to Query counts as no change.
        bool rewrite = SchemaInfo != null && !StringUtil.IsNullOrEmpty(SchemaInfo.GetName()) && !SchemaInfo.HasOptions() && Session.GetFlag(ConnectionOption.ApplyPermissions, false) && !Features.IsNativeQuery();
        skip = !rewrite;
        if (!skip) {
            ParsedStatement rewritten = QueryRewriter.ApplyPermissions(Query, this);
            skip = rewritten.Equals(Query);
            if (!skip) {
                changed = true;
                this.UpdateQuery(rewritten);
            }
        }
        // For a pushable numeric limit, a literal whose ToBool(true) is false sets ExecutionMode2
        // to 2 and keeps the limit, while any other value removes the limit and marks a change.
        skip = !this.HasPushableLimit();
        if (!skip) {
            SqlValue limit = Query.AsSelect().GetLimit().GetValue();
            skip = !(limit.GetKind() == LiteralKind.Numeric);
            if (!skip) {
                skip = limit.ToBool(true);
                if (!skip) {
                    ExecutionMode2 = 2;
                }
                else {
                    Query.AsSelect().SetLimit(null);
                    this.UpdateQuery(Query);
                    changed = true;
                }
            }
        }
        skip = Query.AsSelect() == null;
        if (!skip) {
            // A select whose GetMaxRows() is 0 also sets ExecutionMode2 to 2.
            skip = !(Query.AsSelect().GetMaxRows() == 0);
            if (!skip) {
                ExecutionMode2 = 2;
            }
        }
        skip = (object)node == (object)Query.GetNode();
        if (!skip) {
            changed = true;
            this.BindQueryParameters();
        }
        // The base rewrites always run, and their result is ORed into the change flag.
        changed |= base.ApplyRewrites();
        bool result = changed;
        return result;
    }

    /// <summary>
    /// False only for a non-native select with no real table, such as one without FROM or with an
    /// empty or dummy table name, while EnableParameters is off; every other case returns true.
    /// </summary>
    public override bool SupportsParameters() {
        bool forced = Session.GetFlag(ConnectionOption.EnableParameters, false);
        bool supported;
        bool skip = Features.IsNativeQuery() || forced || Query.AsSelect() == null || (Query.AsSelect().GetFromTable() != null && !SqlTypeMapper.IsEmptyOrDummy(Query.AsSelect().GetFromTable().GetName()));
        if (!skip) {
            supported = false;
        }
        else {
            supported = true;
        }
        return supported;
    }

    /// <summary>
    /// True only when the SupportsLimit flag is on (default true), the select has a constant limit,
    /// and the FROM table's root carries no options.
    /// </summary>
    private bool HasPushableLimit() {
        bool check = Session.GetFlag(ConnectionOption.SupportsLimit, true);
        bool result;
        if (!check) {
            result = false;
        }
        else {
            SelectStatement select = Query.AsSelect();
            check = select != null && select.GetLimit() != null;
            if (!check) {
                result = false;
            }
            else {
                check = select.GetFromTable() == null || select.GetFromTable().GetRoot() == null || !select.GetFromTable().GetRoot().HasOptions();
                if (!check) {
                    result = false;
                }
                else {
                    check = !select.GetLimit().IsConstant();
                    if (!check) {
                        result = true;
                    }
                    else {
                        result = false;
                    }
                }
            }
        }
        return result;
    }
}
}
