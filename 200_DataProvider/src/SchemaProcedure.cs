/*
 * Resolves SQL function names to IDataNode implementations, keeps a reference-counted registry of
 * per-name lock objects, and provides an abstract base for schema metadata loaders.
 * FunctionResolver tries an optional external INodeFactory first. It then checks a static builtin
 * map, a per-instance function table built from settings and registered aggregates, and local and
 * global tables that a child resolver shares with its parent. ResolveFunction uses the
 * function-support value and whether the scope has a real table to pick a binding path, and
 * ShouldPushDown walks nested calls to choose between lookup modes 1 and 2. Initialize must run
 * before lookups so the external factory, support value and strict flag are loaded.
 * SchemaLoaderBase reads qualifier and type-name settings in LoadSettings and fills in the default
 * catalog and schema for its subclasses.
 */
using System;

namespace DataProvider {
    internal sealed class FunctionResolver : INodeFactory
    {
        /// <summary>
        /// Shared by every resolver: filled by the static constructor through RegisterBuiltins and
        /// extended with non-aggregate functions by RegisterFunction; entries added in this class
        /// use uppercase keys.
        /// </summary>
        private static OrderedMap<string, IDataNode> builtinFunctions;
        /// <summary>
        /// Aggregates from RegisterFunction, kept as a list and copied into a resolver's
        /// functionTable when that table is first built; null until the first aggregate is
        /// registered.
        /// </summary>
        private static RecordList2<IDataNode> aggregateFunctions;
        /// <summary>
        /// Built lazily by LoadFunctionTable and then reused for the life of this instance.
        /// </summary>
        private ConnectionProperties<string, IDataNode> functionTable;
        /// <summary>
        /// localFunctions and globalFunctions may be the same objects as another resolver's (see
        /// the parent constructor and WithScope), so adds through one resolver show up in every
        /// resolver sharing them.
        /// </summary>
        private ConnectionProperties<string, IDataNode> localFunctions;
        private ConnectionProperties<string, IDataNode> globalFunctions;
        /// <summary>
        /// Query scope that BindExpression hands to ResolveFunction; it stays null unless the
        /// resolver was made through WithScope.
        /// </summary>
        private ColumnSchemaRow scope;
        private IDatabaseEx database;
        /// <summary>
        /// Optional factory from the database services; Resolve, BindExpression and CanEvaluate try
        /// it before their own lookups.
        /// </summary>
        private INodeFactory externalFactory;
        /// <summary>
        /// Support value read by Initialize; Resolve uses it whenever its support argument is null.
        /// </summary>
        private string functionSupport;
        private bool strictMode;

        static FunctionResolver()
        {
            RegisterBuiltins();
        }

        public FunctionResolver(IDatabaseEx database)
            : this(database, null)
        {
        }

        /// <summary>
        /// When false, Resolve skips its last fallback, the global table.
        /// </summary>
        private bool globalLookup = true;

        /// <summary>
        /// A child resolver shares the parent's local and global tables by reference, creating them
        /// in the parent first, so adds through either one are seen by both. Settings are not
        /// copied; Initialize must be called separately.
        /// </summary>
        public FunctionResolver(IDatabaseEx database, FunctionResolver parent)
        {
            this.database = database;
            bool isRoot;
            isRoot = parent == null;
            // A root resolver leaves both tables null, and they are created on the first add.
            if (!(isRoot))
            {
                // Creating a missing table in the parent first is what makes the sharing work;
                // otherwise the parent and child would each later create a separate table.
                this.globalFunctions = parent.globalFunctions ?? (parent.globalFunctions = new ConnectionProperties<string, IDataNode>());
                this.localFunctions = parent.localFunctions ?? (parent.localFunctions = new ConnectionProperties<string, IDataNode>());
            }
        }

        public void Initialize()
        {
            // GetValueAs may return null, and then no external factory is consulted by any lookup.
            this.externalFactory = (INodeFactory)database.GetValueAs(typeof(INodeFactory));
            // Defaults are "WithoutPrecedence" support and strict mode off. The parent-taking
            // constructor does not call Initialize, so a resolver made that way has null support
            // and no external factory until Initialize runs.
            this.functionSupport = database.GetStringSetting(ConnectionOption.FunctionSupport, "WithoutPrecedence");
            this.strictMode = database.GetBoolSetting(ConnectionOption.StrictMode, false);
        }

