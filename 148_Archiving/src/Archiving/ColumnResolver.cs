/*
 * Works out column definitions for the column clauses of a SQL statement. It reads each table's
 * columns through the connection's metadata and caches them by table name. WriteColumns picks a
 * path by the clause's kind and passes each resulting ColumnDefinition to an IResourceVisitor.
 * Tables come from the statement's FROM list and joins, with aliases applied. Derived tables and
 * scalar subqueries are resolved by child resolvers made with CreateCopy; these share this
 * resolver's cache and link back through parent, so a qualifier unknown in a subquery is searched
 * for in the enclosing queries. The nested lookup lists find items by name, trying the NT
 * comparison before the Nu comparison unless exact matching is requested.
 */
using System.Collections;
using System.Collections.Generic;
using System.Data.Common;
using System.Runtime.Remoting.Messaging;
using System.Security.Cryptography;
using Archiving;

namespace Archiving
{
    internal sealed class ColumnResolver
    {
        private DbConnection2 connection;

        /// <summary>
        /// When set, column lists are read from this instead of from the connection.
        /// </summary>
        private IVisitContext metadata;

        private SqlStatement2 query;

        /// <summary>
        /// Bit flags from ResolveOptions. They are also passed to every lookup list this resolver
        /// creates, so they decide how names are matched.
        /// </summary>
        private int options;

        private ResourceMapper resourceMapper;

        private EvaluationContext evaluationContext;

        /// <summary>
        /// Enclosing resolver of a subquery. FindTable climbs this chain when a qualifier is not
        /// among this resolver's own tables. It is null for a top-level resolver.
        /// </summary>
        private ColumnResolver parent;

        /// <summary>
        /// Cache from table name to column array. CreateCopy hands this same instance to child
        /// resolvers, so a table's columns are fetched once for the whole tree of statements.
        /// </summary>
        private ResultCache resultCache;

        /// <summary>
        /// Built by the first GetTables call and kept until ResetSource.
        /// </summary>
        private ColumnNameList tables;

        public ColumnResolver(DbConnection2 connection, SqlStatement2 query)
        {
            this.connection = connection;
            this.query = query;
            this.resultCache = new ResultCache();
            this.options = 0;
        }

        /// <summary>
        /// Called only from CreateCopy, which fills in the shared fields afterwards.
        /// </summary>
        private ColumnResolver()
        {
            this.resultCache = new ResultCache();
            this.options = 0;
        }

        /// <summary>
        /// Replaces all option bits. ExactMatchFirst also switches the cache to exact matching. The
        /// cache fixes its matching mode when it creates its entry list on the first Store, so this
        /// call must come before any columns are cached to affect cache lookups. Clearing the bit
        /// later does not turn exact matching off.
        /// </summary>
        public void SetFlags(int a)
        {
            this.options = a;
            bool as_ = (this.options & ResolveOptions.ExactMatchFirst) > 0;
            if (as_)
            {
                this.resultCache.SetExactMatch(true);
            }
        }

        public SqlStatement2 GetSource()
        {
            SqlStatement2 result;
            result = query;
            return result;
        }

        /// <summary>
        /// Points the resolver at another statement and drops everything derived from the old one:
        /// cached columns, table list, evaluation context and resource mapper. The parent link and
        /// the options are kept.
        /// </summary>
        public void ResetSource(SqlStatement2 a)
        {
            query = a;
            this.resultCache = new ResultCache();
            this.tables = null;
            this.evaluationContext = null;
            this.resourceMapper = null;
        }

