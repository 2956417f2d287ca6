/*
 * Models an ordering or partitioning clause node: a plain ORDER BY or GROUP when there is no
 * owner, or an OVER clause inside an owner. The constructor copies the sort keys and registers
 * them, then the partition expressions, as operands. The PartitionKeyList behind most partition
 * calls is created lazily in RelinkPartition, so that method must run before binding, evaluation
 * or child access. A key map from parent nodes to sort keys lets RemoveKey drop an order key by
 * node, and relinking moves its entries to the new node.
 */
using System;
using System.Collections.Generic;



namespace ConnectionProperties
{
    internal sealed class WindowPartition : PartitionBase, IChildNode, IParent, ValueFlags, IValueNode
	{
        private PartitionKeyList keys;
        private bool hasPartition;
        private ColumnCollection<SortKey> orderKeys;
        private ConnectionProperties2<IParent, SortKey> keyMap;


        /// <summary>
        /// Label choice: with no owner, a null partitionBy gives "ORDER BY" and any other gives
        /// "GROUP". With an owner, they give "OVER(ORDER BY)" and "OVER(PARTITION BY)". An empty
        /// partitionBy still picks the partition label, while hasPartition stays false.
        /// </summary>
        public WindowPartition(ColumnCollection<IParameterValue> partitionBy, ColumnCollection<SortKey> orderBy, IParent owner) : base((owner == null ? (partitionBy == null ? "ORDER BY" : "GROUP") : (partitionBy == null ? "OVER(ORDER BY)" : "OVER(PARTITION BY)")), owner)
        {
            hasPartition = partitionBy != null && partitionBy.Size() > 0;
            if (orderBy != null && orderBy.Size() > 0)
            {
                // The keys are copied into a list this node owns, so RemoveKey never changes the
                // caller's collection. An empty or null orderBy leaves orderKeys null, which is
                // what HasOrderKeys tests.
                orderKeys = new ColumnCollection<SortKey>();
                foreach (SortKey key in orderBy.Items()) { orderKeys.Add(key); }
            }

            if (HasOrderKeys()) { foreach (SortKey key in orderKeys.Items()) { AddOperand(key); } }
            if (hasPartition) { foreach (IParameterValue expression in partitionBy.Items()) { AddOperand(expression); } }
        }


        public ColumnCollection<SortKey> GetOrderKeys()
        {
            return orderKeys;
        }


        public override ElementList<IChildNode> GetPartitionChildren()
        {
            return keys.GetChildren();
        }

        protected override ColumnInfo GetPartitionResult(int index, int type) {
            return keys.GetOrCreateResult(index, type);
        }

        
        protected override IValueNode NextPartitionValue(IRowValue row)
        {
            return keys.Next(row);
        }

        
        public override void RelinkPartition(IChildNode oldNode, IChildNode newNode)
        {
            if (keys == null) {
                // The key list is built on first relink, using whether a partition was given and
                // this node as owner.
                keys = PartitionKeyList.Create(hasPartition, GetFactory(), this, null, null);
            }
            keys.Relink(oldNode, newNode);

            // Moves a mapped sort key from the replaced node to its replacement, so later
            // RemoveKey calls find it under the new node.
            if (oldNode != null && keyMap != null && keyMap.ContainsKey(oldNode))
            {
                SortKey key = keyMap.Get(oldNode);
                keyMap.Delete(oldNode);
                keyMap.Put((IParent)newNode, key);
            }
        }


        public override void BindPartition(IBinder binder)
        {
            if (HasOrderKeys())
            {
                int[] directions = new int[orderKeys.Size()], nullOrders = new int[orderKeys.Size()];
                int index = 0;
                foreach (SortKey key in orderKeys.Items())
                {
                    // Each direction is -1 for descending and 1 otherwise. The null order is 1 for
                    // nulls-first and -1 otherwise, then multiplied by the direction. For example,
                    // DESC NULLS FIRST gives -1 and -1; ASC with nulls last gives 1 and -1.
                    directions[index] = key.GetDirection().Equals(SortDirection.Descending) ? -1 : 1;
                    nullOrders[index] = key.IsNullsFirst() ? 1 : -1;
                    nullOrders[index] *= directions[index];
                    index++;
                }
                keys.SetSortOrder(directions, nullOrders);
            }

            keys.Bind(binder);
        }


        public override IValueNode NextPartitionRow(IRowValue row)
        {
            return keys.NextRow(row);
        }


        public override bool HasValues()
        {
            return keys.HasValues();
        }


        public override bool IsOrdered()
        {
            // && binds tighter than ||, so this is true when the parent is ordered or a partition
            // exists. Order keys alone do not make it ordered.
            return base.GetParent() != null && base.GetParent().IsOrdered() || hasPartition;
        }


        public override bool HasOrderKeys()
        {
            return orderKeys != null;
        }


        public override bool IsAggregate()
        {
            // True if an ancestor reports aggregation or the key list contains it; false while the
            // key list is not yet built.
            return base.GetParent() != null && base.GetParent().IsAggregate() || keys != null && keys.IsAggregate();
        }


        public override bool HasWindow()
        {
            return base.GetParent() != null && base.GetParent().HasWindow() || keys != null && keys.HasWindow();
        }


        public override void SetVisitor(INodeMap visitor)
        {
            if (keys != null) { keys.ApplyVisitor(visitor); }
        }


        public override string GetAlias()
        {
            return null;
        }


        public override string GetOwnerName()
        {
            return null;
        }


        public override int GetStart()
        {
            return int.MaxValue;
        }


        public override int GetEnd()
        {
            return int.MaxValue;
        }


        internal void RemoveFromPartition(IChildNode node)
        {
            if (keys == null) { return; }

            // Looks for the first key that is the given node or one of its ancestors that still
            // has a parent. That key is moved to the front of the list and the search stops.
            for (int index = 0; index < keys.Size(); index++) {
                IValueNode key = keys.Get(index);
                for (IParent current = node; current.GetParent() != null ; current = current.GetParent()) {
                    if (key == current)
                    {
                        IValueNode moved = keys.Get(index);
                        keys.RemoveAt(index);
                        keys.Insert(0, moved);
                        return;
                    }
                }
            }
        }


        public override IParent[] GetParents()
        {
            return keys.GetParents();
        }


        /// <summary>
        /// Does nothing unless order keys exist and the node is in the key map. Removing the last
        /// order key sets orderKeys back to null, so HasOrderKeys turns false.
        /// </summary>
        public void RemoveKey(IChildNode node)
        {
            if (!HasOrderKeys()) { return; }
            if (keyMap == null) { return; }

            if (!keyMap.ContainsKey(node)) { return; }

            SortKey key = keyMap.Get(node);
            keys.Remove(node);
            orderKeys.Remove(key);
            if (orderKeys.Size() == 0) { orderKeys = null; }

            RemoveOperand(key);
        }


        public void SetKeyMap(ConnectionProperties2<IParent, SortKey> map)
        {
            keyMap = map;
        }
    }

}
