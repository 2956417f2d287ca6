/*
 * Exposes user-defined views as an extra schema over a base metadata provider, and expands
 * references to those views into nested queries. UserViewSchema holds a list of SchemaView
 * catalogs and merges their names and columns into the results of the provider reached through G.
 * It also intercepts view DDL and hands create, alter and drop to every registered catalog.
 * ViewCatalogBase keeps parallel arrays of view names and query texts, which subclasses load
 * lazily, and caches column metadata per view. NestedViewRewriter walks a parsed query and asks
 * each catalog in turn to replace view references; in detect-only mode it only records that a
 * replacement happened. Smaller classes hold provider settings, collect accepted result items and
 * create short tokens.
 */
using System;

namespace QueryEngine {
    /// <summary>
    /// Adds the registered views to the metadata answers of the provider given to the base
    /// constructor; the overrides ask G first when it is not null and then add or return their own
    /// entries.
    /// </summary>
    internal class UserViewSchema : MetadataProviderBase {
        /// <summary>
        /// The settings are kept here because the private name lookups read them; schemaViews
        /// starts empty, so no view appears in metadata until RegisterView has been called.
        /// </summary>
        public UserViewSchema(IConnectionSettings settings, BaseProvider provider) : base(settings, provider) {
            this.settings = settings;
            schemaViews = new TypedList<SchemaView>();
        }
        /// <summary>
        /// The view is stamped with the current schema name before it is added, so its GetColumns
        /// and RewriteQuery match against this schema; registering the same view twice adds it
        /// twice, and its columns are then collected twice when all views are listed.
        /// </summary>
        public void RegisterView(SchemaView view) {
            view.SetOwner(GetSchemaName());
            schemaViews.Add(view);
        }
        /// <summary>
        /// Starts from G's tables, or an empty list when G is null, then appends the entry from
        /// GetOwnTables only if IndexOfName returns -1; for example, base tables A and B with own
        /// entry C give A, B, C, while an own entry named A leaves the list unchanged.
        /// </summary>
        public override TypeNameKey[] GetTables() {
            ColumnList2 tables = null;
            if (G != null)
                tables = new ColumnList2(G.GetTables());
            if (tables == null)
                tables = new ColumnList2();
            foreach (var table in GetOwnTables()) {
                if (tables.IndexOfName(table.GetName()) == -1)
                    tables.M(table);
            }
            return tables.ToArray();
        }
        /// <summary>
        /// With G null, only the own views come back and the catalog argument is ignored; otherwise
        /// own views are appended when catalog is null or passes Qn against the own catalog, and
        /// only if FindIndex on name and description returns -1.
        /// </summary>
        public override NamedDescriptor[] GetViews(string catalog) {
            TableCollection views = null;
            if (G != null)
                views = new TableCollection(G.GetViews(catalog));
            if (views != null) {
                var ownCatalog = GetCatalogName();
                if (catalog == null || StringUtil.Qn(catalog, ownCatalog)) {
                    foreach (var view in GetOwnViews()) {
                        if (views.FindIndex(view.GetName(), view.GetDescription()) == -1)
                            views.M(view);
                    }
                }
                return views.ToArray();
            }
            return GetOwnViews();
        }
        public override ColumnMetadata[] GetViewColumns(string catalog, string schema, string table) {
            var ownCatalog = GetCatalogName();
            var ownSchema = GetSchemaName();
            var columns = new TypedList<ColumnMetadata>();
            // The block runs when each of catalog and schema is either null or passes Qn against
            // the own catalog and schema; any other request skips straight to the base provider.
            if (!(catalog != null && !StringUtil.Qn(catalog, ownCatalog) || schema != null && !StringUtil.Qn(schema, ownSchema))) {
                var viewName = table;
                // When StringUtil.yv holds for the table name, the columns of every view in every
                // catalog are collected; otherwise the first catalog whose names contain the table
                // (found with Qg) answers alone.
                if (StringUtil.yv(viewName)) {
                    var cursor = schemaViews.CreateEnumerator();
                    try {
                        while (cursor.MoveNext()) {
                            var view = cursor.Current;
                            foreach (var name in view.GetColumnNames(SchemaView.ViewKind)) {
                                columns.AddRange(view.GetColumns(ownCatalog, ownSchema, name));
                            }
                        }
                    }
                    finally {
                        if (cursor != null)
                            cursor.Dispose();
                    }
                }
                else {
                    ColumnMetadata[] found = null;
                    var cursor = schemaViews.CreateEnumerator();
                    try {
                        while (cursor.MoveNext()) {
                            var view = cursor.Current;
                            var names = view.GetColumnNames(SchemaView.ViewKind);
                            var index = StringUtil.Qg(names, viewName);
                            if (index >= 0) {
                                // The catalog's stored spelling replaces the caller's, so
                                // GetColumns looks up and labels the columns under the name the
                                // catalog holds.
                                viewName = names[index];
                                found = view.GetColumns(ownCatalog, ownSchema, viewName);
                                break;
                            }
                        }
                    }
                    finally {
                        if (cursor != null)
                            cursor.Dispose();
                    }
                    // found stays null when no catalog knows the view or GetColumns returned null,
                    // and control falls through so that the base provider answers.
                    if (found != null)
                        return found;
                }
            }
            // Without own columns the base answer is returned unchanged, and an empty array when G
            // is null.
            if (columns.CountItems() == 0)
                return G != null ? G.GetViewColumns(catalog, schema, table) : new ColumnMetadata[0];
            // Own columns come first and base columns follow; nothing removes duplicates between
            // the two.
            var baseColumns = G != null ? G.GetViewColumns(catalog, schema, table) : new ColumnMetadata[0];
            columns.AddRange(baseColumns);
            return columns.ToArray();
        }
        public override CacheKey[] GetViewInfos(string catalog, string schema, string table, string[] types) {
            var tables = new TableInfoCollection();
            var ownCatalog = GetCatalogName();
            var ownSchema = GetSchemaName();
            // Own entries are produced only when types is null or QI finds "VIEW" in it; every
            // matching name of every catalog becomes a CacheKey of type "VIEW".
            if (types == null || StringUtil.QI(types, "VIEW")) {
                if (!(catalog != null && !StringUtil.Qn(catalog, ownCatalog) || schema != null && !StringUtil.Qn(schema, ownSchema))) {
                    if (schemaViews != null) {
                        for (int index = 0; index < schemaViews.CountItems(); ++index) {
                            var view = schemaViews.GetAt(index);
                            var names = view.GetColumnNames(SchemaView.ViewKind);
                            // When settings.KH().M() is true, the catalog, the schema and each
                            // view name pass through cI before the key is built.
                            var normalize = settings.KH().M();
                            if (normalize) {
                                ownCatalog = StringUtil.cI(ownCatalog);
                                ownSchema = StringUtil.cI(ownSchema);
                            }
                            foreach (var name in names) {
                                // A null table selects all names; otherwise only names passing Qn
                                // against the table are kept.
                                if (table == null || StringUtil.Qn(table, name)) {
                                    var viewName = name;
                                    if (normalize)
                                        viewName = StringUtil.cI(viewName);
                                    tables.M(new CacheKey(ownCatalog, ownSchema, viewName, "VIEW", null, null, false, null));
                                }
                            }
                        }
                    }
                }
            }
            // The base provider is asked unless both catalog and schema pass Qn against the own
            // values, so a request aimed exactly at this schema returns only own entries.
            if (!(StringUtil.Qn(catalog, ownCatalog) && StringUtil.Qn(schema, ownSchema))) {
                if (G != null)
                    tables.h(G.GetViewInfos(catalog, schema, table, types));
            }
            return tables.GetAllTables();
        }
        /// <summary>
        /// The statement is tested in the order Z, cj, cF, cK, and the first non-null part chooses
        /// the branch; a branch that does not return falls through to base.ExecuteDdl with the
        /// unchanged arguments.
        /// </summary>
        public override DbConnection2 ExecuteDdl(ConnectionHandle handle, DataValueCollection values, int flags) {
            var session = handle.Ke();
            var statement = session.GetSession();
            if (statement.Z() != null) {
                // The rewriter is run with detectOnly false over the session's parsed statement
                // and returns true only when at least one reference was replaced; that statement
                // is then executed through AutoCacheQuery with the given values, otherwise the
                // base provider runs it.
                if (new NestedViewRewriter(false, false).Rewrite(schemaViews, session.GetSession())) {
                    var query = new AutoCacheQuery();
                    query.O(settings.Ko());
                    query.ox(session.GetSession());
                    query.q(1);
                    query.my();
                    return query.oF(values);
                }
            }
            else if (statement.cj() != null) {
                var create = statement.cj();
                // Only local creates are handled here; a column list is rejected before any
                // catalog is touched.
                if (create.IsLocal()) {
                    if (create.GetColumns() != null && create.GetColumns().C() > 0)
                        throw ErrorFactory.q("CustomizedSchemaDataContext", "The user defined view does not support create view with columns.");
                    // Every registered catalog receives the create; if one throws, for example
                    // because the name already exists, catalogs earlier in the list keep the
                    // change already made.
                    var cursor = schemaViews.CreateEnumerator();
                    try {
                        while (cursor.MoveNext()) {
                            var view = cursor.Current;
                            // The view name is taken from the column name of the field returned by
                            // bs().
                            var field = create.bs();
                            view.CreateView(field.GetColumnName(), create.GetQuery());
                        }
                    }
                    finally {
                        if (cursor != null)
                            cursor.Dispose();
                    }
                    // A successful DDL answers with a result set built through ApplyLimit(0).
                    return new ResultSetBuilder(settings, null).ApplyLimit(0).GetResultSet();
                }
            }
            else if (statement.cF() != null) {
                var alter = statement.cF();
                // Alter is handled only when E() is true, and like create it rejects a column list
                // first.
                if (alter.E()) {
                    if (alter.bF() != null && alter.bF().C() > 0)
                        throw ErrorFactory.q("CustomizedSchemaDataContext", "The user defined view does not support alter view with columns.");
                    var cursor = schemaViews.CreateEnumerator();
                    try {
                        while (cursor.MoveNext()) {
                            var view = cursor.Current;
                            var field = alter.bs();
                            // The new query comes from J() and is applied to each catalog in
                            // registration order.
                            view.AlterView(field.GetColumnName(), alter.J());
                        }
                    }
                    finally {
                        if (cursor != null)
                            cursor.Dispose();
                    }
                    return new ResultSetBuilder(settings, null).ApplyLimit(0).GetResultSet();
                }
            }
            else if (statement.cK() != null) {
                var drop = statement.cK();
                // Drop is intercepted only when the object type passes Qn against "LOCAL VIEW";
                // other drops go to the base provider.
                if (StringUtil.Qn(drop.GetObjectType(), "LOCAL VIEW")) {
                    if (drop.bF() != null && drop.bF().C() > 0)
                        throw ErrorFactory.q("CustomizedSchemaDataContext", "The user defined view does not support drop view with columns.");
                    var cursor = schemaViews.CreateEnumerator();
                    try {
                        while (cursor.MoveNext()) {
                            var view = cursor.Current;
                            var field = drop.bs();
                            view.DropView(field.GetColumnName());
                        }
                    }
                    finally {
                        if (cursor != null)
                            cursor.Dispose();
                    }
                    return new ResultSetBuilder(settings, null).ApplyLimit(0).GetResultSet();
                }
            }
            return base.ExecuteDdl(handle, values, flags);
        }
        /// <summary>
        /// Yields a single entry carrying the catalog name and a null second part when
        /// HasNonLocalViews is true, and an empty array otherwise.
        /// </summary>
        public TypeNameKey[] GetOwnTables() {
            if (HasNonLocalViews()) {
                var tables = new TypeNameKey[1];
                tables[0] = new TypeNameKey(GetCatalogName(), null);
                return tables;
            }
            return new TypeNameKey[0];
        }
        /// <summary>
        /// Same rule as GetOwnTables, but the single entry carries both the catalog and the schema
        /// name.
        /// </summary>
        public NamedDescriptor[] GetOwnViews() {
            if (HasNonLocalViews()) {
                var views = new NamedDescriptor[1];
                views[0] = new NamedDescriptor(GetCatalogName(), GetSchemaName(), null);
                return views;
            }
            return new NamedDescriptor[0];
        }
        /// <summary>
        /// Returns true as soon as any registered catalog's IsLocal returns true, and false for an
        /// empty list.
        /// </summary>
        public bool HasNonLocalViews() {
            var cursor = schemaViews.CreateEnumerator();
            try {
                while (cursor.MoveNext()) {
                    if (cursor.Current.IsLocal())
                        return true;
                }
            }
            finally {
                if (cursor != null)
                    cursor.Dispose();
            }
            return false;
        }
        /// <summary>
        /// The schema name is read lazily from the "UserViewsSchemaName" setting and cached; when
        /// StringUtil.yv holds for the setting as well, the fixed name "UserViews" is used.
        /// </summary>
        string GetSchemaName() {
            if (StringUtil.yv(schemaName)) {
                schemaName = settings.Hb("UserViewsSchemaName");
                if (StringUtil.yv(schemaName))
                    schemaName = "UserViews";
            }
            return schemaName;
        }
        /// <summary>
        /// Not cached, so it is read again on every call: the CatalogProperty setting names the key
        /// that holds the catalog, "catalog" is used when that setting passes yv, and a null result
        /// falls back to a fixed default name.
        /// </summary>
        string GetCatalogName() {
            var property = settings.GA(SettingKey.CatalogProperty, null);
            string catalog;
            if (StringUtil.yv(property))
                catalog = settings.Hb("catalog");
            else
                catalog = settings.Hb(property);
            if (catalog == null)
                catalog = "EvdeFen";
            return catalog;
        }
        IConnectionSettings settings;
        TypedList<SchemaView> schemaViews;
        string schemaName;
    }
    /// <summary>
    /// Each accepted item is cast to RecordItem and marked writable before it is stored, so an item
    /// of another type raises an InvalidCastException.
    /// </summary>
    internal class ItemCollection : IResultAcceptor {
        internal TypedList<ColumnSpec2> GetItems() {
            return items;
        }
        /// <summary>
        /// Hands over the current list and starts a new one, so items accepted afterwards never
        /// appear in the list that was returned, unlike GetItems which returns the live list.
        /// </summary>
        internal TypedList<ColumnSpec2> TakeItems() {
            var taken = items;
            items = new TypedList<ColumnSpec2>();
            return taken;
        }
        public void Accept(ColumnSpec2 item) {
            ((RecordItem)item).SetWritable(true);
            items.Add(item);
            ++count;
        }
        TypedList<ColumnSpec2> items = new TypedList<ColumnSpec2>();
        int count = 0;
    }
    internal class ProviderInfo {
        public string GetName() {
            return name;
        }
        public void SetName(string value) {
            name = value;
        }
        public Type GetClrType() {
            return clrType;
        }
        public Type GetProviderType() {
            return providerType;
        }
        public ProviderInfo() { }
        /// <summary>
        /// A null culture falls back to CurrentCulture at the moment of the call, so the result
        /// follows the current thread until a culture is set explicitly.
        /// </summary>
        public System.Globalization.CultureInfo GetCulture() {
            return culture == null ? System.Globalization.CultureInfo.CurrentCulture : culture;
        }
        public void SetCulture(System.Globalization.CultureInfo value) {
            culture = value;
        }
        public System.Globalization.CultureInfo GetInvariantCulture() {
            return invariantCulture == null ? System.Globalization.CultureInfo.InvariantCulture : invariantCulture;
        }
        public void SetInvariantCulture(System.Globalization.CultureInfo value) {
            invariantCulture = value;
        }
        /// <summary>
        /// The "RealDB" default is read on the first call only and the answer is cached; it is true
        /// only when that value passes Qn against "TRUE".
        /// </summary>
        public bool IsRealDb() {
            if (realDb == null) {
                realDb = StringUtil.Qn(ProviderConfig.GetDefaultValue("RealDB"), "TRUE");
            }
            return realDb.Value;
        }
        System.Type clrType;
        System.Type providerType;
        System.Nullable<bool> realDb;
        string name = null;
        System.Globalization.CultureInfo culture, invariantCulture;
    }
    /// <summary>
    /// viewNames and viewQueries are parallel arrays sharing one index, and columnCache holds one
    /// slot per name; every public method calls LoadViews first so that the arrays exist before a
    /// lookup.
    /// </summary>
    internal abstract class ViewCatalogBase : SchemaView {
        public override void SetOwner(string owner) {
            this.ownerName = owner;
        }
        public override string[] GetColumnNames(string kind) {
            this.LoadViews();
            return viewNames;
        }
        /// <summary>
        /// Returns null when yv holds for the table, when the schema does not pass Qn against the
        /// owner, or when the name is unknown; otherwise the columns are built once per view by
        /// running its query and then served from the cache.
        /// </summary>
        public override ColumnMetadata[] GetColumns(string catalog, string schema, string table) {
            this.LoadViews();
            if (StringUtil.yv(table))
                return null;
            if (!StringUtil.Qn(schema, this.ownerName))
                return null;
            var index = StringUtil.Qg(viewNames, table);
            if (index < 0)
                return null;
            if (columnCache == null)
                columnCache = new ColumnMetadata[viewNames.Length][];
            var columns = columnCache[index];
            if (columns == null) {
                var sources = ResolveViewColumns(viewQueries[index]);
                columns = new ColumnMetadata[sources.Length];
                // When host.V.O is true, the names pass through cI; the cached entry keeps the
                // catalog and schema of the first call, even if a later call passes different
                // values.
                var normalize = host.V.O;
                if (normalize) {
                    catalog = StringUtil.cI(catalog);
                    schema = StringUtil.cI(schema);
                    table = StringUtil.cI(table);
                }
                for (int position = 0, count = sources.Length; position < count; ++position) {
                    var source = sources[position];
                    var columnName = source.GetTableName();
                    if (normalize)
                        columnName = StringUtil.cI(columnName);
                    columns[position] = ColumnMetadata.WithValues(source, source.GetOrdinal(), catalog, schema, table, table, columnName, columnName, source.GetPrecision(), source.GetScale(), source.GetMaxLength(), source.GetFieldSize(), source.GetStoreIndex(), source.IsAutoIncrement(), source.IsReadOnly(),
                                 source.IsNullable(), source.IsUnique(), source.IsIndexed(), source.IsHidden(), source.IsComputed(), source.GetStoreTypeName(), source.GetCollationName());
                }
                columnCache[index] = columns;
            }
            return columns;
        }
        /// <summary>
        /// Returns the same field object when the owner does not match (unless ignoreOwner is set)
        /// or the name is not a view, which lets NestedViewRewriter detect a change by comparing
        /// references.
        /// </summary>
        public override QueryField RewriteQuery(QueryField field, bool ignoreOwner) {
            this.LoadViews();
            if (!ignoreOwner && !StringUtil.Qn(field.GetTableName(), this.ownerName))
                return field;
            var index = StringUtil.Qg(viewNames, field.GetColumnName());
            if (index < 0)
                return field;
            var query = viewQueries[index];
            var parsed = ParseViewQuery(query);
            // The replacement keeps the other parts of the field, prefixes the column name with
            // "NESTED_QUERY" (view Sales gives NESTED_QUERYSales) and attaches the Z() part of the
            // parsed view query.
            return new QueryField(field.GetSchemaName(), field.GetTableName(), "NESTED_QUERY" + field.GetColumnName(), field.GetAlias(), field.GetTableRef(), field.GetParentField(), parsed.Z(), field.GetGroupSpec(), field.GetAggregateSpec(), field.GetSortSpec());
        }
        public override bool IsLocal() {
            return isLocal;
        }
        public override bool CreateView(string name, ColumnSource query) {
            return this.ApplyChange(CreateAction, name, query);
        }
        public override bool AlterView(string name, ColumnSource query) {
            return this.ApplyChange(AlterAction, name, query);
        }
        public override bool DropView(string name) {
            return this.ApplyChange(DropAction, name, null);
        }
        /// <summary>
        /// The connection is used both to execute view queries and to read the name normalization
        /// flag.
        /// </summary>
        public ViewCatalogBase(DataConnection connection) {
            host = connection;
        }
        protected internal string[] viewNames;
        protected internal string[] viewQueries;
        protected internal ColumnMetadata[][] columnCache;
        protected internal DataConnection host;
        protected internal string ownerName;
        protected internal bool isLocal;
        /// <summary>
        /// Action codes passed to ApplyChange by CreateView, AlterView and DropView.
        /// </summary>
        protected internal static readonly int CreateAction = 0, AlterAction = 1, DropAction = 2;
        protected internal abstract void LoadViews();
        protected internal abstract bool ApplyChange(int action, string name, ColumnSource query);
        public void ClearState() { }