        /// <summary>
        /// Resolves one clause into column definitions and reports each through c.Wd with the
        /// resource mapper, the owning table and the clause. The owning table is null for computed
        /// columns and subquery columns. The branch is chosen by the clause's runtime type, and
        /// unsupported kinds throw.
        /// </summary>
        public void WriteColumns(Clause a, IResourceVisitor c)
        {
            ObjectName table;
            ResultColumnList columns;
            ColumnDefinition column;
            IEnumerator<ColumnDefinition> i;
            // A placeholder expands to the columns of every table, or only of the table named by
            // its prefix.
            if (a is ArgumentPlaceholder)
            {
                ObjectName prefix = a.NY();
                // Without a prefix, the columns are emitted table by table, in the order GetTables
                // lists the tables: FROM tables first, then join targets.
                if (prefix == null)
                {
                    ColumnNameList tableList = this.GetTables();
                    for (int g = 0; g < tableList.GetCount(); g++)
                    {
                        table = tableList.GetAt(g);
                        // Passing true allows GetColumns to return dummy columns for a dual table
                        // when the connection's IncludeDualTable setting permits it.
                        columns = this.GetResultColumns(table, true);
                        i = columns.GetEnumerator();
                        // The enumerator is disposed even if the visitor throws part way through.
                        try
                        {
                            while (i.MoveNext())
                            {
                                column = i.Current;
                                c.Wd(this.GetResourceMapper(), table, a, column);
                            }
                        }
                        finally
                        {
                            if (i != null)
                            {
                                i.Dispose();
                            }
                        }
                    }
                }
                else
                {
                    ColumnNameList tableList = this.GetTables();
                    // If the prefix matches no table, the table is null, and an error is thrown
                    // before its columns are read.
                    table = tableList.ToTypedArray(prefix.X());
                    if (table == null)
                    {
                        object[] args = new object[1];
                        args[0] = prefix.X();
                        throw ErrorFactory3.I(ErrorCode.Sql, "Unable to find the table {0}.", args);
                    }
                    columns = this.GetResultColumns(table, true);
                    i = columns.GetEnumerator();
                    try
                    {
                        while (i.MoveNext())
                        {
                            column = i.Current;
                            c.Wd(this.GetResourceMapper(), table, a, column);
                        }
                    }
                    finally
                    {
                        if (i != null)
                        {
                            i.Dispose();
                        }
                    }
                }
            }
            else if (a is ColumnExpression)
            {
                // A qualifier is searched for here and then in enclosing resolvers. With no
                // qualifier, the statement's primary table is used. An unknown qualifier gives an
                // empty column list, so the search below fails with the not-found error.
                table = this.FindTable(a.NY() == null ? null : a.NY().X());
                columns = table == null ? new ResultColumnList(this.options) : this.GetResultColumns(table, false);
                column = columns.ToTypedArray(a.D());
                if (column == null)
                {
                    // The visitor can set handled[0] to suppress the error. Execution then
                    // continues to Wd with the column still null.
                    bool[] handled = new bool[1];
                    handled[0] = false;
                    ErrorReport.ErrorReportBuilder builder = new ErrorReport.ErrorReportBuilder().SetCategory(ErrorCode.Sql);
                    string message = "Unable to find the column '{0}' in the table '{1}'.";
                    object[] args = new object[2];
                    args[0] = a.D();
                    // The message reads the table name, or the qualifier when no table was found.
                    args[1] = table != null ? (object)table.w() : (a.NY() == null ? null : a.NY().X());
                    LogException error = ExceptionFactory.CreateDefaultError(builder.SetFormattedMessage(message, args).AddDetailIfNotNull("exception.code", "COLUMN_NOT_FOUND").GetReport());
                    c.dk(this.GetResourceMapper(), table, a, error, handled);
                    if (!handled[0])
                    {
                        throw error;
                    }
                }

                // Reached with a column that was found, or with null after the visitor handled the
                // error.
                c.Wd(this.GetResourceMapper(), table, a, column);
            }
            else if (a is FunctionCall || a is TableNode || a is ViewNode)
            {
                // Computed items have no table. Their type details come from evaluating the clause
                // against this resolver's evaluation context, and the result is wrapped in a
                // synthetic ColumnDefinition.
                ColumnAccessor accessor = ((EvdeFenConnection)connection).GetDefaultSettings().SF(a);
                EvaluationContext context = this.GetEvaluationContext();
                global::ColumnMetadata info = accessor.Bd(context);
                column = new ColumnDefinition(-1, null, null, null, null, a.D(), a.U(), TypeCodeMapper.H(info.ccc), -1, info.d, info.W, info.i, false, false, false, true, true, false, false, null, null, null);
                c.Wd(this.GetResourceMapper(), null, a, column);
            }
            else if (a is ColumnWrapper)
            {
                // A scalar subquery is resolved by a child resolver that shares the cache and can
                // see this resolver's tables through parent. It must yield exactly one column; a
                // null list, no columns or several columns all throw.
                ColumnInfoSource source = (ColumnInfoSource)((ColumnWrapper)a).Np();
                ColumnResolver copy = this.CreateCopy();
                copy.parent = this;
                copy.query = source.G();
                ItemList2<ColumnMetadata> subColumns = copy.GetResourceMapper().GetAll();
                if (subColumns != null && subColumns.GetLength() == 1)
                {
                    column = subColumns.GetItem(0);
                }
                else
                {
                    object[] args = new object[1];
                    args[0] = a.D();
                    throw ErrorFactory3.I(ErrorCode.Sql, "Unable to find the sub query column '{0}' in the table.", args);
                }

                c.Wd(this.GetResourceMapper(), null, a, column);
            }
            else
            {
                throw ErrorFactory3.I(ErrorCode.Sql, "Not Support the column type.", new object[0]);
            }
        }

