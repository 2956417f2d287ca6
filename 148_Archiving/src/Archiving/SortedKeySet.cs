/*
 * Ordered set of IValue keys built on a sorted map, with one shared marker as every value. The set
 * is itself an IValue, so a filter can return it as its result. For data type 16, non-null keys
 * are replaced by their text form from the context formatter before lookup and insert, so values
 * with the same text collapse into one key. KeyComparer sets the order and places null keys first.
 */
namespace Archiving {
    using System.Collections.Generic;
    
    
    internal class SortedKeySet : SortedMapBase<IValue, object>, IValue {
        
        private int dataType;
        
        private QueryContext context;
        
        private static object Marker = new object();

        public SortedKeySet(int dataType, QueryContext context) : 
                base(new SortedKeySet.KeyComparer(context)) {
            this.dataType = dataType;
            this.context = context;
        }
        
        public virtual bool ContainsKeyNormalized(IValue key) {
            bool found;
            if(((this.dataType == 16) 
                        && (!key.IsNull()))) {
                key = new ConstantValue(this.context.Ya(false).BC(key.GetRawValue()));
            }
            found = this.ContainsKey(key);
            return found;
        }
        
        /// <summary>
        /// Returns false for a key already present after normalization and leaves the set
        /// unchanged. The same normalization is applied to the key that gets stored.
        /// </summary>
        public bool TryAdd(IValue key) {
            if(this.ContainsKeyNormalized(key)) {
                return false;
            }
            if(((this.dataType == 16) 
                        && (!key.IsNull()))) {
                key = new ConstantValue(this.context.Ya(false).BC(key.GetRawValue()));
            }
            this.RS(key, SortedKeySet.Marker);
            return true;
        }
        
        public object GetRawValue() {
            object value = null;
            return value;
        }
        
        public void SetRawValue(object value) {
        }
        
        public void ResetRawValue(object value) {
        }
        
        /// <summary>
        /// An empty set counts as null, so callers can treat "no keys" like a null value.
        /// </summary>
        public bool IsNull() {
            bool empty = (this.Cl() == 0);
            return empty;
        }
        
        public int CompareKeys(IValue other, QueryContext queryContext) {
            int result = 0;
            return result;
        }
        
        public int GetSortOrder() {
            int sortOrder = ValueMath.zc.p.V();
            return sortOrder;
        }
        
        public int GetNullSentinel() {
            int sentinel = -99;
            return sentinel;
        }
        
        public sealed class KeyComparer : System.Collections.Generic.IComparer<IValue> {
            
            private QueryContext context;
            
            public KeyComparer(QueryContext context) {
                this.context = context;
            }
            
            /// <summary>
            /// Null keys sort before all others and equal each other, so the set holds at most one
            /// null key. Non-null keys are ordered by the left key's CompareKeys.
            /// </summary>
            public int Compare(IValue left, IValue right) {
                int result;
				
                if(left.IsNull()) {
					result = right.IsNull() ? 0 : -int.MaxValue;
                }
                else {
					result = right.IsNull() ? int.MaxValue : left.CompareKeys(right, this.context);
                }
                return result;
            }
        }
    }
}
