/*
 * Snapshot returns a ResultList of RowItem, and Release takes no arguments.
 */
namespace Ado.Email {
    internal interface ISnapshotSource {
        void Release();
        ResultList<RowItem> Snapshot();
    }
}
