/*
 * Sort, grouping or window clause backed by a compound key. The base label depends on whether an
 * owner and a partition list are given. Order items are copied, and both order items and partition
 * nodes are passed to bm during construction. The compound key is created lazily on the first
 * ReplaceOperand, and evaluation, binding and most child queries delegate to it, so those calls
 * need ReplaceOperand to have run first. A key map links partition fields to order items, so
 * replacing or removing a field carries its linked item along.
 */
using System;

namespace QueryRewriting
{
    ///
    /// Ordering, grouping or window partition specification built over a compound key.
    internal sealed class WindowSortSpec : spi, IFieldValue, IFieldSet, IValueHolder, IDataValue
    {
        ///
        /// Flag indicating if partition keys were given
        private bool hasPartition;
        ///
        /// Compound key holding the partition expressions
        private KeyFactory2 keyFactory;
        ///
        /// Sequence lists for overlaid ordering
        private ColumnCollection<OrderItem> orderItems;
        ///
        /// original mapping between primary to secondary sequence
        private LookupTable<IFieldSet,OrderItem> keyMap;

       ///
        /// create an instance of the sort specification
        /// <param name="os">partition list</param>
        /// <param name="osSeq">sequence information for secondary sequence</param>
        /// <param name="element">owner of this condition</param>
        public WindowSortSpec(ColumnCollection<SchemaNode> os, ColumnCollection<OrderItem> osSeq, IFieldSet element) : base( (element == null) ? ( (os == null) ? "ORDER BY" : "GROUP" ) : 
                                                       ( (os == null) ? "OVER(ORDER BY)" : "OVER(PARTITION BY)" ), element )
        {
            // Base label example: no owner and no partition list gives ORDER BY, no owner with a
            // list GROUP, an owner without a list OVER(ORDER BY), and an owner with a list
            // OVER(PARTITION BY). A list whose j() is not positive still picks the partition label
            // but leaves hasPartition false.
            this.hasPartition = (os == null) ? false : os.j() > 0;
            // Order items are copied only when j() is positive. Otherwise orderItems stays null
            // and IV() reports false.
            if( (osSeq != null) && (osSeq.j() > 0) )
            {
                orderItems = new ColumnCollection<OrderItem>();
                foreach(OrderItem item in osSeq)
                {
                    this.orderItems.Add(item);
                }
            }
            // Order items are passed to bm before partition nodes.
            if( IV() )
            {
                foreach(OrderItem item in this.orderItems)
                {
                    bm(item);
                }
            }
            if( hasPartition )
            {
                foreach(SchemaNode node in os)
                {
                    bm(node);
                }
            }
        }

        /// Gets the secondary sequence criteria if any
        public ColumnCollection<OrderItem> GetOrderKeys()
        {
            return this.orderItems;
        }