        public static void RegisterBuiltins()
        {
            // Runs from the static constructor. A later call reassigns the map to whatever
            // FunctionRegistry.GetFunctions returns and re-adds the five special nodes on top.
            builtinFunctions = FunctionRegistry.GetFunctions();
            builtinFunctions.wZ("CASE", new CaseFunction());
            builtinFunctions.wZ("CAST", new CastFunction());
            builtinFunctions.wZ("ISNULL", new IsNullFunction());
            builtinFunctions.wZ("SCOPE_IDENTITY", new ScopeIdentityFunction());
            builtinFunctions.wZ("SYSTEM_VARIABLE", new SystemVariableFunction());
        }

        public FunctionResolver WithScope(ColumnSchemaRow scope)
        {
            // The new resolver goes through the root constructor and its own Initialize, so it
            // rereads the settings. Only the two function tables, the global-lookup flag and the
            // scope come from this instance.
            FunctionResolver resolver = new FunctionResolver(database);
            resolver.Initialize();
            // Tables are copied as references, so if they are still null here, each resolver later
            // creates its own table on its first add.
            resolver.localFunctions = localFunctions;
            resolver.globalFunctions = globalFunctions;
            resolver.globalLookup = globalLookup;
            resolver.scope = scope;
            FunctionResolver result = resolver;
            return result;
        }

        public static void RegisterFunction(IDataNode function)
        {
            // Static, so a registration is visible to every resolver. Aggregates and plain
            // functions go to different stores, and the aggregate list is read only when a
            // resolver builds its function table.
            string name = (function == null) ? null : function.GetName();
            string key;
            bool hasName;
            hasName = !(StringUtil.vO(name));
            if (hasName)
            {
                key = name.ToUpper();
                // An aggregate registered after a resolver's functionTable was built is not seen
                // by that resolver. The list is not checked for duplicates, so registering the
                // same aggregate twice adds it twice.
                if (function.IsAggregate())
                {
                    if (aggregateFunctions == null)
                    {
                        aggregateFunctions = new RecordList2<IDataNode>();
                    }
                    aggregateFunctions.Add(function);
                }
                else
                {
                    builtinFunctions.wZ(key, function);
                }
            }
        }

        public void AddLocalFunction(IDataNode function)
        {
            // Stores the function under its uppercased name and creates the table if needed;
            // unlike AddGlobalFunction, it does not check for existing names.
            string name = (function == null) ? null : function.GetName();
            string key;
            bool hasName;
            hasName = !(StringUtil.vO(name));
            if (hasName)
            {
                key = name.ToUpper();
                if (this.localFunctions == null)
                {
                    this.localFunctions = new ConnectionProperties<string, IDataNode>();
                }
                this.localFunctions.I(key, function);
            }
        }

        public void SetGlobalLookup(bool enabled)
        {
            this.globalLookup = enabled;
        }

        /// <summary>
        /// Returns the first match in this order: the external factory, then the mode-specific
        /// builtin and function-table lookups, then localFunctions, then globalFunctions. Mode 1
        /// looks only in the builtins, and mode 2 looks in the function table and may synthesize a
        /// node. Mode 0 orders the builtins and table by the support value, and any other mode goes
        /// straight to the local and global tables.
        /// </summary>
        public IDataNode Resolve(string name, int mode, string support)
        {
            IDataNode found;
            ConnectionProperties<string, IDataNode> table;
            string key;
            if (support == null)
            {
                support = functionSupport;
            }
            found = null;
            if (externalFactory != null)
            {
                // Exceptions from the external factory are dropped, and lookup continues with the
                // internal tables.
                try
                {
                    found = externalFactory.Resolve(name, mode, support);
                    if (found != null)
                    {
                        return found;
                    }
                }
                catch (Exception)
                {
                }
            }
            // Ensures the lazy function table exists before any mode uses it; lookups use the
            // uppercased key, so "sum" looks up "SUM".
            table = LoadFunctionTable();
            key = name.ToUpper();
            if (mode == 1)
            {
                if (builtinFunctions.ContainsKey(key))
                {
                    return builtinFunctions.tw(key);
                }
            }
            else if (mode == 2)
            {
                if (table.ContainsKey(key))
                {
                    return table.j(key);
                }
                // When support matches "FullFunction" per StringUtil.tA, every name missing from
                // the table gets a synthesized node, so the local and global tables are never
                // reached in mode 2.
                if (StringUtil.tA("FullFunction", support))
                {
                    return CreateBuiltinFunction(name);
                }
                // "UnregisteredFunction" synthesizes only names the builtin map lacks; a builtin
                // name that is not in the table falls through to the local and global tables.
                if (StringUtil.tA("UnregisteredFunction", support))
                {
                    if (!(builtinFunctions.ContainsKey(key)))
                    {
                        return CreateBuiltinFunction(name);
                    }
                }
            }
            else if (mode == 0)
            {
                // "WithoutPrecedence" prefers builtins over the function table, "Disable" looks
                // only at builtins, and any other value prefers the function table; a miss in each
                // case falls through to the local and global tables.
                if (StringUtil.tA("WithoutPrecedence", support))
                {
                    if (builtinFunctions.ContainsKey(key))
                    {
                        return builtinFunctions.tw(key);
                    }
                    if (table.ContainsKey(key))
                    {
                        return table.j(key);
                    }
                }
                else if (StringUtil.tA("Disable", support))
                {
                    if (builtinFunctions.ContainsKey(key))
                    {
                        return builtinFunctions.tw(key);
                    }
                }
                else
                {
                    if (table.ContainsKey(key))
                    {
                        return table.j(key);
                    }
                    if (builtinFunctions.ContainsKey(key))
                    {
                        return builtinFunctions.tw(key);
                    }
                }
            }
            if (this.localFunctions != null && this.localFunctions.ContainsKey(key))
            {
                found = this.localFunctions.j(key);
            }
            // The global table is consulted only when nothing was found locally, so a local
            // function shadows a global one with the same name.
            if (found == null && this.globalLookup && this.globalFunctions != null && this.globalFunctions.ContainsKey(key))
            {
                found = this.globalFunctions.j(key);
            }
            if (found != null)
            {
                // In mode 1, an aggregate found in the local or global table yields null; for
                // example, a locally added SUM aggregate is hidden from a mode-1 lookup.
                if (mode == 1 && found.IsAggregate())
                {
                    return null;
                }
                if (mode == 2 && !(found.IsAggregate()))
                {
                    return found;
                }
            }
            return found;
        }

