/*
 * Insert variant of the write statement: when online it resolves h, skips the base column
 * validation and mode selection, and never reports a memory-table source.
 */
namespace QueryEngine
{
    internal sealed class InsertStatement : WriteStatement
    {
        protected internal override void Initialize()
        {
            if (!R.IsOffline())
            {
                j();
                if (EnsureSchema())
                {
                    this.h = ((CommandBase)this).S();
                }
            }
        }

        protected internal override bool HasMemoryTable()
        {
            return false;
        }
    }
}
