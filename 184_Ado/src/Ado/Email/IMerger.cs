/*
 * Matches tests two RowData values, and Merge combines them into one.
 */
namespace Ado.Email {
    internal interface IMerger {
        bool Matches(RowData left, RowData right);
        RowData Merge(RowData left, RowData right);
    }
}
