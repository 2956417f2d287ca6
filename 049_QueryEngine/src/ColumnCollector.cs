/*
 * Adds no behaviour; construction only forwards the Scope and column list to NodeOperation.
 */
namespace QueryEngine
{
    internal class ColumnCollector : NodeOperation
    {
        public ColumnCollector(Scope replacer, ColumnList<ColumnBase> columns) : base(replacer, columns)
        {
            return;
        }
    }
}