        /// <summary>
        /// Collects the columns that the statement references into c, using a new ColumnCollector
        /// on each call.
        /// </summary>
        public void Visit(SqlStatement2 a, ResultBuilder c)
        {
            new ColumnCollector(c).Visit(a);
        }

        /// <summary>
        /// Rewrites a table name that matches one of the statement's column references into a name
        /// built from that reference's QW and Qd parts, keeping the original X part. The first
        /// matching reference wins. A null name returns null. c comes back unchanged when there are
        /// no references, when c.nn() or c.nd() is true, or when nothing matches.
        /// </summary>
        private static ObjectName ApplyAliases(BufferList<ColumnReference> a, ObjectName c)
        {
            int d;
            ColumnReference f;

            if (c == null)
            {
                return null;
            }

            if (a != null && !c.nn() && !c.nd())
            {
                for (d = 0; d < a.L(); d++)
                {
                    f = a.w(d);
                    if (StringUtil.Nu(c.H(), f.QW()))
                    {
                        return ObjectName.U(f.QW()).CS(f.Qd()).Cg(c.X()).QT();
                    }
                }
            }

            return c;
        }

        /// <summary>
        /// Builds the table list once. LimitNode wrappers are unwrapped to reach the underlying
        /// statement, which must be a ColumnNode. Its FROM names are added, and for query blocks
        /// each non-null join target is added too, with aliases applied throughout.
        /// </summary>
        private ColumnNameList GetTables()
        {
            SqlStatement2 a;
            BufferList<DerivedTableNode> c;
            int d;
            ObjectName f;

            if (this.tables == null)
            {
                this.tables = new ColumnNameList(this.options);
                a = query;
                // Limit nodes can nest, so unwrapping continues until some other node is reached.
                while (a is LimitNode)
                {
                    a = ((LimitNode)a).Ql();
                }

                if (a is ColumnNode)
                {
                    this.tables.AddRange(this.GetTableList((ColumnNode)a));
                }
                else
                {
                    throw ErrorFactory3.I(ErrorCode.Sql, "Not Support.", new object[0]);
                }

                // The cast below relies on Nu() being true only for a QueryBlock.
                if (a.Nu())
                {
                    c = ((QueryBlock)a).GetJoins();
                    for (d = 0; d < c.L(); d++)
                    {
                        f = c.w(d).I();
                        if (f != null)
                        {
                            // Join targets are added after the FROM tables. As a result,
                            // placeholder expansion lists join columns last, and a qualifier that
                            // matches both resolves to the FROM entry.
                            this.tables.Add(ApplyAliases(a.H(), f));
                        }
                    }
                }
            }

            return this.tables;
        }

