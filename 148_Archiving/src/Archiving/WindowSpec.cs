/*
 * Describes an ordering or partitioning operator, delegating most work to a PlanBuilder created on
 * the first ReplaceChild. The constructor copies the order keys, then registers each order key and
 * then each partition expression through CC. ApplyOrdering turns each order key into a direction
 * and a second sign for the builder before the builder applies its own ordering. An optional
 * keyMap ties child nodes to order keys, so ReplaceChild and RemoveRow keep the key list in step
 * with the children.
 */
using System;

namespace Archiving {
    internal sealed class WindowSpec : SortOperatorBase, IPlanNode, IOperatorNode, IQueryOperator, IValue {
        private PlanBuilder builder;
        private bool hasPartition;
        private BufferList<SortKey> orderKeys;
        private KeyedStore<IOperatorNode, SortKey> keyMap;

        /// <summary>
        /// With no parent the label is "ORDER BY" when keys is null and "GROUP" otherwise; with a
        /// parent it is "OVER(ORDER BY)" or "OVER(PARTITION BY)".
        /// </summary>
        public WindowSpec(BufferList<Expression> keys, BufferList<SortKey> orders, IOperatorNode parent) : base(parent == null ? keys == null ? "ORDER BY" : "GROUP" : keys == null ? "OVER(ORDER BY)" : "OVER(PARTITION BY)", parent) {
            // A non-null but empty key list still picks the GROUP or PARTITION BY label yet counts
            // as no partition.
            hasPartition = keys != null && keys.L() > 0;
            
            // orderKeys stays null when there are no orders, which is what HasOrderKeys tests.
            if (orders != null && orders.L() > 0) {
                orderKeys = new BufferList<SortKey>();
                BufferEnumerator<SortKey> items = orders.M();
                using (items as IDisposable) {
                    while (items.MoveNext()) {
                        orderKeys.Add(items.Current);
                    }
                }
            }

            if (this.HasOrderKeys()) {
                BufferEnumerator<SortKey> items = orderKeys.M();
                using (items as IDisposable) {
                    while (items.MoveNext()) {
                        CC(items.Current);
                    }
                }
            }

            if (hasPartition) {
                BufferEnumerator<Expression> exprs = keys.M();
                using (exprs as IDisposable) {
                    while (exprs.MoveNext()) {
                        CC(exprs.Current);
                    }
                }
            }
        }
        
        public BufferList<SortKey> GetOrderKeys() {
            return this.orderKeys;
        }
		
		/// <summary>
		/// Needs the builder, which exists only after the first ReplaceChild.
		/// </summary>
		public override ItemList2<IPlanNode> GetChildren() {
            return builder.GetChildren();
        }

        protected override ColumnMetadata GetOutputColumn(int a, int d) {
            return builder.kC(a, d);
        }

        protected override IValue GetInput(IRow a) {
            return builder.Co(a);
        }
		
		public override void ReplaceChild(IPlanNode a, IPlanNode d) {
            if (builder == null) {
                builder = PlanBuilder.A(hasPartition, Ed(), this, null, null);
            }
            builder.ReplaceChild(a, d);
			// When the old child is mapped to an order key, that key is re-stored under the new
			// child through keyMap.b and keyMap.e.
			if (a != null && keyMap != null && keyMap.ContainsKey(a)) {				
				SortKey expr = keyMap.e(a);
				keyMap.b(a);
				keyMap.e(d, expr);
			}
        }

        public override void ApplyOrdering(QueryContext a) {
            if (HasOrderKeys()) {
                int[] dirs = new int[orderKeys.L()];
                int[] outs = new int[orderKeys.L()];
                int i = 0;
                BufferEnumerator<SortKey> items = orderKeys.M();
                using (items as IDisposable) {
                    while (items.MoveNext()) {
                        SortKey ord = items.Current;
                        // Example: a DESC key with X() true gives direction -1 and second value 1
                        // * -1 = -1; an ascending key with X() false gives 1 and -1 * 1 = -1.
                        dirs[i] = ord.n().Equals(SliceMode.DESC) ? -1 : 1;
                        outs[i] = ord.X() ? 1 : -1;
                        outs[i] *= dirs[i];
                        i++;
                    }
                }
				
				builder.e(dirs, outs);
            }
			
            builder.ApplyOrdering(a);
        }

        public override IValue GetInputRow(IRow a) {
            return builder.j(a);
		}

        public override bool IsComplete() {
            return builder.IsComplete();
        }
		
		public override bool HasPartition() {
            // Also true when EW() is non-null and reports a partition.
            return EW() != null && EW().HasPartition() || hasPartition;
        }
		
		public override bool HasOrderKeys() {
            return this.orderKeys != null;
        }
		
		public override bool HasDuplicates() {
            return EW() != null && EW().HasDuplicates() || builder != null && builder.HasDuplicates();
        }

        public override bool IsSorted() {
            return EW() != null && EW().IsSorted() || builder != null && builder.IsSorted();
        }

        public override void Configure(IKeyMappable a) {
            if (builder != null) {
                builder.JN(a);
            }
        } 
		
		public override String GetLabel() {
            return null;
        }

        public override String GetAlias() {
            return null;
        }

        public override int GetLowestCost() {
            return Int32.MaxValue;
        }

        public override int GetRowEstimate() {
            return Int32.MaxValue;
        }
		
		/// <summary>
		/// For each builder item, walks from a along EW() links; the first item identical to a node
		/// on that walk moves to the front of the builder list. The last node, whose EW() is null,
		/// is never compared.
		/// </summary>
		internal void RemoveFromChain(IPlanNode a) {
			if (this.builder == null) return;
			
			for (int i = 0; i < this.builder.GetLength(); i++) {     
				IValue c = this.builder.GetItem(i);
				IOperatorNode o = a;
				while (o.EW() != null) {
					if (object.ReferenceEquals(c, o)) {
						IValue p = builder.GetItem(i);
						this.builder.RemoveAt(i);
						this.builder.InsertItem(0, p);
						return;
					}
					o = o.EW();
				}
			}
        }
		
		public override IOperatorNode[] GetNodeArray() {
			return this.builder.GetNodeArray();
		}

        public void RemoveRow(IPlanNode a) {
            if (HasOrderKeys() && keyMap != null) {
				// Only a child mapped to an order key is removed; anything else is ignored.
				if (!keyMap.ContainsKey(a)) return;
				
				SortKey o = keyMap.e(a);
				builder.Remove(a);
				orderKeys.Remove(o);
				// Removing the last key sets orderKeys back to null, so HasOrderKeys turns false.
				if (orderKeys.L() == 0) orderKeys = null;
				base.n(o);
			}
        }

        /// <summary>
        /// The given store itself is kept, so ReplaceChild's updates apply to the caller's store.
        /// </summary>
        public void SetKeyMap(KeyedStore<IOperatorNode, SortKey> at) {
            keyMap = at;
        }
    }
}
