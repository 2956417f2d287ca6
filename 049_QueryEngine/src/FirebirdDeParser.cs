/*
 * Builds and copies nodes of a parsed SQL query tree: a connection/cache option clause read from
 * tokens, select blocks that resolve field names, a wrapper over two sources, subquery items,
 * field descriptors, grouping specs, tokens and a token reader. ConnectionClause reads SqlToken
 * values through a TokenReader, and a wrapped Tokenizer does the actual reading. QueryBlock keeps
 * an ordered QueryField list whose first entry acts as the primary field, and it rebuilds its
 * indexItems list whenever that primary field is replaced. Most node types clone the same way: a
 * bare instance built with a null dialect, then CopyFrom, which runs the base CopyFrom before
 * copying the subclass's own fields.
 */
using System;

namespace QueryEngine
{
    /// <summary>
    /// Holds the result of parsing one option statement. Parse takes exactly one of four branches,
    /// so only one of schemaAndCache, cacheOnly, maxConnections or setting moves off its default.
    /// Callers tell the branches apart by checking IsSchemaAndCache, IsCacheOnly, GetMaxConnections
    /// against -1 and GetMaxSetting against null.
    /// </summary>
    internal class ConnectionClause : IQueryNode
    {
        /// <summary>
        /// Parses at construction time, so the reader must sit on the statement's leading word when
        /// this is called.
        /// </summary>
        public ConnectionClause(TokenReader tokenizer, SqlDialect2 cache)
            : base(cache)
        {
            Parse(tokenizer);
        }
        /// <summary>
        /// Skips Parse so that Clone can create an empty instance without a token stream and then
        /// fill it through CopyFrom.
        /// </summary>
        private ConnectionClause(SqlDialect2 cache)
            : base(cache)
        {
        }
        public void Parse(TokenReader tokenizer)
        {
            // The first token is read and discarded; the branch is chosen by peeking at the token
            // that follows it.
            tokenizer.ReadToken();
            SqlToken nextToken = tokenizer.PeekToken();
            // Matches the sequence CONNECTION SCHEMA CACHE. The peeked word is read here, and
            // Consume must then find SCHEMA and CACHE in that order.
            if (nextToken.TextEquals("CONNECTION"))
            {
                tokenizer.ReadToken();
                tokenizer.Consume("SCHEMA");
                tokenizer.Consume("CACHE");
                schemaAndCache = true;
            }
            else if (nextToken.TextEquals("SCHEMA"))
            {
                // Matches SCHEMA CACHE, the shorter form, which sets cacheOnly rather than
                // schemaAndCache.
                tokenizer.ReadToken();
                tokenizer.Consume("CACHE");
                cacheOnly = true;
            }
            else if (nextToken.TextEquals("MAX"))
            {
                // Matches MAX CONNECTIONS followed by a number.
                tokenizer.ReadToken();
                tokenizer.Consume("CONNECTIONS");
                // The try covers both the read and int.Parse, so any failure becomes a syntax
                // error quoting the last token seen. For "MAX CONNECTIONS ten", int.Parse throws a
                // FormatException and the error names [ten]. A value too large for an int, such as
                // 99999999999, throws an OverflowException and is reported the same way.
                try
                {
                    nextToken = tokenizer.ReadToken();
                    maxConnections = int.Parse(nextToken.text);
                }
                catch (Exception)
                {
                    throw tokenizer.CreateError(ErrorFactory2.h("Syntax error near [{0}]. Expected an integer value.", new object[] { nextToken.text }));
                }
            }
            else
            {
                // Any other word is kept as setting. At least one more token must follow it; when
                // the stream ends right after the word, the error quotes that word.
                tokenizer.ReadToken();
                setting = nextToken.text;
                if (!tokenizer.HasMoreTokens())
                    throw tokenizer.CreateError(ErrorFactory2.h("Syntax error near [{0}]", new object[] { nextToken.text }));
            }
        }
        public bool IsCacheOnly() { return this.cacheOnly; }
        public bool IsSchemaAndCache() { return this.schemaAndCache; }
        public string GetMaxSetting() { return this.setting; }
        public int GetMaxConnections() { return this.maxConnections; }

        /// <summary>
        /// Uses the private constructor so that no parsing runs, then copies all parse results from
        /// this instance.
        /// </summary>
        public override object Clone()
        {
            ConnectionClause pn = new ConnectionClause((SqlDialect2)null);
            pn.CopyFrom(this);
            return pn;
        }

        /// <summary>
        /// Copies base state first and then all four parse outcomes, so the clone reports the same
        /// branch as the source.
        /// </summary>
        protected override void CopyFrom(IQueryNode com4j)
        {
            base.CopyFrom(com4j);
            ConnectionClause fn = (ConnectionClause)com4j;
            this.cacheOnly = fn.cacheOnly;
            this.schemaAndCache = fn.schemaAndCache;
            this.setting = fn.setting;
            this.maxConnections = fn.maxConnections;
        }

        /// <summary>
        /// Visits nothing. The clause holds only flags, a string and an int, so there are no child
        /// nodes to hand to a visitor.
        /// </summary>
        public override void Accept(IVisitor visitor) { }
        private bool cacheOnly = false;
        private bool schemaAndCache = false;

        private String setting = null;
        /// <summary>
        /// A value of -1 means no MAX CONNECTIONS branch was parsed. A parsed "-1" also yields -1,
        /// so the two cases can't be told apart.
        /// </summary>
        private int maxConnections = -1;
    }
    /// <summary>
    /// A select-style block made of table sources, a where and a having expression, an ordered
    /// field list and derived index items. The first entry of fieldList is treated as the primary
    /// field, and fei mirrors it. Whenever the primary field is set through SetFieldList or
    /// SetPrimaryField, indexItems is cleared and rebuilt from fei by ColumnRefHelper.qq.
    /// </summary>
    internal class QueryBlock : ColumnSource
    {
        /// <summary>
        /// May be null; GetTableSources hides that by returning an empty list.
        /// </summary>
        private ColumnList<ColumnBase> tableSources;
        private Expression whereCondition;
        private Expression havingCondition;
        private ColumnList<OrderItem> selectItems = new ColumnList<OrderItem>();
        private ColumnList<ExpressionBase> joinList = new ColumnList<ExpressionBase>();
        private ColumnList<QueryField> fieldList = new ColumnList<QueryField>();
        /// <summary>
        /// Derived from the primary field by ColumnRefHelper.qq and rebuilt rather than edited.
        /// FindField searches it last.
        /// </summary>
        private ColumnList<Binding> indexItems = new ColumnList<Binding>();
        private bool distinct = false;
        /// <summary>
        /// Reported by IsAggregate. It is filled from the isOrderByItemsForcedDisplay argument or
        /// the forcedOrder argument of SetJoins.
        /// </summary>
        private bool aggregate = false;