        /// <summary>
        /// Returns the statement's table names with ApplyAliases applied to each when the statement
        /// has column references. Otherwise it returns the statement's own list itself, not a copy.
        /// </summary>
        private BufferList<ObjectName> GetTableList(ColumnNode a)
        {
            BufferList<ObjectName> c = a.D();
            BufferList<ColumnReference> d = a.H();
            BufferList<ObjectName> f;
            int g;
            BufferList<ObjectName> h;

            if (d != null && d.L() > 0)
            {
                f = new BufferList<ObjectName>(c.L());
                for (g = 0; g < c.L(); g++)
                {
                    f.Add(ApplyAliases(d, c.w(g)));
                }

                h = f;
            }
            else
            {
                h = c;
            }

            return h;
        }

        /// <summary>
        /// Fetches one table's raw column definitions, checking the shared cache first. The cache
        /// key is the name as given, before any normalisation, so a later call with the same name
        /// skips the metadata call.
        /// </summary>
        private ColumnDefinition[] GetColumns(ObjectName a, bool c)
        {
            ColumnDefinition[] d = this.resultCache.Find(a);
            string f, g, h;
            ColumnOptions o;
            ColumnDefinition[] p;
            if (d == null)
            {
                // The dual-table shortcut applies only when the caller allows it and the
                // connection's IncludeDualTable setting is true. It returns dummy columns instead
                // of querying metadata.
                if (c && StringUtil.NR(this.connection.lv("IncludeDualTable"), false) && MetadataHelpers.IsDualTable(a.V(), a.n(), a.H()))
                {
                    d = MetadataHelpers.CreateDummyColumns(a.V(), a.n(), a.H());
                }
                else
                {
                    f = a.V();
                    g = a.n();
                    h = a.H();
                    // With NormalizeNames set, the n and H parts pass through StringUtil.Bd before
                    // lookup, except for names that MetadataHelpers reports as known system
                    // tables. The V part is never changed.
                    if ((this.options & ResolveOptions.NormalizeNames) > 0 && !MetadataHelpers.IsKnownSystemTable(h))
                    {
                        g = StringUtil.Bd(g);
                        h = StringUtil.Bd(h);
                    }

                    // An attached IVisitContext takes precedence over querying the connection.
                    if (this.metadata != null)
                    {
                        d = this.metadata.Wp(f, g, h);
                    }
                    else
                    {
                        o = new ColumnOptions();
                        o.a = false;
                        o.g = true;
                        o.K = true;
                        o.S = false;
                        o.x = true;
                        d = ((EvdeFenConnection)this.connection).w(f, g, h, o);
                    }
                }

                // A null result is stored as well. Because Find then returns that null, a later
                // call for the same table queries again and appends another entry.
                this.resultCache.Store(a, d);
            }

            p = d;
            return p;
        }

        /// <summary>
        /// Produces the columns a table reference contributes, checking cases in this order. A
        /// derived table t() is resolved by a child resolver, and pivot columns are then appended.
        /// Otherwise, a name with K() uses that name's columns. Otherwise, ni() names get their
        /// columns from RowResolver. Otherwise, metadata is read for the name itself.
        /// </summary>
        private ResultColumnList GetResultColumns(ObjectName a, bool c)
        {
            ResultColumnList d = new ResultColumnList(this.options);
            SqlStatement2 f = a.t();
            QueryBlock g;
            ColumnResolver h;
            ItemList2<ColumnMetadata> o;
            int p;
            ColumnMetadata t;
            ResultColumnList u;
            bool v = f != null;
            if (v)
            {
                g = a.t();
                h = this.CreateCopy();
                h.parent = this;
                h.query = g;
                o = h.GetResourceMapper().GetAll();
                for (p = 0; p < o.Count; p++)
                {
                    t = o[p];
                    // Each subquery column is copied with its table name set to a.X(), so outer
                    // references see it as belonging to the derived table's name.
                    d.Add(new ColumnDefinition(-1, null, null, a.X(), t.DefaultExpression(), t.Precision(), t.Scale(), t.Length(), t.Digits(), t.Rank(), t.IsUnsigned(), t.IsAutoIncrement(), t.IsKey(), t.IsUnique(), t.IsHidden(), false, t.IsExpression(), t.CollationName(), t.Remarks(), AttributeHelpers.ValueListOf(t)));
                }

                // Pivot columns are added after the subquery's own columns because AddPivotColumns
                // looks up its source columns in the list built so far.
                if (a.b() != null)
                {
                    this.AddPivotColumns(a.b(), d);
                }
            }
            else
            {
                v = a.K() != null;
                if (v)
                {
                    d.AddRange(this.GetColumns(a.K(), c));
                }
                else
                {
                    v = a.ni();
                    if (v)
                    {
                        d.AddRange(RowResolver.r(a.O()).go());
                    }
                    else
                    {
                        d.AddRange(GetColumns(a, c));
                    }
                }
            }

            u = d;
            return u;
        }