        public IDataNode BindExpression(FunctionCall call)
        {
            IDataNode bound;
            // A non-null result from the external factory wins; otherwise ResolveFunction chooses
            // the binding path using this resolver's scope and support value.
            if (externalFactory != null)
            {
                bound = externalFactory.BindExpression(call);
                if (bound != null)
                {
                    return bound;
                }
            }
            return ResolveFunction(this, this.database.GetResultSetFactory(), scope, call, this.functionSupport);
        }

        public void AddGlobalFunction(IDataNode function)
        {
            string name = (function == null) ? null : function.GetName();
            string key;
            bool hasName;
            hasName = !(StringUtil.vO(name));
            if (hasName)
            {
                key = name.ToUpper();
                // Mode 0 with the resolver's own support value searches the external factory, the
                // stores that support value selects, the local table and, when lookup is on, the
                // global table. A name found in any of them is rejected with DetailedException.
                if (Resolve(name, 0, functionSupport) != null)
                {
                    string category = "Functions";
                    string format = "The function '{0}' already exists.";
                    object[] args = new object[1];
                    args[0] = name;
                    throw new DetailedException(category, ErrorFactory5.q(format, args));
                }
                if (this.globalFunctions == null)
                {
                    this.globalFunctions = new ConnectionProperties<string, IDataNode>();
                }
                this.globalFunctions.I(key, function);
            }
        }

        /// <summary>
        /// On the first call, each name in the CustomFunctions setting is uppercased and given a
        /// synthesized node, and the first listing wins. Every registered aggregate is then added
        /// under its uppercased name.
        /// </summary>
        public ConnectionProperties<string, IDataNode> LoadFunctionTable()
        {
            string[] names;
            string key;
            IDataNode function;
            if (this.functionTable == null)
            {
                this.functionTable = new ConnectionProperties<string, IDataNode>();
                names = database.GetStringArraySetting(ConnectionOption.CustomFunctions, null);
                for (int index = 0; names != null && index < names.Length; index++)
                {
                    key = names[index].ToUpper();
                    // Names in the setting that differ only in case, such as "sum" and "SUM",
                    // produce a single entry.
                    if (!(this.functionTable.ContainsKey(key)))
                    {
                        this.functionTable.I(key, CreateBuiltinFunction(key));
                    }
                }
                if (aggregateFunctions != null)
                {
                    for (int index = 0; index < aggregateFunctions.Length(); index++)
                    {
                        function = aggregateFunctions.GetAt(index);
                        if (function != null)
                        {
                            key = function.GetName();
                            if (!(StringUtil.vO(key)))
                            {
                                this.functionTable.I(key.ToUpper(), function);
                            }
                        }
                    }
                }
            }
            return this.functionTable;
        }

        public bool IsStrictMode()
        {
            bool result = strictMode;
            return result;
        }