        /// <summary>
        /// The parsed query is scanned by a detect-only rewriter over this catalog alone, with
        /// ignoreOwner set, so a view whose query names another view of the same catalog is
        /// rejected.
        /// </summary>
        ColumnMetadata[] ResolveViewColumns(string query) {
            DbConnection2 result = null;
            AutoCacheQuery command = null;
            var parsed = ParseViewQuery(query);
            TypedList<SchemaView> views = new TypedList<SchemaView>();
            views.Add(this);
            NestedViewRewriter rewriter = new NestedViewRewriter(true, true);
            rewriter.Rewrite(views, parsed);
            if (rewriter.HasChanged()) {
                throw ErrorFactory.q("CustomizedSchemaDataContext", "The query \"{0}\" is an invalid user defined view's query. The query contains other user defined views.", query);
            }
            // The query is executed with L(2) and the columns are read from its result; a
            // SinkException is wrapped, and the result and the command are released in finally
            // even when the call fails.
            try {
                command = new AutoCacheQuery();
                command.O(host);
                command.ox(parsed);
                command.q(1);
                command.my();
                command.L(2);
                result = command.oF(new DataValueCollection());
                return result.HK();
            }
            catch (SinkException error) {
                throw ErrorFactory.u("CustomizedSchemaDataContext", "Retrieving view columns failed.", error);
            }
            finally {
                if (result != null)
                    result.HH();

                if (command != null)
                    command.mT();
            }
        }
        /// <summary>
        /// Rejects a null text, a parse that sets ffs, and a query whose Z() part is null, each
        /// with its own error.
        /// </summary>
        SqlText ParseViewQuery(string query) {
            if (query == null)
                throw ErrorFactory.q("ViewDefinition", "The defined query is null.");
            var parsed = SqlText.g(query);
            if (parsed.ffs != null) {
                throw ErrorFactory.q("ViewDefinition", "Invalid view query. Query:{0}, Error:{1}", parsed.g(), StringUtil.vb(parsed.ffs));
            }
            if (parsed.Z() == null) {
                throw ErrorFactory.q("ViewDefinition", "The view query must be a select query. Query:{0}.", parsed.g());
            }
            return parsed;
        }
    }
    internal abstract class SchemaView {
        public abstract void SetOwner(string owner);
        public abstract string[] GetColumnNames(string kind);
        public abstract ColumnMetadata[] GetColumns(string catalog, string schema, string table);
        public abstract QueryField RewriteQuery(QueryField field, bool ignoreOwner);
        public abstract bool IsLocal();
        public abstract bool CreateView(string name, ColumnSource query);
        public abstract bool AlterView(string name, ColumnSource query);
        public abstract bool DropView(string name);
        protected SchemaView() { }

