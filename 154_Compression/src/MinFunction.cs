namespace Compression
{
    class MinFunction : PqL
    {
        public MinFunction(Pqb node, ColumnInfo column, CompositionState state) : base(node, column, state)
        {
        }

        /// <summary>
        /// Keeps the larger value (the input when the accumulator compares less); an empty
        /// accumulator takes the input.
        /// </summary>
        protected override IEntryKey ApplyMin(ValueBase accumulator, IEntryKey input)
        {
            IEntryKey chosen = accumulator.Jx() ? input :
               accumulator.CC(input, c()) < 0 ?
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