        /// <summary>
        /// Chooses how to bind a call. noTable is true when the scope or scope.GX() is null, or
        /// when SqlTypeMapper.IsEmptyOrDummy holds for scope.GX().C(); the FunctionsWithoutTable
        /// option lifts that restriction. The support argument only picks the branch: the Resolve
        /// calls below pass null, so they use the resolver's own functionSupport.
        /// </summary>
        public static IDataNode ResolveFunction(FunctionResolver resolver, ICursorFactory cursorFactory, ColumnSchemaRow scope, FunctionCall call, string support)
        {
            string name = call.q();
            bool allowWithoutTable = OperationRegistry.FormatOptions.g(ConnectionOption.FunctionsWithoutTable, false);
            bool noTable = scope == null || scope.GX() == null || SqlTypeMapper.IsEmptyOrDummy(scope.GX().C());
            IDataNode function = null;
            // Under "Disable", named aggregates are constructed directly by
            // CreateAggregateFunction.
            if (support != null && StringSlicer.I(support, "Disable"))
            {
                function = CreateAggregateFunction(resolver, name, noTable);
            }
            else if (support != null && StringSlicer.I(support, "FullFunction") && !(noTable && !(allowWithoutTable)))
            {
                // Reached only when a real table exists or FunctionsWithoutTable is on; for
                // example, noTable true with the option false fails the test and drops to the last
                // branch. A failed or throwing mode-2 lookup falls back to CreateBuiltinFunction.
                try
                {
                    function = resolver.Resolve(name, 2, null);
                }
                catch (Exception)
                {
                }
                if (function == null)
                {
                    function = CreateBuiltinFunction(name);
                }
            }
            else
            {
                // Calls that ShouldPushDown accepts use mode 2, which checks the function table
                // first; other calls use mode 1, which checks builtins only.
                if (ShouldPushDown(resolver, cursorFactory, scope, call))
                {
                    function = resolver.Resolve(name, 2, null);
                }
                else
                {
                    function = resolver.Resolve(name, 1, null);
                }
                if (function == null)
                {
                    // Last resort for unknown names under "UnregisteredFunction", with the same
                    // table condition as above; otherwise null is returned.
                    if (support != null && StringSlicer.I(support, "UnregisteredFunction") && !(noTable && !(allowWithoutTable)))
                    {
                        function = new DistinctFunction(name.ToUpper(), -99, 0, 1000);
                    }
                }
            }
            return function;
        }