        public QueryBlock(SqlDialect2 cache)
            : base(cache)
        {
        }
        /// <summary>
        /// The second argument is stored in fek; no other state is set.
        /// </summary>
        public QueryBlock(SqlDialect2 cache, int cachePolicy)
            : base(cache)
        {
            this.fek = cachePolicy;
        }
        /// <summary>
        /// Arguments map to fields by position, not by name: selectItems goes to tableSources,
        /// fromItem to whereCondition, joinItem to havingCondition, distinctOnItems to selectItems,
        /// orderByElements to joinList, isOrderByItemsForcedDisplay to aggregate, and isReWriteable
        /// to distinct. lateralViewColumns must be non-null because t(0) is called on it. The list
        /// itself is kept as fieldList, not copied.
        /// </summary>
        public QueryBlock(ColumnList<ColumnBase> selectItems, Expression fromItem, Expression joinItem, ColumnList<OrderItem> distinctOnItems, ColumnList<ExpressionBase> orderByElements, bool isOrderByItemsForcedDisplay, ColumnList<QueryField> lateralViewColumns, ColumnList<ColumnRef> withItems,
            bool isReWriteable, ExpressionBase setMaxRowsExpression, ExpressionBase setSkipExpression, bool setSkipKeyword, SqlDialect2 cache) : base(cache)
        {
            this.tableSources = selectItems;
            this.whereCondition = fromItem;
            this.havingCondition = joinItem;
            this.selectItems = distinctOnItems;
            this.joinList = orderByElements;
            this.aggregate = isOrderByItemsForcedDisplay;
            this.fieldList = lateralViewColumns;
            this.fej = withItems;
            this.fei = lateralViewColumns.t(0);
            this.distinct = isReWriteable;
            this.o = setMaxRowsExpression;
            this.Q = setSkipExpression;
            this.B = setSkipKeyword;
            // Must run after fei is assigned, because indexItems is built from it.
            ColumnRefHelper.qq(this.indexItems, this.fei);
        }
        /// <summary>
        /// Single-field variant. fieldList keeps its initialiser's empty list, and the field is
        /// appended so that it becomes entry 0 and matches fei.
        /// </summary>
        public QueryBlock(ColumnList<ColumnBase> selectItems, Expression fromItem, Expression joinItem, ColumnList<OrderItem> distinctOnItems, ColumnList<ExpressionBase> orderByElements, bool isOrderByItemsForcedDisplay, QueryField lateralViewColumn, ColumnList<ColumnRef> withItems,
            bool isReWriteable, ExpressionBase setMaxRowsExpression, ExpressionBase setSkipExpression, bool setSkipKeyword, SqlDialect2 cache) : base(cache)
        {
            this.tableSources = selectItems;
            this.whereCondition = fromItem;
            this.havingCondition = joinItem;
            this.selectItems = distinctOnItems;
            this.joinList = orderByElements;
            this.aggregate = isOrderByItemsForcedDisplay;
            this.fei = lateralViewColumn;
            this.fieldList.Add(lateralViewColumn);
            this.fej = withItems;
            this.distinct = isReWriteable;
            this.o = setMaxRowsExpression;
            this.Q = setSkipExpression;
            this.B = setSkipKeyword;
            ColumnRefHelper.qq(this.indexItems, this.fei);
        }
        /// <summary>
        /// Visits in a fixed order: the block itself through VisitHint, then each table source,
        /// then the fields, then the where expression and finally the having expression.
        /// </summary>
        public override void Accept(IVisitor visitor)
        {
            visitor.VisitHint(this);
            using (ItemSequence<ColumnBase> sources = this.GetTableSources().n())
            {
                while (sources.MoveNext())
                {
                    sources.Current.Accept(visitor);
                }
            }
            // The fieldList entries are visited only when fel is null or fel.C() returns 0.
            // Otherwise the entries of fel are visited in their place.
            if (fel == null || fel.C() == 0)
            {
                using (ItemSequence<QueryField> fields = this.fieldList.n())
                {
                    while (fields.MoveNext())
                    {
                        fields.Current.Accept(visitor);
                    }
                }
            }
            if (fel != null)
            {
                using (ItemSequence<QueryField> extraFields = fel.n())
                {
                    while (extraFields.MoveNext())
                    {
                        extraFields.Current.Accept(visitor);
                    }
                }
            }
            if (this.whereCondition != null)
                this.whereCondition.Accept(visitor);
            if (this.havingCondition != null)
                this.havingCondition.Accept(visitor);
        }
        /// <summary>
        /// Returns a new empty list on every call while tableSources is null, so anything added to
        /// that list is not kept by the block.
        /// </summary>
        public override ColumnList<ColumnBase> GetTableSources() { return (tableSources == null) ? new ColumnList<ColumnBase>() : tableSources; }
        public override Expression GetHavingCondition() { return this.havingCondition; }
        public override void SetHavingCondition(Expression fxc) { this.havingCondition = fxc; }
        public override bool IsDistinct() { return this.distinct; }
        public override void SetDistinct(bool bool1) { this.distinct = bool1; }
        /// <summary>
        /// Returns entry 0 of fieldList when the list has entries; otherwise returns fei.
        /// </summary>
        public override QueryField GetPrimaryField() { return (this.fieldList != null && this.fieldList.C() > 0) ? this.fieldList.t(0) : this.fei; }
        public override ColumnList<ExpressionBase> GetJoinList() { return this.joinList; }
        public override bool IsAggregate() { return this.aggregate; }
        public override void SetSelectItems(ColumnList<OrderItem> vector) { this.selectItems = vector; }
        public override ColumnList<OrderItem> GetSelectItems() { return this.selectItems; }

