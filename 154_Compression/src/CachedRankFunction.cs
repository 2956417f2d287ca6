/*
 * Turns a finished aggregate into its output. When the accumulator is usable, SharedState.X
 * combines it with the offset from GetOffset, and GetValue reads the result back into the
 * accumulator. Subclasses change only those two hooks.
 */
namespace Compression
{
    class CachedRankFunction : CastAggregate
    {
        public CachedRankFunction(Pqb node, ColumnInfo column, CompositionState state) : base(node, column, state)
        {
        }

        protected override IEntryKey ResolveValue(ValueBase accumulator)
        {
            // A null accumulator, or one whose Jx() is true, is returned untouched, and no offset
            // is taken.
            if (accumulator == null || accumulator.Jx())
            {
                return accumulator;
            }

            IEntryKey shifted = SharedState.X(accumulator, GetOffset(accumulator));

            accumulator.WS(GetValue(shifted));

            return accumulator;
        }

        public override int GetFunctionCode()
        {
            if (cachedCode != -99)
            {
                return cachedCode;
            }

            int type = base.GetFunctionCode();

            cachedCode = type == 7 ? 7 : 8;

            return cachedCode;
        }

        protected virtual long GetOffset(ValueBase accumulator)
        {
            long offset = accumulator.i();

            return offset;
        }

        protected virtual object GetValue(IEntryKey value)
        {
            return value.JE();
        }

        /// <summary>
        /// -99 marks the code as not yet computed. Once set, the value is returned without calling
        /// the base again.
        /// </summary>
        private int cachedCode = -99;
    }
}
