/*
 * Performs the same cumulative computation, but ResolveValue shifts by one less than i(). For
 * example, an i() of 5 gives an offset of 4.
 */
namespace Compression
{
    class PrecedingFunction : CumulativeFunction
    {
        public PrecedingFunction(Pqb node, ColumnInfo column, CompositionState state) : base(node, column, state)
        {
        }

        protected override long GetOffset(ValueBase accumulator)
        {
            long offset = accumulator.i() - 1;

            return offset;
        }
    }
}