        /// <summary>
        /// Resolves a name in stages: base lookup, then the primary field chain, then each entry of
        /// fieldList, then the q() of each index item. Each stage stops at its first alias match.
        /// An alias match found at any stage wins over a column-name match. For example, if the
        /// primary field has column X and alias A, looking up "X" fills only slot 1; a later field
        /// with alias "X" fills slot 0 and is returned instead.
        /// </summary>
        public override QueryField FindField(string str)
        {
            QueryField column = base.FindField(str);
            // The base result is returned at once only when StringUtil.yv(str) holds and the base
            // lookup found something.
            if (StringUtil.yv(str) && column != null)
                return column;
            // Slot 0 holds an alias match and slot 1 a column-name match. MatchField fills both,
            // and the loops below stop as soon as slot 0 is set.
            QueryField[] array = new QueryField[2];
            MatchField(this.GetPrimaryField(), str, array);
            if (array[0] == null && this.GetFieldList() != null)
            {
                using (ItemSequence<QueryField> enumerator = this.GetFieldList().n())
                {
                    while (enumerator.MoveNext())
                    {
                        QueryField column2 = enumerator.Current;
                        MatchField(column2, str, array);
                        if (array[0] != null)
                        {
                            break;
                        }
                    }
                }
            }
            if (array[0] == null && this.GetIndexItems() != null)
            {
                using (ItemSequence<Binding> enumerator2 = this.GetIndexItems().n())
                {
                    while (enumerator2.MoveNext())
                    {
                        Binding tableAlias = enumerator2.Current;
                        MatchField(tableAlias.q(), str, array);
                        if (array[0] != null)
                        {
                            break;
                        }
                    }
                }
            }
            if (array[0] != null)
                return array[0];
            // With no alias match anywhere, the column-name match is returned, or null if there
            // was none.
            return array[1];
        }

        /// <summary>
        /// Walks a field and then the fields reached through GetTableRef().q() while each has a
        /// table ref. At each step it compares name with the alias and the column name of the field
        /// and of its direct parent.
        /// </summary>
        private void MatchField(QueryField column, string name, QueryField[] matches)
        {
            while (column != null)
            {
                // An alias match fills slot 0 and ends the walk.
                if (StringUtil.Qn(name, column.GetAlias()))
                {
                    matches[0] = column;
                    break;
                }
                // The field's own column-name match is recorded only if slot 1 is still empty, so
                // the earliest such match in the search is kept.
                if (matches[1] == null && StringUtil.Qn(name, column.GetColumnName()))
                {
                    matches[1] = column;
                }
                // Only one parent level is checked here; a deeper parent is not followed.
                if (column.GetParentField() != null)
                {
                    QueryField parent = column.GetParentField();
                    if (StringUtil.Qn(name, parent.GetAlias()))
                    {
                        matches[0] = column.GetParentField();
                        break;
                    }
                    if (StringUtil.Qn(name, parent.GetColumnName()))
                    {
                        matches[1] = column.GetParentField();
                    }
                }
                column = column.HasTableRef() ? column.GetTableRef().q() : null;
            }
        }

        public override ColumnList<Binding> GetIndexItems() { return this.indexItems; }

        /// <summary>
        /// The decision is delegated entirely to ColumnRefHelper.i for this block.
        /// </summary>
        public override bool CanOptimize() { return ColumnRefHelper.i(this); }

        /// <summary>
        /// Appends only; fei, feh and indexItems are left as they are.
        /// </summary>
        public void AddField(QueryField column)
        {
            this.fieldList.Add(column);
        }
        /// <summary>
        /// Combines conditions with AND, nesting on the left. Starting from null, adding a gives a;
        /// adding b then gives (a AND b); adding c gives ((a AND b) AND c).
        /// </summary>
        public override void AddCondition(Expression fromCont)
        {
            if (this.havingCondition == null)
            {
                this.havingCondition = fromCont;
            }
            else
            {
                this.havingCondition = new BinaryExpression(this.havingCondition, Connective.And, fromCont);
            }
        }
        public ColumnList<QueryField> GetFieldList() { return this.fieldList; }
        /// <summary>
        /// vector must be non-null because C() is called on it. Entry 0 becomes fei and its column
        /// name becomes feh; an empty list sets both to null.
        /// </summary>
        public void SetFieldList(ColumnList<QueryField> vector)
        {
            this.fieldList = vector;
            if (this.fieldList.C() > 0)
            {
                this.fei = this.fieldList.t(0);
                this.feh = this.fei != null ? this.fei.GetColumnName() : null;
            }
            else
            {
                this.fei = null;
                this.feh = null;
            }
            // Cleared before the rebuild so that entries derived from the previous primary field
            // don't remain.
            this.indexItems.Clear();
            ColumnRefHelper.qq(this.indexItems, this.fei);
        }
        /// <summary>
        /// Replaces entry 0 through J when the list has entries, or appends when it is empty, then
        /// re-derives fei, feh and indexItems from the new field.
        /// </summary>
        public override void SetPrimaryField(QueryField column)
        {
            if (this.fieldList.C() == 0)
            {
                this.fieldList.Add(column);
            }
            else
            {
                this.fieldList.J(0, column);
            }
            this.fei = column;
            this.feh = column != null ? column.GetColumnName() : null;
            this.indexItems.Clear();
            ColumnRefHelper.qq(this.indexItems, this.fei);
        }
        public Expression GetWhereCondition() { return this.whereCondition; }

        public override void SetTableSources(ColumnList<ColumnBase> expressionsList) { this.tableSources = expressionsList; }
        public void SetWhereCondition(Expression fromItemList) { this.whereCondition = fromItemList; }

        /// <summary>
        /// Sets the join list and also overwrites the aggregate flag that IsAggregate reports.
        /// </summary>
        public void SetJoins(ColumnList<ExpressionBase> orderByElementsList, bool forcedOrder)
        {
            this.aggregate = forcedOrder;
            this.joinList = orderByElementsList;
        }

