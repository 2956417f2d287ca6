namespace Compression
{
    class MaxFunction : PqL
    {
        public MaxFunction(Pqb node, ColumnInfo column, CompositionState state) : base(node, column, state)
        {
        }

        /// <summary>
        /// Keeps the smaller value (the input when the accumulator compares greater); an empty
        /// accumulator takes the input.
        /// </summary>
        protected override IEntryKey ApplyMax(ValueBase accumulator, IEntryKey input)
        {
            IEntryKey chosen = accumulator.Jx() ? input :
               accumulator.CC(input, c()) > 0 ?
                    input : accumulator;

            accumulator.WS(chosen.JE());

            return accumulator;
        }

        public override bool RequiresOrdering()
        {
            bool result = true;

            return result;
        }
    }
}
