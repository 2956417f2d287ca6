/*
 * Keeps a column definition and a column schema supplied together at construction and hands each
 * one back through the pair-source accessors. Neither value is checked, so either may be null.
 */
namespace QueryEngine
{
    internal class PairHolder : IPairSource
    {
        private ColumnDefinition first;
        private ColumnSchema second;

        public PairHolder(ColumnDefinition a, ColumnSchema c)
        {
            first = a;
            second = c;
        }

        public ColumnDefinition GetFirstPair()
        {
            ColumnDefinition a = first;
            return a;
        }

        public ColumnSchema GetSecondPair()
        {
            ColumnSchema a = second;
            return a;
        }
    }

}