        /// <summary>
        /// Builds a bare block with a null dialect, then lets CopyFrom fill it.
        /// </summary>
        public override object Clone()
        {
            QueryBlock b = new QueryBlock((SqlDialect2)null);
            b.CopyFrom(this);
            return b;
        }

        /// <summary>
        /// Each non-null member is replaced by the result of its bm(); a null member stays null.
        /// </summary>
        protected override void CopyFrom(IQueryNode coma)
        {
            base.CopyFrom(coma);
            QueryBlock inb = (QueryBlock)coma;
            this.tableSources = (inb.tableSources == null) ? null : (ColumnList<ColumnBase>)inb.tableSources.bm();

            this.whereCondition = (inb.whereCondition == null) ? null : (Expression)inb.whereCondition.bm();
            this.havingCondition = (inb.havingCondition == null) ? null : (Expression)inb.havingCondition.bm();
            this.selectItems = (inb.selectItems == null) ? null : (ColumnList<OrderItem>)inb.selectItems.bm();
            this.joinList = (inb.joinList == null) ? null : (ColumnList<ExpressionBase>)inb.joinList.bm();
            this.fieldList = (inb.fieldList == null) ? null : (ColumnList<QueryField>)inb.fieldList.bm();
            // indexItems is not copied. A new list is created and rebuilt from entry 0 of the
            // copied fieldList, and it stays empty when that list is empty.
            this.indexItems = (inb.indexItems == null) ? null : new ColumnList<Binding>();
            if (fieldList != null && this.fieldList.C() > 0)
            {
                ColumnRefHelper.qq(this.indexItems, this.fieldList.t(0));
            }
            this.distinct = inb.distinct;
            this.aggregate = inb.aggregate;
        }
    }
    /// <summary>
    /// A QueryBlock that also carries its own primaryField and a source ColumnRef; neither is used
    /// by the base block's lookup or visiting.
    /// </summary>
    internal class NamedQueryBlock : QueryBlock
    {
        private QueryField primaryField;
        private ColumnRef source;
        public NamedQueryBlock(SqlDialect2 cache)
            : base(cache)
        {
        }
        public NamedQueryBlock(QueryField lateralViewColumn, ColumnRef w1, ColumnList<ColumnBase> selectItems, Expression fromItem, Expression joinItem, ColumnList<OrderItem> distinctOnItems, ColumnList<ExpressionBase> orderByElements, bool isOrderByItemsForcedDisplay,
            ColumnList<QueryField> lateralViewColumns, ColumnList<ColumnRef> withItems, bool isReWriteable, ExpressionBase setMaxRowsExpression, ExpressionBase setSkipExpression, bool setSkipKeyword, SqlDialect2 cache)
            : base(selectItems, fromItem, joinItem, distinctOnItems, orderByElements, isOrderByItemsForcedDisplay, lateralViewColumns, withItems, isReWriteable, setMaxRowsExpression, setSkipExpression, setSkipKeyword, cache)
        {
            this.primaryField = lateralViewColumn;
            this.source = w1;
        }
        /// <summary>
        /// Returns null when there is no source; otherwise returns the string obtained from
        /// source.be().i(null).
        /// </summary>
        public String GetSourceName()
        {
            if (this.source != null)
            {
                return this.source.be().i(null);
            }
            return null;
        }
        public ColumnRef GetSource() { return this.source; }
        public QueryField GetPrimaryField2() { return this.primaryField; }
        /// <summary>
        /// Builds a plain QueryBlock from the current getters. Lists and expressions are passed as
        /// references, so both blocks share them. GetFieldList must be non-null because that
        /// constructor calls t(0) on it. primaryField and source are not carried over.
        /// </summary>
        public QueryBlock ToQueryBlock()
        {
            QueryBlock ind4 = new QueryBlock(this.GetTableSources(), this.GetWhereCondition(), this.GetHavingCondition(), this.GetSelectItems(), this.GetJoinList(), this.IsAggregate(), this.GetFieldList(), ((IQueryNode)this).f(), this.IsDistinct(), this.v(), this.a(), this.n(), ((IQueryNode)this).C());
            return ind4;
        }
        public override object Clone()
        {
            NamedQueryBlock fte = new NamedQueryBlock((SqlDialect2)null);
            fte.CopyFrom(this);
            return fte;
        }

        /// <summary>
        /// primaryField is copied through QueryField.GetValue, which builds a new field; source is
        /// replaced by its bm() result.
        /// </summary>
        protected override void CopyFrom(IQueryNode com4j)
        {
            base.CopyFrom(com4j);
            NamedQueryBlock fte = (NamedQueryBlock)com4j;
            this.primaryField = (fte.primaryField == null) ? null : (QueryField)fte.primaryField.GetValue();
            this.source = (fte.source == null) ? null : (ColumnRef)fte.source.bm();
        }
    }
    /// <summary>
    /// Wraps an inner source and an optional right source. Lookups, table sources, the primary
    /// field and index items all come from the inner source, while select items and options are
    /// held here. The f() entries of both sources are appended to fej, so that list collects the
    /// entries of both.
    /// </summary>
    internal class WrappedQuery : ColumnSource
    {
        private JoinFlag options;
        private ColumnSource innerQuery;
        private ColumnSource rightQuery;
        public void SetOptions(JoinFlag fiM) { this.options = fiM; }
        public JoinFlag GetOptions() { return this.options; }
        /// <summary>
        /// Appends the right source's f() entries to fej without clearing it, so calling this twice
        /// keeps the entries from both calls.
        /// </summary>
        public void SetRightQuery(ColumnSource plainSelect2)
        {
            this.rightQuery = plainSelect2;
            if (this.rightQuery != null && ((IQueryNode)this.rightQuery).f() != null)
            {
                using (ItemSequence<ColumnRef> enumerator = ((IQueryNode)this.rightQuery).f().n())
                {
                    while (enumerator.MoveNext())
                    {
                        ColumnRef w = enumerator.Current;
                        fej.Add(w);
                    }
                }
            }
        }
        public ColumnSource GetInnerQuery() { return this.innerQuery; }
        public ColumnSource GetRightQuery() { return this.rightQuery; }

