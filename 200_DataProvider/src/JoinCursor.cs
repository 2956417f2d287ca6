/*
 * Builds in-memory join lookups and IN-list filters for queries that read related rows for each
 * master row. JoinCursor stores rows either in its own list or, when key intervals are given, in a
 * JoinIndex. The index groups rows by their join-key values under a probed integer hash; BeginScan
 * then selects the bucket matching a row from the other side, and Next walks that bucket.
 * JoinIndex can also turn its distinct keys into one SQL predicate, optionally passing string
 * values and columns through the function that JoinFilter resolves. CursorSource compiles a query
 * into a node and pages through its rows. InFilter and IndexedInFilter collect a subquery's values
 * into distinct sets, in batches that can resume on a held cursor, and InTargetList holds the
 * expressions on the left of an IN (SELECT ...) test.
 */
using System;
using System.Collections.Generic;
namespace DataProvider
{
    /// <summary>
    /// Holds rows added by AddRow and hands them back through BeginScan and Next. With no
    /// intervals, or an empty set, it is a plain list read from the start. With intervals, rows go
    /// into the JoinIndex and Next yields only the rows whose key values match the row given to
    /// BeginScan.
    /// </summary>
    class JoinCursor : RecordList2<IChildCollection>
    {
        /// <summary>
        /// Read position for list mode only; Next in index mode ignores it.
        /// </summary>
        int position = 0;
        /// <summary>
        /// Row count at which AddRow starts returning false; stays 1 until SetLimit passes a
        /// positive value.
        /// </summary>
        private int maxRows = 1;
        /// <summary>
        /// Null unless the constructor got intervals with at least one entry; every public method
        /// branches on it.
        /// </summary>
        IParentLink index = null;
        public JoinCursor(IntervalSet a, ConnectionSettings5[] c, ConnectionSettings5[] f)
        {
            // The cast to object makes this a reference null test, so no == overload on
            // IntervalSet is involved.
            if(((object)a) != null && a.GetCount() > 0)
            {
                index=new JoinIndex(a, c, f);
            }
        }
        /// <summary>
        /// Returns null in list mode. Otherwise it wraps limit a, function name c and database f in
        /// a JoinFilter and lets the index build the predicate, which is also null when there are
        /// more distinct keys than the limit.
        /// </summary>
        public string BuildFilter(int a, string c, IDatabase f, IDiagnosticsReporter i)
        {
            string x;
            x=((index != null) ? ((JoinIndex)index).BuildInFilter(new JoinFilter(a, c, f), i) : null);
            return x;
        }
        /// <summary>
        /// Prepares Next for a new pass. In index mode row a is turned into boundary key values and
        /// the matching bucket becomes current, or none does. In list mode a is ignored and the
        /// read position goes back to the first row.
        /// </summary>
        public void BeginScan(IChildCollection a)
        {
            if(index != null)
            {
                index.Detach(a);
            }
            position=0;
        }
        /// <summary>
        /// In index mode this returns the current bucket's next row, or null when the bucket is
        /// used up or no bucket matched. In list mode rows come back in insertion order: with 2
        /// rows the calls yield row 0, then row 1, then null until BeginScan rewinds.
        /// </summary>
        public IChildCollection Next()
        {
            if(index != null)
            {
                return index.GetParent();
            }
            if(position+1 > base.Length())
            {
                return null;
            }
            return this.GetAt(position++);
        }
        /// <summary>
        /// Stores a row and tells the caller whether more may be added; with the default limit of 1
        /// the first row already returns false. A null row is not stored and returns false. In
        /// index mode the count is every attached row, not the number of distinct keys.
        /// </summary>
        public bool AddRow(IChildCollection a)
        {
            if(a == null)
            {
                return false;
            }
            if(index != null)
            {
                index.Attach(a);
                return index.GetLinkDepth() < maxRows;
            }
            base.Add(a);
            return base.Length() < maxRows;
        }
        /// <summary>
        /// Zero and negative values are ignored and keep the previous limit.
        /// </summary>
        public void SetLimit(int a)
        {
            if(a > 0)
            {
                maxRows = a;
            }
        }
        /// <summary>
        /// Counts stored rows; in index mode each row sharing a key counts on its own.
        /// </summary>
        public int Count2()
        {
            int count;
            count=((index != null) ? index.GetLinkDepth() : base.Length());
            return count;
        }
        /// <summary>
        /// Empties the index buckets before the base list; the base list only holds rows in list
        /// mode.
        /// </summary>
        public override void Clear()
        {
            if(index != null)
            {
                index.Unlink();
            }
            base.Clear();
        }
        /// <summary>
        /// One bucket of the index. The base ValueSequence holds the key values added by AddKey,
        /// which give the hash and the values SameKeys compares. The rows list keeps every row
        /// merged under those keys, in arrival order, and cursor is the read position for Snapshot.
        /// </summary>
        sealed class RowBuffer : ValueSequence, IHashedChildren, IChildCollection, IList<IElement>, ICollection<IElement>, IEnumerable<IElement>, System.Collections.IEnumerable
        {
            /// <summary>
            /// Starts at 0, so Snapshot called before Compact would skip the first row; Detach
            /// calls Compact on every bucket before GetParent can read it.
            /// </summary>
            int cursor;
            RecordList2<IChildCollection> rows = new RecordList2<IChildCollection>();
            public RowBuffer(int a)
            : base(a)
            {
            }
            public void Compact()
            {
                cursor=-1;
            }
            /// <summary>
            /// Moves to the next row and returns it, or null past the end. After Compact sets
            /// cursor to -1, the first call returns rows[0].
            /// </summary>
            public IChildCollection Snapshot()
            {
                IChildCollection x;
                cursor++;
                x=((cursor >= this.rows.Length()) ? null : this.rows.GetAt(cursor));
                return x;
            }
            public void Merge(IChildCollection a)
            {
                this.rows.Add(a);
            }
            public void AddKey(IElement a)
            {
                this.AddItem(a);
            }
            public override int GetHashCode()
            {
                int hashCode;
                // The hash comes from the key values held by the base class. JoinIndex stores
                // buckets under this hash, probed forward until the key values match.
                hashCode=base.GetHashCode();
                return hashCode;
            }

        }


