/*
 * Gathers the leaf expressions of a parsed query tree, logs metadata rows, and keeps a shared
 * registry of entries with an id, a flag and a counter. The collector starts at a query and
 * recurses through queries, nodes, sources, columns and expressions by runtime type tests,
 * appending only Ctt expressions. The logger filters and records rows and keeps the last error it
 * caught. The registry is one static map keyed by generated id; every access that changes it holds
 * a lock on that map, and lookups return copies.
 */
using System;

namespace ljo230d
{
    /// <summary>
    /// Collects the leaf expressions reachable from a parsed query tree.
    /// </summary>
    internal sealed class CGE
    {
        /// <summary>
        /// Starts a fresh result and walks depth-first from the query, so items appear in traversal
        /// order: a column's source comes before its nested query, for example.
        /// </summary>
        public static Car<CQx> N(CQz query)
        {
            Car<CQx> result = new Car<CQx>();
            CollectFromQuery(result, query);
            return result;
        }

        /// <summary>
        /// Only three expression shapes contribute. CtE fans out over its children, CoY and CxD
        /// each forward their single Xt() node, and Ctt is the leaf that gets added. Any other
        /// expression type is dropped without error.
        /// </summary>
        private static void CollectFromExpression(Car<CQx> result, CQx expression)
        {
            if (expression is CtE)
            {
                CQE<CQt> items = ((CtE)expression).U().K();
                // The finally block disposes the enumerator even if a recursive call throws
                // partway through the children.
                try
                {
                    while (items.MoveNext())
                    {
                        CollectFromNode(result, items.Current);
                    }
                }
                finally
                {
                    if (items != null)
                    {
                        ((IDisposable)items).Dispose();
                    }
                }
            }
            else if (expression is CoY || expression is CxD)
            {
                CollectFromNode(result, expression.Xt());
            }
            else if (expression is Ctt)
            {
                result.Add(expression);
            }
        }

