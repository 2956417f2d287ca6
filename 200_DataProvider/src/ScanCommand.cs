/*
 * Scan command: always forward-only, never updatable, with caller-chosen sensitivity.
 */
namespace DataProvider
{
    internal sealed class ScanCommand : CommandBase2
    {
        public ScanCommand(ItemList2<ColumnSpec3> columns, bool isSensitive) : base(DataTypeCode.Scan, columns, false, true, isSensitive) { }
    }
}
