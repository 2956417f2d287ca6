/*
 * An ordered map keyed by elements that is also an element itself, used as a set. AddIfMissing
 * puts a shared marker as the value only when HasEntry finds no match. KeyComparer orders the
 * keys, placing empty elements before non-empty ones and otherwise using CompareTo with the shared
 * compilation context. In mode 16, HasEntry converts non-empty elements through the context's
 * matcher before the lookup.
 */
namespace DataProvider
{
    using System.Collections.Generic;

    class OrderedCacheNode : OrderedMap<IElement, object>, IElement
    {
        private int mode;

        private ICompilationContext context;

        public OrderedCacheNode(int mode, ICompilationContext context)
            : base(new OrderedCacheNode.KeyComparer(context))
        {
            this.mode = mode;
            this.context = context;
        }

        public virtual bool HasEntry(IElement element)
        {
            bool found;
            // Only mode 16 with a non-empty element is converted. Any other mode, or an empty
            // element, is looked up unchanged.
            bool keepAsIs = this.mode != 16 || element.IsEmpty();
            if (!keepAsIs)
            {
                element = new ValueHolder2(context.GetMatcher(false).Qe(element.GetValue()));
            }
            found = ContainsKey(element);
            return found;
        }

        private static object Marker = new object();

        public void AddIfMissing(IElement element)
        {
            bool found = HasEntry(element);
            if (!found)
            {
                // Every key gets the same marker object as its value, and the element is stored as
                // passed in.
                Put22(element, Marker);
            }
        }

        public object GetValue()
        {
            object value = null;
            return value;
        }

        public void SetValue(object value)
        {
        }

        public void SetData(object data)
        {
        }

        public bool IsEmpty()
        {
            bool empty = d() == 0;
            return empty;
        }

        public int CompareTo(IElement other, ICompilationContext compilationContext)
        {
            // Always 0, so this node compares equal to any element.
            int result = 0;
            return result;
        }

        public int GetHash()
        {
            int hash = BoundFactory.DefaultSettings.n.s();
            return hash;
        }

        public int GetDepth()
        {
            int depth = -99;
            return depth;
        }

        public sealed class KeyComparer : IComparer<IElement>
        {
            private ICompilationContext context;

            public KeyComparer(ICompilationContext context)
            {
                this.context = context;
            }

            public int Compare(IElement left, IElement right)
            {
                // Two empty elements compare equal. An empty left gives -2147483647 and an empty
                // right gives int.MaxValue, which are exact negations of each other, so empty keys
                // sort first.
                int result = left.IsEmpty() ? right.IsEmpty() ? 0 : -2147483647 : right.IsEmpty() ? int.MaxValue : left.CompareTo(right, context);
                return result;
            }
        }
    }
}
