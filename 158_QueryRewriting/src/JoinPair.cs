namespace QueryRewriting
{
    /// <summary>
    /// Pair of tables whose join order is to be inverted.
    /// </summary>
    internal sealed class JoinPair
    {
        private MappingSpec first;
        private MappingSpec second;

        public JoinPair(MappingSpec first, MappingSpec second) { this.first = first; this.second = second; }
        public MappingSpec GetFirst() { return this.first; }
        public MappingSpec GetSecond() { return second; }
    }
}