        // Implementations from IValueHolder and IDataValue delegated
        // to the compound key
        public override ValueList<IFieldValue> GetChildren2()
        {
            return this.keyFactory.GetChildren2();
        }
        protected override ErrorInfo pX(int a, int b)
        {
            return this.keyFactory.pa(a,b);
        }
        protected override IDataValue Jd(IRowList2 a)
        {
            return this.keyFactory.JT(a);
        }
        public override void ReplaceOperand(IFieldValue oldValue, IFieldValue newValue)
        {
            // Created on first use from the partition flag and wf(). Later replacements reuse this
            // key.
            if( this.keyFactory == null )
            {
                bool partitioned = this.hasPartition;
                this.keyFactory = KeyFactory2.r(partitioned, this.wf(), this, null, null);
            }
            keyFactory.ReplaceOperand(oldValue,newValue);
            // translate linked data
            if( (oldValue != null) && (keyMap != null) && keyMap.ContainsKey(oldValue) )
            {
                var linked = keyMap.t(oldValue);
                keyMap.v(oldValue);
                keyMap.j(newValue, linked);
            }
        }
        public override void Bind(IExecutionContext context)
        {
            if( this.IV() )
            {
                // Both arrays are sized by j() of the order items and filled in iteration order.
                int[] directions = new int [this.orderItems.j()];
                int[] nullOrders = new int [this.orderItems.j()];
                int i = 0;
                foreach(OrderItem item in this.orderItems)
                {
                    // Example: a descending item with G() true gives direction -1 and nulls order
                    // 1 * -1 = -1. An ascending item with G() false gives direction 1 and nulls
                    // order -1 * 1 = -1.
                    directions[i] = item.u().Equals(SortDirection.Descending)?-1:1;
                    nullOrders[i] = item.G()?1:-1;
                    nullOrders[i] *=directions[i];     // accommodate ordering direction
                    i++;
                }
                this.keyFactory.r(directions, nullOrders);
            }
            // The key is bound whether or not order items exist.
            keyFactory.Bind(context);
        }
        public override IDataValue Evaluate(IRowList2 a)
        {
            return this.keyFactory.L(a);
        }
        public override bool IsConstant()
        {
            return this.keyFactory.IsConstant();
        }
        public override bool IT()
        {
            // True when wS() is non-null and its IT() is true, or when partition keys were given.
            var result = (this.wS() != null && this.wS().IT() ) || this.hasPartition; 
            return result;
        }
        public override bool IV()
        {
            return this.orderItems != null;
        }
        public override bool IsGrouped()
        {
            // Also checks keyFactory for null, so it is safe to call before the first
            // ReplaceOperand.
            var result = (this.wS() != null && this.wS().IsGrouped() ) || ( this.keyFactory != null && (this.keyFactory.IsGrouped() || false) );
            return result;
        }
        public override bool SupportsBatching()
        {
            var result = this.wS() != null && this.wS().SupportsBatching() || ( this.keyFactory != null && (this.keyFactory.SupportsBatching() || false) );
            return result;
        }
        public override void bc(IRecordCollection records)
        {
            // Without a compound key the record collection is ignored.
            if( this.keyFactory != null )
            {
                this.keyFactory.Jb(records);
            }
        }
        public override string IU()
        {
            string text = null;
            return text;
        }
        public override string GetAlias()
        {
            string alias = null;
            return alias;
        }
        public override int GetUpperBound()
        {
            int bound = Int32.MaxValue;
            return bound;
        }
        public override int GetLowerBound()
        {
            int bound = Int32.MaxValue;
            return bound;
        }
        internal void MoveToFront(IFieldValue v)
        {
            // Does nothing before the compound key exists.
            if( this.keyFactory == null ) return;
            // ensure this element is moved to head position of the compound 
            // partition predicate
            for(int i=0; i<this.keyFactory.lK(); i++)
            {
                IDataValue entry = this.keyFactory.RX(i);
                IFieldSet current = (IFieldSet)v;
                // v and each field reached through wS() are compared by reference with the entry,
                // but the last field, whose wS() is null, is never compared. Only the first match
                // moves: entries [a,b,c] with b matching become [b,a,c].
                while(current.wS() != null)
                {
                    if( Object.ReferenceEquals(entry,current) )
                    {
                        IDataValue moved = this.keyFactory.RX(i);
                        this.keyFactory.RemoveAt(i);
                        this.keyFactory.i(0,moved);
                        return;
                    }
                    current = current.wS();
                }
            }
        }
        public override IFieldSet[] GetChildren( )
        {
            IFieldSet[] children = this.keyFactory.GetChildren();
            return children;
        }
        /// <summary>
        /// Removes a key and its linked sequence entry
        /// </summary>
        /// <param name="v">key to remove</param>
        public void RemoveItem(IFieldValue v)
        {
            // Nothing is removed without order items or a key map.
            if( !IV() || keyMap == null ) return;
            if( keyMap.ContainsKey(v) )
            {
                var linked = keyMap.t(v);
                this.keyFactory.Remove(v);
                this.orderItems.Remove(linked);
                // Removing the last linked item sets orderItems to null, so IV() becomes false.
                if( this.orderItems.j() == 0 ) this.orderItems = null;
                this.E(linked);
            }
        }
        /// <summary>
        /// Record linked sequence keys
        /// </summary>
        /// <param name="v">mapping index</param>
        public void SetKeyMap(LookupTable<IFieldSet,OrderItem> v)
        {
            this.keyMap = v;
        }
        /// <summary>
        /// Fetch a linked element
        /// </summary>
        /// <param name="l">primary sequence</param>
        /// <returns>linked element</returns>
        public OrderItem GetKey(IFieldSet l)
        {
            // Requires SetKeyMap to have been called. Unlinked fields give null.
            OrderItem linked = this.keyMap.ContainsKey(l) ? this.keyMap.t(l) : null;
            return linked;
        }

        /// <summary>
        /// Gets the partition keys 
        /// </summary>
        /// <returns>partition keys</returns>
        public ValueList<IFieldValue> ToItemList()
        {
            // Returns null, not an empty list, when the key is missing or has no entries.
            if( this.keyFactory == null || this.keyFactory.lK() == 0 )
            {
                return null;
            }

            ValueList<IFieldValue> items = new ValueList<IFieldValue>();
            for(int i=0; i < this.keyFactory.lK(); i++)
            {
                IFieldValue item = (IFieldValue)this.keyFactory.RX(i);
                items.Add(item);
            }
            return items;
        }

        /// <summary>
        /// Gets the sequence keys
        /// </summary>
        /// <returns>the keys for secondary sequence separated by ';' characters</returns>
        public String BuildKeyString()
        {
            // Each item contributes its code, '@', its direction, '@', then {nulls_first} or {},
            // and ';'. The whole string is lowercased, so the result can be matched regardless of
            // case.
            if( this.orderItems == null || this.orderItems.G() )
            {
                return "";
            }
            var text = new TextBuilder();
            var code = CodeContext.N();

            foreach (OrderItem item in this.orderItems)
            {
                text.ZT(code.bJ(item.C()));
                text.ZT("@").ZT(item.u());
                text.ZT("@").ZT(item.G()?"{nulls_first}":"{}").ZT(";");
            }
            return text.ToString().ToLower();
        }

        /// <summary>
        /// Gets the partition keys after extract for matching
        /// </summary>
        /// <returns>a string consisting of the partition key names (fully qualified) name
        /// separated by ';' characters
        /// </returns>
        public String GetSignature()
        {
            // Without partition keys the signature is empty. Otherwise each child's wf() is
            // followed by ';', and the result is lowercased.
            if( !hasPartition )
            {
                return "";
            }
            var text = new TextBuilder();
            
            foreach (IFieldSet child in GetChildren2())
            {
                text.ZT(child.wf()).ZT(";");
            }
            return text.ToString().ToLower();
        }

    } // class WindowSortSpec

}