        /// <summary>
        /// Map from an int slot to a bucket of rows that share key values, using open addressing. A
        /// key's hash is the first slot tried, and the slot number rises by one until a free slot
        /// or a bucket with equal values turns up. Attach fills the map with values from BuildKey
        /// and Detach probes it with values from BuildBoundaryKey. Both convert values with the
        /// codes recorded at construction.
        /// </summary>
        sealed class JoinIndex : ConnectionProperties<int, IHashedChildren>, IParentLink
        {
            /// <summary>
            /// The interval set's keys, copied once so every build walks them in the same order;
            /// value positions in buckets follow this order.
            /// </summary>
            RecordList2<Endpoint> keys;
            IntervalSet intervals;
            IHashedChildren current;
            /// <summary>
            /// Per value position, the GetHash and GetDepth of the key-side values from an
            /// all-default row; both builders pass these to BoundFactory.Convert.
            /// </summary>
            int[] keyHashes;
            int[] keyDepths;
            /// <summary>
            /// The same for the boundary side. BuildInFilter converts bucket values with these and
            /// compares them against the string type code.
            /// </summary>
            int[] boundaryHashes;
            int[] boundaryDepths;
            /// <summary>
            /// Rows attached since the last Unlink, including rows that joined an existing bucket.
            /// </summary>
            int rowCount = 0;
            /// <summary>
            /// ComputeKeyTypes must run last: it needs keys and intervals set, and it fills the
            /// arrays the key builders consult.
            /// </summary>
            public JoinIndex(IntervalSet a, ConnectionSettings5[] c, ConnectionSettings5[] f)
            {
                RecordList2<Endpoint> x;
                x=new RecordList2<Endpoint>();
                foreach(Endpoint l in a.Keys)
                {
                    x.Add(l);
                }
                keys=x;
                intervals=a;
                ComputeKeyTypes(c, f);
            }
            /// <summary>
            /// Builds one all-default row per column list, c for the boundary side and a for the
            /// key side, extracts their key values and records each value's hash and depth. The
            /// assertion requires both sides to give the same number of values, since all four
            /// arrays share one index.
            /// </summary>
            void ComputeKeyTypes(ConnectionSettings5[] a, ConnectionSettings5[] c)
            {
                IChildCollection f;
                IChildCollection i;
                IHashedChildren l;
                IHashedChildren t;
                int u;
                int w;
                IElement z;
                IElement aa;
                f=CreateEmptyRow(c);
                i=CreateEmptyRow(a);
                // While this runs keyHashes is still null, so the boundary key is left
                // unconverted. BuildKey then runs while keyHashes is still null too, so both
                // type probes see raw types.
                l=BuildBoundaryKey(f);
                t=BuildKey(i);
                Assertions.Assert(l.Count == t.Count);
                u=l.Count;
                keyHashes=new int[u];
                keyDepths=new int[u];
                this.boundaryHashes=new int[u];
                this.boundaryDepths=new int[u];
                w=0;
                while(w < u)
                {
                    z=l.GetAt(w);
                    this.boundaryHashes[w]=z.GetHash();
                    this.boundaryDepths[w]=z.GetDepth();
                    aa=t.GetAt(w);
                    keyHashes[w]=aa.GetHash();
                    keyDepths[w]=aa.GetDepth();
                    w++;
                }
            }
            /// <summary>
            /// Makes one default value per column from the column's GetPort and the interval set's
            /// comparer source; ComputeKeyTypes only uses GetHash and GetDepth of the results.
            /// </summary>
            IChildCollection CreateEmptyRow(ConnectionSettings5[] a)
            {
                IChildCollection c;
                int l;
                ConnectionSettings5 u;
                IElement w;
                IChildCollection z;
                c=new ValueSequence(0);
                for(l=0; l < a.Length; l++)
                {
                    u=a[l];
                    w=BoundFactory.CreateDefault(u.GetPort(), intervals.GetComparerSource());
                    c.AddItem(w);
                }
                z=c;
                return z;
            }
            /// <summary>
            /// For each key, reads its disjunction and takes only the first fragment of each
            /// fragment list (the break), wrapping that fragment's node against row a. A key whose
            /// disjunction holds two fragment lists therefore adds two values, and f counts values,
            /// not keys. The assertion accepts literal nodes or nodes with a non-negative ordinal.
            /// </summary>
            IHashedChildren BuildBoundaryKey(IChildCollection a)
            {
                JoinCursor.RowBuffer c = new JoinCursor.RowBuffer(0);
                int f = 0;
                ItemEnumerator<Endpoint> i;
                Endpoint l;
                Disjunction t;
                ItemEnumerator<FragmentList> u;
                FragmentList w;
                ItemEnumerator<Fragment> z;
                Fragment aa;
                ITypeNode ab;
                IElement ac;
                IHashedChildren ae;
                i=keys.CreateEnumerator();
                try {
                    while(i.MoveNext())
                    {
                        l=i.Current;
                        t=intervals.Get22(l);
                        u=t.CreateEnumerator();
                        try {
                            while(u.MoveNext())
                            {
                                w=u.Current;
                                z=w.CreateEnumerator();
                                try {
                                    while(z.MoveNext())
                                    {
                                        aa=z.Current;
                                        ab=aa.GetEndpoint().GetNode();
                                        Assertions.Assert(ab != null && (ab.IsLiteral() || !(ab.GetOrdinal() < 0)), "Incorrect boundaries");
                                        ac=ab.Wrap(a);
                                        if(keyHashes != null)
                                        {
                                            ac=BoundFactory.Convert(ac, keyHashes[f], keyDepths[f], intervals.GetComparerSource());
                                            f++;
                                        }
                                        c.AddKey(ac);
                                        break;
                                    }
                                }
                                finally {
                                    ((System.IDisposable) z).Dispose();
                                }
                            }
                        }
                        finally {
                            ((System.IDisposable) u).Dispose();
                        }
                    }
                }
                finally {
                    ((System.IDisposable) i).Dispose();
                }
                ae=c;
                return ae;
            }
            /// <summary>
            /// Produces one value per key, read from row a through the key's own node. The
            /// assertion rejects any node with a negative ordinal, so literal-only keys are not
            /// accepted here.
            /// </summary>
            IHashedChildren BuildKey(IChildCollection a)
            {
                JoinCursor.RowBuffer c = new JoinCursor.RowBuffer(0);
                int f = 0;
                ItemEnumerator<Endpoint> i;
                Endpoint l;
                ITypeNode t;
                IElement u;
                IHashedChildren w;
                i=keys.CreateEnumerator();
                try {
                    while(i.MoveNext())
                    {
                        l=i.Current;
                        t=l.GetNode();
                        Assertions.Assert(t != null && !(t.GetOrdinal() < 0), "Incorrect keys");
                        u=l.GetNode().Wrap(a);
                        if(keyHashes != null)
                        {
                            // The value is converted to the parent key type, as in
                            // BuildBoundaryKey, so both sides hash alike.
                            u=BoundFactory.Convert(u, keyHashes[f], keyDepths[f], intervals.GetComparerSource());
                            f++;
                        }
                        c.AddKey(u);
                    }
                }
                finally {
                    ((System.IDisposable) i).Dispose();
                }
                w=c;
                return w;
            }
            public void Attach(IChildCollection a)
            {
                IHashedChildren c;
                int f;
                c=BuildKey(a);
                // Example: a row whose key hashes to 17, where slot 17 holds another key's bucket,
                // moves on to 18. If 18 is free, a new bucket goes there, and the next row with
                // the same values probes 17, then finds its bucket at 18.
                f=c.GetHashCode();
                while(base.ContainsKey(f) && !SameKeys(Get(f), c)) f++;
                // The first row with given key values creates the bucket. Later rows with the same
                // key values join that bucket, and the key they built is thrown away.
                if(!base.ContainsKey(f))
                {
                    base.Put(f, c);
                }
                else
                {
                    c=Get(f);
                }
                c.Merge(a);
                rowCount++;
            }
            /// <summary>
            /// Selects the bucket GetParent will read. With no rows attached it returns at once,
            /// and current is then still null, since only Unlink and this method assign it and only
            /// Unlink sets rowCount back to 0. Probing stops at the first free slot, so when no
            /// bucket has equal values, current becomes null and GetParent returns null.
            /// </summary>
            public void Detach(IChildCollection a)
            {
                IHashedChildren c;
                int f;
                if(GetLinkDepth() == 0)
                {
                    return;
                }
                c=BuildBoundaryKey(a);
                f=c.GetHashCode();
                while(base.ContainsKey(f) && !SameKeys(Get(f), c)) f++;
                if(base.ContainsKey(f))
                {
                    current=Get(f);
                    current.Compact();
                }
                else
                {
                    current=null;
                }
            }
            /// <summary>
            /// Compares the unwrapped values position by position with object.Equals; lists of
            /// different lengths never match.
            /// </summary>
            static bool SameKeys(IHashedChildren a, IHashedChildren c)
            {
                if(a.Count != c.Count)
                {
                    return false;
                }
                for(int i = 0; i < a.Count; i++)
                {
                    if(!object.Equals(a.GetAt(i).GetValue(), c.GetAt(i).GetValue()))
                    {
                        return false;
                    }
                }
                return true;
            }
            public IChildCollection GetParent()
            {
                IChildCollection x;
                x=((current == null) ? null : current.Snapshot());
                return x;
            }
            /// <summary>
            /// Clears each bucket's contents as well as the map, then resets the count and the
            /// current bucket so Detach and GetParent start empty.
            /// </summary>
            public void Unlink()
            {
                foreach(IHashedChildren a in this.Values)
                {
                    a.Clear();
                }
                this.Clear();
                rowCount=0;
                current=null;
            }
            public int GetLinkDepth()
            {
                int x;
                x=rowCount;
                return x;
            }
            /// <summary>
            /// Turns the distinct key values into one predicate over the boundary-side columns.
            /// GetCount is the number of buckets, so the limit applies to distinct keys, not rows,
            /// and a negative MaxRows means no limit. Returns the predicate text in parentheses, or
            /// null when over the limit.
            /// </summary>
            public string BuildInFilter(JoinFilter a, IDiagnosticsReporter c)
            {
                string x = null;
                if(a.MaxRows() >= 0 && this.GetCount() > a.MaxRows())
                {
                    c.ReportNamed((("Detailed joining filter cannot be built since the number of master table\'s rows [" + this.GetCount()) + "] exceeded the value of maxDetails or LIMIT [" + a.MaxRows() + "]"), TraceLevel.Warning);
                    return null;
                }
                RecordList2<Expression> f = new RecordList2<Expression>();
                // For each key, holds the boundary code of its column, or -1 when the key's first
                // fragments are all literals and it contributes no column.
                int[] i = new int[keys.Length()];
                int l = 0;
                ItemEnumerator<Endpoint> t = keys.CreateEnumerator();
                try {
                    while(t.MoveNext())
                    {
                        Endpoint u = t.Current;
                        Disjunction w = intervals.Get22(u);
                        i[l] = -1;
                        ItemEnumerator<FragmentList> z = w.CreateEnumerator();
                        try {
                            while(z.MoveNext())
                            {
                                FragmentList aa = z.Current;
                                ItemEnumerator<Fragment> bw = aa.CreateEnumerator();
                                try {
                                    while(bw.MoveNext())
                                    {
                                        Fragment bx = bw.Current;
                                        ITypeNode by = bx.GetEndpoint().GetNode();
                                        Assertions.Assert(by != null && (by.IsLiteral() || !(by.GetOrdinal() < 0)), "Incorrect boundaries");
                                        // Literal boundaries need no column; only a node-based
                                        // boundary adds an expression and marks its key.
                                        if(!by.IsLiteral())
                                        {
                                            f.Add(by.GetExpression());
                                            i[l]=this.boundaryHashes[l];
                                        }
                                        break;
                                    }
                                }
                                finally {
                                    ((System.IDisposable) bw).Dispose();
                                }
                            }
                        }
                        finally {
                            ((System.IDisposable) z).Dispose();
                        }
                        l++;
                    }
                }
                finally {
                    ((System.IDisposable) t).Dispose();
                }
                Expression[] ab = f.ToTypedArray(typeof(Expression));
                RecordList2<RecordList2<Expression>> ac = new RecordList2<RecordList2<Expression>>();
                // Builds one value tuple per bucket, in the map's Values order. Positions marked
                // -1 are left out, so each tuple lines up with the columns in ab.
                foreach(IHashedChildren af in this.Values)
                {
                    RecordList2<Expression> ag = new RecordList2<Expression>();
                    for(int ah = 0; ah < af.Length(); ah++)
                    {
                        if(i[ah] < 0)
                        {
                            continue;
                        }
                        IElement ai = af.GetAt(ah);
                        if(this.boundaryHashes != null)
                        {
                            // Converts the stored key-side value with the boundary code and depth
                            // before formatting.
                            ai=BoundFactory.Convert(ai, this.boundaryHashes[ah], this.boundaryDepths[ah], intervals.GetComparerSource());
                        }
                        // Every value is formatted to text and emitted as a string literal,
                        // whatever its type.
                        string aj = intervals.GetComparerSource().GetMatcher(false).FormatValue(ai.GetValue());
                        Expression ak = new ValueExpression(new SqlValue(LiteralKind.String, aj));
                        // With a filter function, values at string-code positions are transformed,
                        // for example upper-cased, to match the wrapped columns below.
                        if(a.HasFilter() && i[ah] == BoundFactory.DefaultSettings.StringType.GetCode())
                        {
                            ak = a.Transform(ak);
                        }
                        ag.Add(ak);
                    }
                    ac.Add(ag);
                }
                ExpressionGroup[] al = new ExpressionGroup[ac.Length()];
                int am = 0;
                while(am < ac.Length())
                {
                    RecordList2<Expression> an = ac.GetAt(am);
                    Expression[] ao = an.ToTypedArray(typeof(Expression));
                    al[am]=new ExpressionGroup(ao);
                    am++;
                }
                if(a.HasFilter())
                {
                    ItemList2<Expression> ap = new ItemList2<Expression>();
                    int column = 0;
                    for(int aq = 0; aq < i.Length; aq++)
                    {
                        if(i[aq] < 0)
                        {
                            continue;
                        }
                        // When the filter function is set, each string-typed column is wrapped in
                        // it, for example UPPER(col), to match the values that were transformed
                        // above.
                        if(i[aq] == BoundFactory.DefaultSettings.StringType.GetCode())
                        {
                            ap.Clear();
                            ap.Add(ab[column]);
                            FunctionCall ar = new FunctionCall(a.Column(), ap);
                            ab[column]=ar;
                        }
                        // column advances only for marked keys, because ab holds expressions only
                        // for those, while aq walks all keys.
                        column++;
                    }
                }
                ComparePredicate at;
                // One column and one bucket give column = value. Otherwise a tuple of columns is
                // tested IN a group of tuples; for example, two key columns and three buckets give
                // (c1, c2) IN three two-value groups.
                if(ab.Length == 1 && al.Length == 1)
                {
                    at = new ComparePredicate(ab[0], ComparisonKind.Equal, al[0]);
                }
                else
                {
                    ExpressionGroup av = new ExpressionGroup(al);
                    ExpressionGroup aw = new ExpressionGroup(ab);
                    at = new ComparePredicate(aw, ComparisonKind.In, av);
                }
                x = "(" + IdentifierFormatter.GetInstance().Format(at) + ")";
                return x;
            }
        }
    }
    /// <summary>
    /// Carries the row limit for BuildInFilter and an optional function, resolved by name, that is
    /// applied to string values here and to string columns in the predicate.
    /// </summary>
    sealed class JoinFilter
    {
        int maxRows;
        IDataNode function;
        FormulaContext context;
        /// <summary>
        /// One-slot argument array reused by each Transform call that evaluates the function.
        /// </summary>
        object[] arguments = new object[1];
        public JoinFilter(int a, string c, IDatabase f)
        {
            // When IsNullOrEmpty holds for c, function stays null and no context is created;
            // HasFilter then returns false and nothing is transformed.
            function=StringHelper2.IsNullOrEmpty(c) ? null : this.ResolveFunction(f, c);
            maxRows=a;
            if(function != null)
            {
                context=new PivotSqlBuilder.ConnectionContextProvider(((IDatabaseEx) f).GetSchemaFactory());
                arguments=new object[1];
            }
        }
        /// <summary>
        /// Builds a call of name c with one placeholder string argument and asks the formula
        /// factory for the node it resolves to against the database's schema factory.
        /// </summary>
        IDataNode ResolveFunction(IDatabase a, string c)
        {
            ItemList2<Expression> f = new ItemList2<Expression>();
            f.Add(new ValueExpression(LiteralKind.String, "any"));
            FunctionCall g = new FunctionCall(c, f);
            IResultFactory i = FormulaBuilder.Default.CreateFactory(g);
            EngineContextBase j = ((IDatabaseEx) a).GetSchemaFactory();
            IDataNode l = i.GetTable(j);
            IDataNode n = l;
            return n;
        }
        public int MaxRows()
        {
            int x;
            x=maxRows;
            return x;
        }
        /// <summary>
        /// For IsAggregate nodes, UPPER and LOWER run here through ToUpper and ToLower, which use
        /// the current culture. Any other name comes back as a call wrapping the expression for the
        /// database to run. Other nodes are evaluated with the formatted text as their only
        /// argument; a string result becomes a new string literal and any other result keeps the
        /// original expression.
        /// </summary>
        public Expression Transform(Expression a)
        {
            Expression x;
            string c = a.GetValue().FormatOrDefault("");
            object f;
            if(function.IsAggregate())
            {
                if(StringHelper2.EqualsIgnoreCase(function.GetName(), "UPPER"))
                {
                    f=(c != null)?c.ToUpper():null;
                }
                else if(StringHelper2.EqualsIgnoreCase(function.GetName(), "LOWER"))
                {
                    f=((c != null)?c.ToLower():null);
                }
                else
                {
                    ItemList2<Expression> g = new ItemList2<Expression>();
                    g.Add(a);
                    FunctionCall i = new FunctionCall(function.GetName(), g);
                    Expression j = i;
                    x=j;
                    return x;
                }
            }
            else
            {
                arguments[0]=c;
                f=function.Evaluate(context, arguments);
            }
            x=f is string ? new ValueExpression(new SqlValue(LiteralKind.String, (string) f)) : a;
            return x;
        }
        public bool HasFilter()
        {
            bool x;
            x=function != null;
            return x;
        }
        public string Column()
        {
            string x;
            x=function != null ? function.GetName() : "";
            return x;
        }
    }
    /// <summary>
    /// Result set over a node compiled from the statement in the context given to Open. Rows are
    /// read from the node's current page by rowIndex; when the page runs out, MoveNext asks the
    /// node for the next one. Open must run before MoveNext, which reads context for logging.
    /// </summary>
    class CursorSource : ResultSet, IHolder2, ICounter
    {
        private INode node;
        ICompilationContext context;
        IFactory factory;
        /// <summary>
        /// Index into the current page's children; NoRow, -1, before the first MoveNext after a
        /// reset.
        /// </summary>
        int rowIndex = 0;
        /// <summary>
        /// True until the first page request after a reset; LoadNextPage hands it to SetEnabled.
        /// </summary>
        bool firstPage = true;
        internal CursorSource(IFactory a)
        {
            factory=a;
        }
        SourceVisitor CreateSourceVisitor()
        {
            SourceVisitor x;
            x=new SourceVisitor(context);
            return x;
        }
        ProjectionVisitor CreateProjectionVisitor(IEmitContext a, bool c)
        {
            ProjectionVisitor x;
            // c is true when the root query is a CompoundSource; such statements get a
            // LimitOffsetResolver instead of a plain ProjectionVisitor.
            x=c ? new LimitOffsetResolver(context, factory, a) : new ProjectionVisitor(context, factory, a);
            return x;
        }
        SelectClauseBuilder CreateSelectBuilder(ICompilationContext a, ColumnSchemaRow c)
        {
            SelectClauseBuilder x;
            x=new SelectClauseBuilder(a, factory, c, null);
            return x;
        }
        UnionQueryBuilder CreateUnionBuilder(ICompilationContext a, ColumnSchemaRow c)
        {
            UnionQueryBuilder x;
            x=new UnionQueryBuilder(a, factory, c, null);
            return x;
        }
        object GetCellValue(int a)
        {
            object x;
            // Reads column a of the current page's row at rowIndex; returns null when no node is
            // open.
            x=this.node == null ? null : this.node.GetParentList().GetChildren()[rowIndex].GetAt(a).GetValue();
            return x;
        }
        private void BeforeCompile()
        {
        }
        /// <summary>
        /// Makes the node visible again before dropping it. Afterwards MoveNext returns false,
        /// while Columns, FieldCount, GetValue and the other members that dereference node need
        /// Open again.
        /// </summary>
        private void ReleaseNode()
        {
            if(this.node != null)
            {
                this.node.SetVisible(true);
            }
            this.node=null;
        }
        /// <summary>
        /// Compiles the query and rewinds; any exception is rethrown unchanged.
        /// </summary>
        internal void Open(IScopeContext a, int c, PlanBuilder f)
        {
            try {
                ICompilationContext i = new QueryEngineContext(a, c, f);
                this.node=CreateReader(i);
                ResetPosition();
            }
            catch(System.Exception) {
                throw;
                }
        }
        /// <summary>
        /// Stores context first because the visitors created next read it. The statement builder is
        /// visited twice: first by the source visitor, whose result, given the root's source list
        /// when the root is an AliasScope, then seeds the projection visitor that yields the node.
        /// </summary>
        protected INode CreateReader(ICompilationContext a)
        {
            INode x;
            SourceVisitor c;
            CacheLevel<ICompilationContext> f;
            SelectStatement i;
            ProjectionVisitor j;
            context=a;
            BeforeCompile();
            c=this.CreateSourceVisitor();
            f=this.CreateStatementBuilder(a);
            f.Accept<IEmitContext>(c);
            i=a.GetFactory().GetStatement().GetRoot().GetQuery();
            if(i is AliasScope)
            {
                c.GetResult().SetSelectExpressions(((AliasScope) i).GetSourceList());
            }
            j=CreateProjectionVisitor(c.GetResult(), i is CompoundSource);
            f.Accept<INode>(j);
            x=j.GetResult();
            return x;
        }
        private CacheLevel<ICompilationContext> CreateStatementBuilder(ICompilationContext a)
        {
            SelectStatement c = a.GetFactory().GetStatement().GetRoot().GetQuery();
            // Compound roots use the union builder and others the select builder; both branches
            // cast the root to ColumnSchemaRow.
            CacheLevel<ICompilationContext> x = c is CompoundSource ? (CacheLevel<ICompilationContext>) this.CreateUnionBuilder(a, (ColumnSchemaRow) c) : this.CreateSelectBuilder(a, (ColumnSchemaRow) c);
            return x;
        }
        /// <summary>
        /// Rewinds to before the first row and marks the next page request as the first; returns
        /// false when no node is open.
        /// </summary>
        private bool ResetPosition()
        {
            bool x;
            if(this.node == null)
            {
                x=false;
            }
            else
            {
                rowIndex=NoRow;
                firstPage=true;
                x=true;
            }
            return x;
        }
        /// <summary>
        /// Number of rows in the node's current page, or 0 without a node; InFilter.CountSourceRows
        /// reads it through ICounter.
        /// </summary>
        public int NextValue()
        {
            int x;
            IChildList a = this.node == null ? null : this.node.GetParentList();
            x=a == null ? 0 : a.GetChildren().Length();
            return x;
        }
        /// <summary>
        /// Sets rowIndex to 0 and returns SetEnabled's result, passing true only on the first
        /// request after a reset. A true result means row 0 of the new page is current.
        /// </summary>
        bool LoadNextPage()
        {
            bool x;
            rowIndex=NoRow + 1;
            bool a = firstPage;
            firstPage=false;
            x=this.node.SetEnabled(a);
            return x;
        }
        /// <summary>
        /// Example: after a reset, a page of three rows gives rowIndex 0, 1 and 2, each returning
        /// true. The fourth call finds 3 not below 3 and loads the next page, so its result is up
        /// to the node. The log line shows rowIndex + 1 as it stands before the advance.
        /// </summary>
        public bool MoveNext()
        {
            bool x;
            int f;
            Logger a = context.GetLogger().GetEventLog();
            if(a != null)
            {
                int c;
                c=NextValue();
                QueryEngineContext.WriteMessage("ExecRS.Cursor: " + (rowIndex + 1) + " of " + c, a);
            }
            if(this.node == null)
            {
                return false;
            }
            f=this.node.GetParentList().GetChildren().Length();
            rowIndex = rowIndex+1;
            x=rowIndex < f || LoadNextPage();
            return x;
        }
        public bool HasError()
        {
            bool x;
            x=false;
            return x;
        }
        public ConnectionSettings5[] Columns()
        {
            ConnectionSettings5[] x;
            ConnectionSettings5[] a = this.node.GetItemsArray();
            ConnectionSettings5[] c = a;
            x=c;
            return x;
        }
        public void Release()
        {
            this.ReleaseNode();
        }
        public int NoPosition()
        {
            int x;
            x=-1;
            return x;
        }
        /// <summary>
        /// Only rewinding is supported: NoRow resets, and any other target returns false without
        /// moving.
        /// </summary>
        public bool SeekTo(int a)
        {
            bool x;
            if(a == NoRow)
            {
                x=ResetPosition();
            }
            else
            {
                x=false;
            }
            return x;
        }
        public int FieldCount()
        {
            int x;
            int a = this.node.GetLevel();
            int c = a;
            x=c;
            return x;
        }
        public object GetValue(int a)
        {
            object x;
            x=GetConvertedValue(a, Columns()[a].GetPort());
            return x;
        }
        /// <summary>
        /// A null value or a target of -99 returns the raw value. Otherwise the value is converted
        /// only when c differs from column a's own GetPort, passing that column's GetPoolSize.
        /// GetValue passes column a's own GetPort as c.
        /// </summary>
        public object GetConvertedValue(int a, int c)
        {
            object x;
            object f = this.GetCellValue(a);
            if(f == null)
            {
                x=f;
            }
            else if(c == -99)
            {
                x=f;
            }
            else
            {
                ConnectionSettings5[] i;
                int j;
                i=Columns();
                j=i[a].GetPort();
                x=c == j ? f : context.GetConverter(true).ConvertValue(f, c, i[a].GetPoolSize(), null);
            }
            return x;
        }
        public void SetSortOrder(IConnectionHandler a)
        {
            this.node.SetOwner(a);
        }
        public INameResolver2 GetHolderNode()
        {
            INameResolver2 x;
            x=this.node.GetHolderNode();
            return x;
        }
        /// <summary>
        /// Position before the first row; ResetPosition sets rowIndex to it, and SeekTo treats it
        /// as the rewind request.
        /// </summary>
        public static int NoRow = -1;
    }
    /// <summary>
    /// Operator for an IN (SELECT ...) test on one column. CreateResult reads the subquery's first
    /// column into an OrderedCacheNode of non-null values, and BuildInSql or BuildInValues render
    /// them. When the bound stops reading early, the open result set is kept in pendingResult, and
    /// the next CreateResult continues from the unread row instead of starting over.
    /// </summary>
    class InFilter : SubQueryOperatorBase
    {
        /// <summary>
        /// Bound on rows read per batch while ignoreLimit is false; 0 or less means no bound, and
        /// -2 is replaced by the source's row count on the first row read.
        /// </summary>
        int maxValues;
        /// <summary>
        /// Starts true, so no bound applies until the GetQueryContext method below sets it false.
        /// </summary>
        bool ignoreLimit;
        ResultSet pendingResult;
        /// <summary>
        /// Set by SetCursor after each batch and cleared by ResetCursor; while set, NeedsRefresh
        /// returns false.
        /// </summary>
        bool consumed;
        /// <summary>
        /// True when a batch from a fresh cursor ran out of rows; it also makes NeedsRefresh return
        /// false.
        /// </summary>
        bool exhausted;
        internal InFilter(SourceExpression a, string f, IExpression i, bool l, IFactory n, ICompilationContext s)
        : base(a, f, i, l, true, n, s)
        {
            // The name is registered under a only when FindTableName finds a single owner.
            string v = FindTableName(i);
            if(v != null)
            {
                s.RegisterName(v, a, this);
            }
            maxValues=n.GetContextOptions().GetInLimit();
            ignoreLimit=true;
        }
        /// <summary>
        /// Returns the owner name shared by all non-literal result columns, compared ignoring case,
        /// keeping the first column's spelling. Returns null when there is no expression, no
        /// columns or no non-literal column, or when two owners differ.
        /// </summary>
        string FindTableName(IExpression a)
        {
            string x;
            if(a == null)
            {
                x=null;
            }
            else
            {
                RecordList2<ITypeNode> f = QueryCompiler.CollectResultColumns(a);
                if(f.Length() == 0)
                {
                    x=null;
                }
                else
                {
                    string i = null;
                    ItemEnumerator<ITypeNode> l = f.CreateEnumerator();
                    try {
                        while(l.MoveNext())
                        {
                            ITypeNode n = l.Current;
                            if(n.IsLiteral())
                            {
                                continue;
                            }
                            if(i == null)
                            {
                                i = n.GetOwner().GetName();
                            }
                            else if(!StringHelper2.EqualsIgnoreCase(i, n.GetOwner().GetName()))
                            {
                                return null;
                            }
                        }
                    }
                    finally {
                        System.IDisposable disposable = l as System.IDisposable;
                        if(disposable != null)
                        {
                            disposable.Dispose();
                        }
                    }
                    x=i;
                }
            }
            return x;
        }
        /// <summary>
        /// Example: with maxValues -2 and a source reporting 50 rows, the bound becomes 50; a count
        /// of 0 becomes -1, which ShouldContinue treats as unbounded. Always returns true, so
        /// AdvanceCursor's result rests on MoveNext alone.
        /// </summary>
        bool UpdateLimit(ResultSet a)
        {
            if(maxValues == -2 && a as IDataReader2 != null)
            {
                maxValues=CountSourceRows(a);
                if(maxValues <= 0)
                {
                    maxValues=-1;
                }
            }
            return true;
        }
        public override void Prepare(ICompilationContext a)
        {
            base.Prepare(a);
        }
        protected override ColumnExprBase CreateOperator(SourceExpression a, string f, IExpression i, bool l, IFactory n, ICompilationContext s)
        {
            ColumnExprBase x = new InFilter(a, f, i, l, n, s);
            return x;
        }
        protected override bool IsValidResult(ResultSet a)
        {
            bool x;
            x=a.FieldCount() == 1;
            return x;
        }
        /// <summary>
        /// True only for a true argument while no batch has been consumed since ResetCursor and the
        /// source has not run out.
        /// </summary>
        protected override bool NeedsRefresh(bool a)
        {
            bool x;
            x=a && (!consumed && !this.exhausted);
            return x;
        }
        protected override ResultSet PrepareSubQuery(bool a, int f)
        {
            ResultSet x = pendingResult != null ? pendingResult : base.PrepareSubQuery(a, f);
            return x;
        }
        /// <summary>
        /// A pending cursor still stands on a row that has not been read, so this returns true
        /// without moving. Otherwise it moves to the first row.
        /// </summary>
        protected bool AdvanceCursor(ResultSet a)
        {
            bool x;
            x=pendingResult != null || a.MoveNext() && UpdateLimit(a);
            return x;
        }
        protected bool ShouldContinue(int a)
        {
            bool x;
            x=ignoreLimit || maxValues <= 0 || a < maxValues;
            return x;
        }
        /// <summary>
        /// a tells whether rows remain. exhausted is computed before pendingResult changes, so it
        /// is set only when this batch came from a fresh cursor. When rows remain, f is kept
        /// pending; otherwise the pending reference is cleared.
        /// </summary>
        protected void SetCursor(bool a, ResultSet f)
        {
            this.exhausted=pendingResult == null && !a;
            pendingResult=a ? f : null;
            consumed=true;
        }
        /// <summary>
        /// Trace with a bound of 2 (ignoreLimit false) and rows x, y, z: x and y are read, MoveNext
        /// leaves the cursor on z, and ShouldContinue(2) stops the loop, so the cursor stays
        /// pending. The next call reads z without moving first; MoveNext then returns false and the
        /// pending cursor is cleared. Null values are not stored but still count toward the bound.
        /// </summary>
        protected override IElement CreateResult(ResultSet a)
        {
            IElement x;
            if(a == null)
            {
                x=null;
            }
            else
            {
                ConnectionSettings5[] f;
                f=a.Columns();
                // The first column's GetPort types the cache and every value stored in it.
                int i = f[0].GetPort();
                OrderedCacheNode l = new OrderedCacheNode(i, base.GetQueryContext());
                int n = 0;
                bool s = this.AdvanceCursor(a);
                while(s && ShouldContinue(n))
                {
                    n = n+1;
                    object v = a.GetValue(0);
                    if(v != null)
                    {
                        IElement w = new ValueHolder2(v, i, base.GetQueryContext().IsActive());
                        l.AddIfMissing(w);
                    }
                    s=a.MoveNext();
                }
                SetCursor(s, a);
                x=l;
            }
            return x;
        }
        public override bool ShouldKeepResult()
        {
            bool x;
            x=pendingResult != null;
            return x;
        }
        /// <summary>
        /// Clears consumed so NeedsRefresh can return true again. With a true argument the pending
        /// cursor is forgotten and true is returned; otherwise the result tells whether a cursor is
        /// still pending.
        /// </summary>
        public bool ResetCursor(bool a)
        {
            bool x;
            consumed=false;
            if(a)
            {
                pendingResult=null;
                x=true;
            }
            else
            {
                x=this.ShouldKeepResult();
            }
            return x;
        }
        public string GetFilterSql(bool a)
        {
            string x;
            x=BuildInSql(a);
            return x;
        }
        public RecordList2<RecordList2<Expression>> GetInValues(bool a)
        {
            RecordList2<RecordList2<Expression>> x;
            x=BuildInValues(a);
            return x;
        }
        /// <summary>
        /// One single-value row per stored key, formatted as a string literal; empty keys are
        /// skipped. Null when there is no result or it holds no keys.
        /// </summary>
        protected virtual RecordList2<RecordList2<Expression>> BuildInValues(bool a)
        {
            RecordList2<RecordList2<Expression>> x;
            OrderedCacheNode f = (OrderedCacheNode) GetResult(a);
            if(f != null && f.GetCount() != 0)
            {
                RecordList2<RecordList2<Expression>> i = new RecordList2<RecordList2<Expression>>();
                string n;
                foreach(IElement s in f.Keys)
                {
                    if(s.IsEmpty())
                    {
                        continue;
                    }
                    n=base.GetQueryContext().GetMatcher(false).FormatValue(s.GetValue());
                    RecordList2<Expression> v = new RecordList2<Expression>();
                    v.Add(new ValueExpression(new SqlValue(LiteralKind.String, n)));
                    i.Add(v);
                }
                x=i;
            }
            else
            {
                x=null;
            }
            return x;
        }
        /// <summary>
        /// Example: keys a and it's give IN ('a', 'it''s'), with single quotes doubled inside each
        /// quoted value. Returns null when there are no keys or every key is empty.
        /// </summary>
        protected virtual string BuildInSql(bool a)
        {
            OrderedCacheNode f = (OrderedCacheNode) GetResult(a);
            if(f != null && f.GetCount() != 0)
            {
                SqlBuilder i = new SqlBuilder();
                i.Append("IN (");
                bool l = false;
                string s;
                foreach(IElement v in f.Keys)
                {
                    if(v.IsEmpty())
                    {
                        continue;
                    }
                    if(l)
                    {
                        i.Append(", ");
                    }
                    s=base.GetQueryContext().GetMatcher(false).FormatValue(v.GetValue());
                    if(s != null)
                    {
                        i.Append("\'").Append(s.Replace("\'", "\'\'")).Append("\'");
                    }
                    l=true;
                }
                if(!l)
                {
                    return null;
                }
                i.Append(")");
                return i.ToString();
            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// Matches the operator's expression itself or, when that expression is a SourceExpression,
        /// its source; both are reference comparisons.
        /// </summary>
        public override bool Matches(object a)
        {
            bool x;
            x= (object)GetExpression() == a || GetExpression() is SourceExpression && (object)((SourceExpression) GetExpression()).GetSource() == a;
            return x;
        }
        /// <summary>
        /// Sets ignoreLimit, so ShouldContinue stops checking maxValues.
        /// </summary>
        public void EnableLimit()
        {
            ignoreLimit=true;
        }
        /// <summary>
        /// Hides the base GetQueryContext with a method that returns nothing and only turns the
        /// bound on by clearing ignoreLimit. Code that needs the context therefore goes through
        /// base. or a cast to SubQueryOperatorBase.
        /// </summary>
        public new void GetQueryContext()
        {
            ignoreLimit=false;
        }
        /// <summary>
        /// Does nothing while a cursor is pending; CloseCursor drops the cursor first, so its Reset
        /// call goes through.
        /// </summary>
        public override void Reset()
        {
            if(pendingResult != null)
            {
                return;
            }
            base.Reset();
        }
        /// <summary>
        /// Exceptions from Release are ignored, so the reference is still cleared and Reset still
        /// runs.
        /// </summary>
        public void CloseCursor()
        {
            if(pendingResult != null)
            {
                try {
                    pendingResult.Release();
                }
                catch(System.Exception) {
                    }
                pendingResult=null;
            }
            this.Reset();
        }
        /// <summary>
        /// ICounter sources report their own count, which for CursorSource is the rows in its
        /// current page. A ForwardingAccessor around an ICounter is unwrapped and asked
        /// recursively, other IDataReader2 sources use GetRowCount, and anything else gives 0.
        /// </summary>
        public static int CountSourceRows(ResultSet a)
        {
            int x;
            if(a as ICounter != null)
            {
                x=(a as ICounter).NextValue();
            }
            else if(a as IDataReader2 != null)
            {
                x=a as ForwardingAccessor != null && (a as ForwardingAccessor).GetInner() as ICounter != null ? CountSourceRows((a as ForwardingAccessor).GetInner()) : (a as IDataReader2).GetRowCount();
            }
            else
            {
                x=0;
            }
            return x;
        }
    }
    /// <summary>
    /// Multi-column form: the subquery must return exactly columnCount columns, each row becomes
    /// one entry of values, and only BuildInValues can render the result.
    /// </summary>
    class IndexedInFilter : InFilter
    {
        int columnCount;
        internal IndexedInFilter(SourceExpression a, string f, IExpression i, bool l, IFactory n, ICompilationContext s, int v)
        : base(a, f, i, l, n, s)
        {
            columnCount=v;
        }
        protected override ColumnExprBase CreateOperator(SourceExpression a, string f, IExpression i, bool l, IFactory n, ICompilationContext s)
        {
            ColumnExprBase x;
            x=new IndexedInFilter(a, f, i, l, n, s, columnCount);
            return x;
        }
        protected override bool IsValidResult(ResultSet a)
        {
            bool x;
            x=a.FieldCount() == columnCount;
            return x;
        }
        /// <summary>
        /// Unlike InFilter, a row whose columns are all null is skipped and does not count toward
        /// the bound, while rows with only some nulls are kept with those nulls as values. MoveNext
        /// runs before the skip, so the loop still moves past such rows.
        /// </summary>
        protected override IElement CreateResult(ResultSet a)
        {
            IElement x;
            if(a == null)
            {
                x=null;
            }
            else
            {
                NoLimitCache f = new NoLimitCache(((SubQueryOperatorBase) this).GetQueryContext());
                ConnectionSettings5[] i = a.Columns();
                int l = 0;
                bool t = this.AdvanceCursor(a);
                while(t && ShouldContinue(l))
                {
                    bool n = true;
                    IEntryList u = new EmptyRowSet();
                    int w = 0;
                    while(w < i.Length)
                    {
                        object z = a.GetValue(w);
                        n=n && z == null;
                        u.AddItem(new ValueHolder2(z, i[w].GetPort(), ((SubQueryOperatorBase) this).GetQueryContext().IsActive()));
                        w++;
                    }
                    t = a.MoveNext();
                    if(n)
                    {
                        continue;
                    }
                    f.AddIfMissing(u);
                    l = l+1;
                }
                SetCursor(t, a);
                x=f;
            }
            return x;
        }
        /// <summary>
        /// Always throws; multi-column results are only rendered through GetInValues.
        /// </summary>
        protected override string BuildInSql(bool a)
        {
            throw new NativeExecuteException("Method not supported");
        }
        /// <summary>
        /// One tuple per stored row in column order; empty values become NULL literals and the
        /// others string literals formatted by the matcher.
        /// </summary>
        protected override RecordList2<RecordList2<Expression>> BuildInValues(bool a)
        {
            RecordList2<RecordList2<Expression>> x;
            NoLimitCache f = (NoLimitCache) GetResult(a);
            if(f != null && f.GetCount() != 0)
            {
                RecordList2<RecordList2<Expression>> i = new RecordList2<RecordList2<Expression>>();
                foreach(IElement n in f.Keys)
                {
                    RowSetExpr s = (RowSetExpr) n;
                    RecordList2<Expression> v = new RecordList2<Expression>();
                    ItemEnumerator<IElement> w = ((RecordList2<IElement>) s).CreateEnumerator();
                    try {
                        while(w.MoveNext())
                        {
                            IElement z = w.Current;
                            if(z.IsEmpty())
                            {
                                v.Add(new ValueExpression(new SqlValue(LiteralKind.Null, "NULL")));
                                continue;
                            }
                            string aa = ((SubQueryOperatorBase) this).GetQueryContext().GetMatcher(false).FormatValue(z.GetValue());
                            v.Add(new ValueExpression(new SqlValue(LiteralKind.String, aa)));
                        }
                    }
                    finally {
                        ((System.IDisposable) w).Dispose();
                    }
                    i.Add(v);
                }
                x=i;
            }
            else
            {
                x=null;
            }
            return x;
        }
    }
    /// <summary>
    /// Expression list on the left side of an IN (SELECT ...) test, built with the name
    /// IN(targets).
    /// </summary>
    sealed class InTargetList : ExprListNode
    {
        private IElement substitute;
        public InTargetList(IExpression a)
        : base("IN(targets)", a, true)
        {
        }
        /// <summary>
        /// Returns each element's expression in list order. An element that is not an ITypeNode is
        /// reported as a warning and then thrown as an exception, so no partial array is returned.
        /// </summary>
        public Expression[] BuildValues(IDiagnosticsReporter a)
        {
            Expression[] x;
            Expression[] c = new Expression[base.Length()];
            int f = 0;
            ItemEnumerator<IElement> i = ((RecordList2<IElement>) this).CreateEnumerator();
            try {
                while(i.MoveNext())
                {
                    IElement l = i.Current;
                    ITypeNode t = l as ITypeNode;
                    if(t == null)
                    {
                        string u = "Unsupported expression is used as an argument of the [IN (SELECT ] criteria.";
                        a.ReportNamed(u, TraceLevel.Warning);
                        throw new System.Exception(u);
                    }
                    c[f++]=t.GetExpression();
                }
            }
            finally {
                ((System.IDisposable) i).Dispose();
            }
            x=c;
            return x;
        }
        public override bool IsConstant()
        {
            bool x;
            x=true;
            return x;
        }
        /// <summary>
        /// Walks up to the topmost parent expression; true only when this list has a parent and
        /// that top expression is an assignment.
        /// </summary>
        public override bool IsAssignment()
        {
            IExpression a = this;
            while(a.GetParentExpression() != null)
            {
                a=a.GetParentExpression();
            }
            bool x = (object) a != (object) this && a.IsAssignment();
            return x;
        }
        /// <summary>
        /// True as soon as any node in the subtree is a leaf; false for an empty subtree.
        /// </summary>
        public override bool IsLeaf()
        {
            bool x;
            ItemEnumerator<IBaseNode> f = GetSubtree().CreateEnumerator();
            try {
                while(f.MoveNext())
                {
                    IBaseNode a = f.Current;
                    if(a.IsLeaf())
                    {
                        return true;
                    }
                }
            }
            finally {
                ((System.IDisposable) f).Dispose();
            }
            x=false;
            return x;
        }
        /// <summary>
        /// A list of more than one element copies as a new EmptyRowSet instead of through the base
        /// copy.
        /// </summary>
        public override IOrderedChildren CreateCopy(bool a)
        {
            IOrderedChildren x;
            x=base.Length() > 1 ? new EmptyRowSet() : base.CreateCopy(a);
            return x;
        }
        /// <summary>
        /// Keeps a only when this list is a literal; GetSubstitute returns the last value kept, or
        /// null until then.
        /// </summary>
        protected override void AddCopied(IElement a)
        {
            if(!this.IsLiteral())
            {
                return;
            }
            substitute=a;
        }
        protected override IElement GetSubstitute()
        {
            IElement x;
            x=substitute;
            return x;
        }
    }
}