        /// <summary>
        /// The inner source's f() entries are appended to fej here. A null inner source is accepted
        /// and adds nothing, which is how Clone builds its blank instance.
        /// </summary>
        public WrappedQuery(ColumnSource plainSelect, SqlDialect2 cache)
            : base(cache)
        {
            this.selectItems = new ColumnList<OrderItem>();
            this.innerQuery = plainSelect;
            if (this.innerQuery != null && ((IQueryNode)this.innerQuery).f() != null)
            {
                using (ItemSequence<ColumnRef> enumerator = ((IQueryNode)this.innerQuery).f().n())
                {
                    while (enumerator.MoveNext())
                    {
                        ColumnRef w = enumerator.Current;
                        fej.Add(w);
                    }
                }
            }
        }
        private ColumnList<OrderItem> selectItems;
        /// <summary>
        /// Visits the inner source and then the right source, but not this wrapper itself.
        /// </summary>
        public override void Accept(IVisitor visitor)
        {
            if (this.innerQuery != null)
                this.innerQuery.Accept(visitor);
            if (this.rightQuery != null)
                this.rightQuery.Accept(visitor);
        }
        /// <summary>
        /// This method and the delegating ones after it call into innerQuery directly, so they
        /// require it to be non-null.
        /// </summary>
        public override QueryField FindField(String name) { return this.innerQuery.FindField(name); }
        public override ColumnList<Binding> GetIndexItems() { return this.GetInnerQuery().GetIndexItems(); }
        public override ColumnList<ColumnBase> GetTableSources() { return this.innerQuery.GetTableSources(); }
        public override QueryField GetPrimaryField() { return this.innerQuery.GetPrimaryField(); }
        public override void SetTableSources(ColumnList<ColumnBase> itemsList) { this.GetInnerQuery().SetTableSources(itemsList); }
        public override void SetSelectItems(ColumnList<OrderItem> itemsList) { this.selectItems = itemsList; }
        /// <summary>
        /// Returns a new empty list while selectItems is null, so additions made to that list are
        /// not stored.
        /// </summary>
        public override ColumnList<OrderItem> GetSelectItems() { return (this.selectItems == null) ? new ColumnList<OrderItem>() : this.selectItems; }

        /// <summary>
        /// Builds with a null inner source and a null dialect, so no fej entries are added before
        /// CopyFrom runs.
        /// </summary>
        public override object Clone() { WrappedQuery x = new WrappedQuery(null, null); x.CopyFrom(this); return x; }

        /// <summary>
        /// Inner and right sources are cloned through their own Clone, and select items through
        /// bm(); options are copied by value.
        /// </summary>
        protected override void CopyFrom(IQueryNode com4j)
        {
            base.CopyFrom(com4j);
            WrappedQuery x = (WrappedQuery)com4j;
            this.selectItems = (x.selectItems == null) ? null : (ColumnList<OrderItem>)x.selectItems.bm();
            this.options = x.options;
            this.innerQuery = (x.innerQuery == null) ? null : (ColumnSource)x.innerQuery.Clone();
            this.rightQuery = (x.rightQuery == null) ? null : (ColumnSource)x.rightQuery.Clone();
        }
    }
    /// <summary>
    /// A column-like item whose value comes from a subquery. The outer flag is false for the
    /// unnamed form, true by default for the named form, and set explicitly by the three-argument
    /// form.
    /// </summary>
    internal sealed class FromItem : ColumnBase, IVisitable
    {

        /// <summary>
        /// Passes null to both base arguments.
        /// </summary>
        public FromItem(SubqueryClause expression) : base(null, null)
        {
            this.subquery = expression;
            this.outer = false;
        }

        /// <summary>
        /// columnName is passed as both base arguments, and columnNameQuoted becomes the outer
        /// flag.
        /// </summary>
        public FromItem(String columnName, Boolean columnNameQuoted, SubqueryClause expression)
            : base(columnName, columnName)
        {
            this.subquery = expression;
            this.outer = columnNameQuoted;
        }

        public FromItem(String columnName, SubqueryClause expression)
            : this(columnName, true, expression)
        {
        }

        public override ExpressionBase GetValueSource() { return this.subquery; }

        /// <summary>
        /// The clone is built on the same SubqueryClause instance rather than a copy, and CopyFrom
        /// then copies the base state.
        /// </summary>
        public override object Clone() { FromItem jo = new FromItem(this.n(), this.outer, this.subquery); jo.CopyFrom(this); return jo; }

        public override bool Equals(String name) { bool boolean9 = false; return boolean9; }

        public override bool IsLiteral() { return false; }
        public override ColumnMeta GetDefaultFormat() { return ColumnMeta.E(); }
        public override bool IsOuter() { return this.outer; }
        private readonly SubqueryClause subquery;
        private readonly bool outer;
    }
    /// <summary>
    /// Wraps a single ColumnSource as an expression.
    /// </summary>
    internal sealed class SubqueryClause : ExpressionBase
    {
        private readonly ColumnSource query;
        public SubqueryClause(ColumnSource selectBody)
        {
            this.query = selectBody;
        }
        public ColumnSource GetInnerExpression() { return this.query; }
        public override bool IsLiteral() { bool boolean9 = false; return boolean9; }
        public override ColumnMeta GetDefaultFormat() { return ColumnMeta.E(); }
        /// <summary>
        /// Clones the wrapped query, so query must be non-null. CopyFrom is empty because Clone
        /// already builds the whole copy.
        /// </summary>
        public override object Clone() { object copy = new SubqueryClause((ColumnSource)this.query.Clone()); return copy; }
        protected override void CopyFrom(ExpressionBase source) { }
    }
    /// <summary>
    /// An immutable field descriptor: schema, table and column names, an alias, an optional table
    /// ref, an optional parent field, an optional nested query, a group spec, a scope and a sort
    /// clause. Only hint can change after construction. Every constructor funnels into the array
    /// form.
    /// </summary>
    internal sealed class QueryField : IVisitable, IValueSource
    {
        private readonly string schemaName;
        private readonly string tableName;
        private readonly string columnName;
        private readonly string alias;
        private readonly Binding tableRef;
        private readonly QueryField parentField;
        private readonly ColumnSource nestedQuery;
        private readonly GroupSpec groupSpec;
        private readonly NameScope scope;
        private readonly GroupClause sortClause;
        private readonly string[] nameParts;
        private QueryHint hint;
        /// <summary>
        /// Uses the spec's primary text as both the column name and the alias.
        /// </summary>
        public QueryField(GroupSpec ohSize) : this((string)null, (string)null, ohSize.GetPrimaryText(), ohSize.GetPrimaryText(), (Binding)null, (QueryField)null, (ColumnSource)null, ohSize, (NameScope)null, (GroupClause)null) { }
        /// <summary>
        /// The single name becomes both the column name and the alias.
        /// </summary>
        public QueryField(String columnName)
            : this((string)null, (string)null, columnName, columnName, (Binding)null, (QueryField)null, (ColumnSource)null, (GroupSpec)null, (NameScope)null, (GroupClause)null)
        {
        }