        /// <summary>
        /// Decides recursively whether a call and all nested calls can use mode 2. A known
        /// non-aggregate answers false at once, and a known aggregate with a filter answers true at
        /// once; an unknown name or a filterless aggregate goes on to the scope checks. For
        /// example, SUM(t.a) with SUM a filterless aggregate, not among the scope's columns and
        /// with one-alias arguments, returns true.
        /// </summary>
        private static bool ShouldPushDown(FunctionResolver resolver, ICursorFactory cursorFactory, ColumnSchemaRow scope, FunctionCall call)
        {
            string name = call.q();
            IDataNode known = resolver.Resolve(name, 0, null);
            RecordList2<object> columns;
            bool isColumn;
            if (known != null)
            {
                if (!(known.IsAggregate()))
                {
                    return false;
                }
                if (known.HasFilter())
                {
                    return true;
                }
            }
            columns = null;
            if (scope != null)
            {
                // The scope is translated through the cursor factory to get its columns; a call
                // that already appears among them is treated as a column and is not pushed down.
                columns = cursorFactory.Translate(new QueryHandleBase(resolver.database, new NamedItem(new ParsedStatement(scope), 1))).hi();
            }
            isColumn = columns != null && columns.Contains(call);
            if (isColumn || HasMixedSources(resolver, call, columns, resolver.IsStrictMode(), scope))
            {
                return false;
            }
            // Any nested call that fails the same test makes the whole call fail; for example,
            // SUM(UPPER(x)) fails when UPPER resolves to a non-aggregate.
            foreach (Expression argument in call.GP())
            {
                if (argument is FunctionCall && !(ShouldPushDown(resolver, cursorFactory, scope, (FunctionCall)argument)))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// True when column arguments carry qualifier aliases that differ per StringUtil.tA
        /// (checked only outside strict mode), or when a column resolves through a derived table to
        /// a call whose node has a filter. Non-column arguments are ignored. For example, f(a.x,
        /// b.y) outside strict mode compares "a" with "b" and returns true.
        /// </summary>
        private static bool HasMixedSources(INodeFactory factory, FunctionCall call, RecordList2<object> columns, bool strict, ColumnSchemaRow scope)
        {
            string alias = null;
            ItemList2<Expression> arguments = call.GP();
            for (int index = 0; index < arguments.GetCount(); index++)
            {
                Expression argument = arguments.GetAt(index);
                if (argument is ColumnExpression)
                {
                    ColumnExpression column = (ColumnExpression)argument;
                    QualifiedName qualifier = column.Gk();
                    if (qualifier != null && !(strict))
                    {
                        if (alias == null)
                        {
                            alias = qualifier.GetAlias();
                        }
                        else if (!(StringUtil.tA(alias, qualifier.GetAlias())))
                        {
                            return true;
                        }
                    }
                    // ResolveColumn returns the column itself unless the scope is a derived table
                    // with a matching source or projection.
                    argument = ResolveColumn(column, scope);
                    if (argument is FunctionCall)
                    {
                        IDataNode function = factory.Resolve(((FunctionCall)argument).q(), 0, null);
                        if (function != null && function.HasFilter())
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Maps a qualified column in a derived-table scope to the node it names. Sources from r()
        /// are searched first, then projections from te(), matching the qualifier alias and then
        /// the column's l() name among that source's Ga() nodes. The first hit is returned;
        /// otherwise the column comes back unchanged.
        /// </summary>
        private static Expression ResolveColumn(ColumnExpression column, ColumnSchemaRow scope)
        {
            string alias;
            ItemList2<QualifiedName> sources;
            QualifiedName source;
            SqlNode node;
            ItemList2<Projection> projections;
            Projection projection;
            if (!(scope is DerivedTable))
            {
                return column;
            }
            if (!(column.Gk() != null && !(StringUtil.vO(column.Gk().GetAlias()))))
            {
                return column;
            }
            alias = column.Gk().GetAlias();
            sources = ((DerivedTable)scope).r();
            for (int index = 0; index < sources.GetCount(); index++)
            {
                source = sources.GetAt(index);
                if (source.HasSource() && StringUtil.tA(source.GetAlias(), alias))
                {
                    node = FindByName(column.l(), source.GetSource().Ga());
                    if (node != null)
                    {
                        return node;
                    }
                }
            }
            projections = ((DerivedTable)scope).te();
            for (int index = 0; index < projections.GetCount(); index++)
            {
                projection = projections.GetAt(index);
                if (projection.g().HasSource() && StringUtil.tA(projection.g().GetAlias(), alias))
                {
                    node = FindByName(column.l(), projection.g().GetSource().Ga());
                    if (node != null)
                    {
                        return node;
                    }
                }
            }
            return column;
        }

        /// <summary>
        /// Returns the first node whose l() matches per StringUtil.tA, or null when StringUtil.vO
        /// flags the name or the list is null or empty.
        /// </summary>
        private static SqlNode FindByName(string name, ItemList2<SqlNode> nodes)
        {
            bool searchable = !(StringUtil.vO(name)) && nodes != null && nodes.GetCount() != 0;
            if (!(searchable))
            {
                return null;
            }
            for (int index = 0; index < nodes.GetCount(); index++)
            {
                if (StringUtil.tA(name, nodes.GetAt(index).l()))
                {
                    return nodes.GetAt(index);
                }
            }
            return null;
        }

        /// <summary>
        /// True when the external factory accepts the call, or when binding it yields an aggregate
        /// node; any exception while binding counts as false. BindExpression asks the external
        /// factory again before falling back.
        /// </summary>
        public bool CanEvaluate(QualifiedName table, FunctionCall call)
        {
            IDataNode function;
            bool result;
            bool delegated = externalFactory != null && externalFactory.CanEvaluate(table, call);
            if (delegated)
            {
                result = true;
            }
            else
            {
                try
                {
                    function = BindExpression(call);
                    result = function != null && function.IsAggregate();
                }
                catch (Exception)
                {
                    result = false;
                }
            }
            return result;
        }

        /// <summary>
        /// Used when function support is "Disable". Named aggregates are built here and told
        /// whether a real table exists; any other name goes to a mode-1 lookup, which can return
        /// null.
        /// </summary>
        private static IDataNode CreateAggregateFunction(INodeFactory factory, string name, bool noTable)
        {
            IDataNode function;
            if (StringSlicer.I(name, "CAST"))
            {
                function = new CastFunction();
            }
            else if (StringSlicer.I(name, "CASE"))
            {
                function = new CaseFunction();
            }
            else if (StringSlicer.I(name, "ISNULL"))
            {
                function = new IsNullFunction();
            }
            else if (StringSlicer.I(name, "COUNT"))
            {
                function = new CountFunction(!noTable);
            }
            else if (StringSlicer.I(name, "COUNT_BIG"))
            {
                function = new CountBigFunction(!noTable);
            }
            else if (StringSlicer.I(name, "SUM"))
            {
                function = new SumFunction(!noTable);
            }
            else if (StringSlicer.I(name, "AVG"))
            {
                function = new AverageFunction(!noTable);
            }
            else if (StringSlicer.I(name, "MIN"))
            {
                function = new MinFunction(!noTable);
            }
            else if (StringSlicer.I(name, "MAX"))
            {
                function = new MaxFunction(!noTable);
            }
            else if (StringSlicer.I(name, "STRING_AGG"))
            {
                function = new StringAggFunction(!noTable);
            }
            else
            {
                // Mode 1 checks builtins and then the local and global tables, and returns null
                // for an aggregate found in those tables.
                function = factory.Resolve(name, 1, null);
            }
            return function;
        }

        /// <summary>
        /// Synthesizes a node for a name. A fixed set of aggregate and special names use preset
        /// constructors, and any other name becomes a DistinctFunction. Matching uses
        /// StringSlicer.I, and the fallback's builtin lookup uses the name exactly as given:
        /// LoadFunctionTable passes an uppercased key, while Resolve and ResolveFunction pass the
        /// original name.
        /// </summary>
        public static IDataNode CreateBuiltinFunction(string name)
        {
            IDataNode function;
            int argumentCount;
            IDataNode registered;
            if (StringSlicer.I(name, "SUM"))
            {
                function = new DistinctFunction("SUM", -99, 1, 1, true);
            }
            else if (StringSlicer.I(name, "AVG"))
            {
                function = new DistinctFunction("AVG", -99, 1, 1, true);
            }
            else if (StringSlicer.I(name, "MIN"))
            {
                function = new DistinctFunction("MIN", -99, 1, 1, true);
            }
            else if (StringSlicer.I(name, "MAX"))
            {
                function = new DistinctFunction("MAX", -99, 1, 1, true);
            }
            else if (StringSlicer.I(name, "COUNT"))
            {
                function = new DistinctFunction("COUNT", 11, 0, 1, true);
            }
            else if (StringSlicer.I(name, "COUNT_BIG"))
            {
                function = new DistinctFunction("COUNT_BIG", 12, 1, 1, true);
            }
            else if (StringSlicer.I(name, "COUNT_DISTINCT"))
            {
                function = new DistinctFunction("COUNT_DISTINCT", 11, 1, 1, true);
            }
            else if (StringSlicer.I(name, "STRING_AGG"))
            {
                function = new DistinctFunction("STRING_AGG", 16, 1, 1, true);
            }
            else if (StringSlicer.I(name, "CASE"))
            {
                function = new CaseFunction(true);
            }
            else if (StringSlicer.I(name, "CAST"))
            {
                function = new CastFunction(true);
            }
            else if (StringSlicer.I(name, "EXPR"))
            {
                function = new ExpressionFunction(true);
            }
            else if (StringSlicer.I(name, "ISNULL"))
            {
                function = new IsNullFunction(true);
            }
            else
            {
                // argumentCount stays -99 unless the registered builtin reports another count; for
                // example, a builtin reporting 2 produces DistinctFunction(name, 2, 0, 255).
                argumentCount = -99;
                if (builtinFunctions.ContainsKey(name))
                {
                    registered = builtinFunctions.tw(name);
                    if (registered != null && registered.GetArgumentCount() != -99)
                    {
                        argumentCount = registered.GetArgumentCount();
                    }
                }
                function = new DistinctFunction(name, argumentCount, 0, 255);
            }
            return function;
        }
    }
}
namespace DataProvider {
    /// <summary>
    /// Abstract INodeFactory whose subclasses implement the lookup members; SetContext and
    /// GetContext only store and return the IDatabase, which starts as null.
    /// </summary>
    internal abstract class ExpressionResolverBase : INodeFactory, IHolder
    {
        protected internal IDatabase Context;
        public abstract IDataNode BindExpression(FunctionCall call);
        public abstract IDataNode Resolve(string tok, int type, string disable);
        public abstract void AddGlobalFunction(IDataNode func);
        public void SetContext(IDatabase context)
        {
            this.Context = context;
        }
        public IDatabase GetContext()
        {
            IDatabase context = this.Context;
            return context;
        }
        public abstract bool CanEvaluate(QualifiedName tname, FunctionCall value);
        protected ExpressionResolverBase()
        {
        }
    }
}
namespace DataProvider {
    /// <summary>
    /// Hands out one shared handle per name and drops it when the last holder releases it, so each
    /// GetOrCreate should be paired with one Release for the same name. For example, two
    /// GetOrCreate("x") calls raise the count to 2. The first Release leaves 1 and keeps the entry;
    /// the second reaches 0 and removes it, so a later GetOrCreate("x") gets a new LockHandle with
    /// new lock objects.
    /// </summary>
    internal sealed class RefCountRegistry
    {
        private ConnectionProperties<string, RefCountedHandle> handles = new ConnectionProperties<string, RefCountedHandle>();
        public RefCountedHandle GetOrCreate(string name)
        {
            RefCountedHandle handle;
            // Locking the map makes the lookup, creation and AddRef one step, so a concurrent
            // Release cannot remove the entry between finding it and counting it.
            lock (this.handles)
            {
                if (!(this.handles.ContainsKey(name)))
                {
                    this.handles.I(name, new LockHandle());
                }
                handle = this.handles.j(name);
                handle.AddRef();
            }
            return handle;
        }
        public void Release(string name)
        {
            RefCountedHandle handle;
            lock (this.handles)
            {
                // When j yields null for the name, nothing happens.
                handle = this.handles.j(name);
                if (handle != null)
                {
                    if (handle.Unref() == 0)
                    {
                        this.handles.F(name);
                    }
                }
            }
        }
    }
}
namespace DataProvider {
    /// <summary>
    /// Counts holders with Interlocked, so AddRef and Unref are atomic even outside the registry
    /// lock; Unref returns the count after decrementing, which RefCountRegistry compares with 0.
    /// </summary>
    internal abstract class RefCountedHandle : bAS
    {
        private int refCount = 0;

        public void AddRef()
        {
            System.Threading.Interlocked.Increment(ref refCount);
        }

        public abstract object GetReaderLock(string dbName, string scName, string olName, string lckType);
        public abstract object GetWriterLock(string dbName, string scName, string olName, string lckType);

        public int Unref()
        {
            int count = System.Threading.Interlocked.Decrement(ref refCount);
            return count;
        }
    }
}

namespace DataProvider {
    /// <summary>
    /// Ignores all four arguments: each call returns the reader object or the writer object created
    /// in the constructor, so all holders of one handle share those two objects.
    /// </summary>
    internal sealed class LockHandle : RefCountedHandle
    {
        private object writerLock;
        private object readerLock;
        public LockHandle()
        {
            this.writerLock = new object();
            this.readerLock = new object();
        }
        public override object GetReaderLock(string dbName, string scName, string olName, string lckType)
        {
            object result = this.readerLock;
            return result;
        }
        public override object GetWriterLock(string dbName, string scName, string olName, string lckType)
        {
            object result = this.writerLock;
            return result;
        }
    }
}
namespace DataProvider {
    /// <summary>
    /// Base for schema metadata loaders: subclasses implement the Get and Set members for each kind
    /// of object, while this class turns tracker events into LoadSchema calls and derives default
    /// qualifiers from the connection settings.
    /// </summary>
    internal abstract class SchemaLoaderBase : IRecordCatalog, IRecordTracker
    {
        protected internal IDatabaseEx services;
        protected internal Logger metadataSource;
        protected internal string defaultCatalog;
        protected internal string defaultSchema;
        /// <summary>
        /// These three flags mirror IgnoreCatalogs, IgnoreSchemas and SuppressQualifiers, and they
        /// stay false until LoadSettings runs.
        /// </summary>
        protected internal bool catalogsUnsupported;
        protected internal bool schemasUnsupported;
        protected internal bool qualifiersSuppressed;
        protected internal string[] tableTypes;
        protected internal string[] viewTypes;
        /// <summary>
        /// Holds table types followed by view types. Each LoadSettings call appends to it and never
        /// clears it, so two calls list each type twice.
        /// </summary>
        protected internal RecordList2<string> allTypeNames;

        public abstract void Refresh();
        public abstract void LoadSchema(string catalog, string schema, string table, string kind, string pattern);

        public abstract ProviderEntry[] GetDatabases();
        public abstract FieldGroup[] GetTableList(string catalog);
        public abstract ColumnKey[] GetColumnList(string catalog, string schema, string table, string[] columns);
        public abstract SchemaEntry[] GetPrimaryKeyList(string catalog, string schema, string table);
        public abstract SchemaEntry[] GetForeignKeyList(string catalog, string schema, string table);
        public abstract ConnectionSettings5[] GetIndexList(string catalog, string schema, string table);
        public abstract ColumnInfo2[] GetProcedureList(string catalog, string schema, string procedure);
        public abstract ColumnInfo2[] GetProcedureParameters(string catalog, string schema, string procedure);
        public abstract ParameterDescriptor[] GetViewList(string catalog, string schema, string view);
        public abstract ConnectionDescriptor[] GetSequenceList(string catalog, string schema, string sequence);
        public abstract ColumnDescriptor3[] GetDependencyList(string catalog, string schema, string table, int kind);

        public abstract void SetDatabases(ProviderEntry[] items);
        public abstract void SetTables(string catalog, FieldGroup[] items);
        public abstract void SetColumns(string catalog, string schema, string table, string[] columns, ColumnKey[] items);
        public abstract void SetPrimaryKeys(string catalog, string schema, string table, SchemaEntry[] items);
        public abstract void SetForeignKeys(string catalog, string schema, string table, SchemaEntry[] items);
        public abstract void SetIndexes(string catalog, string schema, string table, ConnectionSettings5[] items);
        public abstract void SetProcedures(string catalog, string schema, string procedure, ColumnInfo2[] items);
        public abstract void SetProcedureParameters(string catalog, string schema, string procedure, ColumnInfo2[] items);
        public abstract void SetViews(string catalog, string schema, string view, ParameterDescriptor[] items);
        public abstract void SetSequences(string catalog, string schema, string sequence, ConnectionDescriptor[] items);
        public abstract void SetDependencies(string catalog, string schema, string table, int kind, ColumnDescriptor3[] items);
        public abstract void OnItemAdded(ColumnKey item);
        public abstract void OnItemsChanged(QualifiedName name, ConnectionSettings5[] items);
        public abstract void OnStarted();

        /// <summary>
        /// Completion triggers a root-level reload with pattern "*", and removal of a name reloads
        /// that table with kind "TABLE".
        /// </summary>
        public void OnCompleted()
        {
            LoadSchema(null, null, null, "ROOT", "*");
        }
        public void OnItemRemoved(QualifiedName name)
        {
            LoadSchema(name.GetCatalog(), name.GetSchema(), name.GetName(), "TABLE", "*");
        }

        public abstract object ReadTableRow(string dbName, string scName, string olName, string lckType);
        public abstract object ReadViewRow(string dbName, string scName, string olName, string lckType);
        public abstract long GetCacheVersion();

        protected internal SchemaLoaderBase(IDatabaseEx services)
        {
            this.services = services;
            // Stores only the services and their event log; every other default stays null or
            // false until LoadSettings runs.
            this.metadataSource = services.GetEventLog();
            this.defaultCatalog = null;
            this.defaultSchema = null;
            this.catalogsUnsupported = false;
            this.schemasUnsupported = false;
            this.qualifiersSuppressed = false;
            this.tableTypes = null;
            this.viewTypes = null;
            this.allTypeNames = new RecordList2<string>();
        }

        public virtual void LoadSettings()
        {
            this.catalogsUnsupported = services.GetBoolSetting(ConnectionOption.IgnoreCatalogs, false);
            this.schemasUnsupported = services.GetBoolSetting(ConnectionOption.IgnoreSchemas, false);
            this.qualifiersSuppressed = services.GetBoolSetting(ConnectionOption.SuppressQualifiers, false);
            IStringSource typeSource;
            string typeName;
            // The default catalog is the server name and the default schema is the database name,
            // each set only when that qualifier is not ignored.
            if (!(catalogsUnsupported))
            {
                this.defaultCatalog = services.GetServerName();
            }
            if (!(schemasUnsupported))
            {
                this.defaultSchema = services.GetDatabaseName();
            }
            // Without an IStringSource service, the types are just "TABLE" and "VIEW".
            typeSource = (IStringSource)services.GetValueAs(typeof(IStringSource));
            if (typeSource == null)
            {
                this.tableTypes = new string[] { "TABLE" };
                this.viewTypes = new string[] { "VIEW" };
            }
            else
            {
                this.tableTypes = typeSource.GetTableTypes();
                this.viewTypes = typeSource.GetViewTypes();
            }
            string[] types;
            types = this.tableTypes;
            for (int index = 0; index < types.Length; index++)
            {
                typeName = types[index];
                allTypeNames.Add(typeName);
            }
            types = viewTypes;
            for (int index = 0; index < types.Length; index++)
            {
                typeName = types[index];
                allTypeNames.Add(typeName);
            }
        }

        /// <summary>
        /// Returns null when schemas are ignored and qualifiers suppressed, the default catalog
        /// when none is given and catalogs are used, and otherwise the argument. For example,
        /// IgnoreSchemas and SuppressQualifiers both true give null even for "sales", and all flags
        /// false with null gives the server name from LoadSettings.
        /// </summary>
        protected internal string ResolveCatalog(string catalog)
        {
            if (schemasUnsupported && qualifiersSuppressed)
            {
                return null;
            }
            if (catalog == null && !(catalogsUnsupported))
            {
                return defaultCatalog;
            }
            return catalog;
        }

        /// <summary>
        /// Mirrors ResolveCatalog with the flags swapped: IgnoreCatalogs together with
        /// SuppressQualifiers gives null, and a null schema becomes the database name when schemas
        /// are used.
        /// </summary>
        protected internal string ResolveSchema(string schema)
        {
            if (catalogsUnsupported && qualifiersSuppressed)
            {
                return null;
            }
            if (schema == null && !(schemasUnsupported))
            {
                return defaultSchema;
            }
            return schema;
        }
    }
}
