/*
 * Value built with D(40) that holds a name, a limit and one filter with index 7. Each filter is a
 * separate value built by a private helper: it passes 193 to c, a key with index 0 and the filter
 * text with index 1.
 */
namespace QueryRewriting
{
    internal sealed class FilterSet : EncodedValue
    {
        public FilterSet()
        {
            W(EncodedValue.D(40L));
            c(192);
        }

        public void SetName(string g)
        {
            c(EncodedValue.kc(g), 0);
        }

        public void SetLimit(long g)
        {
            c(EncodedValue.S(g), 1);
        }

        /// <summary>
        /// Both filter setters pass their value with index 7; the class uses no other index for
        /// filters.
        /// </summary>
        public void SetSelectorFilter(string s)
        {
            c(BuildSelectorFilter(s), 7);
        }

        public void SetSessionFilter(string s)
        {
            c(BuildSessionFilter(s), 7);
        }

        private EncodedValue BuildSelectorFilter(string s)
        {
            EncodedValue filter = new EncodedValue();
            filter.c(193);
            filter.c(EncodedValue.kj("selector"), 0);
            EncodedValue selector = EncodedValue.kc(s);
            // Only the selector text gets an extra D value through W; the session filter text is
            // passed without one.
            selector.W(EncodedValue.D(0x468C00000004L));
            filter.c(selector, 1);
            return filter;
        }

        private EncodedValue BuildSessionFilter(string s)
        {
            EncodedValue filter = new EncodedValue();
            filter.c(193);
            filter.c(EncodedValue.kj("com.microsoft:session-filter"), 0);
            filter.c(EncodedValue.kc(s), 1);
            return filter;
        }
    }
}