        /// <summary>
        /// Arguments go by position: the first becomes the column name and the second the alias.
        /// Schema and table stay null.
        /// </summary>
        public QueryField(String tableName, String columnName)
            : this((string)null, (string)null, tableName, columnName, (Binding)null, (QueryField)null, (ColumnSource)null, (GroupSpec)null, (NameScope)null, (GroupClause)null)
        {
        }

        public QueryField(String schemaName, String tableName, String columnName)
            : this(schemaName, tableName, columnName, columnName, (Binding)null, (QueryField)null, (ColumnSource)null, (GroupSpec)null, (NameScope)null, (GroupClause)null)
        {
        }

        public QueryField(String schemaName, String tableName, String columnName, String fieldName)
            : this(schemaName, tableName, columnName, fieldName, (Binding)null, (QueryField)null, (ColumnSource)null, (GroupSpec)null, (NameScope)null, (GroupClause)null)
        {
        }

        public QueryField(ColumnSource selectBody, String columnName, String pseudo)
            : this((string)null, (string)null, columnName, pseudo, (Binding)null, (QueryField)null, selectBody, (GroupSpec)null, (NameScope)null, (GroupClause)null)
        {
        }

        /// <summary>
        /// Nested-query form: the column name is fixed to "NESTED_QUERY" and the argument becomes
        /// the alias.
        /// </summary>
        public QueryField(ColumnSource selectBody, String pseudo)
            : this((String)null, (String)null, "NESTED_QUERY", pseudo, (Binding)null, (QueryField)null, selectBody, (GroupSpec)null, (NameScope)null, (GroupClause)null)
        {
        }

        public QueryField(String schemaName, String tableName, String columnName, String fieldName, Binding tableAlias1)
            : this(schemaName, tableName, columnName, fieldName, tableAlias1, (QueryField)null, (ColumnSource)null, (GroupSpec)null, (NameScope)null, (GroupClause)null)
        {
        }

        /// <summary>
        /// Parent form: the column name is fixed to "NESTED_JOIN", the string becomes the alias and
        /// the field becomes the parent.
        /// </summary>
        public QueryField(String pseudo, QueryField column)
            : this((String)null, (String)null, "NESTED_JOIN", pseudo, (Binding)null, column, (ColumnSource)null, (GroupSpec)null, (NameScope)null, (GroupClause)null)
        {
        }

        public QueryField(String schemaName, String tableName, String columnName, String fieldName, QueryField n2)
            : this(schemaName, tableName, columnName, fieldName, (Binding)null, n2, (ColumnSource)null, (GroupSpec)null, (NameScope)null, (GroupClause)null)
        {
        }

        public QueryField(String schemaName, String tableName, String columnName, String fieldName, Binding tableAlias, QueryField n3, ColumnSource selectBody, GroupSpec selectModifierHandler2)
            : this(schemaName, tableName, columnName, fieldName, tableAlias, n3, selectBody, selectModifierHandler2, null, null)
        {

        }

        /// <summary>
        /// Packs schema, table and column into a three-element array for the array constructor.
        /// </summary>
        public QueryField(String schemaName, String tableName, String columnName, String fieldName, Binding alias, QueryField nestedColumn, ColumnSource nestedQuery, GroupSpec columnExpression, NameScope table, GroupClause parentTable)
            : this(new string[] { schemaName, tableName, columnName }, columnName, fieldName, alias, nestedColumn, nestedQuery, columnExpression, table, parentTable)
        {

        }

        /// <summary>
        /// Keeps the passed array itself rather than a copy and overwrites its index 2 with
        /// columnString, so the array needs at least three elements. Index 0 is read as the schema
        /// and index 1 as the table.
        /// </summary>
        public QueryField(String[] schemaTableColumnNames, string columnString, String fieldName, Binding alias, QueryField nestedColumn, ColumnSource nestedSelectQuery, GroupSpec columnExpression, NameScope table, GroupClause parentTable)
        {
            this.nameParts = schemaTableColumnNames;
            this.nameParts[2] = columnString;
            this.schemaName = schemaTableColumnNames[0];
            this.tableName = schemaTableColumnNames[1];
            this.columnName = columnString;
            this.alias = fieldName;
            this.tableRef = alias;
            this.parentField = nestedColumn;
            this.nestedQuery = nestedSelectQuery;
            this.groupSpec = columnExpression;
            this.scope = table;
            this.sortClause = parentTable;
        }

        /// <summary>
        /// Uses WildcardName as the column name and the argument as the alias, which is why
        /// IsWildcard returns true for the result.
        /// </summary>
        public static QueryField FromName(string column)
        {
            QueryField colName = new QueryField(WildcardName, column);
            return colName;
        }

        /// <summary>
        /// The copy shares this field's nameParts array and its groupSpec, scope and sortClause
        /// references. The table ref is replaced by its bm() result, the parent is copied
        /// recursively through GetValue, the nested query is cloned, and the hint is carried over.
        /// </summary>
        public Object GetValue()
        {
            QueryField column = new QueryField(this.nameParts, this.columnName, this.alias, this.tableRef != null ? (Binding)this.tableRef.bm() : (Binding)null, this.parentField != null ? (QueryField)this.parentField.GetValue() : null,
                    this.nestedQuery != null ? (ColumnSource)this.nestedQuery.Clone() : null, groupSpec, this.scope, this.sortClause);
            column.hint = this.hint;
            return column;
        }

