/*
 * A plan node whose kind is fixed at construction from two child plans. A forced merge is DUA.
 * Otherwise, DUA in either child wins, becoming DUI when an external table was seen, and any other
 * pair takes the right child's kind. When the result is DUI, both children's key values are
 * gathered per column into this node's store. Source and objects are null, and properties start
 * empty.
 */
namespace Archiving {
    internal sealed class MergedPlanNode : IPlanTree {
		private KeyedStore<object, object> properties = new KeyedStore<object, object>();
        private KeyedStore<ColumnKey, ItemList2<object>> keyValues = new KeyedStore<ColumnKey, ItemList2<object>>();
        private bool hasExternal = false;
		private bool forced = false;
		private PlanKind kind = PlanKind.LUA;
		
        internal MergedPlanNode(IPlanTree a, IPlanTree c, bool d, bool e) {
            hasExternal = d;
			forced = e;
			ResolveKind(a, c);
		}

        private void ResolveKind(IPlanTree a, IPlanTree c) {
			if (forced) {
				kind = PlanKind.DUA;
			} else {
				PlanKind d = a.GetKind();
				PlanKind e = c.GetKind();
				kind = e;
				if (d == PlanKind.DUA || e == PlanKind.DUA) {
					// Example: left DUA, right LUA gives DUI with an external table and DUA
					// without one.
					kind = hasExternal ? PlanKind.DUI : PlanKind.DUA;
				} else {
					if (e == PlanKind.LUA && d == PlanKind.DUI) {
						if (keyValues.e() == 0) kind = PlanKind.LUA;
					}
				}
				
				if (kind == PlanKind.DUI) {
					KeyedStore<ColumnKey, ItemList2<object>> s = a.GetKeyValues();
					KeyedStore<ColumnKey, ItemList2<object>> u = c.GetKeyValues();
					MergeKeyValues(s);
					MergeKeyValues(u);
				}
			}
		}
		
        private void MergeKeyValues(KeyedStore<ColumnKey, ItemList2<object>> a) {
            // A child without key values contributes nothing.
            if (a == null) return;
            foreach (ColumnKey e in a.c()) {
                // A column already present keeps its list, and the child's values are appended to
                // it, so the left child's values come before the right child's.
                ItemList2<object> c = keyValues.ContainsKey(e) ? keyValues.e(e) : null;
                if (c == null) c = new ItemList2<object>();
                ItemList2<object> d = a.e(e);
                if (d != null) {
                    foreach (object f in d) {
                        c.Add(f);
                    }
                }
                keyValues.e(e, c);
            }
        }
		        
        public PlanKind GetKind() {
			return kind;
		}

        public PlanOwner GetSource() {
            return null;
        }

        public ItemList2<object> GetObjects() {
            return null;
        }

        public KeyedStore<ColumnKey, ItemList2<object>> GetKeyValues() {
            return keyValues;
        }
		
        public KeyedStore<object, object> GetProperties() {
            return properties;
        }
    }
}
