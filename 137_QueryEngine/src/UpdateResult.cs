/*
 * Reports a fixed affected-row count, the total ExecuteUpdate sums over its per-row UPDATE
 * commands, as a RowSourceDecorator result.
 */
namespace QueryEngine
{
    internal sealed class UpdateResult : RowSourceDecorator
    {
        private int rowCount;
        public UpdateResult(int count) : base()
        {
            this.rowCount = 0;
            this.rowCount = count;
        }
        
        public override int RowCount()
        {
            int count;
            count = this.rowCount;
            return count;
        }
    }
}