        /// <summary>
        /// Appends the columns produced by a PIVOT or UNPIVOT clause to c, taking their type
        /// details from columns already in c. Any other pivot kind adds nothing.
        /// </summary>
        private void AddPivotColumns(PivotDefinition a, ResultColumnList c)
        {
            Clause d;
            ColumnDefinition f;
            ColumnExpression g;
            ColumnAccessor h;
            CommandCursor o;
            global::ColumnMetadata p;
            Expression[] t;
            int u;
            Expression v;
            Clause w;

            // For PIVOT, the value column is found by name in c. If it is an expression instead,
            // it is typed by evaluating it over c's current columns.
            if (ColumnKind.Pivot == a.GetPivotKind())
            {
                d = a.GetValueColumn();
                f = null;
                if (d is ColumnExpression)
                {
                    g = (ColumnExpression)d;
                    g.D();
                    f = c.ToTypedArray(g.D());
                }
                else
                {
                    h = ((EvdeFenConnection)this.connection).GetDefaultSettings().SF(d);
                    o = new CommandCursor((EvdeFenConnection)this.connection, null, c.ToArray());
                    p = h.Bd(o);
                    f = new ColumnDefinition(-1, null, null, null, null, d.D(), d.U(), TypeCodeMapper.H(p.ccc), -1, p.d, p.W, p.i, false, false, false, true, true, false, false, null, null, null);
                }

                // If the named value column is not in c, nothing is added and no error is raised.
                // Pivot values that are not ColumnExpressions are skipped. For example, with value
                // column amount and pivot values q1 and q2, two columns q1 and q2 are added, each
                // with amount's type details.
                if (f != null)
                {
                    t = a.GetPivotValues();
                    for (u = 0; u < t.Length; u++)
                    {
                        v = t[u];
                        if (v is ColumnExpression)
                        {
                            g = (ColumnExpression)v;
                            c.Add(new ColumnDefinition(-1, f.Name(), f.TypeName(), f.TableName(), f.DefaultValue(), g.D(), g.U(), f.Precision(), -1, f.Length(), f.Digits(), f.Rank(), false, false, false, true, true, false, false, null, null, null));
                        }
                    }
                }
            }
            else
            {
                // For UNPIVOT, the first listed value must be a ColumnExpression naming a column
                // already in c. Its type is used for the new value column, and a name column with
                // fixed type figures is added after it.
                if (ColumnKind.Unpivot == a.GetPivotKind())
                {
                    f = null;
                    t = a.GetPivotValues();
                    if (t != null && t.Length > 0)
                    {
                        if (t[0] is ColumnExpression)
                        {
                            f = c.ToTypedArray(((ColumnExpression)t[0]).D());
                        }
                    }

                    if (f == null)
                    {
                        throw ErrorFactory3.I(ErrorCode.Sql, "Unable to find the unpivot column.", new object[0]);
                    }

                    d = a.GetValueColumn();
                    c.Add(new ColumnDefinition(-1, f.Name(), f.TypeName(), f.TableName(), f.DefaultValue(), d.D(), d.U(), f.Precision(), -1, f.Length(), f.Digits(), f.Rank(), false, false, false, true, true, false, false, null, null, null));
                    w = a.GetNameColumn();
                    c.Add(new ColumnDefinition(-1, f.Name(), f.TypeName(), f.TableName(), f.DefaultValue(), w.D(), w.U(), 16, -1, 2000, 0, 0, false, false, false, true, true, false, false, null, null, null));
                }
            }
        }

