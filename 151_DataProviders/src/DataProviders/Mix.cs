/*
 * Combines two QueryNodes, kept as first and second, with a JoinFlag mode and its own OrderItem
 * list. FindByName, GetSources, GetPrimaryItem, GetIndexes and SetSources all go to first. second
 * is reached only through GetOuter, Accept and cloning. When first comes in through the
 * constructor, or second through SetInner, the Literals enumerated from that node's W() are added
 * to ceh. Clone creates an empty Mix, then copies both nodes through Clone and the list through
 * Mk.
 */
using System;
namespace DataProviders
{
	internal class Mix : QueryNode
    {
        private JoinFlag mode;
        private QueryNode first;
        private QueryNode second;
        public void SetMode(JoinFlag value)
        {
            this.mode = value;
        }
        public JoinFlag GetMode()
        {
            JoinFlag result = this.mode;
            return result;
        }
        /// <summary>
        /// Sets second, the node GetOuter returns, and adds its Literals from W() to ceh. Literals
        /// from an earlier second are not removed, so calling this twice keeps both sets.
        /// </summary>
        public void SetInner(QueryNode node)
        {
            this.second = node;
            // Both casts need a CommandParameters; any other node type throws InvalidCastException
            // here.
            if (this.second != null && ((CommandParameters)this.second).W() != null)
            {
                ExprEnumerator<Literal> parameterEnum = ((CommandParameters)this.second).W().Y();
                try
                {
                    while (parameterEnum.MoveNext())
                    {
                        Literal parameter = (Literal)parameterEnum.Current;
                        this.ceh.Add(parameter);
                    }
                }
                finally
                {
                    if (parameterEnum != null)
                    {
                        ((IDisposable)parameterEnum).Dispose();
                    }
                }
            }
        }
        /// <summary>
        /// Returns first, the node the constructor received and that the lookups below delegate to.
        /// </summary>
        public QueryNode GetInner()
        {
            QueryNode result = this.first;
            return result;
        }
        public QueryNode GetOuter()
        {
            QueryNode result = this.second;
            return result;
        }
        /// <summary>
        /// A null first skips parameter collection, which lets Clone call new Mix(null, null)
        /// before CopyFrom. The OrderItem list starts empty.
        /// </summary>
        public Mix(QueryNode first, SqlDialect dialect) : base(dialect)
        {
            this.orderItems = new ExprList<OrderItem>();
            this.first = first;
            if (this.first != null && ((CommandParameters)this.first).W() != null)
            {
                ExprEnumerator<Literal> parameterEnum = ((CommandParameters)this.first).W().Y();
                try
                {
                    while (parameterEnum.MoveNext())
                    {
                        Literal parameter = (Literal)parameterEnum.Current;
                        this.ceh.Add(parameter);
                    }
                }
                finally
                {
                    if (parameterEnum != null)
                    {
                        ((IDisposable)parameterEnum).Dispose();
                    }
                }
            }
        }
        private ExprList<OrderItem> orderItems;
        public override void Accept(IVisitorSink visitor)
        {
            if (this.first != null)
            {
                this.first.Accept(visitor);
            }
            if (this.second != null)
            {
                this.second.Accept(visitor);
            }
        }
        /// <summary>
        /// Searches first only, so names known only to second are not found here.
        /// </summary>
        public override Mid FindByName(string name)
        {
            Mid result = this.first.FindByName(name);
            return result;
        }
        public override ExprList<JoinNode> GetIndexes()
        {
            ExprList<JoinNode> result = this.GetInner().GetIndexes();
            return result;
        }
        public override ExprList<ExprNode> GetSources()
        {
            ExprList<ExprNode> result = this.first.GetSources();
            return result;
        }
        public override Mid GetPrimaryItem()
        {
            Mid result = this.first.GetPrimaryItem();
            return result;
        }
        public override void SetSources(ExprList<ExprNode> value)
        {
            this.GetInner().SetSources(value);
        }
        /// <summary>
        /// Stores the list on this Mix itself, whereas SetSources passes its value on to first.
        /// </summary>
        public override void SetJoins(ExprList<OrderItem> value)
        {
            this.orderItems = value;
        }
        /// <summary>
        /// Never returns null. After SetJoins(null), or on a clone of a Mix whose list was null, a
        /// new empty list is returned each time and changes made to it are not kept.
        /// </summary>
        public override ExprList<OrderItem> GetJoins()
        {
            ExprList<OrderItem> result;
            if (this.orderItems == null)
            {
                result = new ExprList<OrderItem>();
            }
            else
            {
                result = this.orderItems;
            }
            return result;
        }
        public override object Clone()
        {
            Mix copy = new Mix(null, null);
            copy.CopyFrom(this);
            return copy;
        }
        /// <summary>
        /// base.CopyFrom runs first. Then orderItems is copied through Mk, both nodes through
        /// Clone, and mode by value; ceh is not rebuilt from the copied nodes here.
        /// </summary>
        protected override void CopyFrom(CommandParameters other)
        {
            base.CopyFrom(other);
            Mix source = (Mix)other;
            this.orderItems = source.orderItems == null ? null : (ExprList<OrderItem>)source.orderItems.Mk();
            this.mode = source.mode;
            this.first = source.first == null ? null : (QueryNode)source.first.Clone();
            this.second = source.second == null ? null : (QueryNode)source.second.Clone();
        }
    }
}
