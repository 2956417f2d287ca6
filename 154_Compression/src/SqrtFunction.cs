/*
 * Cumulative computation whose resolved value goes through GetSquareRoot, which gives null when
 * that value's Jx() is true.
 */
namespace Compression
{
    class SqrtFunction : CumulativeFunction
    {
        public SqrtFunction(Pqb node, ColumnInfo column, CompositionState state) : base(node, column, state)
        {
        }

        protected override object GetValue(IEntryKey value)
        {
            return GetSquareRoot(value);
        }
    }
}
