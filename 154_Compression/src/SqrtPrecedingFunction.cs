/*
 * Preceding variant with the same square-root step: the offset is i() minus one, and the resolved
 * value goes through GetSquareRoot.
 */
namespace Compression
{
    class SqrtPrecedingFunction : PrecedingFunction
    {
        public SqrtPrecedingFunction(Pqb node, ColumnInfo column, CompositionState state) : base(node, column, state)
        {
        }

        protected override object GetValue(IEntryKey value)
        {
            return GetSquareRoot(value);
        }
    }
}
