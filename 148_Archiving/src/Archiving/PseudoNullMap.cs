/*
 * A sorted map that accepts null as a key by swapping in one shared sentinel key in PutIfAbsent
 * and GetValueOrNull. PutIfAbsent never overwrites an existing entry. RemoveAll with a null list
 * clears the whole map.
 */
namespace Archiving {
    internal class PseudoNullMap : SortedMap<MapKey, MappedValue>, IKeyMappable, IOrderedMap<MapKey, MappedValue> {
        public PseudoNullMap(QueryContext a) : base(a) {
		}

        public void PutIfAbsent(MapKey a, MappedValue c) {
            if (a == null) {
                a = PseudoNullMap.pseudoNullKey;
            }
            if (!ContainsKey(a)) Add(a, c);
        }

        public MappedValue GetValueOrNull(MapKey a) {
            if (a == null) {
                a = PseudoNullMap.pseudoNullKey;
            }
            return !ContainsKey(a) ? null : xk(a);
        }

        public void RemoveAll(ItemList2<MapKey> a) {
            if (a == null) {
                Clear();
                return;
            }

            foreach (MapKey c in a) {
                // Keys are passed to Remove as given; a null here is not swapped for the sentinel.
                Remove(c);
            }
        }
		
		public bool IsEmpty() {
			return Count == 0;
		}
		
		private static NullKeyBase pseudoNullKey = new PseudoNullKey();
        
        private sealed class PseudoNullKey : NullKeyBase {
            public PseudoNullKey() : base("pseudonull", (IOperatorNode)null) {				
			}
			
			/// <summary>
			/// Every sentinel instance hashes to 0.
			/// </summary>
			public override int GetHashCode() {
				int code = 0;
				return code;
			}
        }
    }
}