        public String GetSchemaName() { return this.schemaName; }
        public String GetTableName() { return this.tableName; }
        public String GetColumnName() { return this.columnName; }
        public String GetAlias() { return this.alias; }
        public Binding GetTableRef() { return this.tableRef; }
        public QueryField GetParentField() { return this.parentField; }
        public ColumnSource GetNestedQuery() { return this.nestedQuery; }
        public GroupSpec GetGroupSpec() { return this.groupSpec; }

        /// <summary>
        /// '\0' means "no quote character", so the result is unquoted.
        /// </summary>
        public String GetQualifiedName()
        {
            return this.QualifyWith('\0');
        }

        public string QualifyWith(Char c)
        {
            return this.BuildQualifiedName(c, c);
        }

        /// <summary>
        /// When a schema or table is present, each part that StringUtil.yv doesn't flag is wrapped
        /// in c and c2, and the pieces go with "." to StringUtil.mA. Without schema and table, only
        /// the column name is quoted.
        /// </summary>
        public string BuildQualifiedName(Char c, Char c2)
        {
            if (this.schemaName != null || this.tableName != null)
            {
                TypedList<String> list = new TypedList<String>();
                for (Int32 i = 0; i < this.nameParts.Length; i++)
                {
                    if (!StringUtil.yv(this.nameParts[i]))
                    {
                        TextBuilder sb = new TextBuilder();
                        if (c != '\0')
                        {
                            sb.NV(c);
                        }
                        sb.NV(this.nameParts[i]);
                        if (c2 != '\0')
                        {
                            sb.NV(c2);
                        }
                        // Parts at index 3 and beyond, which only an array longer than three can
                        // have, are inserted at position i - 3 instead of being appended.
                        if (i < 3)
                        {
                            list.Add(sb.ToString());
                        }
                        else
                        {
                            list.InsertAt(i - 3, sb.ToString());
                        }
                    }
                }
                return StringUtil.mA(".", list);
            }
            return this.QuoteColumnName(c, c2);
        }

        /// <summary>
        /// c alone decides whether quoting happens. With c '[' and c2 ']' and column "C", the
        /// result is "[C]"; with c '\0' it is just "C".
        /// </summary>
        private string QuoteColumnName(Char c, Char c2)
        {
            if (c != '\0')
            {
                return c.ToString() + this.columnName + c2.ToString();
            }

            return this.columnName;
        }

        /// <summary>
        /// Starts from the column name and switches to the alias only when ColumnRefHelper.h
        /// rejects the column name and an alias exists.
        /// </summary>
        public String GetDisplayName()
        {
            String columnName = this.GetColumnName();
            if (!ColumnRefHelper.h(columnName))
            {
                if (this.alias != null)
                {
                    columnName = this.alias;
                }
            }
            return columnName;
        }

        public String[] GetNameParts() { return this.nameParts; }

        /// <summary>
        /// Prefers the parent chain, then the nested query's primary field, and falls back to this
        /// field. For example, if field A has parent B, and B has a nested query whose primary
        /// field is C with neither parent nor nested query, the result is C.
        /// </summary>
        public QueryField GetRootField()
        {
            QueryField column;
            if (this.parentField != null)
            {
                column = this.parentField.GetRootField();
            }
            else if (this.nestedQuery != null)
            {
                QueryField temp = this.nestedQuery.GetPrimaryField();
                if (temp != null)
                {
                    column = temp.GetRootField();
                }
                else
                {
                    column = this;
                }
            }
            else
            {
                column = this;
            }
            return column;
        }

        public NameScope GetAggregateSpec() { return this.scope; }
        public GroupClause GetSortSpec() { return this.sortClause; }

        public void Accept(IVisitor visitor)
        {
            visitor.VisitRequest(this);
        }



        public Boolean HasNestedQuery() { return this.nestedQuery != null; }
        public Boolean HasParent() { return this.parentField != null; }
        public Boolean HasGroupSpec() { return this.groupSpec != null; }
        /// <summary>
        /// True only when the field has no nested query, no parent and no table ref.
        /// </summary>
        public Boolean IsPlainField() { return !HasNestedQuery() && !HasParent() && !HasTableRef(); }
        public Boolean IsWildcard() { return StringUtil.Ql(this.columnName, WildcardName); }

        public Boolean HasTableRef() { return this.GetTableRef() != null; }

        public Boolean HasAggregate() { return this.scope != null; }

        /// <summary>
        /// True when an alias exists and either the column name is null or differs from the alias.
        /// string.Equals is ordinal, so column "id" with alias "ID" counts as different.
        /// </summary>
        public Boolean HasDifferentAlias()
        {
            Boolean b =
                (this.GetColumnName() == null && this.GetAlias() != null) ||
                (this.GetColumnName() != null && this.GetAlias() != null && !this.GetColumnName().Equals(this.GetAlias()));
            return b;
        }

        /// <summary>
        /// Sentinel column name used by FromName and checked by IsWildcard.
        /// </summary>
        private static readonly String WildcardName = "____";
    }
    internal class QueryHint { }
    /// <summary>
    /// Holds a primary and a secondary text with two expression lists. Note the mapping: the third
    /// constructor argument is returned by GetGroupFields and the fourth by GetOrderFields. The
    /// short constructor leaves the secondary text and the order fields null.
    /// </summary>
    internal class GroupSpec
    {
        private readonly ColumnList<ExpressionBase> preferenceList;
        private readonly ColumnList<ExpressionBase> groupFields;
        private readonly String primaryText;
        private readonly String secondaryText;
        public GroupSpec(string type, ColumnList<ExpressionBase> mark) : this(type, (string)null, mark, (ColumnList<ExpressionBase>)null) { }