        /// <summary>
        /// Maps a column qualifier to a table name. With no qualifier, it returns the statement's
        /// NN() name, aliased when the statement has column references; that name may be null.
        /// </summary>
        private ObjectName FindTable(string a)
        {
            ObjectName c;
            BufferList<ColumnReference> d;
            ColumnResolver f;
            ObjectName g, h;
            if (a == null)
            {
                c = query.NN();
                d = query.H();
                if (d != null && c != null)
                {
                    h = ApplyAliases(d, c);
                }
                else
                {
                    h = c;
                }
            }
            else
            {
                f = this;
                while (f != null)
                {
                    // Matching goes through ColumnNameList, which compares against the K() name
                    // when one is present.
                    g = f.GetTables().ToTypedArray(a);
                    // When a lookup misses, the search moves up to the next parent until none is
                    // left.
                    if (g == null && f.parent != null)
                    {
                        f = f.parent;
                    }
                    else
                    {
                        return g;
                    }
                }

                h = null;
            }

            return h;
        }

        private EvaluationContext GetEvaluationContext()
        {
            EvaluationContext generateResult;
            if (evaluationContext == null)
            { 
                // Created on first use and kept until ResetSource. It wraps a CommandCursor over
                // the current connection and query.
                evaluationContext = new MetadataContextAdapter(this, (ConnectionBase2)connection, query);
            }

            generateResult = evaluationContext;
            return generateResult;
        }

        private ResourceMapper GetResourceMapper()
        {
            ResourceMapper generateResult;
            if (resourceMapper == null)
            {
                // Created on first use and kept until ResetSource.
                resourceMapper = new ResourceMapper(this);
            }

            generateResult = resourceMapper;
            return generateResult;
        }

        /// <summary>
        /// Makes a resolver for a nested statement. Connection, query, options and the cache object
        /// are shared. The table list, parent, metadata source, mapper and context start empty.
        /// Both uses in this class set parent and query right afterwards.
        /// </summary>
        public ColumnResolver CreateCopy()
        {
            ColumnResolver result;
            result = new ColumnResolver();
            result.connection = connection;
            result.query = query;
            result.resultCache = resultCache;
            result.options = options;
            return result;
        }

        /// <summary>
        /// Bit flags combined into options. ExactMatchFirst and NormalizeNames are tested in this
        /// class. CaseInsensitive is only passed on as a list flag, and lookups treat any flags
        /// lacking the ExactMatchFirst bit the same way.
        /// </summary>
        public static class ResolveOptions
        {
            public static readonly int ExactMatchFirst = 1;
            public static readonly int CaseInsensitive = 2;
            public static readonly int NormalizeNames = 4;
        }

        /// <summary>
        /// Per-table column cache shared by a resolver and its copies. Its entry list is created
        /// lazily, so Find returns null until the first Store.
        /// </summary>
        internal sealed class ResultCache
        {
            private CacheEntryList entries;

            private bool exactMatch;

            public ResultCache()
            {
                this.exactMatch = false;
            }

            public void SetExactMatch(bool a)
            {
                this.exactMatch = a;
            }

            public void Store(ObjectName a, ColumnDefinition[] c)
            {
                CacheEntry d;

                if (this.entries == null)
                {
                    // The matching mode is fixed when the list is created, so calling
                    // SetExactMatch after this point does not change lookups.
                    this.entries = new CacheEntryList(this.exactMatch ? ResolveOptions.ExactMatchFirst : ResolveOptions.CaseInsensitive);
                }

                d = new CacheEntry();
                d.Key = a;
                d.Columns = c;
                // Entries are appended without checking for an existing key. Find returns the
                // first match.
                this.entries.Add(d);
            }

