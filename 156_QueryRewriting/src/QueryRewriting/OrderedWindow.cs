using System;
using System.Collections.Generic;

using QueryRewriting;

namespace QueryRewriting
{
    /// <summary>
    /// <p>Represents the ORDER BY, GROUP, OVER(ORDER BY) or OVER(PARTITION BY)
    /// specification for a query.</p>
    /// </summary>

    internal sealed class OrderedWindow : Expression3, ILeafNode, ITreeNode, IValueHolder, IObjectHolder2
    {
        // Columns
        private CriteriaBase criteria;
        // PARTITION BY in over
        private bool hasPartition;
        private ExpressionList<OrderItem> orderItems;
        private PropertyDictionary<ITreeNode, OrderItem> itemMap;

        /// <summary>
        /// The node caption is chosen from whether a parent and partition list exist: no parent
        /// gives ORDER BY or GROUP, a parent gives OVER(ORDER BY) or OVER(PARTITION BY).
        /// </summary>
        public OrderedWindow(ExpressionList<Expression> partitionBy, ExpressionList<OrderItem> orderBy, ITreeNode parent)
            : base(parent == null ? partitionBy == null ? "ORDER BY" : "GROUP" : partitionBy == null ? "OVER(ORDER BY)" : "OVER(PARTITION BY)", parent)
        {
            // Set the variables controlling the behaviour
            hasPartition = partitionBy != null && partitionBy.Size() > 0;
            // Set the initial order by data
            if (orderBy != null && orderBy.Size() > 0)
            {
                // The order items are copied into a new list, so later removals here leave the
                // caller's list as it was.
                orderItems = new ExpressionList<OrderItem>();
                foreach (OrderItem item in orderBy)
                    orderItems.Add(item);
            }
            // Register the order by and partition by expressions
            if (IsDirty())
                foreach (OrderItem item in orderItems)
                    PushValue(item);
            // Order items are pushed before partition expressions, so values are registered in
            // that order.
            if (hasPartition)
                foreach (Expression expression in partitionBy)
                    PushValue(expression);
        }

        /// <summary>
        /// Returns null when no order items were given or all of them were removed.
        /// </summary>
        public ExpressionList<OrderItem> GetOrderKeys()
        {
            return orderItems;
        }

        /// <summary>
        /// <p>Returns the expressions of this object.</p>
        /// </summary>
        /// <returns>A list of expressions corresponding to this object</returns>

        public override ResultList<ILeafNode> GetChildren()
        {
            // Needs criteria, which is created only by the first Swap call; before that, this and
            // the other delegating members fail on a null reference.
            return criteria.GetChildren();
        }

        protected override ColumnInfo3 BuildColumnInfo(int start, int count)
        {
            return criteria.GetRange(start, count);
        }

        protected override IObjectHolder2 Evaluate(IItemList items)
        {
            return criteria.FindItem(items);
        }

        public override void Swap(ILeafNode old, ILeafNode ne)
        {
            // Criteria is created lazily on the first swap, from the partition flag and this
            // node's key.
            if (criteria == null)
                criteria = CriteriaBase.Create(hasPartition, GetKey(), this, null, null);
            criteria.Swap(old, ne);

            // Update the partition by and order by objects if they are changing
            if (old != null && itemMap != null && itemMap.ContainsKey(old))
            {
                OrderItem p = itemMap.Get((ITreeNode)old);
                itemMap.Remove((ITreeNode)old);
                itemMap.Put((ITreeNode)ne, p);
            }
        }

        public override void Enter(IWriterCursor cursor)
        {
            if (IsDirty())
            {
                // Builds one direction and one null-placement value per order item, in list order.
                int[] order = new int[this.orderItems.Size()];
                int[] nulls = new int[this.orderItems.Size()];
                int n = 0;
                foreach (OrderItem el in this.orderItems)
                {
                    // Descending maps to -1 and every other direction to 1.
                    order[n] = el.GetDirection().Equals(SortDirection.Descending) ? -1 : 1;
                    nulls[n] = el.IsNullsFirst() ? 1 : -1; // sense of nulls
                    // The null sense is multiplied by the direction, so nulls-first with DESC
                    // gives 1 * -1 = -1 and nulls-last with DESC gives -1 * -1 = 1.
                    nulls[n] *= order[n]; // change null sense if DESC
                    n++;
                }

                criteria.SetSortOrder(order, nulls);
            }
            criteria.Enter(cursor);
        }

        public override IObjectHolder2 FindOwner(IItemList items)
        {
            return criteria.ResolveOwner(items);
        }

        public override bool IsRoot()
        {
            return criteria.IsRoot();
        }