        /// <summary>
        /// The column's source is visited first. Only when o() returns a nested part are its query,
        /// its column (recursively) and the nodes from i().m() visited, in that order.
        /// </summary>
        private static void CollectFromColumn(Car<CQx> result, Col column)
        {
            CollectFromSource(result, column.B());
            Ctz nested = column.o();
            if (nested != null)
            {
                CollectFromQuery(result, nested.r());
                CollectFromColumn(result, nested.e());
                CQE<CQt> items = column.i().m().K();
                try
                {
                    while (items.MoveNext())
                    {
                        CollectFromNode(result, items.Current);
                    }
                }
                finally
                {
                    if (items != null)
                    {
                        ((IDisposable)items).Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// CoS recurses into both halves. CoI visits its expressions, then its Wb() query, then its
        /// columns. Other source types add nothing.
        /// </summary>
        private static void CollectFromSource(Car<CQx> result, CoN source)
        {
            if (source is CoS)
            {
                CoS pair = (CoS)source;
                CollectFromSource(result, pair.K());
                CollectFromSource(result, pair.e());
            }
            else if (source is CoI)
            {
                CoI select = (CoI)source;
                CQE<CQx> expressions = select.WD().K();
                try
                {
                    while (expressions.MoveNext())
                    {
                        CollectFromExpression(result, expressions.Current);
                    }
                }
                finally
                {
                    if (expressions != null)
                    {
                        ((IDisposable)expressions).Dispose();
                    }
                }
                CollectFromQuery(result, select.Wb());
                CQE<Col> columns = select.o().K();
                try
                {
                    while (columns.MoveNext())
                    {
                        CollectFromColumn(result, columns.Current);
                    }
                }
                finally
                {
                    if (columns != null)
                    {
                        ((IDisposable)columns).Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// Dispatches a generic node by type. CxE visits e() before r(), CtD visits each of its
        /// items, and unmatched node types are ignored.
        /// </summary>
        private static void CollectFromNode(Car<CQx> result, CQt node)
        {
            if (node is CQx)
            {
                CollectFromExpression(result, (CQx)node);
            }
            else if (node is CoF)
            {
                CollectFromSource(result, ((CoF)node).L());
            }
            else if (node is CxE)
            {
                CollectFromNode(result, ((CxE)node).e());
                CollectFromNode(result, ((CxE)node).r());
            }
            else if (node is CQz)
            {
                CollectFromQuery(result, (CQz)node);
            }
            else if (node is CtD)
            {
                foreach (CQt item in ((CtD)node).x())
                {
                    CollectFromNode(result, item);
                }
            }
        }

        /// <summary>
        /// Each query kind hands off to the node or source it holds. Query kinds not listed here
        /// contribute nothing.
        /// </summary>
        private static void CollectFromQuery(Car<CQx> result, CQz query)
        {
            if (query is CtN)
            {
                CtN binary = (CtN)query;
                CollectFromNode(result, binary.L());
                CollectFromNode(result, binary.r());
            }
            else if (query is Ctm)
            {
                CollectFromNode(result, ((Ctm)query).P());
            }
            else if (query is CtC)
            {
                CollectFromSource(result, ((CtC)query).H());
            }
            else if (query is CtI)
            {
                CtI item = (CtI)query;
                CollectFromNode(result, item.P());
                CQt source = item.K();
                if (source != null)
                {
                    // When K() is non-null it must be a CoF, or the cast throws
                    // InvalidCastException.
                    CollectFromSource(result, ((CoF)source).L());
                }
            }
            else if (query is Ctu)
            {
                Ctu conditional = (Ctu)query;
                // If P() is null, both P() and K() are skipped. Otherwise P() is visited, and K()
                // is visited only when vE.pb does not match i() against "PREDICT TRUE". m() is
                // visited in every case.
                if (conditional.P() != null)
                {
                    CollectFromNode(result, conditional.P());
                    if (!vE.pb("PREDICT TRUE", conditional.i()))
                    {
                        CollectFromNode(result, conditional.K());
                    }
                }
                CollectFromNode(result, conditional.m());
            }
        }
    }
}

namespace ljo230d
{
    /// <summary>
    /// Records metadata rows for logging and keeps the last error raised while doing so.
    /// </summary>
    internal sealed class CGQ : Ha
    {
        /// <summary>
        /// Holds only the most recent exception; each new catch overwrites it.
        /// </summary>
        private Exception lastError;
        private WW logs;
        private CJr cache;
        /// <summary>
        /// Set through N; it selects which form CreateLogData builds.
        /// </summary>
        private bool isQueryMetadata = false;
        private bool isLoggingEnabled = false;

        /// <summary>
        /// Creates a new instance of <see cref="CGQ"/>.
        /// </summary>
        /// <param name="loggingEnabled">Whether metadata logging is enabled.</param>
        public CGQ(bool loggingEnabled)
        {
            this.logs = new WW();
            this.isLoggingEnabled = loggingEnabled;
        }

        public void N(bool queryMetadata)
        {
            isQueryMetadata = queryMetadata;
        }

        /// <summary>
        /// Sets the metadata cache.
        /// </summary>
        /// <param name="metadataCache">The metadata cache.</param>
        public void e(CJr metadataCache)
        {
            this.cache = metadataCache;
        }

        /// <summary>
        /// Appends one log entry per call unless the entry is filtered out. A placeholder row is
        /// built only when logging is enabled and no row was passed. With logging disabled, row
        /// must be non-null, or row.L() throws. expression must be non-null on every path.
        /// </summary>
        public void fv(CaJ context, Col column, CQx expression, uNu row)
        {
            if (isLoggingEnabled)
            {
                string typeName = column != null ? column.U() : "";
                string expressionName = expression.L();
                if (row == null)
                {
                    row = new uNu(-1, "", "", typeName, expressionName, 16, 0, 2000, 0, 0, false, false, false, true, true, false, false, null, null, null);
                }
            }
            string name = row.L();
            string alias = row.c();
            // A supplied column's J() replaces the row's own name before filtering and logging.
            if (column != null)
            {
                name = column.J();
            }
            bool skip = false;
            // For CoW, the row is skipped when it is a pseudo-column that a set cache rejects
            // through T(name, alias). The else-if means hW() is consulted only when that first
            // test does not skip. An exception while reading these is stored in lastError, and the
            // row is still logged. Other expression types replace the alias with expression.N().
            if (expression is CoW)
            {
                try
                {
                    bool isPseudoColumn = vE.pl(row.kb("IsPseudoColumn"), false);
                    if (isPseudoColumn && cache != null && !cache.T(name, alias))
                    {
                        skip = true;
                    }
                    else if (row.hW())
                    {
                        skip = true;
                    }
                }
                catch (Exception ex)
                {
                    lastError = ex;
                }
            }
            else
            {
                alias = expression.N();
            }
            if (!skip)
            {
                // The index is whatever P() of the log collection returns before this entry is
                // added.
                logs.r((uNu)CreateLogData(((Kr<uNu>)logs).P(), row, name, alias));
            }
        }

        /// <summary>
        /// Sets isError[0] only when logging is enabled and the failure code matches
        /// "COLUMN_NOT_FOUND"; otherwise the flag is left as the caller set it. isError needs at
        /// least one element.
        /// </summary>
        public void M(CaJ context, Col column, CQx expression, Fa failure, bool[] isError)
        {
            if (isLoggingEnabled && vE.pb(failure.g(), "COLUMN_NOT_FOUND"))
            {
                isError[0] = true;
            }
        }

        /// <summary>
        /// Returns the logged metadata rows.
        /// </summary>
        public WW x()
        {
            return logs;
        }

        /// <summary>
        /// Returns the last exception caught while logging.
        /// </summary>
        public Exception o()
        {
            return lastError;
        }

        /// <summary>
        /// Both branches copy the row field by field and pass the alias twice. In query-metadata
        /// mode the hj() slot is forced to true and the hA() and ho() slots to false.
        /// </summary>
        private uNx CreateLogData(int index, uNu row, string name, string alias)
        {
            uNx data;
            if (isQueryMetadata)
            {
                data = new uNx(index, row.o(), row.Y(), row.L(), name, alias, alias, row.r(), row.F(), row.V(), row.T(), row.z(), row.hh(), row.hI(), row.hW(), true, row.hq(), false, false, row.hG(), row.hY(), uND.m(row));
            }
            else
            {
                data = new uNx(index, row.o(), row.Y(), row.L(), name, alias, alias, row.r(), row.F(), row.V(), row.T(), row.z(), row.hh(), row.hI(), row.hW(), row.hj(), row.hq(), row.hA(), row.ho(), row.hG(), row.hY(), uND.m(row));
            }
            return data;
        }
    }
}

namespace ljo230d
{
    internal class CGt
    {
        /// <summary>
        /// Static state shared by every caller in the process. The public members that read or
        /// change it lock this map.
        /// </summary>
        private static uav<string, CGx> entries = new uav<string, CGx>();

        /// <summary>
        /// Check-then-add runs under one lock, so each owner gets at most one entry from this
        /// method. If an entry already exists, settings is ignored and the existing id is returned.
        /// </summary>
        public static string d(BF owner, FE settings)
        {
            lock (entries)
            {
                CGx entry = F(owner);
                if (entry == null)
                {
                    entry = new CGx(owner, settings);
                    entries.K(entry.t, entry);
                }
                return entry.t;
            }
        }

        /// <summary>
        /// A non-empty id, as judged by vE.qq, does a direct lookup; otherwise every entry is
        /// scanned and filtered by name and id. Results are copies from e(), so changing their flag
        /// or counter does not touch the registry.
        /// </summary>
        public static CGx[] o(string name, string id)
        {
            lock (entries)
            {
                Car<CGx> result = new Car<CGx>();
                if (!vE.qq(id))
                {
                    CGx entry = Find(id);
                    if (entry != null && (name == null || vE.pb(entry.B, name)))
                    {
                        result.Add(entry.e());
                    }
                }
                else
                {
                    IIr keys = entries.F();
                    while (keys.DE())
                    {
                        CGx entry = entries.o((string)keys.DC());
                        if ((name == null || vE.pb(name, entry.B)) && (id == null || vE.pb(id, entry.t)))
                        {
                            result.Add(entry.e());
                        }
                    }
                }
                return result.o();
            }
        }

        /// <summary>
        /// Returns false when id is null or unknown, the same as for an entry whose flag is false.
        /// </summary>
        public static bool r(string id)
        {
            if (id != null)
            {
                lock (entries)
                {
                    CGx entry = Find(id);
                    if (entry != null)
                    {
                        return entry.cfl;
                    }
                }
            }
            return false;
        }

        public static void T(string id, bool value)
        {
            if (id != null)
            {
                lock (entries)
                {
                    CGx entry = Find(id);
                    if (entry != null)
                    {
                        entry.cfl = value;
                    }
                }
            }
        }

        /// <summary>
        /// Adds to the stored counter in place; for example, a counter of 10 after U(id, 5) becomes
        /// 15. A null or unknown id is ignored.
        /// </summary>
        public static void U(string id, long amount)
        {
            if (id != null)
            {
                lock (entries)
                {
                    CGx entry = Find(id);
                    if (entry != null)
                    {
                        entry.P += amount;
                    }
                }
            }
        }

        /// <summary>
        /// Removing an id that is not present does nothing.
        /// </summary>
        public static void x(string id)
        {
            lock (entries)
            {
                if (entries.ContainsKey((object)id))
                {
                    entries.s(id);
                }
            }
        }

        /// <summary>
        /// A linear scan that compares owners with ==. It takes no lock of its own; d calls it
        /// while holding the lock on entries.
        /// </summary>
        public static CGx F(BF owner)
        {
            IIr keys = entries.F();
            while (keys.DE())
            {
                CGx entry = entries.o((string)keys.DC());
                if (owner == entry.V())
                {
                    return entry;
                }
            }
            return null;
        }

        /// <summary>
        /// Re-locking here is allowed because C# lock is re-entrant on the same thread; callers
        /// already hold this lock.
        /// </summary>
        private static CGx Find(string id)
        {
            lock (entries)
            {
                if (entries.ContainsKey((object)id))
                {
                    return entries.o(id);
                }
                return null;
            }
        }
    }
}

namespace ljo230d
{
    internal class CGx
    {
        /// <summary>
        /// t is the generated id used as the registry key; B and U come from the owner when the
        /// entry is made.
        /// </summary>
        public readonly string t;
        public readonly string B;
        public readonly string U;
        public readonly FE y;
        public bool cfl;
        public long P;

        private readonly object owner;

        /// <summary>
        /// Derives the name from b.K().a() and the description from b.boy.e(), assigns a fresh id,
        /// and starts with the flag false and the counter 0.
        /// </summary>
        public CGx(BF b, FE c)
            : this(b, b.K().a(), b.boy.e(), NewId(), c, false, 0L)
        {
        }

        private CGx(object source, string name, string description, string id, FE settings, bool flag, long counter)
        {
            owner = source;
            t = id;
            y = settings;
            cfl = flag;
            P = counter;
            this.B = name;
            U = description;
        }

        public object V()
        {
            return owner;
        }

        /// <summary>
        /// Snapshots the flag and counter. The owner and the settings object are shared by
        /// reference, and the id stays the same.
        /// </summary>
        public CGx e()
        {
            CGx copy = new CGx(owner, B, U, t, y, cfl, P);
            return copy;
        }

        /// <summary>
        /// A new GUID string per entry, which keeps registry keys distinct.
        /// </summary>
        private static string NewId()
        {
            string id = Guid.NewGuid().ToString();
            return id;
        }
    }
}
