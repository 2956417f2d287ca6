/*
 * Ignores every input and returns the accumulator exactly as it was given.
 */
namespace Compression
{
    class PassThroughFunction : PqL
    {
        public PassThroughFunction(Pqb node, ColumnInfo column, CompositionState state) : base(node, column, state)
        {
        }

        protected override IEntryKey PassThrough(ValueBase accumulator, IEntryKey input)
        {
            return accumulator;
        }
    }
}