        /// <summary>
        /// Kind arguments for GetColumnNames; ViewCatalogBase ignores the argument and always
        /// returns its view names.
        /// </summary>
        public static readonly string TableKind = "TABLES", ViewKind = "VIEWS";
    }
    internal sealed class JsonViewCatalog : ViewCatalogBase, CacheEntry2 {
        /// <summary>
        /// One instance is kept per connection store under "JSONViewsInstance"; once stored, it is
        /// returned for every later location passed in.
        /// </summary>
        public static JsonViewCatalog GetInstance(DataConnection connection, string location) {
            var store = connection.sE();
            var instance = (JsonViewCatalog)store.sN("JSONViewsInstance");
            if (instance != null)
                return instance;
            instance = new JsonViewCatalog(connection, location);
            store.ID("JSONViewsInstance", instance);
            return instance;
        }
        public JsonViewCatalog(DataConnection connection, string location) : base(connection) {
            this.location = location;
            // When StringUtil.cc holds for the location, the catalog is marked local and LoadViews
            // supplies empty arrays instead of reading.
            if (StringUtil.cc(location)) {
                local = true;
            } else {
                local = false;
            }
        }
        public override bool IsLocal() {
            return local;
        }
        /// <summary>
        /// Runs only while viewNames is null and reads the name and value pairs in file order, so
        /// the indexes of the two arrays stay aligned.
        /// </summary>
        protected internal override void LoadViews() {
            if (this.viewNames == null) {
                if (!StringUtil.cc(location)) {
                    var reader = new ViewDefinitionReader(location, host.HQ());
                    reader.Load();
                    var names = new TypedList<string>();
                    var queries = new TypedList<string>();
                    while (reader.Advance()) {
                        names.Add(reader.GetName());
                        queries.Add(reader.GetValue());
                    }

                    this.viewNames = names.ToTypedArray(typeof(string));
                    this.viewQueries = queries.ToTypedArray(typeof(string));
                }
                else {
                    viewNames = new string[0];
                    viewQueries = new string[0];
                }
            }
        }
        protected internal override bool ApplyChange(int action, string name, ColumnSource query) {
            this.LoadViews();
            // The current index decides validity: create needs -1, while alter and drop need an
            // existing index.
            var existing = IndexOfView(name);
            if (action == ViewCatalogBase.CreateAction) {
                if (existing != -1) {
                    throw ErrorFactory.q("CustomizedSchemaDataContext", "CREATE LOCAL VIEW failed. The local view already exists. View: {0}", name);
                }
            }
            else if (action == ViewCatalogBase.AlterAction) {
                if (existing == -1) {
                    throw ErrorFactory.q("CustomizedSchemaDataContext", "ALTER LOCAL VIEW failed. The local view does not exist. View: {0}", name);
                }
            }
            else if (action == ViewCatalogBase.DropAction) {
                if (existing == -1) {
                    throw ErrorFactory.q("CustomizedSchemaDataContext", "DROP LOCAL VIEW failed. The local view does not exist. View: {0}", name);
                }
            }
            // The whole list is written again: unchanged entries are copied, an altered view keeps
            // its position with the new text, a dropped one is skipped, and a created one is
            // appended; for A, B, C, dropping B writes A and C, while creating D writes A, B, C,
            // D.
            Fnw writer = null;
            try {
                string text = null;
                if (query != null) {
                    // The new text is printed from the parsed query; for drop the query is null
                    // and the text stays null.
                    var printer = FormulaPrinter.C();
                    text = printer.MW(query);
                }
                writer = new Fnw(location, host.HQ());
                writer.L();
                for (int index = 0, count = viewNames.Length; index < count; ++index) {
                    if (existing == index) {
                        if (action == ViewCatalogBase.AlterAction)
                            writer.B(viewNames[index], text);
                        else if (action == ViewCatalogBase.DropAction)
                            continue;
                    }
                    else {
                        writer.B(viewNames[index], viewQueries[index]);
                    }
                }
                if (action == ViewCatalogBase.CreateAction)
                    writer.B(name, text);
            }
            finally {
                if (writer != null)
                    writer.Y();

            }
            // Clearing the arrays makes the next LoadViews reread the written list; if writing
            // throws, this line is not reached and the old arrays stay in use.
            ResetCache();
            return true;
        }
        /// <summary>
        /// Returns the first index whose name passes Qn, and -1 while no views have been loaded.
        /// </summary>
        int IndexOfView(string name) {
            if (this.viewNames != null) {
                for (int index = 0, count = this.viewNames.Length; index < count; ++index) {
                    if (StringUtil.Qn(name, this.viewNames[index])) {
                        return index;
                    }
                }
            }
            return -1;
        }
        void ResetCache() {
            this.viewNames = null;
            this.viewQueries = null;
            this.columnCache = null;
        }
        string location;
        bool local;
    }
    internal sealed class ReflectedViewCatalog : ViewCatalogBase {
        public ReflectedViewCatalog(DataConnection connection, object source) : base(connection) {
            this.source = source;
            // A non-null source is what marks this catalog as local.
            if (this.source != null) {
                this.isLocal = true;
            }
        }
        protected internal override void LoadViews() {
            if (this.viewNames != null)
                return;
            // Slot 0 of the provider is bound to "listViews" and slot 1 to "getView" with a string
            // argument; each view's query is fetched by name through slot 1.
            this.provider = new SchemaProviderBase(this.source, 2);
            this.provider.n(0, "listViews");
            this.provider.n(1, "getView", typeof(string));
            var result = this.provider.L(0);
            // A result that is not a List<string> leaves the catalog with no views.
            if (result is System.Collections.Generic.List<string>) {
                var names = (System.Collections.Generic.List<string>)result;
                this.viewNames = names.ToArray();
                this.viewQueries = new string[this.viewNames.Length];
                for (int index = 0, count = this.viewNames.Length; index < count; ++index) {
                    var definition = this.provider.L(1, this.viewNames[index]);
                    // A null definition is stored as an empty string, so the name and query arrays
                    // keep equal length.
                    if (definition == null) {
                        this.viewQueries[index] = "";
                    }
                    else {
                        this.viewQueries[index] = (string)definition;
                    }
                }
            }
            else {
                this.viewNames = new string[0];
                this.viewQueries = new string[0];
            }
        }
        /// <summary>
        /// Returns false without changing anything, so DDL forwarded to this catalog has no effect
        /// on it.
        /// </summary>
        protected internal override bool ApplyChange(int action, string name, ColumnSource query) {
            bool changed = false;
            return changed;
        }
        SchemaProviderBase provider;
        object source;
    }
    /// <summary>
    /// rewritten is reset on each Rewrite call, while hasNestedViews is never reset, so HasChanged
    /// reports whether any call on this instance found a view.
    /// </summary>
    internal sealed class NestedViewRewriter : SqlTreeRewriter {
        public NestedViewRewriter(bool detectOnly, bool ignoreOwner) {
            this.detectOnly = detectOnly;
            this.ignoreOwner = ignoreOwner;
        }
        public bool Rewrite(TypedList<SchemaView> views, SqlText query) {
            catalogs = views;
            this.rewritten = false;
            ProcessQuery(query);
            return this.rewritten;
        }
        public bool HasChanged() {
            return this.hasNestedViews;
        }
        /// <summary>
        /// Only top-level fields without a nested query are offered to the catalogs, in
        /// registration order, each catalog seeing the previous one's output; other fields go to
        /// the base walker.
        /// </summary>
        protected override QueryField Rewrite(QueryField field) {
            if (!field.HasParent() && !field.HasNestedQuery()) {
                var current = field;
                var cursor = catalogs.CreateEnumerator();
                try {
                    while (cursor.MoveNext()) {
                        current = cursor.Current.RewriteQuery(current, ignoreOwner);
                    }
                }
                finally {
                    if (cursor != null)
                        cursor.Dispose();
                }
                if (current != field) {
                    this.rewritten = true;
                }
                // In detect-only mode the query tree is left unchanged and only the flag read by
                // HasChanged is set; once any field has expanded, the flag stays true.
                if (detectOnly) {
                    this.hasNestedViews = this.hasNestedViews || this.rewritten;
                    return field;
                }
                return current;
            }
            return base.Rewrite(field);
        }
        /// <summary>
        /// A result column without a table takes the field from currentNode.bs(); when a catalog
        /// turns that field into a nested query, the column is rebuilt to point at the field's
        /// alias.
        /// </summary>
        protected override ColumnBase Rewrite(ColumnBase column) {
            if (column is ResultColumn) {
                QueryField table = null;
                if (column.GetTable() == null) {
                    table = currentNode.bs();
                }
                else {
                    table = column.GetTable();
                }
                if (table != null) {
                    var original = table;
                    var cursor = catalogs.CreateEnumerator();
                    try {
                        while (cursor.MoveNext()) {
                            table = cursor.Current.RewriteQuery(table, ignoreOwner);
                        }
                    }
                    finally {
                        if (cursor != null)
                            cursor.Dispose();
                    }
                    if (original != table && table.HasNestedQuery()) {
                        if (detectOnly) {
                            this.rewritten = true;
                            this.hasNestedViews = true;
                            return base.Rewrite(column);
                        }
                        // A projection keeps only the alias, while other result columns keep h(),
                        // n(), the expression and the explicit-alias flag.
                        if (column is ColumnProjection) {
                            return new ColumnProjection(new QueryField(table.GetAlias()));
                        }
                        return new ResultColumn(new QueryField(table.GetAlias()), column.h(), column.n(), column.GetExpression(), column.HasExplicitAlias());
                    }
                }
            }
            return base.Rewrite(column);
        }
        bool rewritten = false;
        TypedList<SchemaView> catalogs;
        bool detectOnly = false;
        bool hasNestedViews = false;
        bool ignoreOwner = false;
    }
    internal class TokenFactory {
        /// <summary>
        /// Formats the hash code of a new GUID as lowercase hex with no leading zeros, so a token
        /// has one to eight characters, and a negative hash code prints as its eight-digit
        /// two's-complement form.
        /// </summary>
        public static string CreateToken() {
            return System.Guid.NewGuid().GetHashCode().ToString("x");
        }
    }
}