            public ColumnDefinition[] Find(ObjectName a)
            {
                CacheEntry c;
                ColumnDefinition[] d;
                if (this.entries == null)
                {
                    d = null;
                }
                else
                {
                    c = this.entries.ToTypedArray(a);
                    if (c != null)
                    {
                        d = c.Columns;
                    }
                    else
                    {
                        d = null;
                    }
                }

                return d;
            }
        }

        internal sealed class CacheEntry
        {
            public ObjectName Key;

            public ColumnDefinition[] Columns;
        }

        /// <summary>
        /// Evaluation context used when typing computed columns. Connection, mappings, parameter
        /// binding and function resolution are forwarded to a CommandCursor over the resolver's
        /// connection and query. Plain field references are resolved through the resolver's
        /// resource mapper.
        /// </summary>
        internal sealed class MetadataContextAdapter : EvaluationContext
        {
            private ColumnResolver resolver;

            private CommandCursor cursor;

            public MetadataContextAdapter(ColumnResolver a, ConnectionBase2 c, SqlStatement2 d)
            {
                this.resolver = a;
                this.cursor = new CommandCursor(c, d, null);
            }

            public override DbConnection2 GetConnection()
            {
                DbConnection2 a = this.cursor.GetConnection();
                return a;
            }

            public override ValueConverter GetTableMapping()
            {
                ValueConverter a = this.cursor.GetTableMapping();
                return a;
            }

            public override ValueConverter GetColumnMapping()
            {
                ValueConverter a = this.cursor.GetColumnMapping();
                return a;
            }

            public override TypeMapping2 GetFunctionMapping()
            {
                TypeMapping2 a = this.cursor.GetFunctionMapping();
                return a;
            }

            public override IOperatorEvaluator GetParameterBinder()
            {
                IOperatorEvaluator a = this.cursor.GetParameterBinder();
                return a;
            }

            public override ColumnDefinition ResolveField(Clause a)
            {
                ColumnDefinition c;
                // A function call is not a field reference, so it resolves to no column here.
                if (a is FunctionCall)
                {
                    c = null;
                }
                else
                {
                    c = this.resolver.GetResourceMapper().FindFirst(a);
                }

                return c;
            }

            public override ColumnMatch ResolveExpression(FunctionCall a)
            {
                ColumnMatch c = this.cursor.ResolveExpression(a);
                return c;
            }

            public override bool IsCaseSensitive()
            {
                bool a = this.blh;
                return a;
            }

            public override KeyedStore<string, object> GetProperties()
            {
                KeyedStore<string, object> a;
                a = this.i;
                return a;
            }
        }

