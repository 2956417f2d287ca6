/*
 * Keeps the parts of a query level in separate fields: sources, items (Mid), indexes (JoinNode),
 * joins (OrderItem), filters, condition, where, and the distinct and grouped flags. The
 * constructors, SetItems and SetPrimaryItem set ceg from the items and refill indexes from it
 * through ConditionUtil.eb. Changing the items through those setters keeps the two in step;
 * AddItem does not. Accept walks the parts in a fixed order. FindByName resolves a name against
 * item aliases and names along argument and parent links. Clone copies each part through Mk but
 * rebuilds indexes instead of copying them.
 */
using System;
namespace DataProviders
{
	internal class QueryScope : QueryNode
    {
        private ExprList<ExprNode> sources;
        private ValueExpr where;
        private ValueExpr condition;
        /// <summary>
        /// Starts as an empty list. The list-taking constructors and SetJoins may replace it with
        /// null, which Accept and Clone check for.
        /// </summary>
        private ExprList<OrderItem> joins = new ExprList<OrderItem>();
        private ExprList<SqlExpr> filters = new ExprList<SqlExpr>();
        private ExprList<Mid> items = new ExprList<Mid>();
        /// <summary>
        /// Filled here only by ConditionUtil.eb from ceg. Each setter that changes the item clears
        /// it first.
        /// </summary>
        private ExprList<JoinNode> indexes = new ExprList<JoinNode>();
        private bool distinct = false;
        private bool grouped = false;
        public QueryScope(SqlDialect dialect) : base(dialect)
        {
        }
        /// <summary>
        /// Also sets cei to level.
        /// </summary>
        public QueryScope(SqlDialect dialect, int level) : base(dialect)
        {
            this.cei = level;
        }
        /// <summary>
        /// Keeps the caller's items list as given and sets ceg from items.P(0). parameters becomes
        /// ceh, and first, second and flag go to T, w and cfy.
        /// </summary>
        public QueryScope(ExprList<ExprNode> sources, ValueExpr where, ValueExpr condition, ExprList<OrderItem> joins, ExprList<SqlExpr> filters, bool grouped, ExprList<Mid> items, ExprList<Literal> parameters, bool distinct, SqlExpr first, SqlExpr second, bool flag, SqlDialect dialect) : base(dialect)
        {
            this.sources = sources;
            this.where = where;
            this.condition = condition;
            this.joins = joins;
            this.filters = filters;
            this.grouped = grouped;
            this.items = items;
            this.ceh = parameters;
            this.ceg = items.P(0);
            this.distinct = distinct;
            this.T = first;
            this.w = second;
            this.cfy = flag;
            ConditionUtil.eb(this.indexes, this.ceg);
        }
        /// <summary>
        /// Single-item form: the item is added to the default empty items list and becomes ceg
        /// directly.
        /// </summary>
        public QueryScope(ExprList<ExprNode> sources, ValueExpr where, ValueExpr condition, ExprList<OrderItem> joins, ExprList<SqlExpr> filters, bool grouped, Mid item, ExprList<Literal> parameters, bool distinct, SqlExpr first, SqlExpr second, bool flag, SqlDialect dialect) : base(dialect)
        {
            this.sources = sources;
            this.where = where;
            this.condition = condition;
            this.joins = joins;
            this.filters = filters;
            this.grouped = grouped;
            this.ceg = item;
            this.items.Add(item);
            this.ceh = parameters;
            this.distinct = distinct;
            this.T = first;
            this.w = second;
            this.cfy = flag;
            ConditionUtil.eb(this.indexes, this.ceg);
        }
        /// <summary>
        /// The visitor first sees this scope through VisitWriter. It then sees, in turn, the
        /// sources, the items, the cej qualifiers, the condition, the filters, where, and finally
        /// the expression of each join.
        /// </summary>
        public override void Accept(IVisitorSink visitor)
        {
            visitor.VisitWriter(this);

            // A null sources list is replaced by an empty one only for this loop; the field stays
            // null.
            ExprEnumerator<ExprNode> sourceEnum = (sources ?? new ExprList<ExprNode>()).Y();
            try
            {
                while (sourceEnum.MoveNext())
                {
                    ExprNode source = (ExprNode)sourceEnum.Current;
                    source.Accept(visitor);
                }
            }
            finally
            {
                if (sourceEnum != null)
                {
                    ((IDisposable)sourceEnum).Dispose();
                }
            }

            ExprEnumerator<Mid> itemEnum = items.Y();
            try
            {
                while (itemEnum.MoveNext())
                {
                    Mid item = (Mid)itemEnum.Current;
                    item.Accept(visitor);
                }
            }
            finally
            {
                if (itemEnum != null)
                {
                    ((IDisposable)itemEnum).Dispose();
                }
            }

            if (cej != null)
            {
                ExprEnumerator<ColumnQualifier> qualifierEnum = cej.Y();
                try
                {
                    while (qualifierEnum.MoveNext())
                    {
                        ColumnQualifier qualifier = (ColumnQualifier)qualifierEnum.Current;
                        qualifier.Accept(visitor);
                    }
                }
                finally
                {
                    if (qualifierEnum != null)
                    {
                        ((IDisposable)qualifierEnum).Dispose();
                    }
                }
            }

            if (condition != null)
            {
                condition.Accept(visitor);
            }
            if (filters != null)
            {
                ExprEnumerator<SqlExpr> filterEnum = filters.Y();
                try
                {
                    while (filterEnum.MoveNext())
                    {
                        SqlExpr filter = (SqlExpr)filterEnum.Current;
                        // Only filters that are ExprNodes are visited; other SqlExpr values are
                        // skipped.
                        if (filter is ExprNode)
                        {
                            ((ExprNode)filter).Accept(visitor);
                        }
                    }
                }
                finally
                {
                    if (filterEnum != null)
                    {
                        ((IDisposable)filterEnum).Dispose();
                    }
                }
            }
            if (this.where != null)
            {
                this.where.Accept(visitor);
            }
            if (this.joins != null)
            {
                ExprEnumerator<OrderItem> joinEnum = joins.Y();
                try
                {
                    while (joinEnum.MoveNext())
                    {
                        OrderItem joinItem = (OrderItem)joinEnum.Current;
                        // Each join contributes the value of its C() when that value is an
                        // ExprNode.
                        if (joinItem.C() is ExprNode)
                        {
                            ((ExprNode)(joinItem.C())).Accept(visitor);
                        }
                    }
                }
                finally
                {
                    if (joinEnum != null)
                    {
                        ((IDisposable)joinEnum).Dispose();
                    }
                }
            }
        }
        /// <summary>
        /// Returns a new empty list when sources is null, so anything added to that result is not
        /// kept.
        /// </summary>
        public override ExprList<ExprNode> GetSources()
        {
            ExprList<ExprNode> result;
            if (this.sources == null)
            {
                result = new ExprList<ExprNode>();
            }
            else
            {
                result = this.sources;
            }
            return result;
        }
        public override ValueExpr GetCondition()
        {
            ValueExpr result = condition;
            return result;
        }
        public override void SetCondition(ValueExpr value)
        {
            this.condition = value;
        }
        public override bool IsDistinct()
        {
            bool result = this.distinct;
            return result;
        }
        public override void SetDistinct(bool value)
        {
            this.distinct = value;
        }
        /// <summary>
        /// Uses items.P(0) when items.j() is above 0, and falls back to ceg when items is null or
        /// empty.
        /// </summary>
        public override Mid GetPrimaryItem()
        {
            Mid result;
            if (this.items != null && this.items.j() > 0)
            {
                result = this.items.P(0);
            }
            else
            {
                result = this.ceg;
            }
            return result;
        }
        public override ExprList<SqlExpr> GetFilters()
        {
            ExprList<SqlExpr> result = this.filters;
            return result;
        }
        public override bool IsGrouped()
        {
            bool result = this.grouped;
            return result;
        }
        public override void SetJoins(ExprList<OrderItem> value)
        {
            this.joins = value;
        }
        public override ExprList<OrderItem> GetJoins()
        {
            ExprList<OrderItem> result = this.joins;
            return result;
        }
        /// <summary>
        /// The base result is returned early only when KeywordValidator.uh holds for the name and
        /// the base found something. Otherwise the search covers the primary item's chain, then
        /// each item, then the h() item of each index, and stops once matches[0] holds an alias
        /// hit. An alias hit wins over any name hit in matches[1]. Without an alias hit the name
        /// hit is returned, which may be null.
        /// </summary>
        public override Mid FindByName(string name)
        {
            Mid found = base.FindByName(name);
            if (KeywordValidator.uh(name) && found != null)
            {
                return found;
            }
            Mid[] matches = new Mid[2];
            FindInChain(this.GetPrimaryItem(), name, matches);
            if (matches[0] == null && this.GetItems() != null)
            {
                ExprEnumerator<Mid> itemEnum = this.GetItems().Y();
                try
                {
                    while (itemEnum.MoveNext())
                    {
                        Mid item = (Mid)itemEnum.Current;
                        FindInChain(item, name, matches);
                        if (matches[0] != null)
                        {
                            break;
                        }
                    }
                }
                finally
                {
                    if (itemEnum != null)
                    {
                        ((IDisposable)itemEnum).Dispose();
                    }
                }
            }
            if (matches[0] == null && this.GetIndexes() != null)
            {
                ExprEnumerator<JoinNode> indexEnum = this.GetIndexes().Y();
                try
                {
                    while (indexEnum.MoveNext())
                    {
                        JoinNode index = (JoinNode)indexEnum.Current;
                        FindInChain(index.h(), name, matches);
                        if (matches[0] != null)
                        {
                            break;
                        }
                    }
                }
                finally
                {
                    if (indexEnum != null)
                    {
                        ((IDisposable)indexEnum).Dispose();
                    }
                }
            }
            if (matches[0] != null)
            {
                return matches[0];
            }
            return matches[1];
        }
        /// <summary>
        /// Walks from item along GetArguments().h() until it reaches an item without arguments. At
        /// each step, an alias match on the item or its parent stores that item in matches[0] and
        /// ends the walk. A name match on the item is kept only if matches[1] is still empty, while
        /// a name match on the parent overwrites matches[1].
        /// </summary>
        private void FindInChain(Mid item, string name, Mid[] matches)
        {
            while ((item != null))
            {
                if (KeywordValidator.QO(name, item.GetSchemaName()))
                {
                    matches[0] = item;
                    break;
                }
                if (matches[1] == null && KeywordValidator.QO(name, item.GetTableName()))
                {
                    matches[1] = item;
                }
                if (item.GetParent() != null)
                {
                    Mid parent = item.GetParent();
                    if (KeywordValidator.QO(name, parent.GetSchemaName()))
                    {
                        matches[0] = item.GetParent();
                        break;
                    }
                    if (KeywordValidator.QO(name, parent.GetTableName()))
                    {
                        matches[1] = item.GetParent();
                    }
                }
                if (item.HasArguments())
                {
                    item = item.GetArguments().h();
                }
                else
                {
                    item = null;
                }
            }
        }
        public override ExprList<JoinNode> GetIndexes()
        {
            ExprList<JoinNode> result = this.indexes;
            return result;
        }
        public override bool HasSources()
        {
            return ConditionUtil.v(this);
        }
        public override bool IsResolved()
        {
            return ConditionUtil.D(this);
        }
        /// <summary>
        /// Only appends to items; ceg and indexes stay as they were, unlike with SetItems.
        /// </summary>
        public void AddItem(Mid item)
        {
            items.Add(item);
        }
        /// <summary>
        /// The first value becomes the condition as it is, and each later one is joined on with
        /// And. Adding a, b and c gives CaseExpr(CaseExpr(a, And, b), And, c).
        /// </summary>
        public override void AddCondition(ValueExpr value)
        {
            if (condition == null)
            {
                condition = value;
                return;
            }
            condition = new CaseExpr(condition, LogicalOperator.And, value);
        }
        public ExprList<Mid> GetItems()
        {
            ExprList<Mid> result = items;
            return result;
        }
        /// <summary>
        /// After replacing the list, ceg is reset from items.P(0) and cef from its GetTableName, or
        /// both become null for an empty list; indexes is then rebuilt from ceg.
        /// </summary>
        public void SetItems(ExprList<Mid> value)
        {
            items = value;
            if (items.j() > 0)
            {
                ceg = items.P(0);
                cef = ceg != null ? ceg.GetTableName() : null;
            }
            else
            {
                ceg = null;
                cef = null;
            }
            this.indexes.Clear();
            ConditionUtil.eb(this.indexes, ceg);
        }
        /// <summary>
        /// When items is empty the item is added; otherwise it goes to items.m at 0. ceg, cef and
        /// indexes are then refreshed as in SetItems, even for a null item.
        /// </summary>
        public override void SetPrimaryItem(Mid item)
        {
            if (items.j() == 0)
            {
                items.Add(item);
            }
            else
            {
                items.m(0, item);
            }
            ceg = item;
            cef = item != null ? item.GetTableName() : null;
            this.indexes.Clear();
            ConditionUtil.eb(this.indexes, ceg);
        }
        public ValueExpr GetWhere()
        {
            ValueExpr result = this.where;
            return result;
        }
        public override void SetSources(ExprList<ExprNode> value)
        {
            this.sources = value;
        }
        public void SetWhere(ValueExpr value)
        {
            this.where = value;
        }
        /// <summary>
        /// Sets cej, whose qualifiers Accept visits after the items.
        /// </summary>
        public void SetOrderBy(ExprList<ColumnQualifier> value)
        {
            this.cej = value;
        }
        /// <summary>
        /// Sets grouped and filters together, so IsGrouped reports the flag that came with the
        /// current list.
        /// </summary>
        public void SetFilters(ExprList<SqlExpr> value, bool isGrouped)
        {
            this.grouped = isGrouped;
            this.filters = value;
        }
        public override object Clone()
        {
            QueryScope copy = new QueryScope((SqlDialect)null);
            copy.CopyFrom(this);
            return copy;
        }
        /// <summary>
        /// Each expression part is copied through Mk. indexes is not copied: it becomes a new empty
        /// list, or stays null if the source had none, and is refilled from the copied items.P(0)
        /// when items is not empty. ceg, cef and cej are not set here.
        /// </summary>
        protected override void CopyFrom(CommandParameters other)
        {
            base.CopyFrom(other);
            QueryScope source = (QueryScope)other;
            this.sources = source.sources == null ? null : (ExprList<ExprNode>)source.sources.Mk();
            this.where = source.where == null ? null : (ValueExpr)source.where.Mk();
            this.condition = source.condition == null ? null : (ValueExpr)source.condition.Mk();
            this.joins = source.joins == null ? null : (ExprList<OrderItem>)source.joins.Mk();
            this.filters = source.filters == null ? null : (ExprList<SqlExpr>)source.filters.Mk();
            this.items = source.items == null ? null : (ExprList<Mid>)source.items.Mk();
            this.indexes = source.indexes == null ? null : new ExprList<JoinNode>();
            if (this.items != null && this.items.j() > 0)
            {
                ConditionUtil.eb(this.indexes, this.items.P(0));
            }
            this.distinct = source.distinct;
            this.grouped = source.grouped;
        }
    }
}