        public override bool IsVisible()
        {
            // A partition makes this node visible even when its copy is not.
            return (Copy() != null && Copy().IsVisible()) || hasPartition;
        }

        public override bool IsDirty()
        {
            // Dirty means at least one order item is still held; the list is set to null when it
            // empties.
            return orderItems != null;
        }

        public override bool IsLocked()
        {
            return (Copy() != null && Copy().IsLocked()) || (criteria != null && criteria.IsLocked());
        }

        public override bool IsNew()
        {
            return (Copy() != null && Copy().IsNew()) || (criteria != null && criteria.IsNew());
        }

        public override void SetTable(ITableNode table)
        {
            if (criteria != null)
                criteria.AttachTable(table);
        }

        public override string GetLabel()
        {
            return null;
        }

        public override string GetCaption()
        {
            return null;
        }

        /// <summary>
        /// The maximum value keeps this node after any real column when ordinals or widths are
        /// compared.
        /// </summary>
        public override int GetOrdinal() { return int.MaxValue; }

        public override int GetWidth() { return int.MaxValue; }

        /// <summary>
        /// Moves to position 0 the first criteria item equal to the column or to one of its copies;
        /// nothing changes when no item matches.
        /// </summary>
        internal void MoveToFront(ILeafNode column) {
            // Search for the column that is either the column itself or
            // one of its parents, take it out of the list
            // and reinsert it at the start
            if (criteria == null)
                return;
            int i = 0;
            while (i < criteria.Size())
            {
                IObjectHolder2 current = criteria.GetItemAt(i);
                ITreeNode node = column;
                // The walk stops at the first node with no copy, so that last node is never
                // compared itself.
                while (node.Copy() != null)
                {
                    if (current == node)
                    {
                        IObjectHolder2 found = criteria.GetItemAt(i);
                        criteria.RemoveAt(i);
                        criteria.InsertAt(0, found);
                        return;
                    }
                    node = node.Copy();
                }
                i++;
            }
        }

        public override ITreeNode[] GetAncestors()
        {
            return criteria.GetAncestors();
        }

        // Removes the order item that belongs to the given column
        public void RemoveKey(ILeafNode column)
        {
            // Nothing is removed unless order items and a key map are both present.
            if (!IsDirty() || itemMap == null)
                return;
            // If the given item is not in the dictionary there is nothing to remove
            if (!itemMap.ContainsKey(column))
                return;
            // Get the element
            OrderItem item = itemMap.Get((ITreeNode)column);
            // Remove the element from the collections
            criteria.Remove(column);
            // When the last order item goes, the list becomes null, and IsDirty then returns
            // false.
            orderItems.Remove(item);
            // If the order by list is empty then null it
            if (orderItems.Size() == 0)
                orderItems = null;
            // Call the ancestor with the found element
            base.Detach(item);
        }

        public void SetKeyMap(PropertyDictionary<ITreeNode, OrderItem> map)
        {
            itemMap = map;
        }

        public OrderItem GetOrderKey(ITreeNode column)
        {
            // Needs SetKeyMap to have been called first; a missing column gives null.
            return itemMap.ContainsKey(column) ? itemMap.Get(column) : null;
        }

        public ResultList<ILeafNode> ToList()
        {
            // Returns null, not an empty list, when there are no criteria items.
            if (criteria == null || criteria.Size() == 0)
                return null;
            ResultList<ILeafNode> l = new ResultList<ILeafNode>();
            for (int i = 0; i < criteria.Size(); i++)
            {
                ILeafNode leaf = (ILeafNode)criteria.GetItemAt(i);
                l.Add(leaf);
            }
            return l;
        }

        /// <summary>
        /// The key takes the form expression@direction@{nulls_first} or expression@direction@{},
        /// each ended by a semicolon and lowercased so keys compare without regard to case.
        /// </summary>
        public string ToKeyString()
        {
            if (orderItems == null || orderItems.IsEmpty())
                return "";

            TextBuilder s = new TextBuilder();
            Printer printer = Printer.GetDefault();

            foreach (OrderItem item in orderItems)
            {
                s.Append(printer.Print(item.GetExpression()));
                s.Append("@").Append(item.GetDirection());
                s.Append("@").Append(item.IsNullsFirst() ? "{nulls_first}" : "{}").Append(";");
            }

            return s.ToString().ToLower();
        }

        /// <summary>
        /// Gives an empty string when there is no partition; otherwise the lowercased child keys,
        /// each followed by a semicolon.
        /// </summary>
        public string PartitionKeyString()
        {
            if (!hasPartition)
                return "";

            TextBuilder sb = new TextBuilder();
            foreach (ILeafNode leaf in GetChildren())
                sb.Append(leaf.GetKey()).Append(";");

            return sb.ToString().ToLower();
        }
    }
}
