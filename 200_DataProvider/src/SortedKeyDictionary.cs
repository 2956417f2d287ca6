/*
 * An ordered map whose key order comes from each key's own CompareOrdered against a compilation
 * context. Keys and Values are also offered as methods.
 */
namespace DataProvider {
    internal class SortedKeyDictionary<TKey, TValue>
     : OrderedMap<TKey, TValue>
     , IMultiMap<TKey, TValue>
     where TKey : IOrderedChildren
     {
        public SortedKeyDictionary(ICompilationContext context) : base(new SortedKeyDictionary<TKey, TValue>.KeyComparer(context))
        {
        }

        public new System.Collections.Generic.ICollection<TKey> Keys()
        {
            System.Collections.Generic.ICollection<TKey> result = base.Keys;
            return result;
        }

        public new System.Collections.Generic.ICollection<TValue> Values()
        {
            System.Collections.Generic.ICollection<TValue> result = base.Values;
            return result;
        }

        public sealed class KeyComparer
         : System.Collections.Generic.IComparer<TKey>
         {
            private ICompilationContext context;
            public KeyComparer(ICompilationContext context)
            {
                this.context = context;
            }

            public int Compare(TKey left, TKey right)
            {
                // Two null keys compare equal, and a null left key sorts before any non-null right
                // key, via -2147483647. A non-null left key always delegates, even when right is
                // null.
                int result = left == null ? (right == null ? 0 : -2147483647) : left.CompareOrdered((IOrderedChildren)right, this.context);
                return result;
            }
        }
    }
}
