/*
 * An expression node for ORDER BY, GROUP and OVER clauses that combines partition and ordering
 * expressions into one ExprListNode, created on the first Link call. The constructor copies the
 * order items and assigns them before the partition expressions, and IsStatic reports whether any
 * order items remain. Prepare turns each order item into a direction and a null-order weight for
 * the list. Evaluation, metadata and subtree requests are forwarded to that list. orderMap,
 * supplied by SetMapping, ties expressions to their order items so that Link and RemoveRow keep
 * the two in step.
 */
namespace DataProvider {
    using System;

    internal sealed class WindowOperator
     : NamedExpressionBase
     , IBaseNode
     , IExpression
     , IMatchable
     , IElement
     {
        /// <summary>
        /// Null until Link runs; most forwarding methods read it directly.
        /// </summary>
        private ExprListNode
        expressions;

        /// <summary>
        /// True only for a non-empty partition list; it is passed to ExprListNode.Create and makes
        /// IsNullable true.
        /// </summary>
        private bool partitioned;

        /// <summary>
        /// This operator's own copy of the ORDER BY items, null when there are none; RemoveRow may
        /// shrink it back to null.
        /// </summary>
        private ItemList2<AliasedExpression>
        orderItems;

        private ConnectionProperties<IExpression, AliasedExpression>
        orderMap;
        /// <summary>
        /// The name is chosen from the parent and partition list: no parent with partitions gives
        /// "GROUP", and a parent without partitions gives "OVER(ORDER BY)". An empty but non-null
        /// partition list still picks the partition name, while partitioned stays false.
        /// </summary>
        public WindowOperator(ItemList2<Expression> partitionBy, ItemList2<AliasedExpression> orderBy, IExpression parent) : base(parent == null ? ((partitionBy == null) ? "ORDER BY" : "GROUP") : ((partitionBy == null) ? "OVER(ORDER BY)" : "OVER(PARTITION BY)"), parent)
        {
            this.partitioned = partitionBy != null && partitionBy.GetCount() > 0;
            // An empty orderBy is treated like null, which leaves IsStatic false.
            if (orderBy != null && orderBy.GetCount() > 0)
            {
                this.orderItems = new ItemList2<AliasedExpression>();
                ItemListEnumerator<AliasedExpression> source = orderBy.GetEnumerator();
                try
                {
                    while (source.MoveNext())
                    {
                        AliasedExpression item = source.get_Current();
                        this.orderItems.Add(item);
                    }
                }
                finally
                {
                    if (source != null)
                    {
                        ((IDisposable)source).Dispose();
                    }
                }
            }
            // Order items are assigned before partition expressions, which fixes the order of the
            // Assign calls.
            if (this.IsStatic())
            {
                ItemListEnumerator<AliasedExpression> ordered = this.orderItems.GetEnumerator();
                try
                {
                    while (ordered.MoveNext())
                    {
                        AliasedExpression item = ordered.get_Current();
                        this.Assign(item);
                    }
                }
                finally
                {
                    if (ordered != null)
                    {
                        ((IDisposable)ordered).Dispose();
                    }
                }
            }
            if (this.partitioned)
            {
                ItemListEnumerator<Expression> partitions = partitionBy.GetEnumerator();
                try
                {
                    while (partitions.MoveNext())
                    {
                        Expression item = partitions.get_Current();
                        this.Assign(item);
                    }
                }
                finally
                {
                    if (partitions != null)
                    {
                        ((IDisposable)partitions).Dispose();
                    }
                }
            }
        }

        public ItemList2<AliasedExpression> GetOrderItems()
        {
            ItemList2<AliasedExpression> result = this.orderItems;
            return result;
        }

        public override RecordList2<IBaseNode> GetSubtree()
        {
            RecordList2<IBaseNode> result = this.expressions.GetSubtree();
            return result;
        }

        protected override ConnectionSettings5 CreateColumnInfo(int index, int type)
        {
            ConnectionSettings5 settings = this.expressions.GetRange(index, type);
            return settings;
        }

        protected override IElement ComputeValue(IChildCollection row)
        {
            IElement value = this.expressions.Wrap(row);
            return value;
        }

        public override void Link(IBaseNode oldNode, IBaseNode newNode)
        {
            if (this.expressions == null)
            {
                // Created lazily with the operator's own text and this as parent; every Link call
                // is forwarded to it afterwards.
                this.expressions = ExprListNode.Create(this.partitioned, this.GetText(), this, null, null);
            }
            this.expressions.Link(oldNode, newNode);
            // Re-keys the order item from the replaced expression to its replacement, so RemoveRow
            // can still find it.
            if (oldNode != null && this.orderMap != null && this.orderMap.ContainsKey(oldNode))
            {
                AliasedExpression item = this.orderMap.j(oldNode);
                this.orderMap.F((IExpression)oldNode);
                this.orderMap.I(newNode, item);
            }
        }

        public override void Prepare(ICompilationContext context)
        {
            if (this.IsStatic())
            {
                int[] directions = new int[this.orderItems.GetCount()];
                int[] nullOrder = new int[this.orderItems.GetCount()];
                int position = 0;
                ItemListEnumerator<AliasedExpression> items = this.orderItems.GetEnumerator();
                try
                {
                    while (items.MoveNext())
                    {
                        AliasedExpression item = items.get_Current();
                        // Example: a descending item with an alias gets direction -1 and null
                        // order 1 × -1 = -1, and an ascending item without one gets 1 and -1. Both
                        // arrays follow the orderItems order.
                        directions[position] = item.GetAlias().Equals(Direction.Descending) ? -1 : 1;
                        nullOrder[position] = item.HasAlias() ? 1 : -1;
                        nullOrder[position] *= directions[position];
                        position++;
                    }
                }
                finally
                {
                    if (items != null)
                    {
                        ((IDisposable)items).Dispose();
                    }
                }
                // The weights are set before the list is prepared.
                this.expressions.SetWeights(directions, nullOrder);
            }
            this.expressions.Prepare(context);
        }

        public override IElement Unwrap(IChildCollection row)
        {
            IElement value = this.expressions.TransformChildren(row);
            return value;
        }

        public override bool IsLiteral()
        {
            bool result = this.expressions.IsLiteral();
            return result;
        }

        public override bool IsNullable()
        {
            // True when partitioned or when the parent expression is nullable.
            bool result = this.GetParentExpression() != null && this.GetParentExpression().IsNullable() || this.partitioned;
            return result;
        }

        public override bool IsStatic()
        {
            bool result = this.orderItems != null;
            return result;
        }

        public override bool IsAbstract()
        {
            bool result = this.GetParentExpression() != null && this.GetParentExpression().IsAbstract() || this.expressions != null && this.expressions.IsAbstract();
            return result;
        }

        public override bool IsSealedExpression()
        {
            bool result = this.GetParentExpression() != null && this.GetParentExpression().IsSealedExpression() || this.expressions != null && this.expressions.IsSealedExpression();
            return result;
        }

        /// <summary>
        /// Restricts the expression list to the given map; before Link has created the list,
        /// nothing happens.
        /// </summary>
        public override void Bind(IBucketMap map)
        {
            if (this.expressions != null)
            {
                this.expressions.Restrict(map);
            }
        }

        public override String
        GetLabel()
        {
            String result = null;
            return result;
        }

        public override String
        GetKind()
        {
            String result = null;
            return result;
        }

        public override int GetArity()
        {
            int result = int.MaxValue;
            return result;
        }

        public override int GetPriority()
        {
            int result = int.MaxValue;
            return result;
        }

        /// <summary>
        /// Finds the first list entry that is the node or one of its ancestors and moves it to
        /// index 0; the other entries keep their relative order.
        /// </summary>
        internal void MoveToFront(IBaseNode node)
        {
            if (this.expressions == null)
            {
                return;
            }
            for (int index = 0; index < this.expressions.Length(); index++)
            {
                IElement item = this.expressions.GetAt(index);
                IExpression current = node;
                // The walk stops at an expression without a parent, which is therefore never
                // compared; a node with no parent matches nothing.
                while (current.GetParentExpression() != null)
                {
                    if (item == current)
                    {
                        IElement moved = this.expressions.GetAt(index);
                        this.expressions.RemoveAt(index);
                        this.expressions.InsertAt(0, moved);
                        return;
                    }
                    current = current.GetParentExpression();
                }
            }
        }

        public override IExpression[] GetArguments()
        {
            IExpression[] result = this.expressions.GetArguments();
            return result;
        }

        public void RemoveRow(IBaseNode node)
        {
            // Does nothing unless order items exist and a mapping has been set, and also when the
            // node is not mapped.
            if (!this.IsStatic() || this.orderMap == null)
            {
                return;
            }
            if (!this.orderMap.ContainsKey(node))
            {
                return;
            }
            AliasedExpression item = this.orderMap.j(node);
            this.expressions.Remove(node);
            this.orderItems.Remove(item);
            // Removing the last order item sets orderItems to null, so IsStatic turns false and
            // Prepare skips weighting.
            if (this.orderItems.GetCount() == 0)
            {
                this.orderItems = null;
            }
            // The order item is detached from the base only after both lists are updated.
            base.Detach(item);
        }

        public void SetMapping(ConnectionProperties<IExpression, AliasedExpression>
         mapping)
        {
            this.orderMap = mapping;
        }
    }
}