        /// <summary>
        /// Base for the three lookup lists below. Its flags come from the resolver options and
        /// decide whether one matching pass or two are made.
        /// </summary>
        internal abstract class LookupListBase<TItem, TKey> : ItemList2<TItem>
            where TItem : class
        {
            protected ItemList2<TItem> items;

            protected int flags;

            protected LookupListBase(int a)
            {
                this.flags = a;
                this.items = new ItemList2<TItem>();
            }

            /// <summary>
            /// Returns the first item that matches the key, or null. With ExactMatchFirst, only the
            /// NT comparison is tried. Otherwise a full NT pass runs before a full Nu pass, so an
            /// NT match anywhere beats an earlier Nu-only match. For items [A, B], where only B
            /// matches by NT and only A by Nu, B is returned.
            /// </summary>
            public TItem ToTypedArray(TKey a)
            {
                int d;
                TItem g, h;
                if ((this.flags & ResolveOptions.ExactMatchFirst) > 0)
                {
                    for (d = 0; d < this.GetCount(); d++)
                    {
                        g = this.GetAt(d);
                        if (this.MatchItem(g, a, false))
                        {
                            h = g;
                            return h;
                        }
                    }
                }
                else
                {
                    for (d = 0; d < this.GetCount(); d++)
                    {
                        g = this.GetAt(d);
                        if (this.MatchItem(g, a, false))
                        {
                            h = g;
                            return h;
                        }
                    }

                    for (d = 0; d < this.GetCount(); d++)
                    {
                        g = this.GetAt(d);
                        if (this.MatchItem(g, a, true))
                        {
                            h = g;
                            return h;
                        }
                    }
                }

                TItem p;
                p = default (TItem);
                h = p;
                return h;
            }

            /// <summary>
            /// p2 false selects the NT comparison, and true selects the Nu comparison.
            /// </summary>
            protected abstract bool MatchItem(TItem p0, TKey p1, bool p2);

            /// <summary>
            /// Each item goes through the virtual Add. A null array adds nothing.
            /// </summary>
            public void AddRange(TItem[] a)
            {
                int d;
                if (a != null)
                {
                    for (d = 0; d < a.Length; d++)
                    {
                        this.Add(a[d]);
                    }
                }
            }

            public int GetCount()
            {
                int a = this.Count;
                return a;
            }

            public TItem GetAt(int a)
            {
                TItem d = this[a];
                return d;
            }
        }

        /// <summary>
        /// Table names are matched by the X part of K() when K() is set, otherwise by the name's
        /// own X part.
        /// </summary>
        internal sealed class ColumnNameList : LookupListBase<ObjectName, string>
        {
            public ColumnNameList(int a) : base(a)
            {
            }

            protected override bool MatchItem(ObjectName a, string d, bool g)
            {
                string h;
                bool o;
                if (a.K() != null)
                {
                    h = a.K().X();
                }
                else
                {
                    h = a.X();
                }

                if (g)
                {
                    o = StringUtil.Nu(h, d);
                }
                else
                {
                    o = StringUtil.NT(h, d);
                }

                return o;
            }
        }

        /// <summary>
        /// Columns are matched by their AliasName.
        /// </summary>
        internal sealed class ResultColumnList : LookupListBase<ColumnDefinition, string>
        {
            public ResultColumnList(int a) : base(a)
            {
            }

            protected override bool MatchItem(ColumnDefinition a, string d, bool g)
            {
                bool h;
                if (g)
                {
                    h = StringUtil.Nu(a.AliasName(), d);
                }
                else
                {
                    h = StringUtil.NT(a.AliasName(), d);
                }

                return h;
            }
        }

        /// <summary>
        /// Cache keys are matched part by part. A stored V or n part that is null matches anything,
        /// and a non-null one must match. The H part must always match. For example, a key cached
        /// without a V part is found for a lookup name with any V part and the same n and H parts.
        /// </summary>
        internal sealed class CacheEntryList : LookupListBase<CacheEntry, ObjectName>
        {
            public CacheEntryList(int a) : base(a)
            {
            }

            protected override bool MatchItem(CacheEntry a, ObjectName d, bool g)
            {
                bool h;
                if (g)
                {
                    if (a.Key.V() != null && !StringUtil.Nu(a.Key.V(), d.V()))
                    {
                        h = false;
                        return h;
                    }

                    if (a.Key.n() != null && !StringUtil.Nu(a.Key.n(), d.n()))
                    {
                        h = false;
                        return h;
                    }

                    if (StringUtil.Nu(a.Key.H(), d.H()))
                    {
                        h = true;
                        return h;
                    }
                }
                else
                {
                    if (a.Key.V() != null && !StringUtil.NT(a.Key.V(), d.V()))
                    {
                        h = false;
                        return h;
                    }

                    if (a.Key.n() != null && !StringUtil.NT(a.Key.n(), d.n()))
                    {
                        h = false;
                        return h;
                    }

                    if (StringUtil.NT(a.Key.H(), d.H()))
                    {
                        h = true;
                        return h;
                    }
                }

                h = false;
                return h;
            }
        }
    }
}