        public GroupSpec(String type, String type1, ColumnList<ExpressionBase> mark, ColumnList<ExpressionBase> fths2)
        {
            this.primaryText = type;
            this.secondaryText = type1;
            this.groupFields = mark;
            this.preferenceList = fths2;
        }
        public ColumnList<ExpressionBase> GetOrderFields() { return this.preferenceList; }
        public ColumnList<ExpressionBase> GetGroupFields() { return this.groupFields; }
        public String GetSecondaryText() { return this.secondaryText; }
        public String GetPrimaryText() { return this.primaryText; }
    }
    /// <summary>
    /// A lexical token with a kind, text and optional quote strings. The static instances are
    /// shared, and IsEmpty and IsValueToken compare against them.
    /// </summary>
    internal sealed class SqlToken
    {
        public static SqlToken Empty = new SqlToken("", TokenKind.Identifier);
        public static SqlToken Null = new SqlToken("NULL", TokenKind.Null);
        public static SqlToken Question = new SqlToken("?", TokenKind.Parameter);
        public static SqlToken OpenBrace = new SqlToken("{", TokenKind.OpenBrace);
        public static SqlToken CloseBrace = new SqlToken("}", TokenKind.CloseBrace);
        public static SqlToken OpenParen = new SqlToken("(", TokenKind.OpenParen);
        public static SqlToken CloseParen = new SqlToken(")", TokenKind.CloseParen);
        public static SqlToken Dot = new SqlToken(".", TokenKind.Dot);

        public readonly TokenKind kind;
        public readonly String text;
        public readonly bool isQuoted;
        public readonly String openQuote;
        public readonly String closeQuote;
        public SqlToken(String text, TokenKind type) : this(text, false, (String)null, (String)null, type) { }
        public SqlToken(String text, Boolean quoted, String startQuote, String endQuote, TokenKind type)
        {
            this.kind = type; this.text = text; this.isQuoted = quoted;
            openQuote = startQuote; closeQuote = endQuote;
        }

        /// <summary>
        /// True when the text matches "" by StringUtil2.k and the kind is Identifier, per Equals.
        /// </summary>
        public Boolean IsEmpty() { return Equals(Empty); }
        public override String ToString() { return this.text; }
        /// <summary>
        /// Only unquoted identifiers can match, so keywords written in quotes are never taken for
        /// keywords here.
        /// </summary>
        public bool MatchesText(String value)
        {
            if (this.kind != TokenKind.Identifier)
            {
                return false;
            }
            if (this.isQuoted)
            {
                return false;
            }
            return StringUtil2.k(this.text, value);
        }
        /// <summary>
        /// Combines the kind with the lower-cased text. Starting from 7, the hash is 97 * (97 * 7 +
        /// kindHash) + textHash, which is 97 * (679 + kindHash) + textHash.
        /// </summary>
        public override int GetHashCode()
        {
            var hash = 7;
            hash = 97 * hash + this.kind.GetHashCode();
            hash = 97 * hash + this.text.ToLower().GetHashCode();
            return hash;
        }
        /// <summary>
        /// Another token must match both text and kind. A plain string is compared by text alone,
        /// so a token also equals a string with matching text regardless of its kind.
        /// </summary>
        public override Boolean Equals(Object o1)
        {
            if (o1 is SqlToken)
            {
                SqlToken t3 = (SqlToken)o1;
                return StringUtil2.k(this.text, t3.text) & t3.kind == kind;
            }
            else if (o1 is String)
            {
                String s5 = (String)o1;
                return StringUtil2.k(this.text, s5);
            }
            return false;
        }
        /// <summary>
        /// Compares text only, ignoring kind and quoting, unlike MatchesText.
        /// </summary>
        public bool TextEquals(String o11)
        {
            return StringUtil2.k(this.text, o11);
        }
        public bool IsValueToken()
        {
            if (Equals(Question) || kind == TokenKind.Parameter || (kind == TokenKind.Identifier && this.text.StartsWith("@")))
            {
                return true;
            }
            return false;
        }
    }
    /// <summary>
    /// Forwards every call to one Tokenizer instance, and Format to a static Tokenizer method. The
    /// one-argument constructor uses a backslash as the escape character.
    /// </summary>
    internal sealed class TokenReader
    {
        private readonly Tokenizer tokenizer;
        public TokenReader(string sql) : this(sql, '\\') { }

        public TokenReader(String text, char escapeChar)
        {
            this.tokenizer = new Tokenizer(text, escapeChar);
        }
        public bool HasMoreTokens() { return this.tokenizer.sR(); }
        public SqlToken PeekToken() { return this.tokenizer.a(); }
        public SqlToken[] PeekTokens(int n) { return this.tokenizer.v(n); }
        public SqlToken ReadToken() { return this.tokenizer.L(); }
        public SqlToken ReadNext() { return this.tokenizer.d(); }
        public Exception CreateError(String errMsg) { return this.tokenizer.h(errMsg); }
        public void Consume(String exp) { this.tokenizer.n(exp); }
        public void Prepend(String n7) { this.tokenizer.a(n7); }
        public int GetPosition() { return this.tokenizer.k(); }
        public void SetPosition(int i) { this.tokenizer.k(i); }
        public SqlToken ReadSymbol() { return this.tokenizer.E(); }
        public String ReadWord() { return this.tokenizer.h(); }
        public String ReadRest() { return this.tokenizer.J(); }
        public void Skip() { this.tokenizer.M(); }

        public static String Format(ColumnMeta listString, ReplacementTemplate joinedString)
        {
            String s = Tokenizer.E(listString, joinedString);
            return s;
        }
    }
    /// <summary>
    /// Pairs a fixed count with a list of columns. The one-argument constructor starts the list
    /// empty.
    /// </summary>
    internal class CountedList
    {
        public static readonly int FirstKind = 1;
        public static readonly int SecondKind = 2;
        private readonly int count;
        private readonly ColumnList<ColumnBase> items;
        public CountedList(int line_nr1) : this(line_nr1, new ColumnList<ColumnBase>()) { }

        public CountedList(int line_nr1, ColumnList<ColumnBase> diseaseList)
        {
            this.count = line_nr1;
            this.items = diseaseList;
        }
        public int GetCount() { return this.count; }
        public ColumnList<ColumnBase> GetItems() { return this.items; }
    }
}
